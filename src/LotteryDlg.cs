/*
 * Sets up the wine-shop draw buttons and shows each draw's rewards. Awake writes the four prices
 * from GlobalConst and binds each button to Draw with its pool and count. Draw sends request 3001
 * and, on success, passes the reward list to the panel that matches the count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Swift;
using Swift.Lib;
using Swift.Server;

/// <summary>
/// 酒馆 (the sect tab's wine shop): one or ten draws from the normal pool (type 0) or from the
/// current camp pool (Profile.LotteryType); the result shows in the one or ten panel.
/// </summary>
public class LotteryDlg : MonoBehaviour
{
    private LotteryOnePanel onePanel;
    private LotteryTenPanel tenPanel;

    private void Awake()
    {
        UICtrlPair cp = GetComponent<UICtrlPair>();
        onePanel = cp.GetCtrlComponent<LotteryOnePanel>("OnePanel");
        tenPanel = cp.GetCtrlComponent<LotteryTenPanel>("TenPanel");
        // Prices are read once, when the object wakes, so GlobalConst must already be loaded;
        // before LoadConstDb runs, these fields still read 0.
        cp.GetCtrlComponent<Text>("NormOneCost").text = GlobalConst.LotteryCost.ToString();
        cp.GetCtrlComponent<Text>("CampOneCost").text = GlobalConst.LotteryCampCost.ToString();
        cp.GetCtrlComponent<Text>("NormTenCost").text = GlobalConst.LotteryTenCost.ToString();
        cp.GetCtrlComponent<Text>("CampTenCost").text = GlobalConst.LotteryCampTenCost.ToString();

        cp.GetCtrlComponent<Button>("NormOneBtn").onClick.AddListener(() => Draw(false, 1));
        cp.GetCtrlComponent<Button>("NormTenBtn").onClick.AddListener(() => Draw(false, 10));
        cp.GetCtrlComponent<Button>("CampOneBtn").onClick.AddListener(() => Draw(true, 1));
        cp.GetCtrlComponent<Button>("CampTenBtn").onClick.AddListener(() => Draw(true, 10));
        cp.GetCtrlComponent<Button>("NormRuleBtn").onClick.AddListener(() => ShowRule(RuleType.LotteryNormal));
        cp.GetCtrlComponent<Button>("CampRuleBtn").onClick.AddListener(() => ShowRule(RuleType.LotteryCamp));
        cp.GetCtrlComponent<Button>("CloseBtn").onClick.AddListener(() => gameObject.SetActive(false));
    }

    private void ShowRule(RuleType type)
    {
        GameObject go = DlgMgr.Instance.ShowDlg("RuleDlg", DlgGroup.Middle);
        // RuleDlg takes the section as a plain int, the RuleType value.
        go.GetComponent<RuleDlg>().SetData((int)type);
    }

    private void Draw(bool camp, int times)
    {
        // A camp draw goes to the pool the profile currently names; a normal draw always uses pool
        // 0.
        int type = camp ? PlayerMgr.Instance.Player.Profile.LotteryType : 0;
        Dbase args = new Dbase();
        args.Add("type", type);
        args.Add("times", times);
        // Every draw sent from this dialog is paid in gems.
        args.Add("costType", (int)Pb.ELootDef.ELTD_GEM);
        GameSession.Instance.SendAsyn(3001, args, delegate (Dbase res)
        {
            // On failure no panel opens, and the server's description shows as a tip.
            if (!RpcResponseUtil.IsSuccessAll(res))
            {
                MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                return;
            }
            List<Dbase> bonusLst = res.QueryDbaseList("bonusLst");
            // Only a count of 1 uses the one panel. Any other count, here only 10, goes to the ten
            // panel, which also gets the pool type.
            if (times == 1)
            {
                onePanel.gameObject.SetActive(true);
                onePanel.SetData(bonusLst);
            }
            else
            {
                tenPanel.gameObject.SetActive(true);
                tenPanel.SetData(type, bonusLst);
            }
        }, true);
    }
}
