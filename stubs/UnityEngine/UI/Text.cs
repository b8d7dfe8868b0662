// Stand-in for UnityEngine.UI.Text and UnityEngine.FontStyle (Unity is not available here): the text and its font
// settings as data; nothing is laid out or drawn. As in Unity, text is never null (null reads back as "").
namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3
    }
}

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] private Font m_Font;
        [SerializeField] private int m_FontSize = 14;
        [SerializeField] private FontStyle m_FontStyle = FontStyle.Normal;
        [SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        [SerializeField] private bool m_BestFit;
        [SerializeField] private int m_MinSize = 10;
        [SerializeField] private int m_MaxSize = 40;
        [SerializeField] private bool m_RichText = true;
        [SerializeField] private float m_LineSpacing = 1f;

        public virtual string text
        {
            get => m_Text ?? "";
            set
            {
                value ??= "";
                if (m_Text == value)
                    return;
                m_Text = value;
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }

        public Font font
        {
            get => m_Font;
            set
            {
                m_Font = value;
                SetAllDirty();
            }
        }

        public int fontSize
        {
            get => m_FontSize;
            set
            {
                m_FontSize = value;
                SetAllDirty();
            }
        }

        /// <summary>
        /// Unlike Unity, where changing fontStyle, alignment, the best-fit settings, rich text or
        /// line spacing marks the graphic dirty for a rebuild, these setters only store the value.
        /// </summary>
        public FontStyle fontStyle
        {
            get => m_FontStyle;
            set => m_FontStyle = value;
        }

        public TextAnchor alignment
        {
            get => m_Alignment;
            set => m_Alignment = value;
        }

        public bool resizeTextForBestFit
        {
            get => m_BestFit;
            set => m_BestFit = value;
        }

        public int resizeTextMinSize
        {
            get => m_MinSize;
            set => m_MinSize = value;
        }

        public int resizeTextMaxSize
        {
            get => m_MaxSize;
            set => m_MaxSize = value;
        }

        public bool supportRichText
        {
            get => m_RichText;
            set => m_RichText = value;
        }

        public float lineSpacing
        {
            get => m_LineSpacing;
            set => m_LineSpacing = value;
        }
    }
}
