// Stand-in for Unity's renderers (renderer): nothing is drawn; each keeps what is set on it.
// Renderer.material(s) hands out per-renderer copies of the shared materials, as Unity does.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SpriteMaskInteraction { None = 0, VisibleInsideMask = 1 }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] int m_SortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";
        // Materials this renderer made (or was handed through material/materials) for itself alone.
        readonly HashSet<Material> instances = new HashSet<Material>();
        readonly PropertySheet block = new PropertySheet();

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value ?? "Default"; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { SetFirst(value); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        // The renderer's own copy of its first material, made on first use.
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0 || m_Materials[0] == null) return null;
                m_Materials[0] = Own(m_Materials[0]);
                return m_Materials[0];
            }
            set
            {
                SetFirst(value);
                if (value != null) instances.Add(value);
            }
        }

        // Copies of the renderer's own materials; changing the array changes nothing until it is set back.
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                    if (m_Materials[i] != null) m_Materials[i] = Own(m_Materials[i]);
                return (Material[])m_Materials.Clone();
            }
            set
            {
                m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
                foreach (Material m in m_Materials) if (m != null) instances.Add(m);
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null) block.Clear(); else block.CopyFrom(properties.sheet);
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.sheet.CopyFrom(block); }

        Material Own(Material shared)
        {
            if (instances.Contains(shared)) return shared;
            var copy = new Material(shared) { name = shared.name + " (Instance)" };
            instances.Add(copy);
            return copy;
        }

        void SetFirst(Material value)
        {
            if (m_Materials.Length == 0) m_Materials = new Material[1];
            m_Materials[0] = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        static Material spritesDefault;

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] SpriteMaskInteraction m_MaskInteraction;

        static SpriteRenderer() { global::Host.Resetting += () => spritesDefault = null; }

        // A new sprite renderer draws with the default sprite material, as in Unity.
        public SpriteRenderer()
        {
            if (!spritesDefault) spritesDefault = new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };
            sharedMaterial = spritesDefault;
        }

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public SpriteMaskInteraction maskInteraction { get { return m_MaskInteraction; } set { m_MaskInteraction = value; } }
    }

    public sealed class SpriteMask : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_AlphaCutoff = 0.2f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float alphaCutoff { get { return m_AlphaCutoff; } set { m_AlphaCutoff = value; } }
    }

    public sealed class TrailRenderer : Renderer
    {
        [SerializeField] Color m_StartColor = Color.white;
        [SerializeField] Color m_EndColor = Color.white;

        public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
        public Color endColor { get { return m_EndColor; } set { m_EndColor = value; } }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }
}
