using UnityEngine;

/// <summary>
/// Scene-persistent music player; the first instance wins and later copies destroy themselves.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;
    public bool isFadingOut;

    [SerializeField] private AudioSource musicSource;
    [SerializeField] private float fadeDuration = 3f;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        // Lowers the volume evenly, from full to silent over the fade duration.
        if (isFadingOut && musicSource.isPlaying)
        {
            musicSource.volume -= Time.deltaTime / fadeDuration;
        }
    }

    /// <summary>
    /// Plays the clip from its start at full volume; the level itself stops it at songLength.
    /// </summary>
    public void PlayMusic(AudioClip clip, float songLength)
    {
        isFadingOut = false;
        musicSource.clip = clip;
        musicSource.volume = 1f;
        musicSource.Play();
    }

    public void Play()
    {
        musicSource.UnPause();
    }

    public void Pause()
    {
        musicSource.Pause();
    }

    public void Stop()
    {
        musicSource.Stop();
    }

    public float GetFadeDuration()
    {
        return fadeDuration;
    }
}
