// Stand-in helper (no Unity counterpart): delivers pointer input the way Unity's EventSystem would (engine replaced; see README).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    // One pointer. A press goes to the nearest object, from the target up its parents, with an
    // active and enabled IPointerDownHandler (else the nearest click handler), and release, click
    // and drag events follow Unity's rules. Nothing reaches an inactive target or one under a
    // CanvasGroup that does not block raycasts. The pointer is the mouse: Input's mouse position and
    // left button follow it.
    public static class UIInput
    {
        static PointerEventData current;
        static UIInput() { EngineLoop.ResetHooks += () => current = null; }

        public static bool Click(GameObject target) => Click(target, new Vector2(Screen.width * 0.5f, Screen.height * 0.5f));

        public static bool Click(GameObject target, Vector2 position)
        {
            if (PointerDown(target, position) == null) return false;
            PointerUp(target, position);
            return true;
        }

        public static PointerEventData PointerDown(GameObject target, Vector2 position)
        {
            current = null;
            Input.mousePosition = position;
            Input.SetMouseButton(0, true);
            if (!Reachable(target)) return null;
            var e = new PointerEventData(EventSystem.current)
            { pointerId = 0, position = position, pressPosition = position, eligibleForClick = true };
            e.pointerPress = Send<IPointerDownHandler>(Handler<IPointerDownHandler>(target), h => h.OnPointerDown(e))
                             ?? Handler<IPointerClickHandler>(target);
            e.pointerDrag = Handler<IDragHandler>(target);
            return current = e;
        }

        public static void PointerUp(GameObject target, Vector2 position)
        {
            var e = current;
            current = null;
            Input.mousePosition = position;
            Input.SetMouseButton(0, false);
            if (e == null) return;
            e.delta = position - e.position;
            e.position = position;
            Send<IPointerUpHandler>(e.pointerPress, h => h.OnPointerUp(e));
            if (e.eligibleForClick && e.pointerPress != null && Handler<IPointerClickHandler>(target) == e.pointerPress)
                Send<IPointerClickHandler>(e.pointerPress, h => h.OnPointerClick(e));
            if (e.dragging) Send<IEndDragHandler>(e.pointerDrag, h => h.OnEndDrag(e));
            e.eligibleForClick = e.dragging = false;
        }

        // Press at start (default: lower middle of the screen), move by delta in equal steps with
        // one engine frame after each, then release.
        public static PointerEventData Drag(GameObject target, Vector2 delta, int frames = 1, Vector2? start = null)
        {
            var e = PointerDown(target, start ?? new Vector2(Screen.width * 0.5f, Screen.height * 0.3f));
            if (e == null) return null;
            frames = Math.Max(1, frames);
            e.eligibleForClick = false;
            e.dragging = e.pointerDrag != null;
            Send<IBeginDragHandler>(e.pointerDrag, h => h.OnBeginDrag(e));
            for (int i = 0; i < frames; i++)
            {
                e.delta = delta / frames;
                e.position += e.delta;
                Input.mousePosition = e.position;
                Send<IDragHandler>(e.pointerDrag, h => h.OnDrag(e));
                EngineLoop.Frame();
            }
            PointerUp(target, e.position);
            return e;
        }

        static bool Reachable(GameObject target)
        {
            if (!target || !target.activeInHierarchy) return false;
            for (var t = target.transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g && g.enabled)
                {
                    if (!g.blocksRaycasts) return false;
                    if (g.ignoreParentGroups) break;
                }
            }
            return true;
        }

        static List<T> Handlers<T>(GameObject go) where T : class
        {
            var list = new List<T>();
            if (go) foreach (var c in go.GetComponents<Component>())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) list.Add(h);
            return list;
        }

        static GameObject Handler<T>(GameObject target) where T : class
        {
            for (var t = target ? target.transform : null; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        // Calls every handler of T on go; returns go when it had any.
        static GameObject Send<T>(GameObject go, Action<T> call) where T : class
        {
            var hs = Handlers<T>(go);
            // As Unity's event system does, a handler that throws is logged and the others still run.
            foreach (var h in hs)
                try { call(h); } catch (Exception ex) { Debug.LogException(ex); }
            return hs.Count > 0 ? go : null;
        }
    }
}
