// Stand-in for UnityEngine.Physics2D (Unity 2D physics): point queries, and each frame the trigger
// test among active, enabled colliders: OnTriggerEnter2D when a pair (one a trigger) starts to
// overlap, OnTriggerStay2D while it does, OnTriggerExit2D when it stops or one goes. Nothing moves
// bodies and there are no collision responses; colliders on one object never meet.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics2D
    {
        private static readonly List<Collider2D> colliders = new List<Collider2D>();
        // Pairs that overlap, by the colliders' instance ids (destroyed objects compare as null).
        private static Dictionary<(int, int), (Collider2D a, Collider2D b)> touching = new Dictionary<(int, int), (Collider2D, Collider2D)>();

        static Physics2D()
        {
            Stubs.Engine.Updating += Step;
            Stubs.Engine.Resetting += () => { colliders.Clear(); touching.Clear(); };
        }

        internal static void Register(Collider2D c) { colliders.Add(c); }

        private static IEnumerable<Collider2D> Live() { return colliders.Where(c => !c.destroyed && c.isActiveAndEnabled); }

        /// <summary>The collider at the point; of several, the one with the lowest z, as in Unity.</summary>
        public static Collider2D OverlapPoint(Vector2 point)
        {
            Collider2D best = null;
            foreach (Collider2D c in Live())
                if (c.OverlapPoint(point) && (best == null || c.transform.position.z < best.transform.position.z)) best = c;
            return best;
        }

        private static (int, int) Key(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x, y) : (y, x);
        }

        private static void Step()
        {
            colliders.RemoveAll(c => c.destroyed);
            Collider2D[] live = Live().ToArray();
            Collider2D.Shape[] shapes = live.Select(c => c.WorldShape()).ToArray();
            var now = new Dictionary<(int, int), (Collider2D, Collider2D)>();
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject) continue;
                    if (Overlap(shapes[i], shapes[j])) now[Key(a, b)] = (a, b);
                }

            var entered = now.Where(p => !touching.ContainsKey(p.Key)).Select(p => p.Value).ToList();
            var stayed = now.Where(p => touching.ContainsKey(p.Key)).Select(p => p.Value).ToList();
            var exited = touching.Where(p => !now.ContainsKey(p.Key)).Select(p => p.Value).ToList();
            touching = now;
            foreach (var (a, b) in entered) SendBoth(a, b, "OnTriggerEnter2D");
            foreach (var (a, b) in stayed) SendBoth(a, b, "OnTriggerStay2D");
            foreach (var (a, b) in exited) SendBoth(a, b, "OnTriggerExit2D");
        }

        /// <summary>Ends every pair the collider is in (it is being disabled or destroyed).</summary>
        internal static void Separate(Collider2D c)
        {
            var gone = touching.Where(p => ReferenceEquals(p.Value.a, c) || ReferenceEquals(p.Value.b, c)).ToList();
            foreach (var p in gone) touching.Remove(p.Key);
            foreach (var p in gone) SendBoth(p.Value.a, p.Value.b, "OnTriggerExit2D");
        }

        private static void SendBoth(Collider2D a, Collider2D b, string message)
        {
            Send(a, b, message);
            Send(b, a, message);
        }

        // To every MonoBehaviour of the collider's object, enabled or not (as Unity does), while
        // the object is in the scene and active.
        private static void Send(Collider2D self, Collider2D other, string message)
        {
            GameObject go = self.gameObject;
            if (go == null || go.destroyed || !go.activeInHierarchy) return;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                if (!mb.destroyed) Stubs.Engine.CallMessage(mb, message, new object[] { other });
        }

        // ---- shape tests ----

        internal static bool Contains(Collider2D.Shape s, Vector2 p)
        {
            if (s.corners == null) return (p - s.center).sqrMagnitude <= s.radius * s.radius;
            return Separation(s.corners, new[] { p }) <= 0f;
        }

        private static bool Overlap(Collider2D.Shape s, Collider2D.Shape t)
        {
            if (s.corners == null && t.corners == null)
                return (s.center - t.center).sqrMagnitude <= (s.radius + t.radius) * (s.radius + t.radius);
            if (s.corners == null) return CircleMeetsPolygon(s, t.corners);
            if (t.corners == null) return CircleMeetsPolygon(t, s.corners);
            return Separation(s.corners, t.corners) <= 0f && Separation(t.corners, s.corners) <= 0f;
        }

        // The largest gap between the two point sets along the edge normals of the convex polygon
        // poly (separating axes); not above zero means no edge of poly separates them.
        private static float Separation(Vector2[] poly, Vector2[] other)
        {
            float gap = float.NegativeInfinity;
            for (int i = 0; i < poly.Length; i++)
            {
                Vector2 e = poly[(i + 1) % poly.Length] - poly[i];
                Vector2 n = new Vector2(-e.y, e.x);
                if (n.sqrMagnitude == 0f) continue;
                n = n.normalized;
                float minA = float.PositiveInfinity, maxA = float.NegativeInfinity, minB = float.PositiveInfinity, maxB = float.NegativeInfinity;
                foreach (Vector2 v in poly) { float d = Vector2.Dot(v, n); minA = Math.Min(minA, d); maxA = Math.Max(maxA, d); }
                foreach (Vector2 v in other) { float d = Vector2.Dot(v, n); minB = Math.Min(minB, d); maxB = Math.Max(maxB, d); }
                gap = Math.Max(gap, Math.Max(minB - maxA, minA - maxB));
            }
            return gap == float.NegativeInfinity ? 0f : gap;
        }

        private static bool CircleMeetsPolygon(Collider2D.Shape circle, Vector2[] poly)
        {
            if (Separation(poly, new[] { circle.center }) <= 0f) return true;
            for (int i = 0; i < poly.Length; i++)
            {
                Vector2 a = poly[i], ab = poly[(i + 1) % poly.Length] - a;
                float t = ab.sqrMagnitude == 0f ? 0f : Mathf.Clamp01(Vector2.Dot(circle.center - a, ab) / ab.sqrMagnitude);
                if ((a + ab * t - circle.center).sqrMagnitude <= circle.radius * circle.radius) return true;
            }
            return false;
        }
    }
}
