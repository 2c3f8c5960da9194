// Stand-in for DOTween: tweens that advance with game time on the frame loop (every Ease is linear).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening.Plugins.Options { public struct ColorOptions { } }

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener { internal TweenerCore(float d, Func<Action<float>> begin) : base(d, begin) { } }
}

namespace DG.Tweening
{
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, OutBack, InBack }
    public enum LoopType { Restart, Yoyo, Incremental } // Incremental runs as Restart.

    /// begin reads the start value (at the first tick) and gives the setter for progress 0..1; 1 must set the end value exactly.
    public abstract class Tween
    {
        internal object target;
        internal int loops = 1;
        internal LoopType loopType;
        readonly float duration;
        readonly Func<Action<float>> begin;
        readonly int frame = Time.frameCount;
        Action<float> apply;
        double elapsed; // double so n frames of dt reach n*dt
        int done;
        bool killed, back;

        internal Tween(float duration, Func<Action<float>> begin)
        {
            this.duration = duration;
            this.begin = begin;
            if (duration <= 0) { begin()(1); return; }
            DOTween.live.Add(this);
            PlayerLoop.AddTicker(Tick);
        }

        /// <summary>
        /// There is no complete argument, so a tween cannot be jumped to its end value as DOTween's
        /// Kill(true) does.
        /// </summary>
        public void Kill() => killed = true;

        bool Tick()
        {
            if (killed || target is Object o && o == null) return Stop();
            apply ??= begin();
            if (Time.frameCount != frame) elapsed += Time.deltaTime; // no time passes in the frame it was made
            while (elapsed >= duration && (loops < 0 || ++done < loops)) { elapsed -= duration; back ^= loopType == LoopType.Yoyo; }
            var t = (float)Math.Min(elapsed / duration, 1);
            apply(back ? 1 - t : t);
            return elapsed < duration || Stop();
        }

        bool Stop() { DOTween.live.Remove(this); return false; }
    }

    public class Tweener : Tween { internal Tweener(float d, Func<Action<float>> begin) : base(d, begin) { } }

    public static class DOTween
    {
        internal static readonly List<Tween> live = new();

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            new(duration, () => { var a = getter(); return t => setter(t >= 1 ? endValue : Color.Lerp(a, endValue, t)); });
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener Go(Transform tr, float d, Func<Action<float>> begin) => new Tweener(d, begin).SetTarget(tr);

        public static Tweener DOLocalMove(this Transform tr, Vector3 endValue, float duration) => Go(tr, duration, () =>
        {
            var a = tr.localPosition;
            return t => tr.localPosition = t >= 1 ? endValue : Vector3.Lerp(a, endValue, t);
        });

        public static Tweener DOLocalMoveY(this Transform tr, float endValue, float duration) => Go(tr, duration, () =>
        {
            var a = tr.localPosition.y;
            return t => { var p = tr.localPosition; p.y = t >= 1 ? endValue : Mathf.Lerp(a, endValue, t); tr.localPosition = p; };
        });

        /// Scales uniformly around the start scale, fading out, and ends on the start scale.
        public static Tweener DOShakeScale(this Transform tr, float duration, float strength = 1, int vibrato = 10) => Go(tr, duration, () =>
        {
            var a = tr.localScale;
            // The offset follows a fixed sine with no randomness, unlike DOTween's shake, which
            // picks random directions.
            return t => { var k = t >= 1 ? 0 : strength * (1 - t) * Mathf.Sin(t * vibrato * Mathf.PI); tr.localScale = a + new Vector3(k, k, k); };
        });
    }
}
