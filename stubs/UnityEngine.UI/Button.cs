// Stand-in for Unity's UnityEngine.UI.Selectable and Button (UI package, not rebuilt): a click (OnPointerClick,
// delivered by Stubs.Pointer) invokes onClick when the button is active, enabled and interactable (its own flag
// and every CanvasGroup above it).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Takes the press, release, enter and exit like the engine's (there it only changes how it looks), so a press
    // on a button is not taken by a handler above it and the click still reaches the button.
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField]
        private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public virtual bool IsInteractable()
        {
            return m_Interactable && CanvasGroup.Allows(transform, true);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            SetAnimatorState("Pressed");
        }

        // The animation transition: an Animator on the button is told its state on press and release.
        void SetAnimatorState(string state)
        {
            Animator animator = GetComponent<Animator>();
            if (animator != null && IsInteractable()) animator.SetTrigger(state);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            SetAnimatorState("Normal");
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }
}
