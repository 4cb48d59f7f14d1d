// Stand-in for DOTween's ShortcutExtensions (DG.Tweening): tweens on Transform, RectTransform and
// Material, shakes / punches / jumps, and DOKill / DOComplete on any component (by target).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- Transform: position ----

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vec3(t, () => t.position, v => t.position = v, endValue, duration, snapping);
        }

        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, () => t.position, v => t.position = v, 0, endValue, duration, snapping); }
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, () => t.position, v => t.position = v, 1, endValue, duration, snapping); }
        public static Tweener DOMoveZ(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, () => t.position, v => t.position = v, 2, endValue, duration, snapping); }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vec3(t, () => t.localPosition, v => t.localPosition = v, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, () => t.localPosition, v => t.localPosition = v, 0, endValue, duration, snapping); }
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, () => t.localPosition, v => t.localPosition = v, 1, endValue, duration, snapping); }
        public static Tweener DOLocalMoveZ(this Transform t, float endValue, float duration, bool snapping = false) { return Axis(t, () => t.localPosition, v => t.localPosition = v, 2, endValue, duration, snapping); }

        /// <summary>Jumps numJumps times (height jumpPower) on the way to endValue; a Sequence, as in DOTween.</summary>
        public static Sequence DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            var jump = new Tweener(duration) { ease = Ease.Linear };
            Vector3 start = Vector3.zero;
            jump.startup = () => start = t.position;
            jump.apply = x =>
            {
                // Here the height follows |sin| over each jump, and a numJumps below 1 counts as
                // 1. DOTween instead runs a relative Y move with OutQuad easing, yoyoed numJumps*2
                // times, so the arc has a different shape, though it still peaks at jumpPower and
                // lands on endValue.
                Vector3 p = Vector3.LerpUnclamped(start, endValue, x) + Vector3.up * (jumpPower * Math.Abs((float)Math.Sin(Math.PI * Math.Max(1, numJumps) * x)));
                t.position = snapping ? Round(p) : p;
            };
            return DOTween.Sequence().Append(jump).SetTarget(t);
        }

        // ---- Transform: scale and rotation ----

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return Vec3(t, () => t.localScale, v => t.localScale = v, endValue, duration, false);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration) { return t.DOScale(Vector3.one * endValue, duration); }
        public static Tweener DOScaleX(this Transform t, float endValue, float duration) { return Axis(t, () => t.localScale, v => t.localScale = v, 0, endValue, duration, false); }
        public static Tweener DOScaleY(this Transform t, float endValue, float duration) { return Axis(t, () => t.localScale, v => t.localScale = v, 1, endValue, duration, false); }
        public static Tweener DOScaleZ(this Transform t, float endValue, float duration) { return Axis(t, () => t.localScale, v => t.localScale = v, 2, endValue, duration, false); }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Euler(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Euler(t, () => t.localEulerAngles, v => t.localEulerAngles = v, endValue, duration, mode);
        }

        // ---- Transform: shakes and punches (a steady oscillation, back at the start value at the end) ----

        /// <summary>Shakes localPosition; a float strength shakes x and y. randomness is not used (the shake is a fixed wave).</summary>
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return t.DOShakePosition(duration, new Vector3(strength, strength, 0), vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return Wave(t, () => t.localPosition, v => t.localPosition = snapping ? Round(v) : v, duration, x => ShakeOffset(strength, vibrato * duration, fadeOut, x));
        }

        public static Tweener DOShakeScale(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return t.DOShakeScale(duration, Vector3.one * strength, vibrato, randomness, fadeOut);
        }

        public static Tweener DOShakeScale(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return Wave(t, () => t.localScale, v => t.localScale = v, duration, x => ShakeOffset(strength, vibrato * duration, fadeOut, x));
        }

        /// <summary>Swings localScale towards start+punch and back, dying out; elasticity scales the swings past the start.</summary>
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Wave(t, () => t.localScale, v => t.localScale = v, duration, x =>
            {
                float s = (float)Math.Sin(2 * Math.PI * Math.Max(1, vibrato * duration) * x);
                if (s < 0) s *= Mathf.Clamp01(elasticity);
                return punch * (s * (1 - x));
            });
        }

        // ---- RectTransform ----

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => t.anchoredPosition, v => t.anchoredPosition = snapping ? (Vector2)Round(v) : v, endValue, duration).SetTarget(t);
        }

        public static Tweener DOAnchorPosX(this RectTransform t, float endValue, float duration, bool snapping = false) { return Axis2(t, () => t.anchoredPosition, v => t.anchoredPosition = v, 0, endValue, duration, snapping); }
        public static Tweener DOAnchorPosY(this RectTransform t, float endValue, float duration, bool snapping = false) { return Axis2(t, () => t.anchoredPosition, v => t.anchoredPosition = v, 1, endValue, duration, snapping); }

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 endValue, float duration, bool snapping = false)
        {
            return DOTween.To(() => t.sizeDelta, v => t.sizeDelta = snapping ? (Vector2)Round(v) : v, endValue, duration).SetTarget(t);
        }

        // ---- Material ----

        public static Tweener DOColor(this Material m, Color endValue, float duration)
        {
            return DOTween.To(() => m.color, c => m.color = c, endValue, duration).SetTarget(m);
        }

        public static Tweener DOFade(this Material m, float endValue, float duration)
        {
            return DOTween.To(() => m.color.a, a => { Color c = m.color; c.a = a; m.color = c; }, endValue, duration).SetTarget(m);
        }

        // ---- by target ----

        /// <summary>Kills the tweens whose target (or id) is this component; completes them first if asked.</summary>
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
        /// <summary>
        /// Jumping to the end here renders with callbacks on, so the callbacks a Sequence passes on
        /// the way also fire. DOTween's DOComplete takes a withCallbacks flag, false by default,
        /// that skips a Sequence's internal callbacks.
        /// </summary>
        public static int DOComplete(this Component target) { return DOTween.Complete(target); }

        // ---- helpers ----

        private static Tweener Vec3(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 endValue, float duration, bool snapping)
        {
            return DOTween.To(get, v => set(snapping ? Round(v) : v), endValue, duration).SetTarget(target);
        }

        /// <summary>A tween of one axis of a vector property; the other axes keep their live values.</summary>
        private static Tweener Axis(object target, Func<Vector3> get, Action<Vector3> set, int axis, float endValue, float duration, bool snapping)
        {
            return DOTween.To(() => get()[axis], x =>
            {
                Vector3 v = get();
                v[axis] = snapping ? (float)Math.Round(x) : x;
                set(v);
            }, endValue, duration).SetTarget(target);
        }

        private static Tweener Axis2(object target, Func<Vector2> get, Action<Vector2> set, int axis, float endValue, float duration, bool snapping)
        {
            return Axis(target, () => get(), v => set(v), axis, endValue, duration, snapping);
        }

        /// <summary>Euler angles; Fast takes each angle the short way round, FastBeyond360 the given angles as they are.</summary>
        private static Tweener Euler(Transform t, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 endValue, float duration, RotateMode mode)
        {
            Func<Vector3, Vector3, Vector3> fix = null;
            if (mode == RotateMode.Fast)
                fix = (a, b) => new Vector3(a.x + ShortDelta(a.x, b.x), a.y + ShortDelta(a.y, b.y), a.z + ShortDelta(a.z, b.z));
            return Tweener.Make(get, set, endValue, duration, Vector3.LerpUnclamped, (a, b) => a + b, Vector3.Distance, fix).SetTarget(t);
        }

        private static float ShortDelta(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        /// <summary>A tween that sets start + offset(x) (x the eased 0..1 position); offset(1) must be zero.</summary>
        internal static Tweener Wave(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, float duration, Func<float, Vector3> offset)
        {
            var tw = new Tweener(duration) { target = target };
            Vector3 start = Vector3.zero;
            tw.startup = () => start = get();
            tw.apply = x => { float p = Mathf.Clamp01(x); set(p >= 1 ? start : start + offset(p)); };
            return tw;
        }

        /// <summary>A wave of 'cycles' periods per axis (axes out of phase), dying out towards the end when fadeOut.</summary>
        internal static Vector3 ShakeOffset(Vector3 strength, float cycles, bool fadeOut, float x)
        {
            double w = 2 * Math.PI * Math.Max(1, cycles) * x;
            float env = fadeOut ? 1 - x : 1;
            return new Vector3(strength.x * (float)Math.Sin(w), strength.y * (float)Math.Sin(w + 2.1), strength.z * (float)Math.Sin(w + 4.2)) * env;
        }

        private static Vector3 Round(Vector3 v) { return new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)); }
    }
}
