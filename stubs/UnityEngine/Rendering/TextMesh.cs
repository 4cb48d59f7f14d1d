// Stand-in for UnityEngine.TextMesh (Unity engine): 3D text in the world; the values are kept.
namespace UnityEngine
{
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
    }
}
