// Stand-in for UnityEngine.Collider2D, BoxCollider2D and CircleCollider2D (Unity 2D physics): a
// shape in the world, from the transform's position, rotation and scale, for trigger tests.
using System;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        protected Collider2D() { Physics2D.Register(this); }

        /// <summary>The shape in world x-y: a convex polygon, or a circle when corners is null.</summary>
        internal struct Shape
        {
            public Vector2[] corners;
            public Vector2 center;
            public float radius;
        }

        internal abstract Shape WorldShape();

        public Bounds bounds
        {
            get
            {
                Shape s = WorldShape();
                Vector2 min = s.center - Vector2.one * s.radius, max = s.center + Vector2.one * s.radius;
                if (s.corners != null)
                {
                    min = max = s.corners[0];
                    foreach (Vector2 c in s.corners)
                    {
                        min = new Vector2(Math.Min(min.x, c.x), Math.Min(min.y, c.y));
                        max = new Vector2(Math.Max(max.x, c.x), Math.Max(max.y, c.y));
                    }
                }
                return new Bounds(new Vector3((min.x + max.x) / 2f, (min.y + max.y) / 2f, transform.position.z), max - min);
            }
        }

        public bool OverlapPoint(Vector2 point) { return Physics2D.Contains(WorldShape(), point); }

        // Unity sends the exit messages when a touching collider is disabled or destroyed; the
        // engine calls this then, as it does for any Behaviour.
        private void OnDisable() { Physics2D.Separate(this); }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Shape WorldShape()
        {
            Vector2 h = size * 0.5f;
            var corners = new Vector2[4];
            corners[0] = transform.TransformPoint(new Vector3(offset.x - h.x, offset.y - h.y));
            corners[1] = transform.TransformPoint(new Vector3(offset.x + h.x, offset.y - h.y));
            corners[2] = transform.TransformPoint(new Vector3(offset.x + h.x, offset.y + h.y));
            corners[3] = transform.TransformPoint(new Vector3(offset.x - h.x, offset.y + h.y));
            return new Shape { corners = corners, center = transform.TransformPoint(offset) };
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Shape WorldShape()
        {
            Vector3 s = transform.lossyScale;
            return new Shape { center = transform.TransformPoint(offset), radius = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)) };
        }
    }
}
