// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): dragging moves content over the viewport on the
// enabled axes; after a drag it glides (inertia) and, by movementType, is held inside (Clamped) or
// pulled back (Elastic) so it covers the viewport; a content smaller than the viewport is held at its
// pivot's side. Normalized positions read and move content against the two sizes (0 = left / bottom);
// onValueChanged fires in LateUpdate when the content moved. A content moved by code to places out
// of bounds (a snapping list) wants movementType Unrestricted, as in Unity.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// There is no IScrollHandler or scrollbar here, so a mouse wheel leaves the content in place,
    /// unlike Unity's ScrollRect.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        private RectTransform m_Content;
        private RectTransform m_Viewport;
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 m_Velocity;
        private bool m_Dragging;
        private bool m_HasPrev;
        private Rect m_PrevContent, m_PrevView;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public float elasticity { get; set; } = 0.1f;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

        public void StopMovement() { m_Velocity = Vector2.zero; }

        private RectTransform ViewRect { get { return m_Viewport ? m_Viewport : (RectTransform)transform; } }

        private bool Enabled(int axis) { return axis == 0 ? horizontal : vertical; }

        /// <summary>The content's rect in the viewport's local space.</summary>
        private Rect ContentBounds()
        {
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            RectTransform view = ViewRect;
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
            foreach (Vector3 w in corners)
            {
                Vector3 p = view.InverseTransformPoint(w);
                min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
                max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
            }
            return new Rect(min, max - min);
        }

        /// <summary>Moves the content by a delta in the viewport's local space.</summary>
        private void Move(Vector2 delta)
        {
            if (delta == Vector2.zero) return;
            RectTransform view = ViewRect;
            if (m_Content.parent == view) m_Content.anchoredPosition += delta;
            else m_Content.position += view.TransformPoint(delta) - view.TransformPoint(Vector3.zero);
        }

        /// <summary>How far the content must move, on the enabled axes, to be back in bounds.</summary>
        private Vector2 Offset()
        {
            Rect c = ContentBounds(), v = ViewRect.rect;
            Vector2 offset = Vector2.zero;
            for (int a = 0; a < 2; a++)
            {
                if (!Enabled(a)) continue;
                float cMin = c.min[a], cSize = c.size[a], vMin = v.min[a], vSize = v.size[a];
                if (cSize <= vSize) offset[a] = vMin + (vSize - cSize) * m_Content.pivot[a] - cMin;
                else if (cMin > vMin) offset[a] = vMin - cMin;
                else if (cMin + cSize < vMin + vSize) offset[a] = vMin + vSize - (cMin + cSize);
            }
            return offset;
        }

        private float GetNormalized(int axis)
        {
            if (!m_Content) return 0f;
            Rect c = ContentBounds(), v = ViewRect.rect;
            float hidden = c.size[axis] - v.size[axis];
            if (hidden <= 0f) return v.min[axis] > c.min[axis] + 0.001f ? 1f : 0f;
            return (v.min[axis] - c.min[axis]) / hidden;
        }

        private void SetNormalized(float value, int axis)
        {
            if (!m_Content) return;
            Rect c = ContentBounds(), v = ViewRect.rect;
            float newMin = v.min[axis] - value * (c.size[axis] - v.size[axis]);
            Vector2 delta = Vector2.zero;
            delta[axis] = newMin - c.min[axis];
            if (Mathf.Abs(delta[axis]) < 0.001f) return;
            Move(delta);
            m_Velocity[axis] = 0f;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !m_Content) return;
            m_Velocity = Vector2.zero;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || !m_Content) return;
            Vector3 scale = ViewRect.lossyScale;
            // Each drag step adds the pointer's frame delta divided by the viewport's scale; Unity
            // sets the content from its drag-start position plus the pointer's total travel.
            Vector2 delta = new Vector2(horizontal && scale.x != 0 ? eventData.delta.x / scale.x : 0f, vertical && scale.y != 0 ? eventData.delta.y / scale.y : 0f);
            Move(delta);
            if (movementType == MovementType.Clamped) Move(Offset());
            else if (movementType == MovementType.Elastic) Move(Offset() * 0.5f); // stretches past the edge by half the pull
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        protected override void OnEnable() { base.OnEnable(); m_HasPrev = false; }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        protected virtual void LateUpdate()
        {
            if (!m_Content) return;
            float dt = Time.unscaledDeltaTime;
            if (!m_Dragging && dt > 0f)
            {
                Vector2 offset = movementType == MovementType.Unrestricted ? Vector2.zero : Offset();
                Vector2 move = Vector2.zero;
                for (int a = 0; a < 2; a++)
                {
                    if (movementType == MovementType.Elastic && offset[a] != 0f)
                    {
                        // Eases back so that it is in place after about `elasticity` seconds.
                        float part = 1f - (float)Math.Exp(-4f * dt / Mathf.Max(elasticity, 0.0001f));
                        move[a] = Mathf.Abs(offset[a] * (1f - part)) < 0.1f ? offset[a] : offset[a] * part;
                        m_Velocity[a] = 0f;
                    }
                    else if (inertia && m_Velocity[a] != 0f)
                    {
                        m_Velocity[a] *= Mathf.Pow(decelerationRate, dt);
                        if (Mathf.Abs(m_Velocity[a]) < 1f) m_Velocity[a] = 0f;
                        move[a] = m_Velocity[a] * dt;
                    }
                    else m_Velocity[a] = 0f;
                }
                Move(move);
                if (movementType == MovementType.Clamped)
                {
                    Vector2 back = Offset();
                    Move(back);
                    for (int a = 0; a < 2; a++) if (back[a] != 0f) m_Velocity[a] = 0f;
                }
            }

            Rect c = ContentBounds(), v = ViewRect.rect;
            if (m_Dragging && inertia && m_HasPrev && dt > 0f)
                m_Velocity = Vector2.Lerp(m_Velocity, (c.position - m_PrevContent.position) / dt, dt * 10f);
            if (!m_HasPrev) { m_HasPrev = true; m_PrevContent = c; m_PrevView = v; return; }
            if (c != m_PrevContent || v != m_PrevView)
            {
                m_PrevContent = c;
                m_PrevView = v;
                m_OnValueChanged.Invoke(normalizedPosition);
            }
        }
    }
}
