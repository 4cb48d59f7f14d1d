// Stand-in for DG.Tweening.Sequence (DOTween): tweens and callbacks placed on a timeline of its own;
// the sequence's clock moves its children, which start (capture their start values) when reached.
using System.Collections.Generic;
using System.Linq;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public double at;
            public Tween tween;
            public TweenCallback callback;
        }

        private readonly List<Item> items = new List<Item>();
        private List<Item> sorted;
        private double lastInsert;
        private double lastLocal = -1;
        private int lastLoop = -1;

        internal Sequence() : base(0, Ease.Linear) { TweenManager.Add(this); }

        // ---- building ----

        public Sequence Append(Tween t) { return Insert(duration, t); }
        public Sequence Join(Tween t) { return Insert((float)lastInsert, t); }

        public Sequence Insert(float atPosition, Tween t)
        {
            if (!Adopt(t)) return this;
            Add(new Item { at = atPosition, tween = t });
            duration = (float)System.Math.Max(duration, atPosition + t.LengthInSequence);
            lastInsert = atPosition;
            return this;
        }

        public Sequence Prepend(Tween t)
        {
            if (!Adopt(t)) return this;
            Shift(t.LengthInSequence);
            Add(new Item { at = 0, tween = t });
            lastInsert = 0;
            return this;
        }

        public Sequence AppendInterval(float interval) { duration += interval; return this; }
        public Sequence PrependInterval(float interval) { Shift(interval); return this; }
        public Sequence AppendCallback(TweenCallback callback) { return InsertCallback(duration, callback); }
        public Sequence PrependCallback(TweenCallback callback) { return InsertCallback(0, callback); }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            Add(new Item { at = atPosition, callback = callback });
            duration = System.Math.Max(duration, atPosition);
            return this;
        }

        private bool Adopt(Tween t)
        {
            if (t == null || !t.active || t.parent != null || t == this || started) return false;
            TweenManager.Remove(t);
            t.parent = this;
            return true;
        }

        private void Add(Item item) { items.Add(item); sorted = null; }

        private void Shift(double by)
        {
            foreach (Item i in items) i.at += by;
            duration += (float)by;
            sorted = null;
        }

        // ---- playing ----

        private List<Item> Sorted { get { return sorted ?? (sorted = items.OrderBy(i => i.at).ToList()); } }

        internal override void Apply(int loopIndex, float frac, bool callbacks)
        {
            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1) frac = 1 - frac;
            double local = duration * EaseCurve.Evaluate(ease, frac);
            if (loopIndex != lastLoop)
            {
                if (lastLoop >= 0 && loopIndex > lastLoop)
                {
                    // finish the loop that was running, then start the next from the top
                    bool wasBackwards = loopType == LoopType.Yoyo && lastLoop % 2 == 1;
                    RenderChildren(wasBackwards ? 0 : duration, callbacks);
                    if (loopType != LoopType.Yoyo) RewindChildren();
                }
                else if (lastLoop >= 0) RewindChildren();
                lastLoop = loopIndex;
            }
            RenderChildren(local, callbacks);
        }

        private void RenderChildren(double local, bool callbacks)
        {
            double prev = lastLocal;
            lastLocal = local;
            bool forward = local >= prev;
            IEnumerable<Item> order = forward ? Sorted : Enumerable.Reverse(Sorted);
            foreach (Item i in order.ToList())
            {
                if (!active) return;
                if (i.tween == null)
                {
                    bool passed = forward ? prev < i.at && i.at <= local : local <= i.at && i.at < prev;
                    if (passed && callbacks) Fire(i.callback);
                }
                else
                {
                    double childTime = local - i.at;
                    if (childTime < 0 && !i.tween.started) continue;
                    i.tween.Render(childTime, callbacks);
                }
            }
        }

        private void RewindChildren()
        {
            foreach (Item i in Enumerable.Reverse(Sorted).ToList())
                if (i.tween != null && i.tween.started) { i.tween.Render(0, false); i.tween.Rewind(); }
            lastLocal = -1;
        }

        internal override void Rewind()
        {
            RewindChildren();
            lastLoop = -1;
            base.Rewind();
        }
    }
}
