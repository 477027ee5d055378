/*
 * Keeps the background filled with drifting clouds. Start places prespawn clouds at random x
 * between -3 and 3, then Update adds one at the spawner's own x every spawnDelay seconds. Each
 * cloud is a random prefab at a random height between spawnMinY and spawnMaxY, moved linearly by
 * iTween to x = 5 at a random speed, and destroyed through OnCloudAnimationComplete when it
 * arrives.
 */
using UnityEngine;


public class clBackgroundCloudsSpawner : MonoBehaviour
{
    public GameObject[] cloudsPrefabs;

    public float speedMin = 4;
    public float speedMax = 8;
    public float spawnMinY;
    public float spawnMaxY;

    public float spawnDelay = 1;
    public int prespawn = 10;

    private float _spawnTimer = 0;

	void Start ()
    {
        _spawnTimer = 0;
        for (int i = 0; i < prespawn; i++)
        {
            SpawnCloud(Random.Range(-3f, 3f));
        }
	}

	void Update ()
    {
        _spawnTimer -= Time.deltaTime;
        // The timer starts at 0, so the first Update drives it negative and spawns a cloud on the
        // first frame.
        if (_spawnTimer < 0)
        {
            _spawnTimer = spawnDelay;
            SpawnCloud(transform.position.x);
        }
	}

    public void SpawnCloud(float x)
    {
        GameObject cloud = (GameObject)Instantiate(cloudsPrefabs[Random.Range(0, cloudsPrefabs.Length)], new Vector3(x, Random.Range(spawnMinY, spawnMaxY), transform.position.z), Quaternion.identity);
        
        // Speed rather than time is given, so clouds starting further left take longer to reach x
        // = 5.
        iTween.MoveTo(cloud, iTween.Hash(
            "x", 5,
            "speed", Random.Range(speedMin, speedMax),
            "easetype", iTween.EaseType.linear,
            "oncomplete", "OnCloudAnimationComplete",
            "oncompletetarget", gameObject,
            "oncompleteparams", cloud));
    }

    /// <summary>
    /// iTween calls this on the spawner, passing the cloud given as oncompleteparams.
    /// </summary>
    public void OnCloudAnimationComplete(Object cloud)
    {
        Destroy(cloud);
    }
}
