// Stand-in for the Unity engine (UnityEngine.UI): Text, a graphic showing a string.
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        [SerializeField] string m_shownText = "";
        [SerializeField] int m_size = 14;
        [SerializeField] TextAnchor m_anchor = TextAnchor.UpperLeft;

        static readonly Regex s_richTextTag = new Regex(@"</?(b|i|size|color|material|quad)(=[^>]*)?>");

        public string text
        {
            get { return m_shownText; }
            set { m_shownText = value ?? ""; }
        }

        public int fontSize
        {
            get { return m_size; }
            set { m_size = value; }
        }

        public TextAnchor alignment
        {
            get { return m_anchor; }
            set { m_anchor = value; }
        }

        // No font is rasterised: the width of the widest line is estimated, a full-width (CJK, kana, hangul,
        // full-width form) character as fontSize and any other character as half of it. Rich-text tags take
        // no room.
        public float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (string line in s_richTextTag.Replace(m_shownText, "").Split('\n'))
                {
                    float w = 0f;
                    foreach (char c in line) w += IsFullWidth(c) ? m_size : m_size * 0.5f;
                    if (w > widest) widest = w;
                }
                return widest;
            }
        }

        static bool IsFullWidth(char c)
        {
            return (c >= '\u1100' && c <= '\u115F') || (c >= '\u2E80' && c <= '\uA4CF') || (c >= '\uAC00' && c <= '\uD7A3')
                || (c >= '\uF900' && c <= '\uFAFF') || (c >= '\uFE30' && c <= '\uFE4F') || (c >= '\uFF00' && c <= '\uFF60')
                || (c >= '\uFFE0' && c <= '\uFFE6');
        }
    }
}
