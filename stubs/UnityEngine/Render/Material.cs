// Stand-in for Unity's Material, MaterialPropertyBlock and Shader (renderer): nothing is drawn;
// property values and keywords are kept by name and by Shader.PropertyToID id and read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        static Shader() { global::Host.Resetting += () => found.Clear(); }

        // Ids stay the same for the whole run, as Unity's do.
        public static int PropertyToID(string name)
        {
            if (name == null) name = "";
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id)) { id = ids.Count + 1; ids[name] = id; }
                return id;
            }
        }

        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            // Any non-empty name yields a shader here, made on first request and kept until the
            // host resets; Unity's Shader.Find returns null when no shader has that name.
            if (!found.TryGetValue(name, out Shader shader) || !shader) found[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    // The values a material or property block holds, keyed by property id.
    internal sealed class PropertySheet
    {
        internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        internal readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();
        internal readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();
        internal readonly Dictionary<int, Texture> textures = new Dictionary<int, Texture>();

        internal void CopyFrom(PropertySheet other)
        {
            Clear();
            foreach (var p in other.floats) floats[p.Key] = p.Value;
            foreach (var p in other.colors) colors[p.Key] = p.Value;
            foreach (var p in other.vectors) vectors[p.Key] = p.Value;
            foreach (var p in other.textures) textures[p.Key] = p.Value;
        }

        internal void Clear() { floats.Clear(); colors.Clear(); vectors.Clear(); textures.Clear(); }

        internal float GetFloat(int id) { return floats.TryGetValue(id, out float v) ? v : 0f; }
        internal Color GetColor(int id) { return colors.TryGetValue(id, out Color v) ? v : default(Color); }
        internal Vector4 GetVector(int id) { return vectors.TryGetValue(id, out Vector4 v) ? v : default(Vector4); }
        internal Texture GetTexture(int id) { return textures.TryGetValue(id, out Texture v) ? v : null; }
    }

    public class Material : Object
    {
        internal readonly PropertySheet sheet = new PropertySheet();
        readonly HashSet<string> keywords = new HashSet<string>();
        // Offset and scale of each texture property, keyed by the texture's id.
        readonly Dictionary<int, Vector2> offsets = new Dictionary<int, Vector2>();
        readonly Dictionary<int, Vector2> scales = new Dictionary<int, Vector2>();
        int queue = -1;

        /// <summary>
        /// The main color and main texture are tied to the fixed names "_Color" and "_MainTex" in
        /// this stub, while Unity uses the shader's properties marked [MainColor] and [MainTexture]
        /// when it has them.
        /// </summary>
        static readonly int ColorId = Shader.PropertyToID("_Color");
        static readonly int MainTexId = Shader.PropertyToID("_MainTex");

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }

        // The main color; built-in shaders start it white.
        public Color color
        {
            get { return sheet.colors.TryGetValue(ColorId, out Color c) ? c : Color.white; }
            set { sheet.colors[ColorId] = value; }
        }

        public Texture mainTexture { get { return GetTexture(MainTexId); } set { SetTexture(MainTexId, value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset(MainTexId); } set { SetTextureOffset(MainTexId, value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale(MainTexId); } set { SetTextureScale(MainTexId, value); } }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            sheet.CopyFrom(mat.sheet);
            keywords.Clear(); foreach (string k in mat.keywords) keywords.Add(k);
            offsets.Clear(); foreach (var p in mat.offsets) offsets[p.Key] = p.Value;
            scales.Clear(); foreach (var p in mat.scales) scales[p.Key] = p.Value;
            queue = mat.queue;
        }

        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public void SetColor(int nameID, Color value) { sheet.colors[nameID] = value; }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return nameID == ColorId ? color : sheet.GetColor(nameID); }

        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { sheet.floats[nameID] = value; }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return sheet.GetFloat(nameID); }

        // Unity keeps integers as floats.
        public void SetInt(string name, int value) { SetFloat(name, value); }

        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public void SetVector(int nameID, Vector4 value) { sheet.vectors[nameID] = value; }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
        public Vector4 GetVector(int nameID) { return sheet.GetVector(nameID); }

        public void SetTexture(int nameID, Texture value) { sheet.textures[nameID] = value; }
        public Texture GetTexture(int nameID) { return sheet.GetTexture(nameID); }

        public void SetTextureOffset(string name, Vector2 value) { SetTextureOffset(Shader.PropertyToID(name), value); }
        public void SetTextureOffset(int nameID, Vector2 value) { offsets[nameID] = value; }
        public Vector2 GetTextureOffset(int nameID) { return offsets.TryGetValue(nameID, out Vector2 v) ? v : Vector2.zero; }

        public void SetTextureScale(int nameID, Vector2 value) { scales[nameID] = value; }
        public Vector2 GetTextureScale(int nameID) { return scales.TryGetValue(nameID, out Vector2 v) ? v : Vector2.one; }

        protected internal override Object CloneAsset() { return new Material(this); }
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly PropertySheet sheet = new PropertySheet();

        public void SetFloat(int nameID, float value) { sheet.floats[nameID] = value; }

        public void SetColor(int nameID, Color value) { sheet.colors[nameID] = value; }
        public Color GetColor(int nameID) { return sheet.GetColor(nameID); }

        public void SetTexture(int nameID, Texture value) { sheet.textures[nameID] = value; }
    }
}
