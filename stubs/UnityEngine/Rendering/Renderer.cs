// Stand-in for UnityEngine.Renderer and SpriteRenderer (Unity engine): what is drawn and how
// (material, sorting, colour, sprite); nothing draws here, the values are kept for the code.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material shared = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };
        // The id of the renderer that made its own copy of the material (a clone makes another).
        private int instancedFor;
        private MaterialPropertyBlock block;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public Material sharedMaterial { get { return shared; } set { shared = value; instancedFor = 0; } }

        /// <summary>This renderer's own copy of its material, made on first use, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (shared != null && instancedFor != GetInstanceID())
                {
                    shared = new Material(shared) { name = shared.name + " (Instance)" };
                    instancedFor = GetInstanceID();
                }
                return shared;
            }
            set { sharedMaterial = value; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { block = properties == null ? null : properties.Copy(); }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.Clear();
            block?.CopyTo(dest);
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        /// <summary>The sprite's box in the world at 100 pixels a unit (Unity's default import),
        /// scaled by the transform; rotation is not applied.</summary>
        public Bounds bounds
        {
            get
            {
                if (sprite == null) return new Bounds(transform.position, Vector3.zero);
                Vector3 s = transform.lossyScale;
                var size = new Vector3(sprite.rect.width / 100f * Mathf.Abs(s.x), sprite.rect.height / 100f * Mathf.Abs(s.y), 0f);
                Vector2 shift = new Vector2(0.5f - sprite.pivot.x, 0.5f - sprite.pivot.y);
                return new Bounds(transform.position + new Vector3(shift.x * size.x, shift.y * size.y, 0f), size);
            }
        }
    }
}
