/*
 * Plays the background music on a looping source as soon as the component starts, and sends each
 * sound effect through a second source with PlayOneShot, so effects play over the music without
 * replacing its clip. Both sources and the music clip must be assigned before Start runs.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [Header("Audio Sources")]
    [SerializeField] private AudioSource musicSource;
    [SerializeField] private AudioSource sfxSource;

    [Header("Audio Clips")]
    public AudioClip backgroundMusic;
    public AudioClip coinSound;
    public AudioClip jumpSound;
    public AudioClip loseSound;
    public AudioClip buySellSound;

    void Start()
    {
        musicSource.clip = backgroundMusic;
        musicSource.loop = true;
        musicSource.Play();
    }

    public void StopBackgroundMusic()
    {
        musicSource.Stop();
    }

    public void PlayCoinSound()
    {
        sfxSource.PlayOneShot(coinSound);
    }

    public void PlayJumpSound()
    {
        sfxSource.PlayOneShot(jumpSound);
    }

    public void PlayLoseSound()
    {
        sfxSource.PlayOneShot(loseSound);
    }

    public void PlayBuySellSound()
    {
        sfxSource.PlayOneShot(buySellSound);
    }
}
