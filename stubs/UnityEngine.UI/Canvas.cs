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
        [SerializeField]
        private bool m_Interactable = true;
        [SerializeField]
        private bool m_BlocksRaycasts = true;
        [SerializeField]
        private bool m_IgnoreParentGroups = false;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }

        public bool ignoreParentGroups
        {
            get { return m_IgnoreParentGroups; }
            set { m_IgnoreParentGroups = value; }
        }

        // True when no enabled CanvasGroup on t or above it (up to one that ignores its parents) turns the flag off.
        internal static bool Allows(Transform t, bool forClicks)
        {
            for (; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.blocksRaycasts) return false;
                    if (forClicks && !g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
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
        protected ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField]
        protected Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField]
        protected float m_MatchWidthOrHeight = 0f;

        public ScaleMode uiScaleMode
        {
            get { return m_UiScaleMode; }
            set { m_UiScaleMode = value; }
        }

        public Vector2 referenceResolution
        {
            get { return m_ReferenceResolution; }
            set { m_ReferenceResolution = value; }
        }

        public float matchWidthOrHeight
        {
            get { return m_MatchWidthOrHeight; }
            set { m_MatchWidthOrHeight = Mathf.Clamp01(value); }
        }
    }
}
