using System;
using System.Collections.Generic;
using Game.Config;
using DraroTia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Picks a free piece of equipment for a slot (sub_type equals the slot index). A pick calls back
/// with the slot index and the equipment token and closes.
/// </summary>
public class DlgSelectEquip : MonoBehaviour
{
    private Text txtCur;
    private Transform tfContainer;
    private Text txtEmpty;

    private int eindex;
    private Action<int, string> onSelect;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        txtCur = pair.GetCtrlComponent<Text>("txtCur");
        tfContainer = pair.GetCtrlComponent<Transform>("tfContainer");
        txtEmpty = pair.GetCtrlComponent<Text>("txtEmpty");
        pair.GetCtrlComponent<Button>("btnclose").onClick.AddListener(delegate { gameObject.SetActive(false); });
    }

    /// <summary>
    /// curEtoken is the slot's current equipment, empty when the slot is empty.
    /// </summary>
    public void SetData(string curEtoken, int index, Action<int, string> select)
    {
        eindex = index;
        onSelect = select;

        Stuff cur = string.IsNullOrEmpty(curEtoken) ? null : PlayerMgr.Instance.Player.StuffMgr.Query(curEtoken) as Stuff;
        txtCur.text = string.Format("{0}：{1}", ItemSubTypeDefine.GetName(index), cur == null ? "无" : cur.stInfo.name);

        GameObjectUtil.ClearChildren(tfContainer);
        List<Stuff> equips = new List<Stuff>();
        foreach (Stuff st in PlayerMgr.Instance.Player.StuffMgr.Values)
        {
            if (!st.Used && st.stInfo.type == ItemTypeDefine.Equip && st.stInfo.sub_type == index)
            {
                equips.Add(st);
            }
        }
        // Higher rank first, then higher level, then by id.
        equips.Sort(delegate (Stuff a, Stuff b)
        {
            int r = b.stInfo.rank.CompareTo(a.stInfo.rank);
            if (r == 0)
            {
                r = b.Level.CompareTo(a.Level);
            }
            return r != 0 ? r : a.id.CompareTo(b.id);
        });

        foreach (Stuff st in equips)
        {
            GameObject go = DlgMgr.Instance.LoadDlg("Ctrl/StuffItem", tfContainer);
            go.name = st.Index;
            go.GetComponent<StuffItemCtrl>().SetData_Ins(st.Index, OnItemClick, false, true);
        }
        txtEmpty.gameObject.SetActive(equips.Count == 0);
    }

    private void OnItemClick(StuffItemCtrl ctrl)
    {
        gameObject.SetActive(false);
        if (onSelect != null)
        {
            onSelect(eindex, ctrl.stuffToken);
        }
    }
}
