// Stand-in for UnityEngine.MaterialPropertyBlock (Unity engine): per-renderer shader values by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetColor(string name, Color value) { values[name] = value; }
        public void SetFloat(string name, float value) { values[name] = value; }
        public Color GetColor(string name) { return values.TryGetValue(name, out object v) && v is Color c ? c : new Color(0f, 0f, 0f, 0f); }
        public float GetFloat(string name) { return values.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void Clear() { values.Clear(); }

        internal MaterialPropertyBlock Copy() { var b = new MaterialPropertyBlock(); CopyTo(b); return b; }
        internal void CopyTo(MaterialPropertyBlock dest) { foreach (var pair in values) dest.values[pair.Key] = pair.Value; }
    }
}
