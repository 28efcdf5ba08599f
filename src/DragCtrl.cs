/*
 * Makes a UI element follow the pointer while it is dragged, and reports begin, drag and end
 * through optional Action fields. Awake caches the transform, RectTransform and CanvasGroup, then
 * hooks the three drag events through EventTriggerListener. Each handler does its own work first
 * and then raises the matching action only when one is set.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(CanvasGroup))]
[RequireComponent(typeof(GraphicRaycaster))]
public class DragCtrl : MonoBehaviour
{
    public Action onBeginDrag;
    public Action onDrag;
    public Action onEndDrag;

    private Transform trans;
    private RectTransform rt;
    private CanvasGroup cg;
    private GraphicRaycaster gr;

    private void Awake()
    {
        this.trans = this.transform;
        this.rt = this.GetComponent<RectTransform>();
        this.cg = this.gameObject.GetComponent<CanvasGroup>();
        this.gr = this.gameObject.GetComponent<GraphicRaycaster>();

        EventTriggerListener.Get(this.gameObject).onBeginDrag.AddListener( (data) => {
            // Turning off raycast blocking lets the pointer reach what lies underneath during the
            // drag, such as a drop target's OnDrop. Moving the element to the last sibling draws
            // it above its siblings.
            this.cg.blocksRaycasts = false;
            this.trans.SetAsLastSibling();
            if(this.onBeginDrag == null )
            {
                return;
            }
            this.onBeginDrag();
        });

        EventTriggerListener.Get(this.gameObject).onDrag.AddListener((data) => {
            Vector3 worldCursor;
            // Converts the screen point to a world point on the element's plane; if that fails,
            // the element stays where it is and onDrag is not raised.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(rt, data.position, data.pressEventCamera, out worldCursor))
            {
                this.rt.position = worldCursor;
                if (this.onDrag != null)
                {
                    this.onDrag();
                }
            }
        });

        EventTriggerListener.Get(this.gameObject).onEndDrag.AddListener((data) => {
            // Restores raycast blocking so the element can be clicked and dragged again.
            this.cg.blocksRaycasts = true;
            if (this.onEndDrag == null)
            {
                return;
            }
            this.onEndDrag();
        });

    }
}
