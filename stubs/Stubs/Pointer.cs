// Stand-in for the engine's input module and event system (engine, not rebuilt): Stubs.Pointer taps and drags a
// GameObject the way a finger on the screen would, calling the UnityEngine.EventSystems handlers. Each event goes,
// as in the engine, to the nearest object from the touched one upward that has an enabled component handling it,
// and to every such component on that object. Positions are screen pixels (Camera.main.WorldToScreenPoint).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Stubs
{
    public static class Pointer
    {
        public const int DragSteps = 10;

        // Pointer down, up and click on go. False (and nothing sent) when go can't be touched.
        public static bool Tap(GameObject go)
        {
            if (!CanReceive(go)) return false;
            Vector2 screen = ScreenPoint(go.transform.position);
            PointerEventData e = NewEvent(screen);

            SendEnter(go, e);
            GameObject press = Press(go, e);
            GameObject clickTarget = GetEventHandler<IPointerClickHandler>(go);

            if (press != null) Execute<IPointerUpHandler>(press, e, (h, d) => h.OnPointerUp(d));
            if (clickTarget != null && clickTarget == press)
                Execute<IPointerClickHandler>(clickTarget, e, (h, d) => h.OnPointerClick(d));
            SendExit(go, e);
            return true;
        }

        // Pointer down on go, then a drag in DragSteps steps from go's screen point to worldTarget's, one frame
        // (Stubs.Loop.Step) between steps, then end drag and pointer up; no click. False when go can't be touched.
        public static bool Drag(GameObject go, Vector3 worldTarget)
        {
            if (!CanReceive(go)) return false;
            Vector2 start = ScreenPoint(go.transform.position);
            Vector2 end = ScreenPoint(worldTarget);
            PointerEventData e = NewEvent(start);

            SendEnter(go, e);
            GameObject press = Press(go, e);
            GameObject dragTarget = e.pointerDrag;

            // The drag begins where the pointer went down, so the object follows the whole way to the target.
            if (dragTarget != null && Usable(dragTarget))
            {
                Execute<IBeginDragHandler>(dragTarget, e, (h, d) => h.OnBeginDrag(d));
            }
            for (int i = 1; i <= DragSteps; i++)
            {
                if (i > 1) Loop.Step();
                Vector2 position = Vector2.LerpUnclamped(start, end, i / (float)DragSteps);
                e.position = position;
                if (dragTarget == null || !Usable(dragTarget)) continue;
                Execute<IDragHandler>(dragTarget, e, (h, d) => h.OnDrag(d));
            }

            if (dragTarget != null && Usable(dragTarget))
            {
                Execute<IEndDragHandler>(dragTarget, e, (h, d) => h.OnEndDrag(d));
            }
            if (press != null && Usable(press)) Execute<IPointerUpHandler>(press, e, (h, d) => h.OnPointerUp(d));
            SendExit(go, e);
            return true;
        }

        // Whether go can be touched now: active, its collider (if any) enabled, no CanvasGroup on it or above it
        // turning interaction off, and no Button on it that is not interactable.
        public static bool CanReceive(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            foreach (Component c in go.GetComponents<Component>())
            {
                Collider collider = c as Collider;
                if (collider != null && !collider.enabled) return false;
                UnityEngine.UI.Button button = c as UnityEngine.UI.Button;
                if (button != null && !button.interactable) return false;
            }
            return CanvasGroup.Allows(go.transform, true);
        }

        private static PointerEventData NewEvent(Vector2 screen)
        {
            PointerEventData e = new PointerEventData(EventSystem.current);
            e.position = screen;
            e.button = PointerEventData.InputButton.Left;
            return e;
        }

        // Pointer down (and the drag set-up the engine does on a press); returns the object that took the press.
        private static GameObject Press(GameObject go, PointerEventData e)
        {
            GameObject press = GetEventHandler<IPointerDownHandler>(go);
            if (press != null) Execute<IPointerDownHandler>(press, e, (h, d) => h.OnPointerDown(d));
            else press = GetEventHandler<IPointerClickHandler>(go);

            GameObject drag = GetEventHandler<IDragHandler>(go);
            e.pointerDrag = drag;
            if (drag != null && Usable(drag))
            {
                Execute<IInitializePotentialDragHandler>(drag, e, (h, d) => h.OnInitializePotentialDrag(d));
            }
            return press;
        }

        private static void SendEnter(GameObject go, PointerEventData e)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Execute<IPointerEnterHandler>(t.gameObject, e, (h, d) => h.OnPointerEnter(d));
            }
        }

        private static void SendExit(GameObject go, PointerEventData e)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (!Usable(t.gameObject)) break;
                Execute<IPointerExitHandler>(t.gameObject, e, (h, d) => h.OnPointerExit(d));
            }
        }

        private static bool Usable(GameObject go)
        {
            return go != null && go.activeInHierarchy;
        }

        private static Vector2 ScreenPoint(Vector3 world)
        {
            Camera cam = Camera.main;
            if (cam == null) return new Vector2(world.x, world.y);
            Vector3 p = cam.WorldToScreenPoint(world);
            return new Vector2(p.x, p.y);
        }

        // Components of go that handle T now (enabled behaviours, or any other component).
        private static List<T> Handlers<T>(GameObject go) where T : class, IEventSystemHandler
        {
            List<T> list = new List<T>();
            if (!Usable(go)) return list;
            foreach (Component c in go.GetComponents<Component>())
            {
                T handler = c as T;
                if (handler == null) continue;
                Behaviour b = c as Behaviour;
                if (b != null && !b.enabled) continue;
                list.Add(handler);
            }
            return list;
        }

        // The nearest object from go upward with a handler for T, or null.
        private static GameObject GetEventHandler<T>(GameObject go) where T : class, IEventSystemHandler
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            }
            return null;
        }

        private static void Execute<T>(GameObject go, PointerEventData e, Action<T, PointerEventData> call) where T : class, IEventSystemHandler
        {
            foreach (T handler in Handlers<T>(go))
            {
                // A handler earlier in the list may have switched this one off.
                Behaviour b = handler as Behaviour;
                if ((object)b != null && (b == null || !b.enabled || !b.gameObject.activeInHierarchy)) continue;
                try
                {
                    call(handler, e);
                }
                catch (Exception ex)
                {
                    // The engine logs a handler's exception and goes on with the others (kept in Loop.Errors).
                    Loop.ReportException(ex);
                }
            }
        }
    }
}
