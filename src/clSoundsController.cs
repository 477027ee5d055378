using UnityEngine;

/// <summary>
/// Plays the game's sound effects through its AudioSource; the first instance is kept across scenes
/// and any later one destroys itself. It starts muted when the saved sound setting is off.
/// </summary>
public class clSoundsController : MonoBehaviour
{
    public static clSoundsController Instance;

    public AudioClip clickSound;
    public AudioClip catchSound;
    public AudioClip winSound;
    public AudioClip loseSound;

    private AudioSource sounds;

    void Awake()
    {
        if (Instance && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        sounds = GetComponent<AudioSource>();
        SetMute(!clGameState.getInstance().loadState().isSoundsOn());
    }

    public void PlayClick()
    {
        sounds.PlayOneShot(clickSound);
    }

    public void PlayCatchSound()
    {
        sounds.PlayOneShot(catchSound);
    }

    public void PlayWinSound()
    {
        sounds.PlayOneShot(winSound);
    }

    public void PlayLoseSound()
    {
        sounds.PlayOneShot(loseSound);
    }

    public void SetMute(bool mute)
    {
        sounds.mute = mute;
    }
}
