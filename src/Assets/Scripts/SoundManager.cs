/*
 * Shared audio player reached through Instance: one source plays one-shot effects, another loops
 * music, and each new clip replaces what that source was playing.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance = null;

    public AudioSource efxSource;
    public AudioSource musicSource;
    
    public float lowPitchRange = .95f;
    public float highPitchRange = 1.05f;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }

        // Keeps the audio object across scene loads; this also runs for a duplicate already marked
        // for destruction.
        DontDestroyOnLoad(gameObject);
    }

    public void PlaySFX(AudioClip clip)
    {
        efxSource.loop = false;
        efxSource.clip = clip;
        efxSource.Play();
    }
    
    public void PlayBGM(AudioClip clip)
    {
        musicSource.loop = true;
        musicSource.clip = clip;
        musicSource.Play();
    }

    public void RandomizeSfx(params AudioClip[] clips)
    {
        var randomIndex = Random.Range(0, clips.Length);
        // Pitch falls between 0.95 and 1.05 by default and stays on the source, so later PlaySFX
        // calls keep it.
        var randomPitch = Random.Range(lowPitchRange, highPitchRange);
        efxSource.pitch = randomPitch;
        efxSource.clip = clips[randomIndex];
        efxSource.Play();
    }
}
