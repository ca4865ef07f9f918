// Stand-in for Unity's UnityEngine.UI.ScrollRect (UI package, not rebuilt): dragging moves the content with the
// pointer; after a drag (or when the game sets velocity) the content keeps moving by velocity each frame and slows
// down (deceleration rate per second); an Elastic rect pulls content that left its bounds back in; onValueChanged
// is raised with normalizedPosition whenever the content moved. The viewport (this object's RectTransform when
// unset) is taken to be the content's parent, as in the engine's usual set-up.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's ScrollRect, this stub takes no scroll-wheel input (no IScrollHandler) and
    /// drives no scrollbars. It exposes elasticity, inertia and decelerationRate only as serialized
    /// fields, not as properties.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Unity's MovementType also has Clamped; this stub offers only Unrestricted and Elastic.
        /// </summary>
        public enum MovementType { Unrestricted, Elastic }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField]
        private RectTransform m_Content;
        [SerializeField]
        private RectTransform m_Viewport;
        [SerializeField]
        private bool m_Horizontal = true;
        [SerializeField]
        private bool m_Vertical = true;
        [SerializeField]
        private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField]
        private float m_Elasticity = 0.1f;
        [SerializeField]
        private bool m_Inertia = true;
        [SerializeField]
        private float m_DecelerationRate = 0.135f;
        [SerializeField]
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 m_Velocity;
        private bool m_Dragging;
        private Vector2 m_PointerStartLocalCursor;
        private Vector2 m_ContentStartPosition;
        private Vector2 m_PrevPosition;
        private Vector2 m_PrevContentSize;
        private bool m_HasPrev;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        protected RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : transform as RectTransform; }
        }

        public Vector2 normalizedPosition
        {
            get
            {
                Rect view, bounds;
                GetBounds(out view, out bounds);
                return new Vector2(Normalized(view.xMin - bounds.xMin, bounds.width - view.width, view.xMin > bounds.xMin),
                                   Normalized(view.yMin - bounds.yMin, bounds.height - view.height, view.yMin > bounds.yMin));
            }
        }

        private static float Normalized(float distance, float range, bool pastStart)
        {
            if (Mathf.Abs(range) < 0.001f) return pastStart ? 1f : 0f;
            return distance / range;
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            m_PointerStartLocalCursor = ScreenToView(eventData.position);
            m_ContentStartPosition = m_Content.localPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            Vector2 pointerDelta = ScreenToView(eventData.position) - m_PointerStartLocalCursor;
            Vector2 position = m_ContentStartPosition + pointerDelta;

            // Past the edge the content follows the pointer less and less (elastic).
            Vector2 offset = CalculateOffset(position - (Vector2)m_Content.localPosition);
            position += offset;
            if (m_MovementType == MovementType.Elastic)
            {
                Rect view, bounds;
                GetBounds(out view, out bounds);
                if (offset.x != 0) position.x -= RubberDelta(offset.x, view.width);
                if (offset.y != 0) position.y -= RubberDelta(offset.y, view.height);
            }
            SetContentPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        protected virtual void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            // Unity's ScrollRect steps with Time.unscaledDeltaTime, so it keeps scrolling when
            // timeScale is 0. This stub uses Time.deltaTime, so a zero timeScale stops inertia and
            // the elastic return through the dt > 0 checks.
            float dt = Time.deltaTime;
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero) && dt > 0)
            {
                Vector2 position = m_Content.localPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    if (m_MovementType == MovementType.Elastic && offset[axis] != 0)
                    {
                        float speed = m_Velocity[axis];
                        position[axis] = SmoothDamp(position[axis], position[axis] + offset[axis], ref speed, m_Elasticity, dt);
                        if (Mathf.Abs(speed) < 1) speed = 0;
                        m_Velocity[axis] = speed;
                    }
                    else if (m_Inertia)
                    {
                        m_Velocity[axis] *= Mathf.Pow(m_DecelerationRate, dt);
                        if (Mathf.Abs(m_Velocity[axis]) < 1) m_Velocity[axis] = 0;
                        position[axis] += m_Velocity[axis] * dt;
                    }
                    else
                    {
                        m_Velocity[axis] = 0;
                    }
                }
                SetContentPosition(position);
            }

            if (m_Dragging && m_Inertia && dt > 0 && m_HasPrev)
            {
                Vector2 newVelocity = ((Vector2)m_Content.localPosition - m_PrevPosition) / dt;
                m_Velocity = Vector2.Lerp(m_Velocity, newVelocity, dt * 10);
            }

            // Unity raises onValueChanged when anchoredPosition or the view or content bounds
            // change. This stub watches only localPosition and content size, so resizing the view
            // alone raises nothing.
            Vector2 now = m_Content.localPosition;
            Vector2 size = m_Content.rect.size;
            if (!m_HasPrev || now != m_PrevPosition || size != m_PrevContentSize)
            {
                bool notify = m_HasPrev;
                m_PrevPosition = now;
                m_PrevContentSize = size;
                m_HasPrev = true;
                if (notify) m_OnValueChanged.Invoke(normalizedPosition);
            }
        }

        private void SetContentPosition(Vector2 position)
        {
            Vector3 current = m_Content.localPosition;
            if (!m_Horizontal) position.x = current.x;
            if (!m_Vertical) position.y = current.y;
            if (position.x != current.x || position.y != current.y)
            {
                m_Content.localPosition = new Vector3(position.x, position.y, current.z);
            }
        }

        // The view's rect and the content's, both in the content's parent space (the viewport's own space); content
        // smaller than the view counts as the view's size, placed by its pivot.
        private void GetBounds(out Rect view, out Rect bounds)
        {
            RectTransform v = viewRect;
            view = v != null ? v.rect : new Rect(0, 0, 0, 0);
            if (m_Content == null)
            {
                bounds = view;
                return;
            }
            Rect r = m_Content.rect;
            Vector3 p = m_Content.localPosition;
            Vector3 s = m_Content.localScale;
            float xMin = p.x + r.xMin * s.x, xMax = p.x + r.xMax * s.x;
            float yMin = p.y + r.yMin * s.y, yMax = p.y + r.yMax * s.y;
            Vector2 pivot = m_Content.pivot;

            float excessX = view.width - (xMax - xMin);
            if (excessX > 0)
            {
                xMin -= excessX * pivot.x;
                xMax += excessX * (1f - pivot.x);
            }
            float excessY = view.height - (yMax - yMin);
            if (excessY > 0)
            {
                yMin -= excessY * pivot.y;
                yMax += excessY * (1f - pivot.y);
            }
            bounds = new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
        }

        // How far the content, moved by delta, must go back to lie within the view on the scrolling axes.
        private Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted || m_Content == null) return offset;
            Rect view, bounds;
            GetBounds(out view, out bounds);
            if (m_Horizontal)
            {
                float min = bounds.xMin + delta.x, max = bounds.xMax + delta.x;
                if (min > view.xMin) offset.x = view.xMin - min;
                else if (max < view.xMax) offset.x = view.xMax - max;
            }
            if (m_Vertical)
            {
                float min = bounds.yMin + delta.y, max = bounds.yMax + delta.y;
                if (max < view.yMax) offset.y = view.yMax - max;
                else if (min > view.yMin) offset.y = view.yMin - min;
            }
            return offset;
        }

        private static float RubberDelta(float overStretching, float viewSize)
        {
            if (viewSize <= 0) return overStretching;
            return (1 - (1 / ((Mathf.Abs(overStretching) * 0.55f / viewSize) + 1))) * viewSize * Mathf.Sign(overStretching);
        }

        private static float SmoothDamp(float current, float target, ref float velocity, float smoothTime, float dt)
        {
            smoothTime = Mathf.Max(0.0001f, smoothTime);
            float omega = 2f / smoothTime;
            float x = omega * dt;
            float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = current - target;
            float temp = (velocity + omega * change) * dt;
            velocity = (velocity - omega * temp) * exp;
            float output = target + (change + temp) * exp;
            if ((target - current > 0f) == (output > target))
            {
                output = target;
                velocity = 0f;
            }
            return output;
        }

        // A screen point (pixels) in the view's local space, through the main camera.
        private Vector2 ScreenToView(Vector2 screen)
        {
            // Unity converts the point with the event's pressEventCamera through
            // RectTransformUtility, using the raw screen point for an overlay canvas. This stub
            // always uses Camera.main, projecting at depth 0, and uses the raw point only when
            // there is no main camera.
            Camera cam = Camera.main;
            Vector3 world = cam != null ? cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f)) : (Vector3)screen;
            RectTransform v = viewRect;
            return v != null ? (Vector2)v.InverseTransformPoint(world) : (Vector2)world;
        }
    }
}
