// Stand-in for Unity's 2D SpriteShape (package com.unity.2d.spriteshape and the engine's
// SpriteShapeRenderer): a controller holding a spline of control points; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.U2D
{
    public enum ShapeTangentMode { Linear = 0, Continuous = 1, Broken = 2 }

    public class SpriteShapeController : MonoBehaviour
    {
        private Spline m_Spline = Spline.Square();

        public Spline spline { get { return m_Spline; } }
    }

    /// <summary>The control points of a shape: position, tangents, tangent mode and height each.
    /// A point may not lie on a neighbour: such a position throws an ArgumentException.</summary>
    [Serializable]
    public class Spline
    {
        private const float MinDistance = 0.001f;

        [Serializable]
        private class Point
        {
            public Vector3 position, leftTangent, rightTangent;
            public ShapeTangentMode mode;
            public float height = 1f;
        }

        private List<Point> m_Points = new List<Point>();
        private bool m_IsOpenEnded;

        public bool isOpenEnded { get { return m_IsOpenEnded; } set { m_IsOpenEnded = value; } }

        /// <summary>The square a new controller holds (Unity's editor gives it one).</summary>
        internal static Spline Square()
        {
            var s = new Spline();
            s.InsertPointAt(0, new Vector3(-0.5f, -0.5f));
            s.InsertPointAt(1, new Vector3(-0.5f, 0.5f));
            s.InsertPointAt(2, new Vector3(0.5f, 0.5f));
            s.InsertPointAt(3, new Vector3(0.5f, -0.5f));
            return s;
        }

        public int GetPointCount() { return m_Points.Count; }
        public void Clear() { m_Points.Clear(); }

        // Tests the point against its neighbours (for an insert, the points it goes between); a
        // closed shape wraps round. self is the point being moved, or -1.
        private void CheckPosition(int self, int before, int after, Vector3 point)
        {
            int n = m_Points.Count;
            if (!m_IsOpenEnded && n > 0) { before = (before + n) % n; after = after % n; }
            foreach (int i in new[] { before, after })
                if (i >= 0 && i < n && i != self && (m_Points[i].position - point).sqrMagnitude < MinDistance * MinDistance)
                    throw new ArgumentException("Point too close to neighbor");
        }

        public void InsertPointAt(int index, Vector3 point)
        {
            if (index < 0 || index > m_Points.Count) throw new ArgumentOutOfRangeException(nameof(index));
            CheckPosition(-1, index - 1, index, point);
            m_Points.Insert(index, new Point { position = point });
        }

        public void RemovePointAt(int index) { m_Points.RemoveAt(index); }

        public void SetPosition(int index, Vector3 point)
        {
            Point p = m_Points[index];
            CheckPosition(index, index - 1, index + 1, point);
            p.position = point;
        }

        public Vector3 GetPosition(int index) { return m_Points[index].position; }
        public void SetLeftTangent(int index, Vector3 tangent) { m_Points[index].leftTangent = tangent; }
        public Vector3 GetLeftTangent(int index) { return m_Points[index].leftTangent; }
        public void SetRightTangent(int index, Vector3 tangent) { m_Points[index].rightTangent = tangent; }
        public Vector3 GetRightTangent(int index) { return m_Points[index].rightTangent; }
        public void SetTangentMode(int index, ShapeTangentMode mode) { m_Points[index].mode = mode; }
        public ShapeTangentMode GetTangentMode(int index) { return m_Points[index].mode; }
        public void SetHeight(int index, float height) { m_Points[index].height = height; }
        public float GetHeight(int index) { return m_Points[index].height; }
    }
}

namespace UnityEngine.Experimental.U2D
{
    /// <summary>Draws a SpriteShapeController's shape (in this Unity version, an experimental engine type).</summary>
    public class SpriteShapeRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }
}
