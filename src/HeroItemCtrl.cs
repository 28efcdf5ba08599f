/*
 * Renders one hero slot (head, camp, frame and level) and routes frame clicks to a callback with
 * the slot's token and id. A slot can be filled from an owned Hero or its token, which is looked
 * up in the player's hero manager. It can also be filled from a hero template id or an NPC
 * template id. Each of these reads the matching config and throws when the entry is missing.
 * ShowHero_Tmp instead sets the visuals directly from camp, rank and icon values. SetState
 * switches the overlay markers so that at most one is shown.
 */
using Game.Config;
using DraroTia;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 英雄栏位
/// </summary>
public class HeroItemCtrl : MonoBehaviour
{
    /// <summary>
    /// Empty for template and NPC slots; only SetData_Ins sets a real value, and clicks report it.
    /// </summary>
    private string token;

    /// <summary>
    /// Config id used for lookups and click reports; for owned heroes RefreshData copies it from
    /// the Hero record.
    /// </summary>
    private int id;

    private Image imgHead;
    private Image imgCamp;
    private Button btnFrame;
    private Text txtLevel;
    


    public int Camp;
    
    public Hero Hero;

    private GameObject lockOb;
    private GameObject selGreenOb;
    private GameObject selYellowOb;
    private GameObject upArrowOb;
    private GameObject plusSignOb;
    private GameObject rankMaxOb;
    private GameObject highlightOb;
    private GameObject redpointOb;
    private GameObject chiefOb;

    public HeroItemState State;
    public System.Action<string,int> OnClickEvent;

    public string heroToken
    {
        get
        {
            return this.token;
        }
    }

    private void Awake()
    {
        var pair =GetComponent<UICtrlPair>();
        this.imgHead = pair.GetCtrlComponent<Image>("head");
        this.imgCamp = pair.GetCtrlComponent<Image>("camp");
        this.btnFrame = pair.GetCtrlComponent<Button>("frame");
        this.txtLevel = pair.GetCtrlComponent<Text>("level");
        this.lockOb = pair.GetCtrl("Lock");
        this.selGreenOb = pair.GetCtrl("SelGreen");
        this.selYellowOb = pair.GetCtrl("SelYellow");
        this.upArrowOb = pair.GetCtrl("UpArrow");
        this.plusSignOb = pair.GetCtrl("PlusSign");
        this.rankMaxOb = pair.GetCtrl("RankMax");
        this.highlightOb = pair.GetCtrl("Highlight");
        this.redpointOb = pair.GetCtrl("redpoint");
        this.chiefOb = pair.GetCtrl("Chief");

        this.btnFrame.onClick.AddListener(this.OnBtnFrameClick);

    }

    public void SetRaycastTarget(bool enable)
    {
        // With raycasts off, the frame image no longer receives clicks.
        this.btnFrame.image.raycastTarget = enable;
    }

    /// <summary>
    /// Each marker is shown only when the state matches it, so Normal or any state not listed hides
    /// them all. The red point reference is accessed with ?., so a slot without one is allowed.
    /// </summary>
    public void SetState(HeroItemState state)
    {
        this.State = state;
        this.lockOb.SetActive(state == HeroItemState.Locked);
        this.selGreenOb.SetActive(state == HeroItemState.SelGreen);
        this.selYellowOb.SetActive(state == HeroItemState.SelYellow);
        this.upArrowOb.SetActive(state == HeroItemState.UpArrow);
        this.plusSignOb.SetActive(state == HeroItemState.PlusSign);
        this.rankMaxOb.SetActive(state == HeroItemState.RankMax);
        this.highlightOb.SetActive(state == HeroItemState.Highlight);
        this.redpointOb?.SetActive(state == HeroItemState.RedPoint);
        this.chiefOb.SetActive(state == HeroItemState.Chief);
    }

    /// <summary>
    /// A null hero is stored, but the token, id, visuals and previous callback stay unchanged.
    /// </summary>
    public void SetData(Hero hero, System.Action<string, int> clickevent = null)
    {
        Hero = hero;
        if (hero != null)
        {
            this.SetData_Ins(hero.Token, clickevent);
        }
    }

