// Stand-in for DOTween (DG.Tweening): not the library; only the tweens this game calls.
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T x);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener
    {
        readonly DOGetter<T1> get;
        readonly DOSetter<T1> set;
        T1 start, end;
        bool from;

        internal TweenerCore(UnityEngine.Object target, DOGetter<T1> get, DOSetter<T1> set, T1 end, float duration)
        {
            this.target = target; this.get = get; this.set = set; this.end = end; this.duration = duration;
            DOTween.tweens.Add(this);
        }

        static T1 Mix(T1 a, T1 b, float p, float q) => (T1)(object)(a switch
        {
            float f => f * p + (float)(object)b * q,
            Vector2 v => v * p + (Vector2)(object)b * q,
            Vector3 v => v * p + (Vector3)(object)b * q,
            Color c when b is Color e => new Color(c.r * p + e.r * q, c.g * p + e.g * q, c.b * p + e.b * q, c.a * p + e.a * q),
            _ => (object)a
        });

        internal override void Begin()
        {
            if (!from)
            {
                start = get();
                if (relative) end = Mix(start, end, 1, 1);
            }
            if (speedBased)
            {
                object d = Mix(start, end, -1, 1);
                duration = (d is float f ? Mathf.Abs(f) : d is Vector2 v ? v.magnitude : d is Vector3 w ? w.magnitude : 0) / duration;
            }
        }

        internal override void Apply(float e) => set(Mix(start, end, 1 - e, e));

        internal override void SetFrom(bool isRelative)
        {
            T1 cur = get();
            start = isRelative ? Mix(cur, end, 1, 1) : end;
            end = cur;
            from = true;
            set(start);
        }
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InBack, OutBack, InOutBack }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        public static float defaultEaseOvershootOrAmplitude = 1.70158f, defaultEasePeriod;
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new TweenerCore<float, float, FloatOptions>(null, getter, setter, endValue, duration);

        internal static void Update()
        {
            for (int i = 0, n = tweens.Count; i < n; i++)
                if (!tweens[i].killed && !tweens[i].complete) tweens[i].Step();
            tweens.RemoveAll(t => t.killed || t.complete);
        }
    }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal double elapsed;
        internal float duration, delay, overshoot = DOTween.defaultEaseOvershootOrAmplitude;
        internal Ease ease;
        internal AnimationCurve curve;
        internal bool unscaled, relative, speedBased, started, complete, killed;
        internal TweenCallback onComplete;

        internal abstract void Begin();
        internal abstract void Apply(float e);
        internal abstract void SetFrom(bool isRelative);

        public void Kill() => killed = true;
        public CustomYieldInstruction WaitForCompletion() => new Wait { t = this };

        class Wait : CustomYieldInstruction
        {
            internal Tween t;
            public override bool keepWaiting => !t.killed && !t.complete;
        }

        internal void Step()
        {
            if (target is not null && target == null)
            {
                killed = true;
                return;
            }
            elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            double e = elapsed - delay;
            if (e < -1e-6) return;
            if (!started)
            {
                started = true;
                Begin();
            }
            float t = e >= duration - 1e-6 ? 1 : Mathf.Max(0, (float)e) / duration;
            Apply(Eval(t));
            if (t < 1) return;
            complete = true;
            onComplete?.Invoke();
        }

        float Eval(float t)
        {
            if (curve != null) return curve.Evaluate(t);
            float s = overshoot, r = s * 1.525f, u = t - 1, h = 2 * t, k = h - 2;
            return (ease == Ease.Unset ? DOTween.defaultEaseType : ease) switch
            {
                Ease.InSine => 1 - Mathf.Cos(t * Mathf.PI / 2),
                Ease.OutSine => Mathf.Sin(t * Mathf.PI / 2),
                Ease.InOutSine => (1 - Mathf.Cos(t * Mathf.PI)) / 2,
                Ease.InQuad => t * t,
                Ease.OutQuad => 1 - u * u,
                Ease.InOutQuad => t < .5f ? h * t : 1 - k * k / 2,
                Ease.InCubic => t * t * t,
                Ease.OutCubic => u * u * u + 1,
                Ease.InOutCubic => t < .5f ? 4 * t * t * t : k * k * k / 2 + 1,
                Ease.InBack => t * t * ((s + 1) * t - s),
                Ease.OutBack => u * u * ((s + 1) * u + s) + 1,
                Ease.InOutBack => t < .5f ? h * h * ((r + 1) * h - r) / 2 : (k * k * ((r + 1) * k + r) + 2) / 2,
                _ => t
            };
        }
    }

    public abstract class Tweener : Tween
    {
    }

    public class TweenParams
    {
        Ease ease;
        AnimationCurve curve;
        float delay, overshoot = DOTween.defaultEaseOvershootOrAmplitude;
        bool relative, unscaled;

        public TweenParams Clear()
        {
            ease = Ease.Unset; curve = null; delay = 0; overshoot = DOTween.defaultEaseOvershootOrAmplitude; relative = unscaled = false;
            return this;
        }
        public TweenParams SetEase(Ease ease, float overshootOrAmplitude = 1.70158f, float period = 0)
        {
            this.ease = ease; curve = null; overshoot = overshootOrAmplitude;
            return this;
        }
        public TweenParams SetEase(AnimationCurve curve) { this.curve = curve; return this; }
        public TweenParams SetDelay(float delay) { this.delay = delay; return this; }
        public TweenParams SetRelative(bool isRelative = true) { relative = isRelative; return this; }
        public TweenParams SetUpdate(bool isIndependentUpdate) { unscaled = isIndependentUpdate; return this; }

        internal void CopyTo(Tween t)
        {
            t.ease = ease; t.curve = curve; t.delay = delay; t.overshoot = overshoot; t.relative = relative; t.unscaled = unscaled;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.curve = curve; return t; }
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.relative = isRelative; return t; }
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.speedBased = isSpeedBased; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetAs<T>(this T t, TweenParams p) where T : Tween { p.CopyTo(t); return t; }
        public static T From<T>(this T t, bool isRelative) where T : Tweener { t.SetFrom(isRelative); return t; }
    }

    public static class ShortcutExtensions
    {
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform t, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3, Vector3, VectorOptions>(t, () => t.position, v => t.position = v, endValue, duration);
        public static TweenerCore<float, float, FloatOptions> DOMoveY(this Transform t, float endValue, float duration) =>
            new TweenerCore<float, float, FloatOptions>(t, () => t.position.y, y =>
            {
                Vector3 p = t.position;
                p.y = y;
                t.position = p;
            }, endValue, duration);
        /// <summary>
        /// In this stub, DORotate tweens localRotation by straight interpolation of Euler angles,
        /// so 350 to 10 degrees swings back through 180. DOTween's DORotate tweens the world
        /// rotation instead, by the shortest way in its default mode.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DORotate(this Transform t, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3, Vector3, VectorOptions>(t, () => t.localRotation.eulerAngles, v => t.localRotation = Quaternion.Euler(v), endValue, duration);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform t, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3, Vector3, VectorOptions>(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform t, Vector2 endValue, float duration) =>
            new TweenerCore<Vector2, Vector2, VectorOptions>(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration);
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup t, float endValue, float duration) =>
            new TweenerCore<float, float, FloatOptions>(t, () => t.alpha, a => t.alpha = a, endValue, duration);
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this TMPro.TMP_Text t, Color endValue, float duration) =>
            new TweenerCore<Color, Color, ColorOptions>(t, () => t.color, c => t.color = c, endValue, duration);
    }
}
