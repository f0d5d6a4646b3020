// Stand-in for the Unity engine, written from this project's callers.
using System;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The host's mouse on the UI: clicks, hovers and drags on an active object found by name, sent to the
    /// handlers of the object or of its nearest parent that has one, as Unity's event system does.
    /// Each call returns false when no active object that receives the pointer has that name.
    /// </summary>
    public static class PointerHost
    {
        static GameObject hovered;

        public static bool Click(string name) => Click(GameObject.Find(name));
        public static bool Enter(string name) => Enter(GameObject.Find(name));
        public static bool Exit(string name) => Exit(GameObject.Find(name));
        public static bool Drag(string from, string to) => Drag(GameObject.Find(from), GameObject.Find(to));

        /// <summary>Pointer down, up and click on the object, where the pointer is.</summary>
        public static bool Click(GameObject target)
        {
            if (!Receives(target)) return false;
            var data = new PointerEventData { position = target.transform.position };
            GameObject press = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data))
                ?? EventHandler<IPointerClickHandler>(target);
            Release(press, target, data);
            return true;
        }

        /// <summary>Moves the pointer onto the object: exit and enter along the hierarchy, as Unity does.</summary>
        public static bool Enter(GameObject target)
        {
            if (!Receives(target)) return false;
            MoveTo(target, new PointerEventData { position = target.transform.position });
            return true;
        }

        /// <summary>Moves the pointer off the object (onto its parent) if it is on the object or a child of it.</summary>
        public static bool Exit(GameObject target)
        {
            if (!target || !hovered || !hovered.transform.IsChildOf(target.transform)) return false;
            Transform parent = target.transform.parent;
            MoveTo(parent ? parent.gameObject : null, new PointerEventData { position = target.transform.position });
            return true;
        }

        /// <summary>Presses on 'from', begins a drag there, moves onto 'to', drags, releases, drops on 'to' and ends the drag.</summary>
        public static bool Drag(GameObject from, GameObject to)
        {
            if (!Receives(from) || !Receives(to)) return false;
            var data = new PointerEventData { position = from.transform.position };
            MoveTo(from, data);
            GameObject press = ExecuteHierarchy<IPointerDownHandler>(from, h => h.OnPointerDown(data))
                ?? EventHandler<IPointerClickHandler>(from);
            GameObject drag = EventHandler<IDragHandler>(from);
            if (drag)
            {
                Execute<IBeginDragHandler>(drag, h => h.OnBeginDrag(data));
                if (press && press != drag)
                {
                    Execute<IPointerUpHandler>(press, h => h.OnPointerUp(data));
                    press = null;
                }
            }
            data.position = to.transform.position;
            MoveTo(to, data);
            if (drag) Execute<IDragHandler>(drag, h => h.OnDrag(data));
            Release(press, to, data);
            if (drag)
            {
                ExecuteHierarchy<IDropHandler>(to, h => h.OnDrop(data));
                Execute<IEndDragHandler>(drag, h => h.OnEndDrag(data));
            }
            return true;
        }

        static void Release(GameObject press, GameObject over, PointerEventData data)
        {
            if (!press) return;
            Execute<IPointerUpHandler>(press, h => h.OnPointerUp(data));
            if (press == EventHandler<IPointerClickHandler>(over))
                Execute<IPointerClickHandler>(press, h => h.OnPointerClick(data));
        }

        static void MoveTo(GameObject target, PointerEventData data)
        {
            GameObject old = hovered ? hovered : null;
            if (old == target) return;
            Transform common = null;
            for (Transform t = target ? target.transform : null; t != null && common == null; t = t.parent)
                if (old && old.transform.IsChildOf(t)) common = t;
            for (Transform t = old ? old.transform : null; t != null && t != common; t = t.parent)
                Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
            hovered = target;
            for (Transform t = target ? target.transform : null; t != null && t != common; t = t.parent)
                Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
        }

        /// <summary>An active object under no CanvasGroup that lets the pointer through.</summary>
        static bool Receives(GameObject target)
        {
            if (!target || !target.activeInHierarchy) return false;
            foreach (CanvasGroup g in target.GetComponentsInParent<CanvasGroup>())
                if (g.enabled && !g.blocksRaycasts) return false;
            return true;
        }

        static bool Sends(Component c) => !(c is Behaviour b) || b.isActiveAndEnabled;

        static GameObject EventHandler<T>(GameObject target)
        {
            for (Transform t = target.transform; t != null; t = t.parent)
                foreach (T h in t.gameObject.GetComponents<T>())
                    if (Sends((Component)(object)h)) return t.gameObject;
            return null;
        }

        static void Execute<T>(GameObject target, Action<T> call)
        {
            if (!target) return;
            foreach (T h in target.GetComponents<T>())
                if (Sends((Component)(object)h)) call(h);
        }

        static GameObject ExecuteHierarchy<T>(GameObject target, Action<T> call)
        {
            GameObject handler = EventHandler<T>(target);
            Execute(handler, call);
            return handler;
        }
    }
}
