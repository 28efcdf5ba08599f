using System;
using Game.Config;
using DraroTia;
using DraroTia.Business;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks before a level-up that costs dust, which also ranks the hero up: shows the rank and stat
/// change and the costs; OK runs the level-up.
/// </summary>
public class DlgHeroUpLvlConfirm : MonoBehaviour
{
    private Text txtName;
    private Text txtRank;
    private Text txtProp;
    private Text txtCost;

    private Action onConfirm;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        txtName = pair.GetCtrlComponent<Text>("name");
        txtRank = pair.GetCtrlComponent<Text>("rank");
        txtProp = pair.GetCtrlComponent<Text>("prop");
        txtCost = pair.GetCtrlComponent<Text>("cost");
        pair.GetCtrlComponent<Button>("btnok").onClick.AddListener(OnBtnOk);
        pair.GetCtrlComponent<Button>("btncancel").onClick.AddListener(delegate { gameObject.SetActive(false); });
    }

    public void SetData(string token, Action confirm)
    {
        onConfirm = confirm;
        Hero hero = (Hero)PlayerMgr.Instance.Player.HeroMgr.Query(token);
        txtName.text = hero.hInfo.name;
        DlgHeroUpLevelTip.rankBefore = hero.Quality;
        if (ConfigHelper.GetNextHeroRank(hero.hInfo.group, hero.Quality) == 0)
        {
            // At the group's top rank the dust buys the level only.
            txtRank.text = "已达最高品阶";
            txtProp.text = string.Format("等级：{0} → <color=green>{1}</color>", hero.Level, hero.Level + 1);
        }
        else
        {
            txtRank.text = DlgHeroUpLevelTip.RankChange(hero.Quality, hero.Quality + 1);
            txtProp.text = DlgHeroUpLevelTip.PropChange(bnCommonHelper.PropChangeBeforeUpgrade(hero));
        }

        // The costs of the next level, as the hero dialog shows them.
        HeroGradeInfo ninfo = ConfigMgr.Instance.GetHeroGradeInfo(hero.Level + 1);
        PlayerProfile profile = PlayerMgr.Instance.Player.Profile;
        txtCost.text = string.Format("消耗：\n银两 {0}\n英雄经验 {1}\n武魂 {2}",
            Cost(ninfo.cost_money, profile.Money), Cost(ninfo.cost_hero_exp, profile.HeroExp), Cost(ninfo.cost_dust, profile.Soul));
    }

    private static string Cost(int cost, int total)
    {
        return string.Format(cost > total ? "{0}/<color=red>{1}</color>" : "{0}/{1}", cost, total);
    }

    private void OnBtnOk()
    {
        gameObject.SetActive(false);
        if (onConfirm != null)
        {
            onConfirm();
        }
    }
}
