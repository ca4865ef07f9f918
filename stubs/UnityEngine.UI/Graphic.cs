// Stand-in for Unity's UnityEngine.UI.Graphic and Image (UI package, not rebuilt): a Graphic keeps the colour
// the game gives it; Image is the plain UI picture. Nothing is drawn.

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : EventSystems.UIBehaviour
    {
        [SerializeField]
        protected Color m_Color = Color.white;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class Image : Graphic
    {
    }
}
