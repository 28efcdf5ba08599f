using System.Collections.Generic;
using System.Text;
using Game.Config;
using DraroTia;
using DraroTia.Business;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown after a grade-up: the hero's rank and stats before and after it.
/// </summary>
public class DlgHeroUpLevelTip : MonoBehaviour
{
    private Text txtName;
    private Text txtRank;
    private Text txtProp;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        txtName = pair.GetCtrlComponent<Text>("name");
        txtRank = pair.GetCtrlComponent<Text>("rank");
        txtProp = pair.GetCtrlComponent<Text>("prop");
        pair.GetCtrlComponent<Button>("btnclose").onClick.AddListener(delegate { gameObject.SetActive(false); });
    }

    /// <summary>
    /// The hero's rank when the grade-up was confirmed: a hero already at its group's top rank
    /// pays the dust and only levels up.
    /// </summary>
    public static int rankBefore;

    public void SetData(string token)
    {
        Hero hero = (Hero)PlayerMgr.Instance.Player.HeroMgr.Query(token);
        txtName.text = hero.hInfo.name;
        if (hero.Quality == rankBefore)
        {
            RankInfo rinfo = ConfigMgr.Instance.GetRankInfo(hero.Quality);
            txtRank.text = string.Format("<color=#{0}>{1}</color>", rinfo.color, rinfo.name);
            txtProp.text = string.Format("等级：{0} → <color=green>{1}</color>", hero.Level - 1, hero.Level);
            return;
        }
        txtRank.text = RankChange(hero.Quality - 1, hero.Quality);
        txtProp.text = PropChange(bnCommonHelper.PropChangeAfterUpgrade(hero));
    }

    /// <summary>
    /// "A → B" with both rank names in their colours.
    /// </summary>
    public static string RankChange(int from, int to)
    {
        RankInfo a = ConfigMgr.Instance.GetRankInfo(from);
        RankInfo b = ConfigMgr.Instance.GetRankInfo(to);
        return string.Format("<color=#{0}>{1}</color> → <color=#{2}>{3}</color>", a.color, a.name, b.color, b.name);
    }

    /// <summary>
    /// One line per entry, "name：before → after", a rise in green.
    /// </summary>
    public static string PropChange(Dictionary<string, int[]> dict)
    {
        StringBuilder sb = new StringBuilder();
        foreach (var item in dict)
        {
            if (sb.Length > 0)
            {
                sb.Append('\n');
            }
            string after = item.Value[1] > item.Value[0] ? string.Format("<color=green>{0}</color>", item.Value[1]) : item.Value[1].ToString();
            sb.AppendFormat("{0}：{1} → {2}", item.Key, item.Value[0], after);
        }
        return sb.ToString();
    }
}
