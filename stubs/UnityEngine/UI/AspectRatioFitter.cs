// Stand-in for UnityEngine.UI.AspectRatioFitter (Unity UI): each frame (LayoutRebuilder) it sizes its
// rect to aspectRatio (width / height) by the chosen mode.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None = 0, WidthControlsHeight = 1, HeightControlsWidth = 2, FitInParent = 3, EnvelopeParent = 4 }

        public AspectMode aspectMode { get; set; }
        public float aspectRatio { get; set; } = 1f;

        protected override void OnEnable() { base.OnEnable(); LayoutRebuilder.Add(this); }
        protected override void OnDisable() { LayoutRebuilder.Remove(this); base.OnDisable(); }

        internal void Apply()
        {
            if (aspectRatio <= 0f) return;
            var rt = (RectTransform)transform;
            switch (aspectMode)
            {
                case AspectMode.WidthControlsHeight:
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, rt.rect.width / aspectRatio);
                    break;
                case AspectMode.HeightControlsWidth:
                    rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rt.rect.height * aspectRatio);
                    break;
                case AspectMode.FitInParent:
                case AspectMode.EnvelopeParent:
                    if (!(rt.parent is RectTransform parent)) break;
                    Rect p = parent.rect;
                    float w = p.width, h = w / aspectRatio;
                    if ((aspectMode == AspectMode.FitInParent) == (h > p.height)) { h = p.height; w = h * aspectRatio; }
                    // Stretched over the parent and centred in it, with the size taken off the sizeDelta.
                    rt.anchorMin = Vector2.zero;
                    rt.anchorMax = Vector2.one;
                    rt.sizeDelta = new Vector2(w - p.width, h - p.height);
                    Vector2 c = p.center + new Vector2((rt.pivot.x - 0.5f) * w, (rt.pivot.y - 0.5f) * h);
                    rt.localPosition = new Vector3(c.x, c.y, rt.localPosition.z);
                    break;
            }
        }
    }
}
