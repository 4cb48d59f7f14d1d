// Stand-in for UnityEngine.Gradient (Unity engine): keys and Evaluate in Unity's blend mode.
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
        // A new gradient is white and opaque from 0 to 1, as in Unity.
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        // The getters hand back copies and the setters sort by time, as Unity keeps them.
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

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set
            {
                var keys = value == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])value.Clone();
                Array.Sort(keys, (p, q) => p.time.CompareTo(q.time));
                m_AlphaKeys = keys;
            }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        // Colour and alpha are each blended linearly between the keys around time and held
        // beyond the first and last key.
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = m_ColorKeys.Length;
            if (n > 0)
            {
                if (time <= m_ColorKeys[0].time) c = m_ColorKeys[0].color;
                else if (time >= m_ColorKeys[n - 1].time) c = m_ColorKeys[n - 1].color;
                else
                {
                    for (int i = 1; i < n; i++)
                    {
                        if (time <= m_ColorKeys[i].time)
                        {
                            GradientColorKey k0 = m_ColorKeys[i - 1], k1 = m_ColorKeys[i];
                            float span = k1.time - k0.time;
                            c = Color.LerpUnclamped(k0.color, k1.color, span > 0f ? (time - k0.time) / span : 1f);
                            break;
                        }
                    }
                }
            }

            float alpha = 1f;
            int m = m_AlphaKeys.Length;
            if (m > 0)
            {
                if (time <= m_AlphaKeys[0].time) alpha = m_AlphaKeys[0].alpha;
                else if (time >= m_AlphaKeys[m - 1].time) alpha = m_AlphaKeys[m - 1].alpha;
                else
                {
                    for (int i = 1; i < m; i++)
                    {
                        if (time <= m_AlphaKeys[i].time)
                        {
                            GradientAlphaKey k0 = m_AlphaKeys[i - 1], k1 = m_AlphaKeys[i];
                            float span = k1.time - k0.time;
                            alpha = k0.alpha + (k1.alpha - k0.alpha) * (span > 0f ? (time - k0.time) / span : 1f);
                            break;
                        }
                    }
                }
            }

            c.a = alpha;
            return c;
        }
    }
}
