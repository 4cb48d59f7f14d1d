// Stand-ins for Unity's asset types (Unity engine): blank placeholders that carry a name and a
// size, as no renderer draws them here.
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// True for any non-empty data, with no decoding or resize; Unity decodes PNG or JPG and
        /// gives false on bad data.
        /// </summary>
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
        public byte[] EncodeToPNG() { return new byte[0]; }
        public void Apply() { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name ?? "" };
        }

        /// <summary>A blank placeholder sprite (the scene fill's stand-in for art).</summary>
        public static Sprite Blank(string name)
        {
            Sprite s = Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Never null here; Unity returns null for an unknown name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
        public void SetColor(string property, Color value) { if (property == "_Color") color = value; }
        public Color GetColor(string property) { return color; }
        public void SetFloat(string property, float value) { }
    }
}
