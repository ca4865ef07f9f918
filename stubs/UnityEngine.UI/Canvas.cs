// Stand-in for Unity's UnityEngine.Canvas, UnityEngine.CanvasGroup (engine) and UnityEngine.UI.CanvasScaler (UI
// package), not rebuilt. Canvas.ForceUpdateCanvases lays out every active GridLayoutGroup now; a CanvasGroup's
// interactable and blocksRaycasts gate input to it and its children (Stubs.Pointer, Selectable); CanvasScaler
// keeps the scale mode, the reference resolution and the width/height match.

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases()
        {
            foreach (UI.LayoutGroup group in Object.FindObjectsOfType<UI.LayoutGroup>())
            {
                group.SetLayout();
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;

        // True when no enabled CanvasGroup on t or above it turns the flag off.
        internal static bool Allows(Transform t, bool forClicks)
        {
            for (; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.blocksRaycasts) return false;
                    if (forClicks && !g.interactable) return false;
                }
            }
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : EventSystems.UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }

        [SerializeField]
        protected float m_MatchWidthOrHeight = 0f;

        public ScaleMode uiScaleMode { get; set; } = ScaleMode.ConstantPixelSize;

        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);

        public float matchWidthOrHeight
        {
            get { return m_MatchWidthOrHeight; }
            set { m_MatchWidthOrHeight = Mathf.Clamp01(value); }
        }
    }
}
