// Stand-in for TextMeshPro's TMPro.TMP_Text / TextMeshProUGUI (text, colour, font, style and a plain fixed-advance layout).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    /// <summary>
    /// Imitates TextMeshPro's text component with fields only: nothing is drawn, and sizes come
    /// from a fixed per-character advance rather than from font glyph metrics.
    /// </summary>
    public enum FontStyles { Normal = 0, Bold = 1 }

    public class TMP_FontAsset : ScriptableObject { }

    public struct TMP_LineInfo
    {
        public int firstCharacterIndex;
        public int characterCount;
    }

    public class TMP_TextInfo
    {
        public int lineCount;
        public TMP_LineInfo[] lineInfo = new TMP_LineInfo[0];
    }

    public class TMP_Text : MonoBehaviour
    {
        [SerializeField] private string m_text = "";
        [SerializeField] private Color m_color = Color.white;
        [SerializeField] private TMP_FontAsset m_font;
        [SerializeField] private float m_fontSize = 36;
        [SerializeField] private FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] private bool m_enableAutoSizing;
        [SerializeField] private bool m_extraPadding;
        [NonSerialized] private TMP_TextInfo m_textInfo = new TMP_TextInfo();

        public string text { get => m_text; set => m_text = value ?? ""; }
        public Color color { get => m_color; set => m_color = value; }
        public TMP_FontAsset font { get => m_font; set => m_font = value; }
        public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
        public bool enableAutoSizing { get => m_enableAutoSizing; set => m_enableAutoSizing = value; }
        public bool extraPadding { get => m_extraPadding; set => m_extraPadding = value; }
        public TMP_TextInfo textInfo => m_textInfo;

        public RectTransform rectTransform
        {
            get
            {
                var rt = GetComponent<RectTransform>();
                if (rt == null) rt = gameObject.AddComponent<RectTransform>();
                return rt;
            }
        }

        /// <summary>Height of the current text wrapped at the rect width.</summary>
        public float preferredHeight => GetPreferredValues(m_text).y;

        /// <summary>x: widest line without wrapping; y: height wrapped at the rect width. text is unchanged.</summary>
        public Vector2 GetPreferredValues(string value)
        {
            float width = 0;
            foreach (var line in Layout(value ?? "", 0)) width = Math.Max(width, line.width);
            // Height is line count × fontSize × 1.2, so two wrapped lines at size 36 give 86.4;
            // real TextMeshPro takes line height from the font asset.
            return new Vector2(width, Layout(value ?? "", RectWidth()).Count * m_fontSize * 1.2f);
        }

        /// <summary>Lays out the current text at once and fills textInfo.</summary>
        public void ForceMeshUpdate()
        {
            var lines = Layout(m_text, RectWidth());
            m_textInfo.lineCount = lines.Count;
            m_textInfo.lineInfo = new TMP_LineInfo[Math.Max(1, lines.Count)];
            for (int i = 0; i < lines.Count; i++)
                m_textInfo.lineInfo[i] = new TMP_LineInfo { firstCharacterIndex = lines[i].first, characterCount = lines[i].count };
        }

        private float RectWidth()
        {
            var rt = GetComponent<RectTransform>();
            return rt == null ? 0 : rt.rect.width;
        }

        private struct Line { public int first, count; public float width; }

        /// <summary>
        /// Each character advances half the font size, or the full size when IsFullWidth accepts
        /// it. Real TextMeshPro measures each glyph from the font asset, so widths and wrap points
        /// here differ from the game's.
        /// </summary>
        private float Advance(char c) => (IsFullWidth(c) ? 1f : 0.5f) * m_fontSize;

        private static bool IsFullWidth(char c) =>
            (c >= 0x1100 && c <= 0x115F) || (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3) ||
            (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFE30 && c <= 0xFE4F) || (c >= 0xFF00 && c <= 0xFF60) ||
            (c >= 0xFFE0 && c <= 0xFFE6);

        /// <summary>
        /// Fixed advance per character; '\n' ends a line (not counted in it); a character that would pass maxWidth
        /// (if > 0) starts a new line, breaking after the line's last space when it has one (the space is dropped).
        /// </summary>
        private List<Line> Layout(string s, float maxWidth)
        {
            var lines = new List<Line>();
            if (s.Length == 0) return lines;
            int first = 0;
            float width = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\n')
                {
                    lines.Add(new Line { first = first, count = i - first, width = width });
                    first = i + 1;
                    width = 0;
                    continue;
                }
                float adv = Advance(c);
                if (maxWidth > 0 && i > first && width + adv > maxWidth)
                {
                    if (c == ' ')
                    {
                        lines.Add(new Line { first = first, count = i - first, width = width });
                        first = i + 1;
                        width = 0;
                        continue;
                    }
                    int space = s.LastIndexOf(' ', i - 1, i - first);
                    int end = space > first ? space : i;
                    lines.Add(new Line { first = first, count = end - first, width = Measure(s, first, end) });
                    first = space > first ? space + 1 : i;
                    width = Measure(s, first, i);
                }
                width += adv;
            }
            lines.Add(new Line { first = first, count = s.Length - first, width = width });
            return lines;
        }

        private float Measure(string s, int from, int to)
        {
            float w = 0;
            for (int i = from; i < to; i++) w += Advance(s[i]);
            return w;
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
