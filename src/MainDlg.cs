/*
 * Drives the main screen's resource bar, sect level and bottom tab bar, with shortcut buttons that
 * open middle-group dialogs. Awake binds the named controls, click handlers and listeners; profile
 * field changes, broadcast events and dirty-object syncs then push new values into the labels and
 * red points. The five tab buttons share one path through UpdateState, which hides all tab
 * dialogs, recolours the buttons and toggles the side bars before the chosen dialog is shown.
 * Start fills the labels and opens the challenge tab by default. OnDestroy removes the profile
 * listeners and the sync routine using the same keys Awake registered.
 */
using Game.Config;
using Pb;
using DraroTia;
using DraroTia.Business;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Game;
using Swift.Lib;
using Packet.Misc;
using Swift.Server;

public class MainDlg : MonoBehaviour
{
    /// <summary>
    /// Resource and profile labels, bound by control name in Awake and rewritten by ShowInfo and
    /// the profile change handlers.
    /// </summary>
    Text txtName;
    Text txtLevel;
    Slider sdExp;
    Image imgHeadicon;
    Text txtSilver;
    Text txtDiamond;
    Text txtScore;
    Text txtSoul;
    
    Button btnPlus;
    Button btnMenpai;
    Button btnJianghu;
    Button btnFight;
    Button btnHero;
    Button btnChat;
    Button btnPawnshop;
    Button btnTask;
    Button btnBag;
    Button btnMail;
    Button btnFriend;
    Button btnCdKey;
    Button btnQQ;
    Button btnTest;
    Button btnSign;
    Button btnProduct;

    /// <summary>
    /// Red-point markers; all three start hidden and are switched only by the handlers below.
    /// </summary>
    GameObject goTask_RedPoint;
    GameObject goBag_RedPoint;
    GameObject goSign_RedPoint;
    
    /// <summary>
    /// Bars that UpdateState shows or hides depending on which tab is selected.
    /// </summary>
    GameObject goTopBar;
    GameObject goLeftBar;
    GameObject goRightBar;

