/*
 * Plays a random clip from clips through a temporary AudioSource object, optionally routed to a
 * mixer group. The short overload rolls volume and pitch within the min and max fields, and the
 * long one takes them directly. The object survives scene loads and is destroyed once the delayed
 * clip has finished.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SoundPlayer : MonoBehaviour
{
    public AudioClip[] clips;
    public AudioMixerGroup mixerGroup;

    public float minVolume = 0.5f;
    public float maxVolume = 1.0f;
    public float minPitch = 0.95f;
    public float maxPitch = 1.05f;

    public void PlaySound(Vector3 position, float delay=0f)
    {
        PlaySound(position, Random.Range(minVolume, maxVolume), Random.Range(minPitch, maxPitch), delay);
    }

    public void PlaySound(Vector3 position, float volume, float pitch, float delay=0f)
    {
        // Random.Range with integers excludes the upper bound, so any index from 0 to clips.Length
        // - 1 can be picked.
        AudioClip clip = clips[Random.Range(0, clips.Length)];
        GameObject gameObject = new GameObject("_SoundObject");
        AudioSource audioSource = gameObject.AddComponent<AudioSource>();

        if (mixerGroup != null)
        {
            audioSource.outputAudioMixerGroup = mixerGroup;
        }

        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.pitch = pitch;
        audioSource.minDistance = 99999;
        audioSource.maxDistance = 99999;
        audioSource.PlayDelayed(delay);
        DontDestroyOnLoad(gameObject);
        // Example: a 2 s clip at pitch 1.05 with a 0.5 s delay lives 0.5 + 2 / 1.05, about 2.4 s.
        Destroy(gameObject, delay + clip.length / pitch);
    }
}
