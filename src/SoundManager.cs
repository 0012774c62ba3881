using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    [SerializeField] private AudioSource musicSource;

    [SerializeField] private AudioSource soundEffectPlayer;

    /// <summary>
    /// A duplicate destroys itself, so every call goes through the first SoundManager.
    /// </summary>
    private void Awake()
    {
        // Ensure only one instance of the SoundManager exists
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
    }

    /// <summary>
    /// Plays the background music
    /// </summary>
    public IEnumerator PlayMusic(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        musicSource.Play();
    }

    /// <summary>
    /// Stops the music from playing
    /// </summary>
    public void StopMusic()
    {
        musicSource.Stop();
    }

    /// <summary>
    /// Plays different sound effects
    /// </summary>
    public void PlaySpecificSoundEffect(AudioClip clip, float pitchVariation = 0f)
    {
        soundEffectPlayer.clip = clip;
        // Pitch varies randomly by up to pitchVariation each way, e.g. 0.1 gives 0.9 to 1.1.
        soundEffectPlayer.pitch = 1f + Random.Range(-pitchVariation, pitchVariation);
        // PlayOneShot overlaps clips on the same source; the pitch change also affects any clip
        // still playing.
        soundEffectPlayer.PlayOneShot(clip);
    }
}
