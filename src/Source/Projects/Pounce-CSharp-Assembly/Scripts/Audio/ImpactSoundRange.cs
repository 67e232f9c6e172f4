/*
 * Holds a set of audio clips, a mixer group and min/max bounds for impact velocity, volume and
 * pitch, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using Random = UnityEngine.Random;

[Serializable]
public class ImpactSoundRange
{
    public AudioClip[] clips;
    public AudioMixerGroup mixerGroup;
    public float minVelocity;
    public float maxVelocity;
    public float minVolume = 0.5f;
    public float maxVolume = 1;
    public float minPitch = 0.95f;
    public float maxPitch = 1.05f;
}
