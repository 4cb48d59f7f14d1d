// Stand-in for UnityEngine.Gradient (Unity engine): the colour keys the game's code sets.
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
        // A new gradient is white from 0 to 1, as in Unity.
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };

        // The getter hands back a copy and the setter sorts by time, as Unity keeps them.
        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set
            {
                var keys = value == null ? new GradientColorKey[0] : (GradientColorKey[])value.Clone();
                Array.Sort(keys, (p, q) => p.time.CompareTo(q.time));
                m_ColorKeys = keys;
            }
        }
    }
}
