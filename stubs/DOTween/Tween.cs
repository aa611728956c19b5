// Stand-in for DOTween's tween core (DG.Tweening: Ease, Tween, Tweener, Sequence, DOTween, settings extensions).
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Core.PathCore
{
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InQuad, OutQuad, OutExpo }

    /// <summary>A timed animation. Advanced by the hidden runner each frame (scaled time).</summary>
    public abstract class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal Ease ease = Ease.OutQuad; // DOTween's default ease
        internal TweenCallback onComplete;
        internal bool finished; // completed or killed

        /// <summary>Stops the tween where it is, OnComplete not called; with complete, a running tween first jumps
        /// to its end and calls OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (complete && !finished)
            {
                Goto(duration);
                Complete();
            }
            finished = true;
        }

        /// <summary>Yield it in a coroutine to wait until the tween completes or is killed.</summary>
        public YieldInstruction WaitForCompletion()
        {
            return DOTween.Runner().StartCoroutine(WaitFor(this));
        }

        static IEnumerator WaitFor(Tween t)
        {
            while (!t.finished) yield return null;
        }

        internal bool TargetGone
        {
            get { return target is UnityEngine.Object o && o == null; }
        }

        internal void Advance(float dt)
        {
            elapsed += dt;
            if (elapsed >= duration - 1e-4f) elapsed = duration; // tolerate float drift of summed frames
            Goto(elapsed);
            if (!finished && elapsed >= duration) Complete();
        }

        internal void Complete()
        {
            finished = true;
            if (onComplete != null) onComplete();
        }

        /// <summary>Eased progress 0..1 at the given time position.</summary>
        internal float Eased(float position)
        {
            if (duration <= 0) return 1;
            float t = Math.Min(1f, Math.Max(0f, position / duration));
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                default: return t;
            }
        }

        /// <summary>Applies the state at a time position (0..duration).</summary>
        internal abstract void Goto(float position);
    }

    /// <summary>Tweens one value; the start value is read when the tween first updates.</summary>
    public class Tweener : Tween
    {
        readonly Func<Action<float>> setup;
        Action<float> apply;

        internal Tweener(object target, float duration, Func<Action<float>> setup)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
        }

        internal override void Goto(float position)
        {
            if (TargetGone) { finished = true; return; }
            if (apply == null) apply = setup();
            apply(Eased(position));
        }
    }

    /// <summary>Plays appended tweens one after another; its ease warps the whole timeline.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<Tween> items = new List<Tween>();

        internal Sequence()
        {
            ease = Ease.Linear; // sequences default to Linear
        }

        public Sequence Append(Tween t)
        {
            DOTween.Detach(t);
            items.Add(t);
            duration += t.duration;
            return this;
        }

        internal override void Goto(float position)
        {
            float p = Eased(position) * duration;
            float start = 0;
            foreach (var t in items)
            {
                if (finished || p < start) return;
                if (!t.finished)
                {
                    t.Goto(Math.Min(p - start, t.duration));
                    if (!t.finished && p >= start + t.duration) t.Complete();
                }
                start += t.duration;
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static TweenRunner runner;

        static DOTween()
        {
            Player.Resetting += () =>
            {
                foreach (var t in tweens) t.finished = true;
                tweens.Clear();
                runner = null;
            };
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Add(new Tweener(null, duration, () =>
            {
                Color s = getter();
                return k => setter(Color.Lerp(s, endValue, k)); // k is eased progress, already within 0..1
            }));
        }

        internal static T Add<T>(T t) where T : Tween
        {
            tweens.Add(t);
            Runner();
            return t;
        }

        /// <summary>A tween appended to a sequence is driven by the sequence only.</summary>
        internal static void Detach(Tween t)
        {
            tweens.Remove(t);
        }

        internal static int KillTarget(object target)
        {
            int n = 0;
            foreach (var t in tweens)
                if (!t.finished && ReferenceEquals(t.target, target)) { t.finished = true; n++; }
            tweens.RemoveAll(t => t.finished);
            return n;
        }

        internal static TweenRunner Runner()
        {
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                runner = go.AddComponent<TweenRunner>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            return runner;
        }

        internal static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.finished) continue;
                try { t.Advance(dt); }
                catch (Exception e)
                {
                    t.finished = true;
                    Debug.LogError("DOTween: exception in tween: " + e);
                }
            }
            tweens.RemoveAll(t => t.finished);
        }
    }

    /// <summary>The hidden persistent component that advances all tweens every frame.</summary>
    internal class TweenRunner : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }
}
