// Stand-in for DG.Tweening.DOTween (DOTween): the static entry points (To, Sequence, Kill, Complete...)
// and the tween manager that moves every live tween once per frame of Stubs.Engine.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>Starts the tween manager (it also starts by itself with the first tween).</summary>
        public static void Init() { TweenManager.Ensure(); }

        public static Sequence Sequence() { return new Sequence(); }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweener.Make(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b, (a, b) => System.Math.Abs(b - a));
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Tweener.Make(getter, setter, endValue, duration, (a, b, t) => (int)System.Math.Round(a + (b - a) * (double)t), (a, b) => a + b, (a, b) => System.Math.Abs(b - a));
        }

        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Tweener.Make(getter, setter, endValue, duration, Vector2.LerpUnclamped, (a, b) => a + b, Vector2.Distance);
        }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Tweener.Make(getter, setter, endValue, duration, Vector3.LerpUnclamped, (a, b) => a + b, Vector3.Distance);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Tweener.Make(getter, setter, endValue, duration, Color.LerpUnclamped, (a, b) => a + b,
                (a, b) => Mathf.Sqrt((b.r - a.r) * (b.r - a.r) + (b.g - a.g) * (b.g - a.g) + (b.b - a.b) * (b.b - a.b) + (b.a - a.a) * (b.a - a.a)));
        }

        /// <summary>Kills the tweens whose id or target is targetOrId; completes them first if asked. Answers how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            Tween[] found = TweenManager.Find(targetOrId);
            foreach (Tween t in found) t.Kill(complete);
            return found.Length;
        }

        public static int KillAll(bool complete = false)
        {
            Tween[] all = TweenManager.All();
            foreach (Tween t in all) t.Kill(complete);
            return all.Length;
        }

        public static int Complete(object targetOrId)
        {
            Tween[] found = TweenManager.Find(targetOrId).Where(t => t.loops >= 0).ToArray();
            foreach (Tween t in found) t.DoComplete();
            return found.Length;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            return TweenManager.Find(targetOrId).Any(t => !alsoCheckIfIsPlaying || t.playing);
        }

        public static int Pause(object targetOrId) { return SetPlaying(TweenManager.Find(targetOrId), false); }
        public static int Play(object targetOrId) { return SetPlaying(TweenManager.Find(targetOrId), true); }
        public static int PauseAll() { return SetPlaying(TweenManager.All(), false); }
        public static int PlayAll() { return SetPlaying(TweenManager.All(), true); }

        private static int SetPlaying(Tween[] tweens, bool playing)
        {
            int n = 0;
            foreach (Tween t in tweens)
                if (t.playing != playing) { t.playing = playing; n++; }
            return n;
        }
    }

    /// <summary>Holds the live top-level tweens and moves them on Stubs.Engine.Updating.</summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        static TweenManager()
        {
            Stubs.Engine.Updating += Update;
            Stubs.Engine.Resetting += () => tweens.Clear();
        }

        internal static void Ensure() { }
        internal static void Add(Tween t) { tweens.Add(t); }
        internal static void Remove(Tween t) { tweens.Remove(t); }

        /// <summary>Live top-level tweens with that id or target (none for null).</summary>
        internal static Tween[] Find(object targetOrId)
        {
            if (targetOrId == null) return new Tween[0];
            return tweens.Where(t => t.active && (ReferenceEquals(t.target, targetOrId) || (t.id != null && t.id.Equals(targetOrId)))).ToArray();
        }

        internal static Tween[] All() { return tweens.Where(t => t.active).ToArray(); }

        private static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !t.playing) continue;
                if (t.target is Object o && !o) { t.DoKill(); continue; }   // its object was destroyed
                // Only the tween's own timeScale scales the step in this stub; DOTween also
                // multiplies every step by its global DOTween.timeScale, which this stub does not
                // have.
                float dt = (t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * t.timeScale;
                t.Render(t.elapsed + dt, true);
            }
        }
    }
}
