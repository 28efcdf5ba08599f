/*
 * Shows one equipment item's enhance progress and sends the enhance request. SetData stores the
 * item token and calls ShowInfo. ShowInfo reads the item, gets its level and progress from
 * EquipLevelCalc, finds the config row for the next grade, and fills the bar and the silver cost.
 * The button sends only the token; a successful reply reruns ShowInfo, and a failure shows the
 * server's description.
 */
using Game.Config;
using DraroTia;
using DraroTia.Business;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Equipment enhance: level and exp of the current step (EquipLevelCalc on the item's rank), up to
/// the rank's enhance_limit. One enhance fills the current step, paying its missing exp in silver.
/// </summary>
public class DlgEnhance : MonoBehaviour
{
    private StuffItemCtrl icon;
    private Text txtName;
    private Text txtLevel;
    private Slider sldExp;
    private Text txtExp;
    private Text txtCost;
    private Button btnEnhance;

    /// <summary>
    /// Token of the shown item. ShowInfo and the enhance request both read it, so SetData must run
    /// before either of them.
    /// </summary>
    private string etoken;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        icon = pair.GetCtrlComponent<StuffItemCtrl>("icon");
        txtName = pair.GetCtrlComponent<Text>("name");
        txtLevel = pair.GetCtrlComponent<Text>("level");
        sldExp = pair.GetCtrlComponent<Slider>("exp");
        txtExp = pair.GetCtrlComponent<Text>("txtexp");
        txtCost = pair.GetCtrlComponent<Text>("cost");
        btnEnhance = pair.GetCtrlComponent<Button>("btnenhance");
        btnEnhance.onClick.AddListener(OnBtnEnhance);
        pair.GetCtrlComponent<Button>("btnclose").onClick.AddListener(delegate { gameObject.SetActive(false); });
    }

    public void SetData(string token)
    {
        etoken = token;
        ShowInfo();
    }

    private void ShowInfo()
    {
        Stuff st = (Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(etoken);
        ItemInfo info = st.stInfo;
        RankInfo rinfo = ConfigMgr.Instance.GetRankInfo(info.rank);
        icon.SetData_Ins(etoken, null, false, true);
        txtName.text = string.Format("<color=#{0}>{1}</color>", rinfo.color, info.name);

        int left;
        // left is the exp already gathered towards the next grade; the bar and the cost below are
        // built on it.
        int level = bnCommonHelper.EquipLevelCalc(info.rank, st.Exp, out left);
        txtLevel.text = string.Format("强化等级：{0}/{1}", level, rinfo.enhance_limit);

        EquipEnhanceInfo next = null;
        // Every row is scanned. The row for this rank with grade level + 1 is kept, and the last
        // one wins if several match.
        foreach (EquipEnhanceInfo o in ConfigMgr.Instance.GetEquipEnhanceInfos().Values)
        {
            if (o.rank == info.rank && o.grade == level + 1)
            {
                next = o;
            }
        }
        bool canEnhance = level < rinfo.enhance_limit && next != null;
        btnEnhance.interactable = canEnhance;
        txtCost.gameObject.SetActive(canEnhance);
        if (!canEnhance)
        {
            sldExp.value = 1;
            txtExp.text = "已强化至最高等级";
            return;
        }
        // Worked example: left 30 of a required 120 gives a bar of 0.25 and a cost of 90 silver.
        sldExp.value = left / (float)next.required;
        txtExp.text = string.Format("{0}/{1}", left, next.required);
        int cost = next.required - left;
        int money = PlayerMgr.Instance.Player.Profile.Money;
        // The cost is shown against the current money, with the money in red when it falls short.
        txtCost.text = string.Format(cost > money ? "消耗银两：{0}/<color=red>{1}</color>" : "消耗银两：{0}/{1}", cost, money);
    }

    private void OnBtnEnhance()
    {
        Dbase db = new Dbase();
        db.Add("token", etoken);
        GameSession.Instance.SendAsyn((int)RpcCmd.EnhanceEquip, db, Enhance_Callback);
    }

    private void Enhance_Callback(Dbase db)
    {
        if (RpcResponseUtil.IsSuccessAll(db))
        {
            // ShowInfo queries the item and the money again, so the panel shows what the managers
            // hold after the reply.
            ShowInfo();
            MsgBoxMgr.Instance.ShowTipMessage("强化成功");
        }
        else
        {
            MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(db));
        }
    }
}
