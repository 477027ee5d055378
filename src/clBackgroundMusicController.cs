using UnityEngine;

/// <summary>
/// Loops the music clip of its AudioSource; the first instance is kept across scenes and any later
/// one destroys itself. It starts muted when the saved music setting is off.
/// </summary>
public class clBackgroundMusicController : MonoBehaviour
{
    public static clBackgroundMusicController Instance;

    private AudioSource music;

    void Awake()
    {
        if (Instance && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        music = GetComponent<AudioSource>();
        music.loop = true;
        SetMute(!clGameState.getInstance().loadState().isMusicOn());
        music.Play();
    }

    public void SetMute(bool mute)
    {
        music.mute = mute;
    }
}
