using UnityEngine;

/// <summary>
/// Opens scenes; the first instance is kept across scenes and any later one destroys itself.
/// </summary>
public class clUtils : MonoBehaviour
{
    public static clUtils Instance;

    void Awake()
    {
        if (Instance && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void OpenScene(string sceneName)
    {
        Application.LoadLevel(sceneName);
    }
}
