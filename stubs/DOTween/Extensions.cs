// Stand-in for DOTween (DG.Tweening) written for this project: the shortcuts and settings the game calls.
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Plugins;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = Math.Max(delay, 0);
            return t;
        }

        // the end value becomes start + end, the start being read when the tween starts
        public static T SetRelative<T>(this T t) where T : Tween
        {
            t.relative = true;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        // tweens play on their own and nothing here pauses them
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener To(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return new Tweener(target, getter, setter, endValue, duration);
        }

        // single floats travel in x
        static Vector3 X(float v)
        {
            return new Vector3(v, 0, 0);
        }

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
        {
            return To(t, () => t.position, v => t.position = v, endValue, duration);
        }

        public static Tweener DOMoveX(this Transform t, float endValue, float duration)
        {
            return To(t, () => X(t.position.x), v => { Vector3 p = t.position; p.x = v.x; t.position = p; }, X(endValue), duration);
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration)
        {
            return To(t, () => X(t.position.y), v => { Vector3 p = t.position; p.y = v.x; t.position = p; }, X(endValue), duration);
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration)
        {
            return To(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
        {
            return To(t, () => X(t.localPosition.x), v => { Vector3 p = t.localPosition; p.x = v.x; t.localPosition = p; }, X(endValue), duration);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return To(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return DOScale(t, new Vector3(endValue, endValue, endValue), duration);
        }

        // euler angles, each axis the short way round
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Tweener tw = To(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration);
            tw.options.angles = true;
            return tw;
        }

        // adds its own change each frame, so several can move one object at once
        public static Tweener DOBlendableMoveBy(this Transform t, Vector3 byValue, float duration)
        {
            Tweener tw = To(t, () => t.position, v => t.position = v, byValue, duration);
            tw.options.blendable = true;
            return tw;
        }

        public static Tweener DOBlendableLocalMoveBy(this Transform t, Vector3 byValue, float duration)
        {
            Tweener tw = To(t, () => t.localPosition, v => t.localPosition = v, byValue, duration);
            tw.options.blendable = true;
            return tw;
        }

        // Shakes the local position on x and y with a fixed pattern (randomness and snapping are
        // taken but unused: runs repeat exactly) and ends where it started.
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return DOShakePosition(t, duration, new Vector3(strength, strength, 0), vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Tweener tw = To(t, () => t.localPosition, v => t.localPosition = v, Vector3.zero, duration);
            tw.relative = true;
            tw.options.offset = VectorPlugins.Shake(strength, vibrato * duration, fadeOut);
            return tw;
        }

        // to endValue (world) with numJumps arcs jumpPower high
        public static Tweener DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Tweener tw = To(t, () => t.position, v => t.position = v, endValue, duration);
            tw.options.offset = VectorPlugins.Jump(jumpPower, numJumps);
            return tw;
        }

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration)
        {
            return To(r, () => X(r.color.a), v => { Color c = r.color; c.a = v.x; r.color = c; }, X(endValue), duration);
        }

        public static Tweener DOFade(this Image image, float endValue, float duration)
        {
            return To(image, () => X(image.color.a), v => { Color c = image.color; c.a = v.x; image.color = c; }, X(endValue), duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false)
        {
            return To(t, () => X(t.anchoredPosition.x), v => { Vector2 p = t.anchoredPosition; p.x = v.x; t.anchoredPosition = p; }, X(endValue), duration);
        }

        // kills (without completing, unless asked) the running tweens whose target this is
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }
}

namespace DG.Tweening.Plugins
{
    public static class VectorPlugins
    {
        // an euler delta wrapped per axis into [-180, 180): RotateMode.Fast
        internal static Vector3 ShortestAngles(Vector3 d)
        {
            return new Vector3(Wrap(d.x), Wrap(d.y), Wrap(d.z));
        }

        static float Wrap(float a)
        {
            a %= 360f;
            if (a >= 180f) a -= 360f;
            else if (a < -180f) a += 360f;
            return a;
        }

        // offset by linear progress: x, y, z swing at 1, 2, 3 times the shake rate; zero at both ends
        internal static Func<float, Vector3> Shake(Vector3 strength, float shakes, bool fadeOut)
        {
            if (shakes < 1) shakes = 1;
            return p =>
            {
                if (p <= 0 || p >= 1) return Vector3.zero;
                float a = 2 * Mathf.PI * shakes * p;
                float k = fadeOut ? 1 - p : 1;
                return new Vector3(strength.x * Mathf.Sin(a) * k, strength.y * Mathf.Sin(2 * a) * k, strength.z * Mathf.Sin(3 * a) * k);
            };
        }

        // offset by linear progress: one parabola jumpPower high per jump
        internal static Func<float, Vector3> Jump(float power, int jumps)
        {
            if (jumps < 1) jumps = 1;
            return p =>
            {
                float f = p * jumps;
                f -= (int)f;
                return new Vector3(0, power * 4 * f * (1 - f), 0);
            };
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions
    {
        internal bool angles;                   // euler angles: the short way per axis
        internal bool blendable;                // adds its change to the current value
        internal Func<float, Vector3> offset;   // extra offset by linear progress (shake, jump)
    }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    // Path tweens are not used by the game; the namespace exists because src imports it.
    internal static class PathCoreUnused
    {
    }
}