    void Awake()
    {
        // Every control below is fetched from this UICtrlPair by its registered name, so a renamed
        // prefab control must be renamed here too.
        UICtrlPair pair = GetComponent<UICtrlPair>();

        txtName = pair.GetCtrlComponent<Text>("name");
        txtLevel = pair.GetCtrlComponent<Text>("level");
        sdExp = pair.GetCtrlComponent<Slider>("exp");
        imgHeadicon = pair.GetCtrlComponent<Image>("headicon");
        txtSilver = pair.GetCtrlComponent<Text>("silver");
        txtDiamond = pair.GetCtrlComponent<Text>("diamond");
        txtScore = pair.GetCtrlComponent<Text>("score");
        txtSoul = pair.GetCtrlComponent<Text>("soul");

        goTopBar = pair.GetCtrl("topbar");
        goLeftBar = pair.GetCtrl("leftbar");
        goRightBar = pair.GetCtrl("rightbar");

        btnPlus = pair.GetCtrlComponent<Button>("btnplus");
        btnMenpai = pair.GetCtrlComponent<Button>("btnmenpai");
        btnJianghu = pair.GetCtrlComponent<Button>("btnjianghu");
        btnFight = pair.GetCtrlComponent<Button>("btnfight");
        btnHero = pair.GetCtrlComponent<Button>("btnhero");
        btnChat = pair.GetCtrlComponent<Button>("btnchat");
        btnPawnshop = pair.GetCtrlComponent<Button>("btnpawnshop");
        btnTask = pair.GetCtrlComponent<Button>("btntask");
        btnBag = pair.GetCtrlComponent<Button>("btnbag");
        btnMail = pair.GetCtrlComponent<Button>("btnmail");
        btnFriend = pair.GetCtrlComponent<Button>("btnfriend");
        btnCdKey = pair.GetCtrlComponent<Button>("btncdkey");
        btnQQ = pair.GetCtrlComponent<Button>("QQ");
        btnTest = pair.GetCtrlComponent<Button>("btntest");
        btnSign = pair.GetCtrlComponent<Button>("btnSign");
        btnProduct = pair.GetCtrlComponent<Button>("btnproduct");

        // Unlike the task and bag markers, the sign marker is fetched from the pair directly
        // rather than as a child of its button.
        goSign_RedPoint = pair.GetCtrl("redpoint");
        goSign_RedPoint.SetActive(false);

        goTask_RedPoint = btnTask.transform.Find("redpoint").gameObject;
        goTask_RedPoint.SetActive(false);

        goBag_RedPoint = btnBag.transform.Find("redpoint").gameObject;
        goBag_RedPoint.SetActive(false);

        btnPlus.onClick.AddListener(OnPlusBtn);
        btnMenpai.onClick.AddListener(OnMenpaiBtn);
        btnJianghu.onClick.AddListener(OnJianghuBtn);
        btnFight.onClick.AddListener(OnFightBtn);
        btnHero.onClick.AddListener(OnHeroBtn);
        btnChat.onClick.AddListener(OnChatBtn);
        btnPawnshop.onClick.AddListener(OnPawnshopBtn);
        btnTask.onClick.AddListener(OnTaskBtn);
        btnBag.onClick.AddListener(OnBagBtn);
        btnMail.onClick.AddListener(OnMailBtn);
        btnFriend.onClick.AddListener(OnFriendBtn);
        btnCdKey.onClick.AddListener(OnCdKeyBtn);
        btnQQ.onClick.AddListener(OnQQBtn);
        btnTest.onClick.AddListener(OnTestBtn);
        btnSign.onClick.AddListener(OnSignBtn);
        btnProduct.onClick.AddListener(OnProductBtn);

        // Each key here needs a matching RemoveListener in OnDestroy with the same method group,
        // otherwise the profile keeps calling into a destroyed object.
        PlayerMgr.Instance.Player.Profile.AddListener("gem", OnGemChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("money", OnMoneyChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("soul", OnSoulChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("sectExp", OnSectExpChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("task", OnTaskChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("mstage", OnMainStageChanged);
        // Lets other code switch the main screen to the hero tab, with the same button highlight
        // and bar layout as a click.
        EventSystemManager.Instance.AddListener("OpenHeroDlg", (Swift.Lib.Dbase d) =>
        {
            OnHeroBtn();
        });

        // Re-evaluates the sign, menpai and jianghu markers against the current main stage once
        // something is marked as read.
        EventSystemManager.Instance.AddListener("RedPointRead", (Swift.Lib.Dbase d) =>
        {
            DealRedPoint(PlayerMgr.Instance.Player.Profile.MainStage);
        });
        
        // The three tip handlers differ only in loot type and anchor; a missing config entry makes
        // the click do nothing, and the tip is placed at the label's parent, the area that
        // received the click.
        EventTriggerListener.Get(txtSoul.transform.parent.gameObject).onPointerClick.AddListener(_d =>
        {
            LootTypeInfo info = ConfigMgr.Instance.GetLootTypeInfo((int)ELootDef.ELTD_SOUL);
            if (info == null) return;
            GameObject dlg = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle);
            TipDlg tip = dlg.GetComponent<TipDlg>();
            tip.SetData(info.name, "描述：" + info.desc, txtSoul.transform.parent);
        });

        EventTriggerListener.Get(txtSilver.transform.parent.gameObject).onPointerClick.AddListener(_d =>
        {
            LootTypeInfo info = ConfigMgr.Instance.GetLootTypeInfo((int)ELootDef.ELTD_SILVER);
            if (info == null) return;
            GameObject dlg = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle);
            TipDlg tip = dlg.GetComponent<TipDlg>();
            tip.SetData(info.name, "描述：" + info.desc, txtSilver.transform.parent);
        });

        EventTriggerListener.Get(txtDiamond.transform.parent.gameObject).onPointerClick.AddListener(_d =>
        {
            LootTypeInfo info = ConfigMgr.Instance.GetLootTypeInfo((int)ELootDef.ELTD_GEM);
            if (info == null) return;
            GameObject dlg = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle);
            TipDlg tip = dlg.GetComponent<TipDlg>();
            tip.SetData(info.name, "描述：" + info.desc, txtDiamond.transform.parent);
        });

        // The key is this component's instance ID as a string; OnDestroy must unregister with the
        // identical key.
        IDirtyObject.RegisterSyncRoutine(IDirtyObject.DirtyType.Player, GetInstanceID().ToString(), OnSyncPlayerData);

        // Recomputes only the sign marker, using the same check that DealRedPoint applies first.
        EventSystemManager.Instance.AddListener("RefreshSignPoint", (Swift.Lib.Dbase d) => 
        {
            goSign_RedPoint.SetActive(bnCommonHelper.HasSignReward(PlayerMgr.Instance.Player));
        });
    }

    /// <summary>
    /// The profile listeners, the sync routine and the event listeners are unregistered here.
    /// </summary>
    private void OnDestroy()
    {
        // Removal mirrors the registrations in Awake key for key.
        PlayerMgr.Instance.Player.Profile.RemoveListener("gem", OnGemChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("money", OnMoneyChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("soul", OnSoulChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("sectExp", OnSectExpChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("task", OnTaskChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("mstage", OnMainStageChanged);

        IDirtyObject.UnregisterSyncRoutine(IDirtyObject.DirtyType.Player, GetInstanceID().ToString());
        EventSystemManager.Instance.RemoveListeners(this);
    }
    // Start is called before the first frame update
    void Start()
    {
        // Labels are filled before a tab opens so the first frame shows current values.
        ShowInfo();
        // Opens the challenge tab by default, which also sets the initial button colours and bar
        // visibility through UpdateState.
        OnFightBtn();
        // Both arguments are ignored; the handler reads the profile directly, so this call just
        // sets the task marker's initial state.
        OnTaskChanged(0, 0);
        DealRedPoint(PlayerMgr.Instance.Player.Profile.MainStage);
        //调用ChatMgr接口获取旧消息
        ChatMgr.Instance.GetOldMsg();
    }

    void ShowInfo()
    {
        txtDiamond.text = PlayerMgr.Instance.Player.Profile.Gem.ToString();
        txtSilver.text = PlayerMgr.Instance.Player.Profile.Money.ToString();
        txtSoul.text = PlayerMgr.Instance.Player.Profile.Soul.ToString();
        txtName.text = PlayerMgr.Instance.Player.Profile.Name;

        // Level and progress are both derived from the one total sect experience value; see
        // SetExp.
        SetExp(PlayerMgr.Instance.Player.Profile.SectExp);
    }

    //设置门派等级和经验
    void SetExp(int exp)
    {
        int subexp;
        // SectLevelCalc returns the level and puts the experience left over within that level into
        // subexp.
        int level = bnCommonHelper.SectLevelCalc(exp, out subexp);
        txtLevel.text = string.Format("{0}级", level);
        // The slider fraction is leftover experience over the amount needed for the next level,
        // e.g. subexp 30 with 120 needed gives 0.25; the 1f factor forces float division, since
        // integer division would give 0 for every partial level.
        sdExp.value = 1f * subexp / ConfigHelper.GetSectExp(level + 1);
    }
    // Update is called once per frame
    void Update()
    {
    }

    private void OnGemChanged(object oldval, object newval)
    {
        // newval must be a boxed int; any other boxed type throws on the unboxing cast, and the
        // same holds for the handlers below.
        txtDiamond.text = ((int)newval).ToString();
    }

    private void OnMoneyChanged(object oldval, object newval)
    {
        txtSilver.text = ((int)newval).ToString();
    }

    private void OnSoulChanged(object oldval, object newval)
    {
        txtSoul.text = ((int)newval).ToString();
    }

    private void OnSectExpChanged(object oldval, object newval)
    {
        // Passes the total through SetExp so level text and slider stay consistent.
        SetExp((int)newval);
    }

    private void OnTaskChanged(object oldval, object newval)
    {
        // The marker reflects the whole profile's unreceived tasks, not the changed values passed
        // in.
        goTask_RedPoint.SetActive(PlayerMgr.Instance.Player.Profile.HasUnReceivedTask());
    }

    private void OnMainStageChanged(object oldval, object newval)
    {
        DealRedPoint((int)newval);
    }

    /// <summary>
    /// Called from Start, from a main stage change and from the RedPointRead event, so it must
    /// recompute every marker from scratch.
    /// </summary>
    private void DealRedPoint(int stageid)
    {
        goSign_RedPoint.SetActive(bnCommonHelper.HasSignReward(PlayerMgr.Instance.Player));

        GameObject menpaiRedPoint = btnMenpai.transform.Find("redpoint").gameObject;
        GameObject jianghuRedPoint = btnJianghu.transform.Find("redpoint").gameObject;
        // Both markers are cleared first and any later rule may turn one back on, so each marker
        // lights when at least one of its rules holds.
        menpaiRedPoint.SetActive(false);
        jianghuRedPoint.SetActive(false);
        // Each rule fires only when its feature is unlocked at this stage and its known flag is
        // not yet set; e.g. a stage at or past WineShopUnlock with "wineKnown" unset lights the
        // menpai marker.
        if (!RedPointMgr.Instance.CheckKnown("wineKnown") && stageid >= GlobalConst.WineShopUnlock)
        {
            menpaiRedPoint.SetActive(true);
        }
        if (!RedPointMgr.Instance.CheckKnown("marketKnown") && stageid >= GlobalConst.MarketUnlock)
        {
            menpaiRedPoint.SetActive(true);
        }
        if (!RedPointMgr.Instance.CheckKnown("upgradeKnown") && stageid >= GlobalConst.UpgradeUnlock)
        {
            menpaiRedPoint.SetActive(true);
        }
        // Tower and train unlocks feed the jianghu marker instead of the menpai one.
        if (!RedPointMgr.Instance.CheckKnown("towerKnown") && stageid >= GlobalConst.ForceShowUnlock)
        {
            jianghuRedPoint.SetActive(true);
        }
        if (!RedPointMgr.Instance.CheckKnown("trainKnown") && stageid >= GlobalConst.TrainUnlock)
        {
            jianghuRedPoint.SetActive(true);
        }
    }

    /// <summary>
    /// 门派
    /// </summary>
    void OnMenpaiBtn()
    {
        UpdateState(btnMenpai);
        GameObject dlg = DlgMgr.Instance.ShowDlg("DlgMenpai", DlgGroup.Bottom);
        DlgMenpai dlgMenpai = dlg.GetComponent<DlgMenpai>();
        // SetData is skipped when the shown object lacks the expected component; the same guard
        // appears in the other tab handlers.
        if (dlgMenpai != null)
        {
            dlgMenpai.SetData();
        }
    }

    /// <summary>
    /// 江湖
    /// </summary>
    void OnJianghuBtn()
    {
        UpdateState(btnJianghu);

        GameObject dlg = DlgMgr.Instance.ShowDlg("DlgJianghu", DlgGroup.Bottom);
        DlgJianghu dlgJianghu = dlg.GetComponent<DlgJianghu>();
        if (dlgJianghu != null)
        {
            dlgJianghu.SetData();
        }
    }

    /// <summary>
    /// 挑战
    /// </summary>
    void OnFightBtn()
    {
        UpdateState(btnFight);

        // The challenge dialog needs no SetData call, only to be shown.
        DlgMgr.Instance.ShowDlg("ChallengeDlg", DlgGroup.Bottom);
    }

    /// <summary>
    /// 英雄
    /// </summary>
    void OnHeroBtn()
    {
        UpdateState(btnHero);

        GameObject dlg = DlgMgr.Instance.ShowDlg("Hero/DlgHeroList", DlgGroup.Bottom);
        DlgHeroList DlgHero = dlg.GetComponent<DlgHeroList>();
        if (DlgHero != null)
        {
            DlgHero.SetData();
        }
    }
    /// <summary>
    /// 聊天
    /// </summary>
    void OnChatBtn()
    {
        UpdateState(btnChat);
        GameObject dlg = DlgMgr.Instance.ShowDlg("ChatDlg", DlgGroup.Bottom);
        ChatBigDlg bigdlg = dlg.GetComponent<ChatBigDlg>();
        if (bigdlg != null)
        {
            bigdlg.ShowData();
        }
    }

    /// <summary>
    /// Hides the five bottom-group tab dialogs; a new tab dialog opened through UpdateState must
    /// also be added here or it would stay visible under the next tab.
    /// </summary>
    void HideAll()
    {
        DlgMgr.Instance.HideDlg("DlgMenpai");
        DlgMgr.Instance.HideDlg("DlgJianghu");
        DlgMgr.Instance.HideDlg("ChallengeDlg");
        DlgMgr.Instance.HideDlg("Hero/DlgHeroList");
        DlgMgr.Instance.HideDlg("ChatDlg");
    }

    void UpdateState(Button btn)
    {
        // Hiding comes first so that the dialog shown after UpdateState returns is the only tab
        // dialog visible.
        HideAll();

        SetBtnSelected(btnMenpai, btn == btnMenpai);
        SetBtnSelected(btnJianghu, btn == btnJianghu);
        SetBtnSelected(btnFight, btn == btnFight);
        SetBtnSelected(btnHero, btn == btnHero);
        SetBtnSelected(btnChat, btn == btnChat);

        // Hero and chat hide the right bar and the group button; only chat also hides the top bar.
        goRightBar.SetActive(btn != btnHero && btn != btnChat);
        goTopBar.SetActive(btn != btnChat);
        btnQQ.gameObject.SetActive(btn != btnHero && btn != btnChat);
    }

    void SetBtnSelected(Button btn, bool selected)
    {
        if (selected)
        {
            // Selected tabs get a light grey background with white text, unselected ones dark grey
            // with yellow text; each tab button needs a child named "Text".
            btn.GetComponent<Image>().color = new Color(229f / 255f, 229f / 255f, 229f / 255f);
            btn.transform.Find("Text").GetComponent<Text>().color = new Color(1f, 1f, 1f);
        }
        else
        {
            btn.GetComponent<Image>().color = new Color(92f / 255f, 92f / 255f, 92f / 255f);
            btn.transform.Find("Text").GetComponent<Text>().color = new Color(1f, 248f / 255f, 115f / 255f);
        }
    }

    void OnCdKeyBtn()
    {
        // The entered key is sent as the "key" field of the request.
        MsgBoxMgr.Instance.ShowInputMessage("密令", (key) =>
        {
            Dbase props = new Dbase();
            props.Add("key", key);

            GameSession.Instance.SendAsyn((ushort)ERpc.RPC_INPUT_CDKEY_ASYNC, props, (res) =>
            {
                // A failed response shows its description and stops, so no bonus dialog appears.
                if (!RpcResponseUtil.IsSuccessAll(res))
                {
                    MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                    return;
                }
                List<Dbase> list = res.QueryList<Dbase>("bonusLst");
                // The bonus dialog opens only for a non-empty reward list; a successful response
                // with no rewards shows nothing.
                if (list != null && list.Count > 0)
                {
                    GameObject dlg = DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle);
                    BonusDlg bonusDlg = dlg.GetComponent<BonusDlg>();
                    bonusDlg.SetData(list, string.Empty);
                }
            }, true);
        });
    }

    void OnPawnshopBtn()
    {
    }

    void OnTaskBtn()
    {
        GameObject dlg = DlgMgr.Instance.ShowDlg("TaskDlg", DlgGroup.Middle);
        TaskDlg taskDlg = dlg.GetComponent<TaskDlg>();
        if (taskDlg != null)
        {
            taskDlg.SetData();
        }
    }

    void OnBagBtn()
    {
        GameObject dlg = DlgMgr.Instance.ShowDlg("PackDlg", DlgGroup.Middle);
        PackDlg packDlg = dlg.GetComponent<PackDlg>();
        if (packDlg != null)
        {
            packDlg.SetData();
        }
        // Opening the bag counts as having seen the new item, so the marker is cleared here.
        goBag_RedPoint.SetActive(false);
    }

    void OnMailBtn()
    {
    }

    void OnFriendBtn()
    {
    }

    void OnProductBtn()
    {
        DlgMgr.Instance.ShowDlg("AFKDlg", DlgGroup.Middle);
    }

    void OnPlusBtn()
    {
    }

    void OnQQBtn()
    {
        string url = "https://jq.qq.com/?_wv=1027&k=GROUP_INVITE_KEY";
        // Application.OpenURL hands the fixed URL to the platform to open outside the game.
        Application.OpenURL(url);
    }
    void OnTestBtn()
    {
        GameObject dlg = DlgMgr.Instance.ShowDlg("RuleDlg", DlgGroup.Middle);
        RuleDlg ruleDlg = dlg.GetComponent<RuleDlg>();
        // The rules dialog is told which rule set to show through this enum value.
        ruleDlg.SetData((int)RuleType.Test);
    }
    void OnSignBtn()
    {
        GameObject dlg = DlgMgr.Instance.ShowDlg("SignDlg", DlgGroup.Middle);
        SignDlg signDlg = dlg.GetComponent<SignDlg>();
        signDlg.SetData();
    }

    /// <summary>
    /// Invoked for every dirty player object; only items and skills are handled, and while this
    /// screen's object is inactive all updates are dropped.
    /// </summary>
    void OnSyncPlayerData(IDirtyObject d, Dbase props, Dbase dirtyFields)
    {
        if (!gameObject.activeSelf) return;
        if (d != null)
        {
            try
            {
                if (d is Stuff)
                {
                    GameObject go = DlgMgr.Instance.FindDlg("PackDlg");
                    // No marker is raised while the bag dialog is open and active, since the
                    // player is already looking at the items.
                    if (go != null && go.activeSelf) return;

                    // The item is looked up again by index in the player's item manager, and a
                    // missing entry ends handling quietly.
                    Stuff stuff = (Stuff)PlayerMgr.Instance.Player.StuffMgr.Query(((DataObject)d).Index);
                    if (stuff == null) return;

                    // Only consumables of sub type 2 raise the bag marker; other item changes
                    // leave it alone.
                    if (stuff.stInfo.type == ItemTypeDefine.Consume && stuff.stInfo.sub_type == 2)
                    {
                        // 上古宝物
                        goBag_RedPoint.SetActive(true);
                    }
                }
                else if (d is Skill && dirtyFields.ContainsKey("token"))
                {
                    // Skills are handled only when the "token" field is among the dirty fields,
                    // and skills flagged priv are skipped.
                    Skill skill = (Skill)d;
                    if (skill.priv)
                        return;

                    // The skill is marked as unchecked, and an existing menpai dialog is asked to
                    // refresh; if that dialog has not been created yet, nothing more happens.
                    skill.IsCheck = false;
                    // 通知 DlgMenpai 刷新
                    GameObject go = DlgMgr.Instance.FindDlg("DlgMenpai");
                    if (go == null) return;

                    DlgMenpai menpaiDlg = go.GetComponent<DlgMenpai>();
                    if (menpaiDlg != null) menpaiDlg.RefreshData();
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged and the stack trace is dropped, so a
                // failing sync leaves the markers as they were without stopping later syncs.
                LogHelper.LogError(e.Message);
            }
        }
    }
}
