using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// The pointer and drag events of one object as UnityEvents; Get adds the component on demand.
/// </summary>
public class EventTriggerListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler,
    IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public class PointerEvent : UnityEvent<PointerEventData> { }

    // Listeners are added at run time, so a copy of the object must not share them.
    [System.NonSerialized] public PointerEvent onPointerClick = new PointerEvent();
    [System.NonSerialized] public PointerEvent onPointerDown = new PointerEvent();
    [System.NonSerialized] public PointerEvent onPointerUp = new PointerEvent();
    [System.NonSerialized] public PointerEvent onBeginDrag = new PointerEvent();
    [System.NonSerialized] public PointerEvent onDrag = new PointerEvent();
    [System.NonSerialized] public PointerEvent onEndDrag = new PointerEvent();

    public static EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        return listener != null ? listener : go.AddComponent<EventTriggerListener>();
    }

    public void OnPointerClick(PointerEventData d) { onPointerClick.Invoke(d); }
    public void OnPointerDown(PointerEventData d) { onPointerDown.Invoke(d); }
    public void OnPointerUp(PointerEventData d) { onPointerUp.Invoke(d); }
    public void OnBeginDrag(PointerEventData d) { onBeginDrag.Invoke(d); }
    public void OnDrag(PointerEventData d) { onDrag.Invoke(d); }
    public void OnEndDrag(PointerEventData d) { onEndDrag.Invoke(d); }
}
