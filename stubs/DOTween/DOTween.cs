// Stand-in for DOTween (DG.Tweening): tweens of a Transform's scale and local position and a TMP text's colour, and
// sequences playing tweens one after another, advanced on Engine.PostUpdate by the scaled Time.deltaTime. Tweens start
// on creation unless paused, capture their start value when they first run, and are killed when their target is
// destroyed or, with autoKill, when they complete. No loops, delays, callbacks, speed-based or unscaled updates,
// other shortcuts, Join/Insert, Play/Complete, or recycling; only the eases of the Ease enum below.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear, InQuad, OutQuad, InOutQuad, OutBack, OutBounce
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static bool hooked;

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            if (!hooked)
            {
                hooked = true;
                Engine.PostUpdate += Update;
                Engine.OnReset += Reset;
            }
            tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            tweens.Remove(tween);
        }

        private static void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.active)
                {
                    continue;
                }
                if (!tween.TargetAlive())
                {
                    tween.Kill();
                }
                else if (tween.playing)
                {
                    tween.Goto(tween.position + Time.deltaTime);
                }
            }
        }

        private static void Reset()
        {
            tweens.Clear();
            Engine.PostUpdate -= Update;
            Engine.OnReset -= Reset;
            hooked = false;
        }
    }

    public abstract class Tween
    {
        internal float duration;
        internal float position;
        internal bool active = true;
        internal bool playing = true;
        internal bool autoKill = true;
        internal bool nested;
        internal bool isRelative;
        /// <summary>
        /// Every tween starts with OutQuad, which is also DOTween's default, but here it is fixed;
        /// in DOTween the default comes from its configurable default ease setting.
        /// </summary>
        internal Ease ease = Ease.OutQuad;

        internal abstract bool TargetAlive();

        internal abstract void Render(float time);

        internal void Goto(float time)
        {
            position = Math.Min(time, duration);
            Render(position);
            if (position >= duration && playing)
            {
                playing = false;
                if (autoKill)
                {
                    Kill();
                }
            }
        }

        /// <summary>
        /// Takes no argument here, unlike DOTween's Kill, whose optional complete flag first sends
        /// the tween to its end value.
        /// </summary>
        public void Kill()
        {
            active = false;
            playing = false;
            DOTween.Remove(this);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                case Ease.OutBack: return 1f + (t - 1f) * (t - 1f) * (2.70158f * (t - 1f) + 1.70158f);
                case Ease.OutBounce: return Bounce(t);
                default: return 1f - (1f - t) * (1f - t);
            }
        }

        private static float Bounce(float t)
        {
            if (t < 1f / 2.75f)
            {
                return 7.5625f * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    public abstract class Tweener : Tween
    {
        internal bool started;
    }

    internal sealed class Tweener<T> : Tweener
    {
        private readonly UnityEngine.Object target;
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly Func<T, T, T> add;
        private readonly T endValue;
        private T from;
        private T to;

        internal Tweener(UnityEngine.Object target, Func<T> getter, Action<T> setter, Func<T, T, float, T> lerp,
            Func<T, T, T> add, T endValue, float duration)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.lerp = lerp;
            this.add = add;
            this.endValue = endValue;
            this.duration = duration;
        }

        internal override bool TargetAlive()
        {
            return target != null;
        }

        internal override void Render(float time)
        {
            if (!started)
            {
                started = true;
                from = getter();
                to = isRelative ? add(from, endValue) : endValue;
            }
            setter(lerp(from, to, Evaluate(ease, duration > 0f ? time / duration : 1f)));
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> items = new List<Tween>();
        private readonly List<float> starts = new List<float>();

        internal Sequence()
        {
        }

        internal void Add(Tween tween)
        {
            if (!tween.active || tween.nested || tween == this)
            {
                return;
            }
            DOTween.Remove(tween);
            tween.nested = true;
            items.Add(tween);
            starts.Add(duration);
            duration += tween.duration;
        }

        internal override bool TargetAlive()
        {
            return items.TrueForAll(t => t.TargetAlive());
        }

        // Tweens after the time go back to their start (latest first), then the rest play up to it, in order.
        internal override void Render(float time)
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                Tweener tweener = items[i] as Tweener;
                if (time < starts[i] && (tweener == null || tweener.started))
                {
                    items[i].Render(0f);
                }
            }
            for (int i = 0; i < items.Count; i++)
            {
                if (time >= starts[i])
                {
                    items[i].Render(Math.Min(time - starts[i], items[i].duration));
                }
            }
        }
    }

    public static class TweenExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T SetRelative<T>(this T tween) where T : Tween
        {
            tween.isRelative = true;
            return tween;
        }

        public static T SetAutoKill<T>(this T tween, bool autoKillOnCompletion = true) where T : Tween
        {
            tween.autoKill = autoKillOnCompletion;
            return tween;
        }

        public static Sequence Append(this Sequence sequence, Tween tween)
        {
            sequence.Add(tween);
            return sequence;
        }

        public static T Pause<T>(this T tween) where T : Tween
        {
            tween.playing = false;
            return tween;
        }

        /// <summary>
        /// includeDelay is ignored here, since this stub has no delays; in DOTween it chooses
        /// whether the tween's delay plays again.
        /// </summary>
        public static void Restart(this Tween tween, bool includeDelay = true)
        {
            if (tween.active && !tween.nested)
            {
                tween.position = 0f;
                tween.Render(0f);
                tween.playing = true;
            }
        }

        public static bool IsPlaying(this Tween tween)
        {
            return tween.active && tween.playing;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOColor(this TMP_Text target, Color endValue, float duration)
        {
            return DOTween.Add(new Tweener<Color>(target, () => target.color, c => target.color = c,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t),
                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a), endValue, duration));
        }

        private static Tweener Vector(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return DOTween.Add(new Tweener<Vector3>(target, getter, setter, (a, b, t) => a + (b - a) * t, (a, b) => a + b,
                endValue, duration));
        }
    }
}
