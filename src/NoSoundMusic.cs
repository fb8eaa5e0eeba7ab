/*
 * Keeps one music AudioSource alive across scene loads. The first instance to wake becomes
 * sInstance and survives loads, and any later instance destroys its own GameObject. LoadMusic
 * swaps in a clip from Resources after unloading the old one, and the other methods forward to the
 * AudioSource.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class NoSoundMusic : MonoBehaviour
{
    public static NoSoundMusic sInstance;

    private AudioSource mAudioSource;



    public bool isMusicLoaded
    {
        get
        {
            if (mAudioSource.clip == null)
            {
                return false;
            }
            else
            {
                return true;
            }

        }
    }

    //================================================================================
    // Lifecycle
    //================================================================================

    void Awake()
    {
        if (sInstance == null)
        {
            sInstance = this;
            mAudioSource = GetComponent<AudioSource>();
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // A duplicate, such as one in a scene loaded again, removes itself so the surviving
            // instance keeps playing.
            Destroy(gameObject);
        }
    }


    //================================================================================
    // Open
    //================================================================================

    public void LoadMusic(string inFileDir)
    {
        if (mAudioSource.clip != null)
        {
            UnloadMusic();
        }

        // If the path yields nothing, or something that is not an AudioClip, the old clip is
        // already gone, so the source is left without a clip.
        AudioClip clip = Resources.Load(inFileDir) as AudioClip;

        if (clip != null)
        {
            mAudioSource.clip = clip;
        }
    }

    public void Mute(bool inIsMute)
    {
        mAudioSource.mute = inIsMute;
    }

    public void Play()
    {
        // Returning early keeps a repeated call from restarting the track.
        if (mAudioSource.isPlaying)
        {
            return;
        }

        mAudioSource.Play();
    }

    public void Pause()
    {
        mAudioSource.Pause();
    }

    public void Stop()
    {
        mAudioSource.Stop();
    }

    public void UnloadMusic()
    {
        if (mAudioSource.clip != null)
        {
            AudioClip clip = mAudioSource.clip;
            // The clip is detached before Resources.UnloadAsset so the source no longer refers to
            // the released asset.
            mAudioSource.clip = null;
            Resources.UnloadAsset(clip);
        }
    }
}
