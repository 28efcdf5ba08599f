// Part of the stand-in for the Unity engine: pointer events (UnityEngine.EventSystems) and the
// host's dispatcher, which delivers them by object path the way Unity's EventSystem and
// StandaloneInputModule do.
using System;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public Vector2 position;
        public GameObject pointerDrag;
        public Camera pressEventCamera;     // null: a screen-space overlay canvas
        internal GameObject pointerPress, pointerClick;
        internal bool dragging, eligibleForClick;

        internal PointerEventData()
        {
        }
    }
}

namespace UnityEngine
{
    public static partial class Engine
    {
        static PointerEventData pointer;

        // Pointer down on the object at path: the nearest down handler up the parents gets it;
        // click and drag candidates are kept for the release. true when something took it.
        public static bool Press(string path)
        {
            GameObject go = Find(path);
            pointer = null;
            if (!Hit(go))
            {
                return false;
            }
            PointerEventData e = new PointerEventData();
            e.position = PositionOf(go);
            e.eligibleForClick = true;
            GameObject down = Handler<IPointerDownHandler>(go);
            bool took = Execute<IPointerDownHandler>(down, h => h.OnPointerDown(e));
            e.pointerClick = Handler<IPointerClickHandler>(go);
            e.pointerPress = down ?? e.pointerClick;
            e.pointerDrag = Handler<IDragHandler>(go);
            pointer = e;
            return took || Takes<IPointerClickHandler>(e.pointerClick) || Takes<IDragHandler>(e.pointerDrag);
        }

        // Pointer up over the object at path: up to the pressed object, a click when released over
        // the same click handler, a drop and end of drag when dragging.
        public static bool Release(string path)
        {
            PointerEventData e = pointer;
            pointer = null;
            if (e == null)
            {
                return false;
            }
            GameObject go = Find(path);
            bool hit = Hit(go);
            if (go != null)
            {
                e.position = PositionOf(go);
            }
            bool took = Execute<IPointerUpHandler>(e.pointerPress, h => h.OnPointerUp(e));
            if (e.eligibleForClick && e.pointerClick != null && hit && e.pointerClick == Handler<IPointerClickHandler>(go))
            {
                took |= Execute<IPointerClickHandler>(e.pointerClick, h => h.OnPointerClick(e));
            }
            if (e.pointerDrag != null && e.dragging)
            {
                if (hit)
                {
                    took |= Execute<IDropHandler>(Handler<IDropHandler>(go), h => h.OnDrop(e));
                }
                Execute<IEndDragHandler>(e.pointerDrag, h => h.OnEndDrag(e));
            }
            return took;
        }

        public static bool Click(string path)
        {
            bool pressed = Press(path);
            return Release(path) || pressed;
        }

        // Press on from, begin drag and drag onto to, release there (drop, end drag).
        public static bool Drag(string from, string to)
        {
            GameObject target = Find(to);
            if (target == null || !Press(from) || pointer.pointerDrag == null)
            {
                pointer = null;
                return false;
            }
            PointerEventData e = pointer;
            e.position = PositionOf(target);
            bool took = Execute<IBeginDragHandler>(e.pointerDrag, h => h.OnBeginDrag(e));
            e.dragging = true;
            if (e.pointerPress != e.pointerDrag)
            {
                Execute<IPointerUpHandler>(e.pointerPress, h => h.OnPointerUp(e));
                e.eligibleForClick = false;
                e.pointerPress = null;
            }
            took |= Execute<IDragHandler>(e.pointerDrag, h => h.OnDrag(e));
            return Release(to) || took;
        }

        // Types text into the InputField at path: onValueChanged (when it changed), then onEndEdit.
        public static bool Input(string path, string text)
        {
            GameObject go = Find(path);
            InputField field = Hit(go) ? go.GetComponent<InputField>() : null;
            if (field == null || !field.isActiveAndEnabled || !field.interactable)
            {
                return false;
            }
            try
            {
                field.text = text;
                field.onEndEdit.Invoke(field.text);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
            return true;
        }

        // The raycast: an active object not under a CanvasGroup that lets rays through, and, if
        // it has graphics, one of them a raycast target.
        static bool Hit(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts)
                {
                    return false;
                }
            }
            Graphic[] graphics = go.GetComponents<Graphic>();
            return graphics.Length == 0 || graphics.Any(g => g.enabled && g.raycastTarget);
        }

        static Vector2 PositionOf(GameObject go)
        {
            Vector3 p = go.transform.position;
            return new Vector2(p.x, p.y);
        }

        // The nearest object, from go up the parents, with an enabled handler of type T.
        static GameObject Handler<T>(GameObject go)
        {
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                if (t.gameObject.components.Any(c => c is T && Usable(c)))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        static bool Usable(Component c)
        {
            Behaviour b = c as Behaviour;
            return b != null ? b.isActiveAndEnabled : c.gameObject.activeInHierarchy;
        }

        // A handler that is a non-interactable Selectable ignores the event.
        static bool Takes<T>(GameObject target)
        {
            return target != null && target.components.Any(c => c is T && Usable(c) && !(c is Selectable && !((Selectable)c).interactable));
        }

        // Runs every enabled handler of type T on target; errors are logged as Unity does.
        static bool Execute<T>(GameObject target, Action<T> call)
        {
            bool took = Takes<T>(target);
            if (target == null)
            {
                return false;
            }
            foreach (Component c in target.components.ToArray())
            {
                if (c is T && Usable(c))
                {
                    try
                    {
                        call((T)(object)c);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                }
            }
            return took;
        }
    }
}
