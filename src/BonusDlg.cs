using System.Collections.Generic;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 奖励界面: one BonusItem per reward entry; a tap outside the items closes it.
/// </summary>
public class BonusDlg : MonoBehaviour
{
    private Text titleTxt;
    private Transform lst;
    private GameObject bonusPrefab;

    private void Awake()
    {
        UICtrlPair cp = GetComponent<UICtrlPair>();
        titleTxt = cp.GetCtrlComponent<Text>("TitleTxt");
        lst = cp.GetCtrlComponent<Transform>("Lst");
        EventTriggerListener.Get(cp.GetCtrl("BG")).onPointerClick.AddListener(d => gameObject.SetActive(false));
        bonusPrefab = ABResMgr.LoadMainAsset<GameObject>("BonusItem");
    }

    /// <summary>
    /// An empty title shows the default one.
    /// </summary>
    public void SetData(List<Dbase> bonusList, string title)
    {
        titleTxt.text = string.IsNullOrEmpty(title) ? "获得奖励" : title;
        GameObjectUtil.ClearChildren(lst);
        if (bonusList == null) return;
        foreach (Dbase db in bonusList)
        {
            GameObjectUtil.CreateItem(bonusPrefab, lst).GetComponent<BonusCtrl>().SetData(db);
        }
    }

    /// <summary>
    /// A reward request's reply: a failure shows its description as a tip, a success its
    /// "bonusLst" (when not empty) in this dialog. False on a failure.
    /// </summary>
    public static bool ShowReply(Dbase res)
    {
        if (!RpcResponseUtil.IsSuccessAll(res))
        {
            MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
            return false;
        }
        List<Dbase> list = res.QueryList<Dbase>("bonusLst");
        if (list != null && list.Count > 0)
        {
            DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle).GetComponent<BonusDlg>().SetData(list, string.Empty);
        }
        return true;
    }

    /// <summary>
    /// Fills lst with one BonusItem per config reward: type, then {num, para}, as StageViewDlg reads
    /// a stage's rewards.
    /// </summary>
    public static void ShowBonus(Transform lst, Dictionary<int, List<int[]>> bonusDic)
    {
        GameObjectUtil.ClearChildren(lst);
        GameObject prefab = ABResMgr.LoadMainAsset<GameObject>("BonusItem");
        foreach (KeyValuePair<int, List<int[]>> kv in bonusDic)
        {
            foreach (int[] b in kv.Value)
            {
                GameObjectUtil.CreateItem(prefab, lst).GetComponent<BonusCtrl>().SetData(kv.Key, b[0], b[1]);
            }
        }
    }
}
