// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions (DG.Tweening): the chained
// settings (SetEase, SetDelay, OnComplete...) and the controls (Kill, Complete, Pause, Restart...).
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (t != null && !t.started) t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { return t.SetLoops(loops, t == null ? LoopType.Restart : t.loopType); }

        /// <summary>loops -1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || t.started) return t;
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween { if (t != null) t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { if (t != null) t.target = target; return t; }
        /// <summary>true: the tween runs on unscaled time (ignores Time.timeScale).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (t != null) t.independentUpdate = isIndependentUpdate; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { if (t != null) t.autoKill = autoKillOnCompletion; return t; }
        /// <summary>The end value is added to the start value.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { if (t != null && !t.started) t.isRelative = isRelative; return t; }
        /// <summary>The duration is read as units per second.</summary>
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { if (t != null && !t.started) t.isSpeedBased = isSpeedBased; return t; }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween for good; with complete, it first jumps to its end (OnComplete fires).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.parent != null) return;
            if (complete) t.DoComplete();
            t.DoKill();
        }

        /// <summary>Jumps to the end (no effect on infinite loops).</summary>
        public static void Complete(this Tween t) { if (t != null && t.parent == null) t.DoComplete(); }

        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.playing = false; return t; }
        public static T Play<T>(this T t) where T : Tween { if (t != null) t.playing = true; return t; }

        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t == null || !t.active || t.parent != null) return;
            t.Rewind();
            t.playing = true;
            t.Render(includeDelay ? 0 : t.delay, true);
        }

        /// <summary>Sends the tween to a time position (delay skipped, loops included); it then plays only if andPlay.</summary>
        public static void Goto(this Tween t, float to, bool andPlay = false)
        {
            if (t == null || !t.active || t.parent != null) return;
            t.Render(t.delay + System.Math.Max(0, to), true);
            t.playing = andPlay;
        }

        public static bool IsActive(this Tween t) { return t != null && t.active; }
        public static bool IsPlaying(this Tween t) { return t != null && t.active && t.playing; }
        public static bool IsComplete(this Tween t) { return t != null && t.complete; }

        /// <summary>Length without delay: one loop, or all of them (infinite loops answer Infinity).</summary>
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null) return 0;
            return includeLoops ? (float)t.LoopsDuration : t.duration;
        }
    }
}
