/*
 * Plays an impact sound when this object collides, choosing a velocity band from impactSoundRanges
 * by collision speed. The band supplies the clip choice, a volume scaled by how far the speed sits
 * inside the band, and a random pitch, and a temporary AudioSource object plays the clip and then
 * removes itself.
 */
using UnityEngine;

public class ImpactSoundPlayer : MonoBehaviour
{
    public ImpactSoundRange[] impactSoundRanges;


    private void OnCollisionEnter(Collision collision)
    {
        PlayImpactSound(transform.position, collision);
    }

    public void PlayImpactSound(Vector3 position, Collision collision, float delay=0f)
    {
        ImpactSoundRange currentRange = null;

        float collisionMagnitude = collision.relativeVelocity.magnitude;

        // Every band whose minVelocity is reached overwrites the previous pick, so the last
        // qualifying entry wins; with bands at 0, 2 and 5, a speed of 3 picks the band at 2, so
        // the array is expected in ascending minVelocity order.
        for (var i = 0; i < impactSoundRanges.Length; i++)
        {
            if (collisionMagnitude >= impactSoundRanges[i].minVelocity)
            {
                currentRange = impactSoundRanges[i];
            }
        }

        if (currentRange != null)
        {
            // t runs from 0 to 1 across the band; InverseLerp clamps, so speeds above maxVelocity
            // give the full maxVolume.
            var t = Mathf.InverseLerp(currentRange.minVelocity, currentRange.maxVelocity, collisionMagnitude);
            AudioClip clip = currentRange.clips[Random.Range(0, currentRange.clips.Length)];
            GameObject gameObject = new GameObject("_ImpactSoundObject");
            AudioSource audioSource = gameObject.AddComponent<AudioSource>();

            if (currentRange.mixerGroup != null)
            {
                audioSource.outputAudioMixerGroup = currentRange.mixerGroup;
            }

            audioSource.clip = clip;
            audioSource.volume = Mathf.Lerp(currentRange.minVolume, currentRange.maxVolume, t);
            audioSource.pitch = Random.Range(currentRange.minPitch, currentRange.maxPitch);
            audioSource.minDistance = 99999;
            audioSource.maxDistance = 99999;
            audioSource.PlayDelayed(delay);
            // Keeps the sound object alive through a scene change so the clip is not cut off.
            DontDestroyOnLoad(gameObject);
            // Lifetime is the delay plus the clip length divided by pitch, because a higher pitch
            // plays the clip faster.
            Destroy(gameObject, delay + clip.length / audioSource.pitch);
        }
    }
}
