// Stand-in for DOTween (DG.Tweening): a small tween engine that the frame loop runs with scaled time.
// Only the tweens, eases and options the game uses. A tween whose target was destroyed stops.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T value);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad, InCubic, OutCubic, InBack, OutBack, InOutBack, InBounce, OutBounce }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360 }

    public class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal int loops = 1, loop;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool relative, started, killed;
        internal Action onStart, onComplete;
        internal Func<Tween, Action<float>> setup;
        private Action<float> apply;

        internal void Stop(bool complete)
        {
            if (killed) return;
            if (complete)
            {
                Begin();
                apply(1);
                killed = true;
                onComplete?.Invoke();
            }
            killed = true;
        }

        private void Begin()
        {
            if (started) return;
            started = true;
            apply = setup(this);
            onStart?.Invoke();
        }

        internal void Update(float dt)
        {
            if (target is UnityEngine.Object o && !o) { killed = true; return; }
            if (delay > 0)
            {
                delay -= dt;
                if (delay > 0) return;
                dt = -delay;
            }
            Begin();
            elapsed += dt;
            float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            apply(Eased(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - t : t));
            if (t < 1 || killed) return;
            loop++;
            if (loops == -1 || loop < loops)
            {
                elapsed -= duration;
                return;
            }
            killed = true;
            onComplete?.Invoke();
        }

        private float Eased(float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1;
            switch (ease)
            {
                case Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1) / 2;
                case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.InBack: return c3 * t * t * t - c1 * t * t;
                case Ease.OutBack: return 1 + c3 * (t - 1) * (t - 1) * (t - 1) + c1 * (t - 1) * (t - 1);
                case Ease.InOutBack:
                    const float c2 = c1 * 1.525f;
                    return t < 0.5f
                        ? 2 * t * 2 * t * ((c2 + 1) * 2 * t - c2) / 2
                        : ((2 * t - 2) * (2 * t - 2) * ((c2 + 1) * (t * 2 - 2) + c2) + 2) / 2;
                case Ease.InBounce: return 1 - Bounce(1 - t);
                case Ease.OutBounce: return Bounce(t);
                default: return t;
            }
        }

        private static float Bounce(float t)
        {
            const float n1 = 7.5625f, d1 = 2.75f;
            if (t < 1 / d1) return n1 * t * t;
            if (t < 2 / d1) return n1 * (t -= 1.5f / d1) * t + 0.75f;
            if (t < 2.5 / d1) return n1 * (t -= 2.25f / d1) * t + 0.9375f;
            return n1 * (t -= 2.625f / d1) * t + 0.984375f;
        }
    }

    public class Tweener : Tween { }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween, at its end if complete; a null tween is left alone.</summary>
        public static void Kill(this Tween t, bool complete = false) => t?.Stop(complete);
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>Called once a frame by the frame loop.</summary>
        public static void Update(float dt)
        {
            foreach (var t in tweens.ToList())
            {
                if (!t.killed) t.Update(dt);
            }
            tweens.RemoveAll(t => t.killed);
        }

        internal static Tweener Add<T>(object target, Func<T> get, Action<T> set, T end, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            var tween = new Tweener { target = target, duration = duration };
            tween.setup = tw =>
            {
                T start = get();
                T to = tw.relative ? add(start, end) : end;
                // Incremental loops carry on from where the last loop ended.
                return t => set(lerp(start, to, tw.loopType == LoopType.Incremental ? tw.loop + t : t));
            };
            tweens.Add(tween);
            return tween;
        }

        internal static Tweener Float(object target, Func<float> get, Action<float> set, float end, float duration) =>
            Add(target, get, set, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);

        internal static Tweener Vector(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            Add(target, get, set, end, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);

        internal static Tweener Colour(object target, Func<Color> get, Action<Color> set, Color end, float duration) =>
            Add(target, get, set, end, duration,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t),
                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));

        internal static Tweener Shake(object target, Func<Vector3> get, Action<Vector3> set, Vector3 strength, float duration)
        {
            var random = new System.Random();
            var tween = new Tweener { target = target, duration = duration, ease = Ease.Linear };
            tween.setup = tw =>
            {
                Vector3 start = get();
                return t =>
                {
                    float fade = 1 - t;
                    set(start + new Vector3(strength.x * (float)(random.NextDouble() * 2 - 1), strength.y * (float)(random.NextDouble() * 2 - 1), strength.z * (float)(random.NextDouble() * 2 - 1)) * fade);
                };
            };
            tweens.Add(tween);
            return tween;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Float(null, () => getter(), v => setter(v), endValue, duration);

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration) =>
            Float(null, () => getter().a, a => { var c = getter(); c.a = a; setter(c); }, endValue, duration);

        public static int Kill(object target, bool complete = false)
        {
            var hit = tweens.Where(t => !t.killed && Equals(t.target, target)).ToList();
            foreach (var t in hit) t.Kill(complete);
            return hit.Count;
        }

        public static int KillAll(bool complete = false)
        {
            int count = tweens.Count;
            foreach (var t in tweens.ToList()) t.Kill(complete);
            tweens.Clear();
            return count;
        }

        /// <summary>
        /// Does nothing here, and the tween list just grows as needed; in DOTween it presizes the
        /// tween pools.
        /// </summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity) { }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// This runs on scaled time because the frame loop passes Time.deltaTime to DOTween.Update.
        /// DOTween's DelayedCall ignores the time scale by default.
        /// </summary>
        public static Tween DelayedCall(float delay, Action callback) =>
            DOTween.Float(null, () => 0, v => { }, 1, 0).SetDelay(delay).OnComplete(callback);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
        public static T OnStart<T>(this T t, Action action) where T : Tween { t.onStart = action; return t; }
        public static T OnComplete<T>(this T t, Action action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform t, Vector3 end, float duration) =>
            DOTween.Vector(t, () => t.localScale, v => t.localScale = v, end, duration);

        /// <summary>
        /// snapping is ignored here, as it is in DOAnchorPos and DOAnchorPosY below; DOTween rounds
        /// the values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOLocalMoveY(this Transform t, float end, float duration, bool snapping = false) =>
            DOTween.Float(t, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), end, duration);

        /// <summary>
        /// RotateMode is ignored and each Euler angle is lerped on its own, so 350 to 10 degrees
        /// sweeps back through 180. DOTween's Fast mode takes the short way.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.Vector(t, () => t.localEulerAngles, v => t.localEulerAngles = v, end, duration);

        /// <summary>
        /// vibrato and randomness are ignored. Each frame jumps to a new random offset, up to
        /// strength on x and y, scaled by 1 - t so the last frame lands on the start. DOTween uses
        /// vibrato for the number of shakes.
        /// </summary>
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90) =>
            DOTween.Shake(t, () => t.localPosition, v => t.localPosition = v, new Vector3(strength, strength, 0), duration);

        /// <summary>
        /// fadeOut is ignored too, so the shake always fades back to the start; with fadeOut false
        /// DOTween keeps full strength to the end.
        /// </summary>
        public static Tweener DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            DOTween.Shake(t, () => t.localEulerAngles, v => t.localEulerAngles = v, strength, duration);

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 end, float duration, bool snapping = false) =>
            DOTween.Vector(t, () => t.anchoredPosition, v => t.anchoredPosition = v, end, duration);

        public static Tweener DOAnchorPosY(this RectTransform t, float end, float duration, bool snapping = false) =>
            DOTween.Float(t, () => t.anchoredPosition.y, y => t.anchoredPosition = new Vector2(t.anchoredPosition.x, y), end, duration);

        public static Tweener DOFade(this Image image, float end, float duration) =>
            DOTween.Float(image, () => image.color.a, a => image.color = new Color(image.color.r, image.color.g, image.color.b, a), end, duration);

        public static Tweener DOFade(this CanvasGroup group, float end, float duration) =>
            DOTween.Float(group, () => group.alpha, a => group.alpha = a, end, duration);

        public static Tweener DOColor(this SpriteRenderer renderer, Color end, float duration) =>
            DOTween.Colour(renderer, () => renderer.color, c => renderer.color = c, end, duration);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
