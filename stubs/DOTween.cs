// Stand-in for DOTween (DG.Tweening): tweens run over frames in scaled time with linear easing, loop
// (-1 forever) and yoyo, and are killed by Kill or when their target is destroyed.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Keeps every tween in one static list that the host's internal Step advances each frame. A
    /// tween reads its start value on its first step and applies linear progress within each loop.
    /// It is dropped once it is killed, it finishes its loops, or its Unity target is destroyed.
    /// </summary>
    public enum Ease
    {
        Unset,
        OutQuad,
        InOutCirc
    }

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool killed, started;

        /// <summary>
        /// In this stub the complete argument is ignored and the tween just stops where it is,
        /// whereas DOTween with complete set to true first sends the tween to its end values.
        /// </summary>
        public void Kill(bool complete = false) => killed = true;

        internal abstract void Begin();
        internal abstract void Apply(float progress);

        internal void Step(float deltaTime)
        {
            if (target is UnityEngine.Object o && !o)
            {
                killed = true;
                return;
            }
            if (!started)
            {
                started = true;
                Begin();
            }
            elapsed += deltaTime;
            var total = duration > 0 ? elapsed / duration : float.PositiveInfinity;
            var loop = (int)Math.Min(total, int.MaxValue);
            if (loops >= 0 && loop >= loops)
            {
                Apply(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1);
                killed = true;
                return;
            }
            var progress = total - loop;
            Apply(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - progress : progress);
        }
    }

    public abstract class Tweener : Tween
    {
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new();

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            Add(new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration, Color.Lerp));

        internal static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        internal static void Step(float deltaTime)
        {
            foreach (var tween in tweens.ToArray())
                if (!tween.killed) tween.Step(deltaTime);
            tweens.RemoveAll(t => t.killed);
        }

        internal static void Clear() => tweens.Clear();
    }

    public static class ShortcutExtensions
    {
        static TweenerCore<T, T, TOptions> On<T, TOptions>(UnityEngine.Object target, DOGetter<T> getter, DOSetter<T> setter, T end,
            float duration, Func<T, T, float, T> lerp) where TOptions : struct, IPlugOptions =>
            DOTween.Add(new TweenerCore<T, T, TOptions>(getter, setter, end, duration, lerp) { target = target });

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            On<Vector3, VectorOptions>(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, Vector3.Lerp);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration) =>
            On<Vector3, VectorOptions>(target, () => target.localPosition, v => target.localPosition = v, new Vector3(0, endValue), duration,
                (s, e, p) => new Vector3(s.x, Mathf.Lerp(s.y, e.y, p), s.z));

        /// <summary>Shakes the scale randomly, fading out, and puts it back at the end.</summary>
        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90) =>
            On<Vector3, VectorOptions>(target, () => target.localScale, v => target.localScale = v, Vector3.zero, duration,
                (s, e, p) => p >= 1 ? s : s + (Vector3)(UnityEngine.Random.insideUnitCircle * strength * (1 - p)));

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration) =>
            On<Color, ColorOptions>(target, () => target.color, c => target.color = c, new Color(0, 0, 0, endValue), duration,
                (s, e, p) => new Color(s.r, s.g, s.b, Mathf.Lerp(s.a, e.a, p)));
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// The ease is ignored here, so every tween stays linear, unlike DOTween, which applies the
        /// chosen easing curve.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
    {
        readonly DOGetter<T1> getter;
        readonly DOSetter<T1> setter;
        readonly T2 endValue;
        readonly Func<T1, T2, float, T1> lerp;
        T1 startValue;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> lerp)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.lerp = lerp;
        }

        internal override void Begin() => startValue = getter();
        internal override void Apply(float progress) => setter(lerp(startValue, endValue, progress));
    }
}

namespace DG.Tweening.Plugins.Options
{
    public interface IPlugOptions
    {
    }

    public struct ColorOptions : IPlugOptions
    {
    }

    public struct VectorOptions : IPlugOptions
    {
    }
}
