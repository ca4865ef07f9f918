using System;
using UnityEngine;
using UnityEngine.Events;

namespace Library.Scripts.UI.DisplayCollection
{
    /// <summary>
    /// A screen or panel that can be shown and hidden. Hiding keeps the object and its children
    /// active, so their scripts and coroutines go on (DealsView waits half a second after hiding its
    /// parent before it starts the game, and DisableComponentVisibilityUpdated starts a coroutine
    /// on every change); the item is hidden through a CanvasGroup on it, which hides everything
    /// under it and stops it taking taps. visibilityUpdated is raised on each change, not when the
    /// same value is set again.
    /// </summary>
    public class DisplayableItem : MonoBehaviour
    {
        [Serializable]
        public class VisibilityUpdatedEvent : UnityEvent<DisplayableItem>
        {
        }

        [SerializeField]
        private bool m_visible = false;

        [SerializeField]
        private VisibilityUpdatedEvent m_visibilityUpdated = new VisibilityUpdatedEvent();

        private CanvasGroup m_canvasGroup;

        public VisibilityUpdatedEvent visibilityUpdated
        {
            get { return m_visibilityUpdated; }
        }

        public bool visible
        {
            get { return m_visible; }
            set
            {
                if (m_visible == value) return;
                m_visible = value;
                ApplyVisibility(true);
                visibilityUpdated.Invoke(this);
            }
        }

        /// <summary>
        /// Added on first use when the object has none.
        /// </summary>
        protected CanvasGroup canvasGroup
        {
            get
            {
                if (m_canvasGroup == null)
                {
                    m_canvasGroup = GetComponent<CanvasGroup>();
                    if (m_canvasGroup == null)
                    {
                        m_canvasGroup = gameObject.AddComponent<CanvasGroup>();
                    }
                }
                return m_canvasGroup;
            }
        }

        /// <summary>
        /// Puts the item in its starting state at once, without raising visibilityUpdated.
        /// </summary>
        protected virtual void Awake()
        {
            ApplyVisibility(false);
        }

        /// <summary>
        /// Shows or hides the item to match visible. changed is false when only the starting state
        /// is being put in place; subclasses may animate when it is true.
        /// </summary>
        protected virtual void ApplyVisibility(bool changed)
        {
            canvasGroup.alpha = visible ? 1.0f : 0.0f;
            canvasGroup.interactable = visible;
            canvasGroup.blocksRaycasts = visible;
        }
    }
}
