/*
 * Plays music and sound effects from a single persistent SoundManager: music goes through the
 * child "Background" object's AudioSource, effects through the manager's own.
 */
using UnityEngine;

public enum SoundState
{
    Background,
    Cut,
    StartCounting
};

public class SoundManager : MonoBehaviour
{
    public AudioClip audioBackground;
    public AudioClip audioCut;
    public AudioClip audioStartCounting;

    public static bool bSFX = true;
    public static bool bMusic = true;

    protected static SoundManager instance;
    protected static GameObject go;
    
    /// <summary>
    /// Keeps the first instance across scene loads and destroys any later copy, so loading its
    /// scene again adds no second player.
    /// </summary>
    void Awake()
    {        
        if ( instance != null )
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        
        go = GameObject.Find ("SoundManager/Background");

        DontDestroyOnLoad (gameObject);
        
        PlaySound (SoundState.Background);
    }

    /// <summary>
    /// Background loops on the music source; Cut and StartCounting play once on the effects source,
    /// replacing any effect already playing.
    /// </summary>
    public static void PlaySound(SoundState soundState)
    {
        if (instance == null)
        {
            Application.LoadLevelAdditive(2);
        }

        switch (soundState)
        {
            case SoundState.Background:
                go.audio.clip = instance.audioBackground;
                go.audio.loop = true;
                go.audio.Play();
                break;
            case SoundState.Cut:
                instance.audio.clip = instance.audioCut;
                instance.audio.loop = false;
                instance.audio.Play();
                break;
            case SoundState.StartCounting:
                instance.audio.clip = instance.audioStartCounting;
                instance.audio.loop = false;
                instance.audio.Play();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The static toggles set volume to 1 or 0 each frame; playback itself continues while muted.
    /// </summary>
    void Update()
    {
        if(bSFX)
        {
            instance.audio.volume = 1;
        }
        else
        {
            instance.audio.volume = 0;
        }

        if(bMusic)
        {
            go.audio.volume = 1;
        }
        else
        {
            go.audio.volume = 0;
        }
    }
}
