// Stand-ins for UnityEngine's rendering and audio components and assets: they keep their state (a Texture2D or Sprite
// has none) and draw or play nothing. An AudioSource counts as playing for its clip's length (in unscaled time); an
// AudioMixer keeps its exposed floats. AnimationCurve only holds EaseInOut curves.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
        public Vector2 size = Vector2.one;
    }

    public class LineRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
        public Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, value); }
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
    }

    public class Texture2D : Object
    {
        /// <summary>
        /// Width and height are dropped in this stub, unlike Unity, whose texture keeps them as its
        /// size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// The texture, rect and pivot are ignored in this stub, unlike Unity, whose sprite keeps
        /// them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public float minDistance = 1f, maxDistance = 500f;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] float playStart = -1f;

        public bool isPlaying => playStart >= 0f && clip != null && (loop || Time.unscaledTime < playStart + clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));

        public void Play() => PlayDelayed(0f);
        public void PlayDelayed(float delay) => playStart = Time.unscaledTime + delay;
    }

    [Serializable]
    public class AnimationCurve
    {
        /// <summary>
        /// A curve made without EaseInOut runs from 0 to 1 over time 0 to 1 here, unlike Unity,
        /// whose parameterless curve has no keys.
        /// </summary>
        public float startTime, startValue, endTime = 1f, endValue = 1f;

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve { startTime = timeStart, startValue = valueStart, endTime = timeEnd, endValue = valueEnd };
        }

        public float Evaluate(float time)
        {
            float t = Mathf.InverseLerp(startTime, endTime, time);
            return startValue + (endValue - startValue) * t * t * (3f - 2f * t);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(string name) { this.name = name; }
    }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        public AudioMixer(params string[] exposedParameters)
        {
            foreach (string parameter in exposedParameters)
                exposed[parameter] = 0f;
        }

        public bool GetFloat(string name, out float value) => exposed.TryGetValue(name, out value);

        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name))
                return false;
            exposed[name] = value;
            return true;
        }
    }
}
