// Stand-in for UnityEngine.UI.Text (uGUI): holds its string and font settings; its preferred size is estimated from the string.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        string m_Text = "";
        Font m_Font;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        /// <summary>Arial unless set, as for a Text made in the editor.</summary>
        public Font font
        {
            get { return m_Font ?? (m_Font = Resources.GetBuiltinResource<Font>("Arial.ttf")); }
            set { m_Font = value; }
        }

        public int fontSize { get; set; } = 14;

        public bool resizeTextForBestFit { get; set; }

        public HorizontalWrapMode horizontalOverflow { get; set; } = HorizontalWrapMode.Wrap;

        public VerticalWrapMode verticalOverflow { get; set; } = VerticalWrapMode.Truncate;

        // Plain estimate: a glyph is half the font size wide and a line one font size high.
        internal float PreferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in m_Text.Split('\n'))
                {
                    longest = Mathf.Max(longest, line.Length);
                }
                return longest * fontSize * 0.5f;
            }
        }

        internal float PreferredHeight
        {
            get
            {
                float width = rectTransform.rect.width;
                int lines = 0;
                foreach (string line in m_Text.Split('\n'))
                {
                    float lineWidth = line.Length * fontSize * 0.5f;
                    lines += horizontalOverflow == HorizontalWrapMode.Wrap && width > 0f ? Mathf.Max(1, Mathf.CeilToInt(lineWidth / width)) : 1;
                }
                return lines * fontSize;
            }
        }
    }
}
