// Stand-in for UnityEngine.UI.ContentSizeFitter (Unity UI): each frame (LayoutRebuilder) it sizes its
// rect to the preferred size of the layout group on the same object (MinSize is taken as preferred).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }

        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }

        protected override void OnEnable() { base.OnEnable(); LayoutRebuilder.Add(this); }
        protected override void OnDisable() { LayoutRebuilder.Remove(this); base.OnDisable(); }

        internal void Fit()
        {
            LayoutGroup group = GetComponent<LayoutGroup>();
            if (group == null || !group.isActiveAndEnabled) return;
            Vector2 size = group.PreferredSize();
            var rt = (RectTransform)transform;
            if (horizontalFit != FitMode.Unconstrained && rt.rect.width != size.x) rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
            if (verticalFit != FitMode.Unconstrained && rt.rect.height != size.y) rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        }
    }
}
