// Stand-in for DOTween (DG.Tweening, .Core, .Plugins.Options): tweens that move values over Scene's frames,
// with delays, loops, targets, time scales, sequences and completion callbacks; only the members the project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear = 1
    }

    public enum LoopType
    {
        Yoyo = 1
    }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        public float timeScale = 1;
        internal object target;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal bool yoyo;
        internal TweenCallback onComplete;
        internal bool active = true;
        private bool started;
        private float elapsed;

        internal float FullDuration => delay + duration * Math.Max(loops, 1);

        public bool IsActive()
        {
            return active;
        }

        public void Kill(bool complete = false)
        {
            if (complete && active)
            {
                Goto(FullDuration);
            }
            active = false;
        }

        internal void Update(float deltaTime)
        {
            elapsed += deltaTime * timeScale;
            Goto(elapsed);
        }

        /// <summary>
        /// Puts the tween at that time from its start (its delay included).
        /// </summary>
        internal void Goto(float time)
        {
            float position = time - delay;
            if (position < 0 || !active)
            {
                return;
            }
            if (!started)
            {
                started = true;
                OnStart();
            }
            int loopCount = Math.Max(loops, 1);
            bool complete = loops >= 0 && position >= duration * loopCount;
            int loop = complete ? loopCount - 1 : duration > 0 ? (int)(position / duration) : 0;
            float progress = complete ? 1 : position / duration - loop;
            Apply(yoyo && loop % 2 == 1 ? 1 - progress : progress);
            if (complete)
            {
                active = false;
                onComplete?.Invoke();
            }
        }

        protected abstract void OnStart();

        protected abstract void Apply(float progress);
    }

    public abstract class Tweener : Tween
    {
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float start, Tween tween)> items = new List<(float, Tween)>();

        public Sequence Append(Tween tween)
        {
            DOTween.tweens.Remove(tween);
            items.Add((duration, tween));
            duration += tween.FullDuration;
            return this;
        }

        protected override void OnStart()
        {
        }

        protected override void Apply(float progress)
        {
            float time = progress * duration;
            foreach (var item in items.Where(i => time >= i.start))
            {
                item.tween.Goto(time - item.start);
            }
        }
    }

    public static class DOTween
    {
        public static float timeScale = 1;
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Add(new TweenerCore<float, float, FloatOptions>(getter, setter, (start, p) => start + (endValue - start) * p), duration);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Add(new TweenerCore<Vector2, Vector2, VectorOptions>(getter, setter, (start, p) => start + (endValue - start) * p), duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Add(new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, (start, p) => start + (endValue - start) * p), duration);
        }

        /// <summary>
        /// Swings out along direction and back, vibrato half-waves fading to the start; elasticity scales the swings behind it.
        /// </summary>
        public static TweenerCore<Vector3, Vector3[], Vector3ArrayOptions> Punch(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 direction, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Add(new TweenerCore<Vector3, Vector3[], Vector3ArrayOptions>(getter, setter, (start, p) =>
            {
                float swing = Mathf.Sin(p * vibrato * Mathf.PI) * (1 - p);
                return start + direction * (swing < 0 ? swing * elasticity : swing);
            }), duration);
        }

        /// <summary>
        /// Random offsets of up to strength around the start, fading out if asked, back at the start when done.
        /// </summary>
        public static TweenerCore<Vector3, Vector3[], Vector3ArrayOptions> Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool ignoreZAxis = true, bool fadeOut = true)
        {
            // vibrato and randomness are ignored here, and every frame takes a fresh random
            // offset; DOTween uses them to set how often and in which directions the shake moves.
            return Add(new TweenerCore<Vector3, Vector3[], Vector3ArrayOptions>(getter, setter, (start, p) =>
            {
                float amount = p >= 1 ? 0 : strength * (fadeOut ? 1 - p : 1);
                var offset = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), ignoreZAxis ? 0 : UnityEngine.Random.Range(-1f, 1f));
                return start + offset * amount;
            }), duration);
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence(), 0);
        }

        internal static T Add<T>(T tween, float duration) where T : Tween
        {
            tween.duration = duration;
            tweens.Add(tween);
            return tween;
        }

        internal static int Kill(object target, bool complete)
        {
            Tween[] killed = tweens.Where(t => t.active && t.target == target).ToArray();
            foreach (Tween tween in killed)
            {
                tween.Kill(complete);
            }
            return killed.Length;
        }

        internal static void KillAll()
        {
            tweens.Clear();
            timeScale = 1;
        }

        /// <summary>
        /// Moves every playing tween on by one frame; called by the stand-in's frames.
        /// </summary>
        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                try
                {
                    tween.Update(deltaTime * timeScale);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                    tween.active = false;
                }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        /// <summary>
        /// The ease is ignored here, so every tween moves linearly, unlike DOTween, which shapes
        /// progress by the chosen ease.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.yoyo = loopType == LoopType.Yoyo;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }

        public static Tweener SetOptions(this TweenerCore<Vector2, Vector2, VectorOptions> t, bool snapping)
        {
            t.snap = snapping ? v => new Vector2(MathF.Round(v.x), MathF.Round(v.y)) : null;
            return t;
        }

        public static Tweener SetOptions(this TweenerCore<Vector3, Vector3[], Vector3ArrayOptions> t, bool snapping)
        {
            t.snap = snapping ? v => new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : null;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration).SetTarget(target);
        }

        public static TweenerCore<float, float, FloatOptions> DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.To(() => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration).SetTarget(target);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            var t = DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration).SetTarget(target);
            t.SetOptions(snapping);
            return t;
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public sealed class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        private readonly DOGetter<T1> getter;
        private readonly DOSetter<T1> setter;
        private readonly Func<T1, float, T1> evaluate;
        private T1 startValue;
        internal Func<T1, T1> snap;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, Func<T1, float, T1> evaluate)
        {
            this.getter = getter;
            this.setter = setter;
            this.evaluate = evaluate;
        }

        protected override void OnStart()
        {
            startValue = getter();
        }

        protected override void Apply(float progress)
        {
            T1 value = evaluate(startValue, progress);
            setter(snap == null ? value : snap(value));
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
    }

    public struct VectorOptions
    {
    }

    public struct Vector3ArrayOptions
    {
    }
}