    /// <summary>
    /// Replaces any earlier callback with the given one, including null.
    /// </summary>
    public void SetData_Ins(string ins_token, System.Action<string, int> clickevent = null)
    {
        token  = ins_token;
        OnClickEvent = clickevent;

        RefreshData();
    }

    /// <summary>
    /// Clears the token, so clicks report an empty token with the template id; the level text comes
    /// from the argument, not from config.
    /// </summary>
    public void SetHero_Tmp(int tmp_id, int level, System.Action<string, int> clickevent = null)
    {
        token = string.Empty;
        id = tmp_id;
        OnClickEvent = clickevent;
        this.ShowHeroInfo();

        this.txtLevel.text = string.Format("{0}级", level);
    }
    /// <summary>
    /// Sets the visuals from raw values without any config lookup and hides the level text; token,
    /// id and callback keep their earlier values.
    /// </summary>
    public void ShowHero_Tmp(int camp, int rank,int icon)
    {
        this.Camp = camp;

        this.imgCamp.sprite = IconMgr.GetCamp(Camp.ToString());
        this.btnFrame.image.sprite = IconMgr.GetHeroFrame(rank.ToString());
        this.txtLevel.gameObject.SetActive(false);
        this.imgHead.sprite = IconMgr.GetHero(icon.ToString());
    }
    

    /// <summary>
    /// Like SetHero_Tmp, but reads the NPC config, which also supplies the level text.
    /// </summary>
    public void SetNpc_Tmp(int tmp_id, System.Action<string, int> clickevent = null)
    {
        token = string.Empty;

        id = tmp_id;

        OnClickEvent = clickevent;

        this.ShowNpcInfo();
    }

    /// <summary>
    /// Throws if the token is not among the player's heroes; otherwise it takes the id and level
    /// from the live record, so calling it again picks up current values.
    /// </summary>
    public void RefreshData()
    {
        Hero hero = (Hero)PlayerMgr.Instance.Player.HeroMgr.Query(token);
        if (hero == null)
        {
            throw new Exception(string.Format("找不到该英雄{0}",token));
        }
        Hero = hero;
        this.id = hero.id;
        this.ShowHeroInfo();

        this.txtLevel.text = string.Format("{0}级", hero.Level);
    }

    /// <summary>
    /// An unknown id throws before any sprite is changed.
    /// </summary>
    private void ShowHeroInfo()
    {
        HeroInfo hinfo = ConfigMgr.Instance.GetHeroInfo(id);
        if(hinfo == null)
        {
            throw new Exception(string.Format("找不到英雄配置信息{0}",id));
        }
        this.Camp = hinfo.camp;
        this.imgCamp.sprite = IconMgr.GetCamp(Camp.ToString());
        this.imgHead.sprite = IconMgr.GetHero(hinfo.icon.ToString());
        this.btnFrame.image.sprite = IconMgr.GetHeroFrame(hinfo.rank.ToString());
    }

    private void ShowNpcInfo()
    {
        NpcInfo ninfo = ConfigMgr.Instance.GetNpcInfo(this.id);
        if(ninfo == null)
        {
            throw new Exception(string.Format("找不到怪物配置信息{0}", this.id));
        }
        this.Camp = ninfo.camp;
        this.imgCamp.sprite = IconMgr.GetCamp(Camp.ToString());
        this.imgHead.sprite = IconMgr.GetNpc(ninfo.icon.ToString());
        this.btnFrame.image.sprite = IconMgr.GetHeroFrame(ninfo.rank.ToString());
        this.txtLevel.text = string.Format("{0}级", ninfo.grade);
    }

    /// <summary>
    /// Without a callback, the click is ignored.
    /// </summary>
    private void OnBtnFrameClick()
    {
        if(this.OnClickEvent == null)
        {
            return;
        }
        this.OnClickEvent(this.token, this.id);
    }
}
