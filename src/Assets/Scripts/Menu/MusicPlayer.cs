/*
 * Keeps one looping music AudioSource alive across scenes. On enable, each scene's MusicPlayer
 * object hands its own AudioSource clip, mixer group and volume to the shared persistent source,
 * starts it if idle, and then destroys itself. ToggleMute switches the shared source between
 * silence and the stored music volume.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
    static AudioSource musicPlayerAudioSource;
    public static AudioSource MusicPlayerAudioSource { get { return musicPlayerAudioSource; } }

    static float musicVolume;
    static bool isMuted;


    private void OnEnable()
    {
        // Created once and marked DontDestroyOnLoad, so later scenes find the static still set and
        // reuse it.
        if (musicPlayerAudioSource == null)
        {
            GameObject newMusicPlayerAudioSource = new GameObject("_MusicPlayerAudioSource");
            DontDestroyOnLoad(newMusicPlayerAudioSource);
            musicPlayerAudioSource = newMusicPlayerAudioSource.AddComponent<AudioSource>();
            musicPlayerAudioSource.loop = true;
        }

        AudioSource audioSource = GetComponent<AudioSource>();

        // Only a different clip replaces the track, so a scene that uses the clip already playing
        // continues it without a restart.
        if (musicPlayerAudioSource.clip != audioSource.clip)
        {
            musicPlayerAudioSource.clip = audioSource.clip;
            musicPlayerAudioSource.outputAudioMixerGroup = audioSource.outputAudioMixerGroup;
            musicVolume = audioSource.volume;
        }

        // Volume is set from this object's source every time, but musicVolume, which ToggleMute
        // restores on unmute, changes only when the clip changed.
        if (isMuted)
        {
            musicPlayerAudioSource.volume = 0f;
        }
        else
        {
            musicPlayerAudioSource.volume = audioSource.volume;
        }

        if (!musicPlayerAudioSource.isPlaying)
        {
            musicPlayerAudioSource.Play();
        }

        // The scene object only supplies settings; the shared source keeps playing after it is
        // gone.
        Destroy(gameObject);
    }

    public static void ToggleMute()
    {
        isMuted = !isMuted;

        if (musicPlayerAudioSource != null)
        {
            musicPlayerAudioSource.volume = isMuted ? 0f : musicVolume;
        }
    }
}
