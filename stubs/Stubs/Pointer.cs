// Stand-in for the engine's raycasters, input module and event system (engine, not rebuilt): Stubs.Pointer finds
// what a finger at a screen point touches (Hit) and taps, holds or drags it, calling the UnityEngine.EventSystems
// handlers. Each event goes, as in the engine, to the nearest object from the touched one upward that has an
// enabled component handling it, and to every such component on that object. Positions are screen pixels.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Stubs
{
    public static class Pointer
    {
        public const int DragSteps = 10;

        // The front-most object a touch at a screen point reaches, as the engine's raycasters find it; null off the
        // screen or where nothing takes touches. World objects take touches through an enabled BoxCollider (its
        // size, scaled as the object, round the object's position), UI through the rect of a Graphic under an
        // enabled Canvas (clipped to its scroll view's viewport); the nearest along the camera's view wins, and at
        // one depth the one drawn last (a child before its parent, a later sibling before an earlier one). Inactive
        // objects, and those under a CanvasGroup that blocks no touches or takes no clicks, are passed through.
        public static GameObject Hit(Vector2 screen)
        {
            if (screen.x < 0 || screen.y < 0 || screen.x > Screen.width || screen.y > Screen.height) return null;
            Camera cam = Camera.main;
            Vector3 world = cam != null ? cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0)) : new Vector3(screen.x, screen.y, 0);
            float near = cam != null ? cam.transform.position.z : float.NegativeInfinity;

            GameObject best = null;
            float bestDepth = float.PositiveInfinity;
            foreach (GameObject root in Loop.Roots)
            {
                foreach (Transform t in Walk(root.transform))
                {
                    float depth;
                    if (!Surface(t, world, out depth) || depth <= near || !CanvasGroup.Allows(t, true)) continue;
                    if (depth <= bestDepth)
                    {
                        best = t.gameObject;
                        bestDepth = depth;
                    }
                }
            }
            return best;
        }

        // Screen pixels of a world point (Camera.main.WorldToScreenPoint).
        public static Vector2 ScreenPoint(Vector3 world)
        {
            Camera cam = Camera.main;
            if (cam == null) return new Vector2(world.x, world.y);
            Vector3 p = cam.WorldToScreenPoint(world);
            return new Vector2(p.x, p.y);
        }

        // Pointer down, up and click on go, touched at screen.
        public static void Tap(GameObject go, Vector2 screen)
        {
            Release(go, Press(go, screen), true);
        }

        // Pointer down on go, touched at screen (the engine's enter, press and drag set-up); Release ends it.
        public static PointerEventData Press(GameObject go, Vector2 screen)
        {
            PointerEventData e = new PointerEventData(EventSystem.current);
            e.position = screen;
            e.button = PointerEventData.InputButton.Left;

            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Execute<IPointerEnterHandler>(t.gameObject, e, (h, d) => h.OnPointerEnter(d));
            }

            GameObject press = GetEventHandler<IPointerDownHandler>(go);
            if (press != null) Execute<IPointerDownHandler>(press, e, (h, d) => h.OnPointerDown(d));
            else press = GetEventHandler<IPointerClickHandler>(go);
            e.pointerPress = press;

            GameObject drag = GetEventHandler<IDragHandler>(go);
            e.pointerDrag = drag;
            if (drag != null && Usable(drag))
            {
                Execute<IInitializePotentialDragHandler>(drag, e, (h, d) => h.OnInitializePotentialDrag(d));
            }
            return e;
        }

        // Pointer up on what took the press, a click when click is set and the press went to what clicks, and exit.
        public static void Release(GameObject go, PointerEventData e, bool click)
        {
            GameObject press = e.pointerPress;
            GameObject clickTarget = GetEventHandler<IPointerClickHandler>(go);
            if (press != null && Usable(press)) Execute<IPointerUpHandler>(press, e, (h, d) => h.OnPointerUp(d));
            if (click && clickTarget != null && clickTarget == press)
                Execute<IPointerClickHandler>(clickTarget, e, (h, d) => h.OnPointerClick(d));
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (!Usable(t.gameObject)) break;
                Execute<IPointerExitHandler>(t.gameObject, e, (h, d) => h.OnPointerExit(d));
            }
        }

        // Pointer down on go at start, then a drag in DragSteps steps to end, one frame (Stubs.Loop.Step) between
        // steps, then end drag and pointer up; no click.
        public static void Drag(GameObject go, Vector2 start, Vector2 end)
        {
            PointerEventData e = Press(go, start);
            GameObject dragTarget = e.pointerDrag;

            // The drag begins where the pointer went down, so the object follows the whole way to the target.
            if (dragTarget != null && Usable(dragTarget))
            {
                Execute<IBeginDragHandler>(dragTarget, e, (h, d) => h.OnBeginDrag(d));
            }
            for (int i = 1; i <= DragSteps; i++)
            {
                if (i > 1) Loop.Step();
                e.position = Vector2.LerpUnclamped(start, end, i / (float)DragSteps);
                if (dragTarget == null || !Usable(dragTarget)) continue;
                Execute<IDragHandler>(dragTarget, e, (h, d) => h.OnDrag(d));
            }

            if (dragTarget != null && Usable(dragTarget))
            {
                Execute<IEndDragHandler>(dragTarget, e, (h, d) => h.OnEndDrag(d));
            }
            Release(go, e, false);
        }

        // Whether t takes touches at the world point, and at what depth: an enabled BoxCollider, or a Graphic's rect.
        private static bool Surface(Transform t, Vector3 world, out float depth)
        {
            depth = 0;
            BoxCollider box = t.GetComponent<BoxCollider>();
            if (box != null && box.enabled)
            {
                Vector3 scale = t.lossyScale;
                Vector3 p = t.position;
                depth = p.z - Mathf.Abs(box.size.z * scale.z) / 2;
                return Mathf.Abs(world.x - p.x) <= Mathf.Abs(box.size.x * scale.x) / 2 && Mathf.Abs(world.y - p.y) <= Mathf.Abs(box.size.y * scale.y) / 2;
            }

            RectTransform rt = t as RectTransform;
            UnityEngine.UI.Graphic graphic = t.GetComponent<UnityEngine.UI.Graphic>();
            if (rt == null || graphic == null || !graphic.enabled || !Contains(rt, world)) return false;
            Canvas canvas = t.GetComponentInParent<Canvas>();
            if (canvas == null || !canvas.enabled) return false;
            UnityEngine.UI.ScrollRect scroll = t.GetComponentInParent<UnityEngine.UI.ScrollRect>();
            if (scroll != null && scroll.viewport != null && Below(t, scroll.viewport) && !Contains(scroll.viewport, world)) return false;
            depth = t.position.z;
            return true;
        }

        private static bool Contains(RectTransform rt, Vector3 world)
        {
            Vector3 local = rt.InverseTransformPoint(world);
            return rt.rect.Contains(new Vector2(local.x, local.y));
        }

        private static bool Below(Transform t, Transform ancestor)
        {
            for (Transform p = t.parent; p != null; p = p.parent)
            {
                if (p == ancestor) return true;
            }
            return false;
        }

        // t and its active descendants, parents before children, in sibling order (the order the UI is drawn).
        private static IEnumerable<Transform> Walk(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) yield break;
            yield return t;
            for (int i = 0; i < t.childCount; i++)
            {
                foreach (Transform c in Walk(t.GetChild(i))) yield return c;
            }
        }

        private static bool Usable(GameObject go)
        {
            return go != null && go.activeInHierarchy;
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
