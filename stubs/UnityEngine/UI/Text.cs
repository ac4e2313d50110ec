// Stand-in for uGUI's Text, Font and LayoutUtility (engine): no glyphs are rendered; text is
// measured with fixed metrics (each character half the font size wide, lines 1.2 times the font
// size high), so preferred sizes follow the text; TextGenerator does the best fit.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("TextMeshPro")]

namespace UnityEngine
{
    public sealed class Font : Object { }

    /// The fixed text metrics of the stand-in, shared with the TextMeshPro stand-in.
    internal static class TextMetrics
    {
        public const float Advance = 0.5f;
        public const float LineHeight = 1.2f;
        public const float Ascender = 0.8f;
        public const float Descender = -0.2f;

        public struct Line { public int start, length; }

        /// Splits text into lines at line feeds and, where a word would pass maxWidth, before it
        /// (a word longer than a line is split between characters).
        public static List<Line> Wrap(string text, float fontSize, float maxWidth)
        {
            var lines = new List<Line>();
            int perLine = fontSize <= 0f || float.IsInfinity(maxWidth) ? int.MaxValue : Mathf.Max(1, Mathf.FloorToInt(maxWidth / (Advance * fontSize) + 0.0001f));
            int start = 0;
            text = text ?? "";
            while (true)
            {
                int end = text.IndexOf('\n', start);
                if (end < 0) end = text.Length;
                int s = start;
                while (end - s > perLine)
                {
                    int cut = text.LastIndexOf(' ', s + perLine, perLine + 1);
                    int len = cut > s ? cut - s : perLine;
                    lines.Add(new Line { start = s, length = len });
                    s += len;
                    while (s < end && text[s] == ' ') s++;
                }
                lines.Add(new Line { start = s, length = end - s });
                if (end >= text.Length) break;
                start = end + 1;
            }
            return lines;
        }

        public static float PreferredWidth(string text, float fontSize)
        {
            int longest = 0;
            foreach (Line l in Wrap(text, fontSize, float.PositiveInfinity)) longest = Mathf.Max(longest, l.length);
            return longest * Advance * fontSize;
        }

        public static bool Fits(string text, float fontSize, float width, float height)
        {
            return Wrap(text, fontSize, width).Count * LineHeight * fontSize <= height + 0.0001f;
        }

        /// The largest size between min and max (in steps) at which the wrapped text fits the box.
        public static float BestFit(string text, float min, float max, float width, float height, float step)
        {
            if (max < min) max = min;
            for (float size = max; size > min; size -= step)
                if (Fits(text, size, width, height)) return size;
            return min;
        }
    }
}

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float preferredWidth { get; }
        int layoutPriority { get; }
    }

    public class Text : MaskableGraphic, ILayoutElement
    {
        [SerializeField] Font m_Font;
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] bool m_BestFit;
        [SerializeField] int m_MinSize = 10;
        [SerializeField] int m_MaxSize = 40;
        [SerializeField] float m_LineSpacing = 1f;
        [SerializeField] bool m_RichText = true;
        TextGenerator generator;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int resizeTextMaxSize { get { return m_MaxSize; } set { m_MaxSize = value; } }

        public TextGenerator cachedTextGenerator { get { return generator ?? (generator = new TextGenerator()); } }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings
            {
                font = m_Font, color = color, fontSize = m_FontSize, lineSpacing = m_LineSpacing, richText = m_RichText,
                scaleFactor = canvas != null ? canvas.scaleFactor : 1f, resizeTextForBestFit = m_BestFit,
                resizeTextMinSize = m_MinSize, resizeTextMaxSize = m_MaxSize, updateBounds = false,
                generationExtents = extents, pivot = rectTransform != null ? rectTransform.pivot : new Vector2(0.5f, 0.5f)
            };
        }

        public virtual float preferredWidth { get { return TextMetrics.PreferredWidth(m_Text, m_FontSize); } }
        public virtual int layoutPriority { get { return 0; } }
    }

    public static class LayoutUtility
    {
        public static float GetPreferredWidth(RectTransform rect) { return GetLayoutProperty(rect, e => e.preferredWidth, 0f); }

        /// The value of the highest-priority enabled layout element on the object (the largest among equals).
        public static float GetLayoutProperty(RectTransform rect, System.Func<ILayoutElement, float> property, float defaultValue)
        {
            if (rect == null) return 0f;
            float value = defaultValue;
            int priority = int.MinValue;
            foreach (Component c in rect.GetComponents<Component>())
            {
                if (!(c is ILayoutElement e) || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
                float v = property(e);
                if (v < 0f) continue;
                if (e.layoutPriority > priority) { priority = e.layoutPriority; value = v; }
                else if (e.layoutPriority == priority && v > value) value = v;
            }
            return value;
        }
    }
}
