using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Receives the pointer events the event system sends to this object. Each handler does nothing
/// here; subclasses override the ones they need.
/// </summary>
public class InputEventHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    public virtual void OnPointerDown(PointerEventData pointerInfo)
    {
    }

    public virtual void OnPointerUp(PointerEventData pointerInfo)
    {
    }

    public virtual void OnPointerEnter(PointerEventData pointerInfo)
    {
    }

    public virtual void OnPointerExit(PointerEventData pointerInfo)
    {
    }

    public virtual void OnPointerClick(PointerEventData pointerInfo)
    {
    }
}
