// Stand-in for DG.Tweening.Tween / Tweener (DOTween): a tween's settings, its clock and the callbacks
// it fires as the frame loop (TweenManager) or its Sequence moves it along.
using System;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal const double Eps = 1e-5;

        public object id;
        public object target;
        public float timeScale = 1f;
        public TweenCallback onStart, onUpdate, onStepComplete, onComplete, onKill;

        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease;
        internal bool autoKill = true, independentUpdate, isRelative, isSpeedBased;
        internal Sequence parent;

        internal bool active = true, playing = true, started, complete, rendered;
        internal double elapsed;          // seconds since the start, delay included
        internal int firedLoops;          // loops whose OnStepComplete has fired

        internal Tween(float duration, Ease ease)
        {
            this.duration = duration;
            this.ease = ease;
        }

        /// <summary>Time position, loops included, delay excluded.</summary>
        public float fullPosition
        {
            get { return (float)Math.Max(0, elapsed - delay); }
            set { Render(delay + Math.Max(0, value), true); }
        }

        /// <summary>One loop, or all loops (infinite loops answer PositiveInfinity).</summary>
        internal double LoopsDuration { get { return loops < 0 ? double.PositiveInfinity : (double)duration * loops; } }

        /// <summary>The length this tween takes inside a Sequence (infinite loops count once).</summary>
        internal double LengthInSequence { get { return delay + (double)duration * Math.Max(1, loops); } }

        /// <summary>Called once, when the delay has passed: capture start values.</summary>
        internal virtual void Startup() { }

        /// <summary>Shows the tween at a point of one loop (frac 0..1 of loop loopIndex).</summary>
        internal abstract void Apply(int loopIndex, float frac, bool callbacks);

        /// <summary>Sets the clock back to the start, before a Restart.</summary>
        internal virtual void Rewind()
        {
            elapsed = 0;
            complete = false;
            firedLoops = 0;
            rendered = false;
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Stubs.Engine.ReportException(e); }
        }

        /// <summary>Moves the clock to 'to' (seconds since the start, delay included) and fires what it passes.</summary>
        internal void Render(double to, bool callbacks)
        {
            if (!active) return;
            to = Math.Max(0, Math.Min(to, delay + LoopsDuration));
            if (rendered && to == elapsed) return;
            elapsed = to;
            if (!started)
            {
                if (to + Eps < delay) return;
                started = true;
                Startup();
                if (callbacks) Fire(onStart);
                if (!active) return;
            }

            double pos = Math.Max(0, elapsed - delay);
            int count = loops < 0 ? int.MaxValue : loops;
            bool done;
            int doneLoops, loopIndex;
            float frac;
            if (duration <= 0)
            {
                done = true; doneLoops = loops < 0 ? 1 : count; loopIndex = Math.Max(0, doneLoops - 1); frac = 1;
            }
            else
            {
                int c = (int)Math.Min(int.MaxValue - 1, Math.Floor((pos + Eps) / duration));
                if (loops >= 0 && c >= count) { done = true; doneLoops = count; loopIndex = count - 1; frac = 1; }
                else { done = false; doneLoops = c; loopIndex = c; frac = (float)Math.Min(1, Math.Max(0, (pos - (double)c * duration) / duration)); }
            }

            rendered = true;
            try { Apply(loopIndex, frac, callbacks); }
            catch (Exception e) { Stubs.Engine.ReportException(e); DoKill(); return; }
            if (!active) return;
            if (callbacks) Fire(onUpdate);
            if (doneLoops < firedLoops) firedLoops = doneLoops;
            while (firedLoops < doneLoops && active)
            {
                firedLoops++;
                if (callbacks) Fire(onStepComplete);
            }
            if (!active) return;
            if (!done) { complete = false; return; }
            if (complete) return;
            complete = true;
            if (callbacks) Fire(onComplete);
            if (active && autoKill && parent == null) DoKill();
        }

        /// <summary>Ends the tween now: no more updates, OnKill fires.</summary>
        internal void DoKill()
        {
            if (!active) return;
            active = false;
            TweenManager.Remove(this);
            Fire(onKill);
        }

        /// <summary>Jumps to the end (not for infinite loops), firing OnComplete.</summary>
        internal void DoComplete()
        {
            if (!active || loops < 0) return;
            Render(delay + LoopsDuration, true);
        }
    }

    /// <summary>A tween of one value: start captured after the delay, then eased towards the end.</summary>
    public class Tweener : Tween
    {
        internal Action startup;            // captures the start value (and fixes the end value)
        internal Action<float> apply;       // sets the value at an eased position (whole loops added when Incremental)
        internal Func<float> distance;      // start-to-end distance, after startup, for SetSpeedBased

        internal Tweener(float duration) : base(duration, Ease.OutQuad) { TweenManager.Add(this); }

        internal override void Startup()
        {
            startup?.Invoke();
            if (isSpeedBased && distance != null) duration = duration > 0 ? distance() / duration : 0;
        }

        internal override void Apply(int loopIndex, float frac, bool callbacks)
        {
            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1) frac = 1 - frac;
            float x = EaseCurve.Evaluate(ease, frac);
            if (loopType == LoopType.Incremental) x += loopIndex;
            apply?.Invoke(x);
        }

        /// <summary>A tween of a value read by getter and written by setter, with the type's own blend and sum.</summary>
        internal static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, float> dist, Func<T, T, T> fixEnd = null)
        {
            var t = new Tweener(duration);
            T start = default(T), end = endValue;
            t.startup = () =>
            {
                start = getter();
                end = t.isRelative ? add(start, endValue) : endValue;
                if (fixEnd != null) end = fixEnd(start, end);
            };
            t.apply = x => setter(lerp(start, end, x));
            t.distance = () => dist(start, end);
            return t;
        }
    }
}
