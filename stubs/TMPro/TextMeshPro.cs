// Stand-in for the TextMesh Pro package (TMPro namespace, not rebuilt): TMP_Text holds text, color (from Graphic)
// and alignment; TextMeshPro, the world-space text, adds sortingOrder. Nothing is drawn.
using UnityEngine;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Left = 513,
        Center = 514
    }

    public abstract class TMP_Text : UnityEngine.UI.Graphic
    {
        [SerializeField]
        protected string m_text = string.Empty;

        [SerializeField]
        protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public TextAlignmentOptions alignment
        {
            get { return m_textAlignment; }
            set { m_textAlignment = value; }
        }
    }

    public class TextMeshPro : TMP_Text
    {
        [SerializeField]
        private int m_sortingOrder;

        public int sortingOrder
        {
            get { return m_sortingOrder; }
            set { m_sortingOrder = value; }
        }
    }
}
