// Stand-in for Unity's UnityEngine.UI.LayoutGroup and GridLayoutGroup (UI package, not rebuilt): the grid places
// its active children, in sibling order, in cells of cellSize with spacing between them, row by row from the
// upper left of its rect, and gives each child the cell's size. It lays out every LateUpdate and on
// Canvas.ForceUpdateCanvases.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        protected RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        protected virtual void LateUpdate()
        {
            SetLayout();
        }

        // Places the children now.
        public abstract void SetLayout();
    }

    public class GridLayoutGroup : LayoutGroup
    {
        /// <summary>
        /// Unity's Constraint enum also has FixedRowCount, which this stub lacks.
        /// </summary>
        public enum Constraint { Flexible = 0, FixedColumnCount = 1 }

        [SerializeField]
        protected int m_ConstraintCount = 2;

        public Vector2 cellSize { get; set; } = new Vector2(100, 100);

        public Vector2 spacing { get; set; }

        public Constraint constraint { get; set; } = Constraint.Flexible;

        public int constraintCount
        {
            get { return m_ConstraintCount; }
            set { m_ConstraintCount = Mathf.Max(1, value); }
        }

        /// <summary>
        /// Unlike Unity's grid, padding, childAlignment, startCorner and startAxis are not applied:
        /// cells always fill rows from the rect's upper left. Children without a RectTransform are
        /// moved too, where Unity's layout skips them.
        /// </summary>
        public override void SetLayout()
        {
            Transform t = transform;
            var children = new System.Collections.Generic.List<Transform>();
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                if (child.gameObject.activeSelf) children.Add(child);
            }
            if (children.Count == 0) return;

            Rect area = rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0);
            int columns;
            if (constraint == Constraint.FixedColumnCount)
            {
                columns = m_ConstraintCount;
            }
            else
            {
                float step = cellSize.x + spacing.x;
                columns = step > 0 ? Mathf.FloorToInt((area.width + spacing.x + 0.001f) / step) : 1;
            }
            columns = Mathf.Max(1, columns);

            for (int i = 0; i < children.Count; i++)
            {
                int column = i % columns;
                int row = i / columns;
                Transform child = children[i];
                Vector2 pivot = new Vector2(0.5f, 0.5f);
                RectTransform childRect = child as RectTransform;
                if (childRect != null)
                {
                    childRect.anchorMin = new Vector2(0f, 1f);
                    childRect.anchorMax = new Vector2(0f, 1f);
                    childRect.sizeDelta = cellSize;
                    pivot = childRect.pivot;
                }
                float x = area.xMin + column * (cellSize.x + spacing.x) + cellSize.x * pivot.x;
                float y = area.yMax - row * (cellSize.y + spacing.y) - cellSize.y * (1f - pivot.y);
                child.localPosition = new Vector3(x, y, child.localPosition.z);
            }
        }
    }
}
