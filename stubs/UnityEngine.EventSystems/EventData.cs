// Stand-in for Unity's UnityEngine.EventSystems event data (engine, not rebuilt): BaseEventData, PointerEventData
// (screen-pixel position, button, press and drag targets), filled in by Stubs.Pointer.

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            button = InputButton.Left;
        }

        public Vector2 position { get; set; }
        public InputButton button { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
    }
}
