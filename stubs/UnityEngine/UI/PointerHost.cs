// Stand-in for the Unity engine, written from this project's callers.
using System;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The host's mouse on the UI: clicks, hovers and drags on an active object found by name, sent to the
    /// handlers of the object or of its nearest parent that has one, as Unity's event system does.
    /// Each call returns false when no active object that receives the pointer has that name.
    /// The pointer is at a place on the object (its rect's fractions from the lower left; the centre unless given),
    /// passed as a screen point: an overlay canvas's world point as it is, else seen through the canvas's camera
    /// (Camera.main for a world-space canvas without one, or for an object under no canvas).
    /// </summary>
    public static class PointerHost
    {
        static GameObject hovered;
        static readonly Vector2 Centre = new Vector2(0.5f, 0.5f);

        public static bool Click(string name) => Click(GameObject.Find(name));
        public static bool Enter(string name) => Enter(GameObject.Find(name));
        public static bool Exit(string name) => Exit(GameObject.Find(name));
        public static bool Drag(string from, string to) => Drag(GameObject.Find(from), GameObject.Find(to));

        public static bool Click(GameObject target) => Click(target, Centre);

        /// <summary>Pointer down, up and click on the object, at that place on it.</summary>
        public static bool Click(GameObject target, Vector2 place)
        {
            if (!Receives(target)) return false;
            var data = new PointerEventData { position = ScreenPoint(target, place), pressEventCamera = EventCamera(target) };
            GameObject press = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data))
                ?? EventHandler<IPointerClickHandler>(target);
            Release(press, target, data);
            return true;
        }

        /// <summary>Moves the pointer onto the object: exit and enter along the hierarchy, as Unity does.</summary>
        public static bool Enter(GameObject target)
        {
            if (!Receives(target)) return false;
            MoveTo(target, new PointerEventData { position = ScreenPoint(target, Centre) });
            return true;
        }

        /// <summary>Moves the pointer off the object (onto its parent) if it is on the object or a child of it.</summary>
        public static bool Exit(GameObject target)
        {
            if (!target || !hovered || !hovered.transform.IsChildOf(target.transform)) return false;
            Transform parent = target.transform.parent;
            MoveTo(parent ? parent.gameObject : null, new PointerEventData { position = ScreenPoint(target, Centre) });
            return true;
        }

        public static bool Drag(GameObject from, GameObject to) => Drag(from, to, Centre);

        /// <summary>Presses on 'from', begins a drag there, moves to that place on 'to', drags, releases, drops on 'to' and ends the drag.</summary>
        public static bool Drag(GameObject from, GameObject to, Vector2 place)
        {
            if (!Receives(from) || !Receives(to)) return false;
            var data = new PointerEventData { position = ScreenPoint(from, Centre), pressEventCamera = EventCamera(from) };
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
            data.position = ScreenPoint(to, place);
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

        /// <summary>The camera that sees the object: none for an overlay canvas, whose world points are screen points.</summary>
        static Camera EventCamera(GameObject target)
        {
            Canvas canvas = target.GetComponentInParent<Canvas>(true);
            if (canvas && canvas.renderMode == RenderMode.ScreenSpaceOverlay) return null;
            return canvas && canvas.worldCamera ? canvas.worldCamera : Camera.main;
        }

        static Vector2 ScreenPoint(GameObject target, Vector2 place)
        {
            Vector3 world = target.transform.position;
            if (target.transform is RectTransform rect)
                world = rect.TransformPoint(new Vector3(rect.rect.x + place.x * rect.rect.width, rect.rect.y + place.y * rect.rect.height, 0f));
            Camera camera = EventCamera(target);
            return camera ? (Vector2)camera.WorldToScreenPoint(world) : (Vector2)world;
        }

        /// <summary>The point of the rect's plane under the screen point, in the rect's local space.</summary>
        internal static Vector2 ScreenToLocal(RectTransform rect, Vector2 screen, Camera camera)
        {
            Ray ray = camera ? camera.ScreenPointToRay(screen) : new Ray(new Vector3(screen.x, screen.y, 0f), Vector3.forward);
            Vector3 normal = rect.forward;
            float along = Vector3.Dot(normal, ray.direction);
            float t = Mathf.Abs(along) < 1e-6f ? 0f : Vector3.Dot(normal, rect.position - ray.origin) / along;
            return rect.InverseTransformPoint(ray.origin + ray.direction * t);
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
