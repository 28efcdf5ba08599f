/*
 * Receives drops from Unity's event system and passes the dragged object to onBatHeroDrop; when no
 * handler is set, the drop is ignored.
 */
using Game.Config;
using DraroTia;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DropCtrl : MonoBehaviour, IDropHandler
{
    public Action<GameObject> onBatHeroDrop;

    public void OnDrop(PointerEventData eventData)
    {
        GameObject dragGameObject = eventData.pointerDrag.gameObject;
        if (null == dragGameObject) return;

        if (this.onBatHeroDrop == null) return;

        this.onBatHeroDrop(dragGameObject);
    }

}
