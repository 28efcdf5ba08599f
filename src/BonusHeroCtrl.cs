/*
 * Shows a hero reward by hosting a HeroItem instance that Awake creates under this object. SetData
 * fills that instance from a hero template id at level 1, sets its display state and the count
 * text, and keeps the token. The instance's click callback opens the hero info dialog only when
 * that token is non-empty.
 */
using Game.Config;
using DraroTia;
using UnityEngine;
using UnityEngine.UI;

public class BonusHeroCtrl : MonoBehaviour
{
    private Text cntTxt;
    private HeroItemCtrl heroCtrl;
    private string token;

    private void Awake()
    {
        var pair = GetComponent<UICtrlPair>();
        this.cntTxt = pair.GetCtrlComponent<Text>("CntTxt");
        GameObject itemPrefab = ABResMgr.LoadMainAsset<GameObject>("HeroItem");
        GameObject itemObj = GameObjectUtil.CreateItem(itemPrefab, transform);
        this.heroCtrl = itemObj.GetComponent<HeroItemCtrl>();
    }

    public void SetData(int heroId, int num, string htoken = "", HeroItemState state = HeroItemState.Normal)
    {
        this.token = htoken;
        // The template setter clears the item's own token, so OnClick uses this class's stored
        // copy instead.
        this.heroCtrl.SetHero_Tmp(heroId, 1, this.OnClick);
        this.heroCtrl.SetState(state);
        this.cntTxt.text = num.ToString();
    }

    /// <summary>
    /// The token and id reported by the item are not used here.
    /// </summary>
    private void OnClick(string tk, int gid)
    {
        if(string.IsNullOrEmpty(this.token))
        {
            return;
        }
        GameObject obj = DlgMgr.Instance.ShowDlg("Hero/DlgHeroInfo", DlgGroup.Middle);
        DlgHeroInfo dlg = obj.GetComponent<DlgHeroInfo>();
        if (dlg != null)
        {
            dlg.SetData(this.token, true, false);
        }
    }
}
