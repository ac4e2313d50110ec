// Stand-in for TextMeshPro's text components (renderer): no glyphs are drawn; they keep text and
// style, and textInfo, textBounds, preferredWidth, auto-sizing and the mesh's character quads are
// derived from the text (rich-text tags stripped) with fixed metrics: each character half the font
// size wide, lines 1.2 times the font size high, laid out from the rect's top-left corner.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [System.Flags]
    public enum FontStyles
    {
        /// <summary>
        /// Only these three styles exist here, with TextMeshPro's values; TextMeshPro also has
        /// Italic (2) and more, such as Strikethrough and SmallCaps.
        /// </summary>
        Normal = 0, Bold = 1, Underline = 4
    }

    public struct TMP_CharacterInfo
    {
        public char character;
        public int index;
        public bool isVisible;
        public int lineNumber;
        public int vertexIndex;
        public Vector3 bottomLeft;
        public Vector3 topLeft;
        public Vector3 topRight;
        public Vector3 bottomRight;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int lineCount;
        public int pageCount;
        public TMP_CharacterInfo[] characterInfo = new TMP_CharacterInfo[8];
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        /// <summary>
        /// Tags not in this set are shown as text, as in TextMeshPro. But &lt;noparse&gt; is
        /// missing, so tags after it are still stripped, and &lt;sprite&gt; leaves no character,
        /// whereas TextMeshPro draws a sprite glyph for it.
        /// </summary>
        static readonly HashSet<string> RichTags = new HashSet<string>
        {
            "b", "i", "u", "s", "color", "size", "font", "link", "sprite", "mark", "sup", "sub", "alpha", "align",
            "cspace", "indent", "line-height", "line-indent", "margin", "nobr", "page", "pos", "rotate", "smallcaps",
            "lowercase", "uppercase", "allcaps", "space", "style", "voffset", "width", "mspace", "gradient", "material",
            "br", "strikethrough", "underline"
        };

        static Material s_DefaultFontMaterial;

        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_fontSizeMin = 18f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected Material m_sharedMaterial;
        protected Material m_fontMaterial;
        TMP_TextInfo info;
        Mesh textMesh;
        Bounds bounds;
        Rect laidOutIn;
        bool dirty = true;

        public virtual string text
        {
            get { return m_text; }
            set { if (m_text == value) return; m_text = value ?? ""; dirty = true; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; dirty = true; }
        }
        public bool enableAutoSizing { get { return m_enableAutoSizing; } set { m_enableAutoSizing = value; dirty = true; } }
        public FontStyles fontStyle { get { return m_fontStyle; } set { m_fontStyle = value; } }
        /// <summary>
        /// This is stored only and never read here, so all characters keep their quads in the mesh,
        /// whereas TextMeshPro stops rendering characters beyond this count.
        /// </summary>
        public int maxVisibleCharacters { get { return m_maxVisibleCharacters; } set { m_maxVisibleCharacters = value; } }

        public float alpha
        {
            get { return color.a; }
            set { Color c = color; c.a = value; color = c; }
        }

        public virtual Material fontSharedMaterial
        {
            get
            {
                if (m_sharedMaterial != null) return m_sharedMaterial;
                if (s_DefaultFontMaterial == null) s_DefaultFontMaterial = new Material(Shader.Find("TextMeshPro/Distance Field"));
                return s_DefaultFontMaterial;
            }
            set { m_sharedMaterial = value; m_fontMaterial = null; }
        }

        /// The instance material of this text, created from the shared one on first use.
        public virtual Material fontMaterial
        {
            get { return m_fontMaterial != null ? m_fontMaterial : (m_fontMaterial = new Material(fontSharedMaterial)); }
            set { m_fontMaterial = value; }
        }

        public override Material material { get { return fontSharedMaterial; } set { fontSharedMaterial = value; } }

        public TMP_TextInfo textInfo { get { Refresh(); return info; } }
        public Bounds textBounds { get { Refresh(); return bounds; } }
        public Mesh mesh { get { Refresh(); return textMesh; } }
        public float preferredWidth { get { return TextMetrics.PreferredWidth(Parse(out _), m_fontSize); } }

        /// <summary>
        /// Both arguments are ignored and the layout is always rebuilt, even on an inactive object;
        /// TextMeshPro skips inactive objects unless ignoreActiveState is true.
        /// </summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            dirty = true;
            Refresh();
        }

        /// The text as displayed: rich-text tags removed.
        public string GetParsedText() { return Parse(out _); }

        float WrapWidth()
        {
            RectTransform rt = rectTransform;
            float width = rt != null ? rt.rect.width : 0f;
            return m_enableWordWrapping && width > 0f ? width : float.PositiveInfinity;
        }

        /// The displayed characters and, for each, the index of its source character.
        string Parse(out List<int> sourceIndex)
        {
            sourceIndex = new List<int>();
            var sb = new StringBuilder();
            string s = m_text ?? "";
            for (int i = 0; i < s.Length; i++)
            {
                if (m_isRichText && s[i] == '<')
                {
                    int close = s.IndexOf('>', i + 1);
                    if (close > i)
                    {
                        string tag = s.Substring(i + 1, close - i - 1).Trim();
                        string name = tag.TrimStart('/');
                        int cut = name.IndexOfAny(new[] { '=', ' ' });
                        if (cut >= 0) name = name.Substring(0, cut);
                        if (RichTags.Contains(name.ToLowerInvariant()) || (tag.StartsWith("#") && tag.Length > 1))
                        {
                            if (name.ToLowerInvariant() == "br") { sb.Append('\n'); sourceIndex.Add(i); }
                            i = close;
                            continue;
                        }
                    }
                }
                sb.Append(s[i]);
                sourceIndex.Add(i);
            }
            return sb.ToString();
        }

        void Refresh()
        {
            RectTransform rt = rectTransform;
            Rect area = rt != null ? rt.rect : new Rect(0f, 0f, 0f, 0f);
            if (!dirty && info != null && area == laidOutIn) return;
            dirty = false;
            laidOutIn = area;
            if (info == null) info = new TMP_TextInfo();
            string shown = Parse(out List<int> source);
            float wrap = WrapWidth();

            if (m_enableAutoSizing)
                m_fontSize = area.height > 0f && !float.IsInfinity(wrap)
                    ? TextMetrics.BestFit(shown, m_fontSizeMin, m_fontSizeMax, wrap, area.height, 0.1f)
                    : m_fontSizeMax;
            float size = m_fontSize;
            float advance = TextMetrics.Advance * size, lineHeight = TextMetrics.LineHeight * size;

            List<TextMetrics.Line> lines = TextMetrics.Wrap(shown, size, wrap);
            int capacity = Mathf.Max(8, Mathf.Max(shown.Length, (m_text ?? "").Length));
            if (info.characterInfo.Length < capacity) info.characterInfo = new TMP_CharacterInfo[capacity];
            else System.Array.Clear(info.characterInfo, 0, info.characterInfo.Length);

            var lineOf = new int[shown.Length];
            for (int l = 0; l < lines.Count; l++)
                for (int k = 0; k < lines[l].length; k++) lineOf[lines[l].start + k] = l;
            for (int k = 0; k < shown.Length; k++)
                if (shown[k] == '\n' || shown[k] == ' ')
                {
                    int l = 0;
                    while (l + 1 < lines.Count && lines[l + 1].start <= k) l++;
                    lineOf[k] = l;
                }

            bool any = false;
            Vector3 min = Vector3.zero, max = Vector3.zero;
            var vertices = new Vector3[info.characterInfo.Length * 4];
            for (int k = 0; k < shown.Length; k++)
            {
                int l = lineOf[k];
                float baseline = area.yMax - TextMetrics.Ascender * size - l * lineHeight;
                float x = area.xMin + (k - lines[l].start) * advance;
                char ch = shown[k];
                bool visible = !char.IsWhiteSpace(ch);
                float top = baseline + TextMetrics.Ascender * size, bottom = baseline + TextMetrics.Descender * size;
                var ci = new TMP_CharacterInfo
                {
                    character = ch, index = source[k], isVisible = visible, lineNumber = l, vertexIndex = k * 4,
                    bottomLeft = new Vector3(x, bottom, 0f), topLeft = new Vector3(x, top, 0f),
                    topRight = new Vector3(x + advance, top, 0f), bottomRight = new Vector3(x + advance, bottom, 0f)
                };
                info.characterInfo[k] = ci;
                vertices[k * 4] = ci.bottomLeft;
                vertices[k * 4 + 1] = ci.topLeft;
                vertices[k * 4 + 2] = ci.topRight;
                vertices[k * 4 + 3] = ci.bottomRight;
                if (!visible) continue;
                if (!any) { min = ci.bottomLeft; max = ci.topRight; any = true; }
                else { min = Vector3.Min(min, ci.bottomLeft); max = Vector3.Max(max, ci.topRight); }
            }

            info.characterCount = shown.Length;
            info.lineCount = shown.Length == 0 ? 0 : lines.Count;
            info.pageCount = shown.Length == 0 ? 0 : 1;
            bounds = new Bounds();
            if (any) bounds.SetMinMax(min, max);
            if (textMesh == null) textMesh = new Mesh();
            // The mesh gets only vertex positions, four per slot of characterInfo, with unused
            // slots left at the origin; TextMeshPro's text mesh also has triangles, UVs and
            // colours.
            textMesh.vertices = vertices;
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [SerializeField] protected TMP_Text m_TextComponent;
        [SerializeField] protected string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? "";
                // Setting text only copies it into the text component; TextMeshPro's input field
                // also raises onValueChanged, which does not exist here.
                if (m_TextComponent != null) m_TextComponent.text = m_Text;
            }
        }
    }
}
