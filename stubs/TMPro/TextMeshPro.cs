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
        public virtual string text { get; set; } = string.Empty;

        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
    }

    public class TextMeshPro : TMP_Text
    {
        public int sortingOrder { get; set; }
    }
}
