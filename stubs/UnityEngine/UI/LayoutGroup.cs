// Stand-in for UnityEngine.UI.LayoutGroup / HorizontalLayoutGroup / VerticalLayoutGroup (Unity UI):
// each frame (LayoutRebuilder) the active children are placed in order from the top-left inner
// corner, padding and spacing apart. Children keep their sizes; with childControl and
// childForceExpand an axis is stretched to fill the group (childAlignment is not modelled).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }
}

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        private RectOffset m_Padding = new RectOffset();

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value ?? new RectOffset(); } }
        protected RectTransform rectTransform { get { return (RectTransform)transform; } }

        protected override void OnEnable() { base.OnEnable(); LayoutRebuilder.Add(this); }
        protected override void OnDisable() { LayoutRebuilder.Remove(this); base.OnDisable(); }

        protected List<RectTransform> LayoutChildren()
        {
            var list = new List<RectTransform>();
            foreach (Transform t in transform.children)
                if (!t.destroyed && t.gameObject.activeSelf && t is RectTransform rt) list.Add(rt);
            return list;
        }

        /// <summary>The size that holds the children with padding and spacing.</summary>
        internal abstract Vector2 PreferredSize();
        /// <summary>Sizes (where controlled) and places the children.</summary>
        internal abstract void Arrange();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; }
        public bool childForceExpandHeight { get; set; }
        public bool childControlWidth { get; set; }
        public bool childControlHeight { get; set; }

        /// <summary>0 for a horizontal group, 1 for a vertical one.</summary>
        protected abstract int MainAxis { get; }

        private bool Controls(int axis) { return axis == 0 ? childControlWidth : childControlHeight; }
        private bool Expands(int axis) { return axis == 0 ? childForceExpandWidth : childForceExpandHeight; }
        private float Padding(int axis) { return axis == 0 ? padding.horizontal : padding.vertical; }

        /// <summary>
        /// Only a nested active layout group gives a preferred size here; any other child counts
        /// with its current rect, where Unity would ask its layout elements (a Text's preferred
        /// width, say) on a controlled axis.
        /// </summary>
        private Vector2 ChildSize(RectTransform child)
        {
            Vector2 size = child.rect.size;
            LayoutGroup nested = child.GetComponent<LayoutGroup>();
            if (nested != null && nested.isActiveAndEnabled)
            {
                Vector2 pref = nested.PreferredSize();
                for (int a = 0; a < 2; a++) if (Controls(a)) size[a] = pref[a];
            }
            return size;
        }

        internal override Vector2 PreferredSize()
        {
            int main = MainAxis, cross = 1 - main;
            List<RectTransform> children = LayoutChildren();
            Vector2 result = Vector2.zero;
            foreach (RectTransform c in children)
            {
                Vector2 s = ChildSize(c);
                result[main] += s[main];
                result[cross] = Mathf.Max(result[cross], s[cross]);
            }
            if (children.Count > 1) result[main] += spacing * (children.Count - 1);
            result[main] += Padding(main);
            result[cross] += Padding(cross);
            return result;
        }

        internal override void Arrange()
        {
            int main = MainAxis, cross = 1 - main;
            List<RectTransform> children = LayoutChildren();
            if (children.Count == 0) return;
            Rect area = rectTransform.rect;
            Vector2 inner = new Vector2(area.width - padding.horizontal, area.height - padding.vertical);
            var sizes = new List<Vector2>();
            float total = spacing * (children.Count - 1);
            foreach (RectTransform c in children) { Vector2 s = ChildSize(c); sizes.Add(s); total += s[main]; }
            // Force-expand without child control leaves the children packed here, while Unity
            // still spreads them over the free space.
            float extra = Controls(main) && Expands(main) && total < inner[main] ? (inner[main] - total) / children.Count : 0f;

            float along = 0f;
            for (int i = 0; i < children.Count; i++)
            {
                RectTransform c = children[i];
                Vector2 s = sizes[i];
                s[main] += extra;
                if (Controls(cross) && Expands(cross)) s[cross] = inner[cross];
                if (Controls(0) && c.rect.width != s.x) c.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, s.x);
                if (Controls(1) && c.rect.height != s.y) c.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, s.y);

                // Offsets of the child's top-left corner from the group's inner top-left corner.
                Vector2 offset = Vector2.zero;
                offset[main] = along;
                float left = area.xMin + padding.left + offset.x;
                float top = area.yMax - padding.top - offset.y;
                var pos = new Vector3(left + s.x * c.pivot.x, top - s.y * (1f - c.pivot.y), c.localPosition.z);
                if (c.localPosition != pos) c.localPosition = pos;
                along += s[main] + spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override int MainAxis { get { return 0; } }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override int MainAxis { get { return 1; } }
    }
}
