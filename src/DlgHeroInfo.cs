/*
 * Shows a detail panel for the hero token passed to SetData and drives its level-up, unequip-all,
 * reset and slogan-share actions. ShowInfo is the one refresh path: it reads the hero from the
 * player's hero manager and fills rank, name, slogan, skill grade, level-up costs, stats,
 * equipment and skills. It can also pop a tip listing the stat changes that ShowProp collects by
 * comparing the old label text with the new values. Each server action sends the token through
 * GameSession, and its callback calls ShowInfo again on success or shows the error text. Holding
 * the level-up button repeats upgrades through a coroutine. A player-data sync routine registered
 * in Awake and removed in OnDestroy refreshes the panel when one of the hero's equipped items
 * changes.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Swift.Lib;
using Swift.Server;
using Game.Config;
using DraroTia;
using DraroTia.Business;

public class DlgHeroInfo : MonoBehaviour
{
	Image imgRankbg;
	Image imgRankicon;

	Text txtname;
	HeroItemCtrl heroitem;
	GameObject goCost;
	Transform tsMoneyCost;
	Transform tsExpCost;
	Transform tsDustCost;
	Button btnUplevel;
	Button btnCancel;

	Text txtScore;
	Transform tsProp;

	Text txtCannotUplevel;

	Text txtSkillGrade;
	Text txtRank;

	Button btnPre;
	Button btnNext;
	Button btnTakeOff;
	Button btnReset;
	Text txtUpLevel;

	Text txtSlogan;
	Button btnInfo;
	Button btnSlogan;

	DlgHeroInfo_Equip dlgEquip;
	DlgHeroInfo_Skill dlgSkill;

	/// <summary>
	/// Token of the shown hero, set by SetData and used by every lookup and server request.
	/// </summary>
	string token;

	/// <summary>
	/// Reused buffer for the stat-change tip; ShowProp clears and refills it, and ShowInfo reads
	/// it.
	/// </summary>
	StringBuilder sbPropChange;

	public Action<string> OnNextEvent;
	public Action<string> OnPreEvent;

	void Awake()
	{
		UICtrlPair uiCtrls = GetComponent<UICtrlPair>();

		imgRankbg = uiCtrls.GetCtrlComponent<Image>("rankbg");
		imgRankicon = uiCtrls.GetCtrlComponent<Image>("rankicon");
		txtname = uiCtrls.GetCtrlComponent<Text>("name");
		heroitem = uiCtrls.GetCtrlComponent<HeroItemCtrl>("heroitem");
		goCost = uiCtrls.GetCtrl("cost");
		tsMoneyCost = uiCtrls.GetCtrlComponent<Transform>("costsilver");
		tsExpCost = uiCtrls.GetCtrlComponent<Transform>("costexp");
		tsDustCost = uiCtrls.GetCtrlComponent<Transform>("costdust");
		btnUplevel = uiCtrls.GetCtrlComponent<Button>("btnuplevel");
		btnCancel = uiCtrls.GetCtrlComponent<Button>("btncancel");

		txtScore = uiCtrls.GetCtrlComponent<Text>("score");
		txtCannotUplevel = uiCtrls.GetCtrlComponent<Text>("cannotuplevel");

		tsProp = uiCtrls.GetCtrlComponent<Transform>("heroprop");
		dlgEquip = uiCtrls.GetCtrlComponent<DlgHeroInfo_Equip>("heroequip");
		dlgSkill = uiCtrls.GetCtrlComponent<DlgHeroInfo_Skill>("heroskill");
		txtSkillGrade = uiCtrls.GetCtrlComponent<Text>("skill_grade");
		txtRank = uiCtrls.GetCtrlComponent<Text>("txtrank");

		btnPre = uiCtrls.GetCtrlComponent<Button>("btnpre");
		btnNext = uiCtrls.GetCtrlComponent<Button>("btnnext");
		btnTakeOff = uiCtrls.GetCtrlComponent<Button>("btnTakeOff");
		btnReset = uiCtrls.GetCtrlComponent<Button>("btnReset");
		txtUpLevel = uiCtrls.GetCtrlComponent<Text>("txtUpLevel");

		txtSlogan = uiCtrls.GetCtrlComponent<Text>("txtslogan");
		btnSlogan = uiCtrls.GetCtrlComponent<Button>("btnslogan");

		btnPre.onClick.AddListener(OnBtnPre);
		btnNext.onClick.AddListener(OnBtnNext);

		btnUplevel.onClick.AddListener(OnBtnUpLevel);
		btnCancel.onClick.AddListener(OnBtnCancel);
		btnTakeOff.onClick.AddListener(TakeOffAllEquip_Confirm);
		btnReset.onClick.AddListener(ResetHero_Confirm);
		btnSlogan.onClick.AddListener(OnBtnSlogan);

		// Pressing and releasing the level-up button start and stop the repeat loop; the normal
		// click still fires its own OnBtnUpLevel.
		EventTriggerListener.Get(btnUplevel.gameObject).onPointerDown.AddListener(OnBeginGrow);
		EventTriggerListener.Get(btnUplevel.gameObject).onPointerUp.AddListener(OnEndGrow);

		btnInfo = uiCtrls.GetCtrlComponent<Button>("btnInfo");
		// Opening the rules marks them as known, so the red dot on the info button stays off in
		// later SetData calls.
		btnInfo.onClick.AddListener(delegate
		{
			RedPointMgr.Instance.SetKnown("SkillRuleKnown");
			SetRuleRedPoint(false);

			GameObject go = DlgMgr.Instance.ShowDlg("RuleDlg", DlgGroup.Middle);
			RuleDlg dlg = go.GetComponent<RuleDlg>();
			dlg.SetData((int)RuleType.Skill); //英雄气海
		});

		// Keyed by this component's instance id, so several panels can register side by side;
		// OnDestroy removes the same key.
		IDirtyObject.RegisterSyncRoutine(IDirtyObject.DirtyType.Player, GetInstanceID().ToString(), OnSyncPlayerData);

		sbPropChange = new StringBuilder();
	}

	void OnDestroy()
	{
		IDirtyObject.UnregisterSyncRoutine(IDirtyObject.DirtyType.Player, GetInstanceID().ToString());
	}

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	/// <summary>
	/// canUplevel hides the level-up button outright, while SetCanUplevel inside ShowInfo only
	/// changes whether it is clickable. Each red dot shows until its known flag is set.
	/// </summary>
	public void SetData(string htoken, bool canUplevel = true, bool canSwitch = true)
	{
		this.token = htoken;
		ShowInfo();

		btnUplevel.gameObject.SetActive(canUplevel);
		btnPre.gameObject.SetActive(canSwitch);
		btnNext.gameObject.SetActive(canSwitch);

		SetRuleRedPoint(!RedPointMgr.Instance.CheckKnown("SkillRuleKnown"));
		SetUpLevelRedPoint(!RedPointMgr.Instance.CheckKnown("HeroUplevel"));
	}

	/// <summary>
	/// Throws when the token no longer maps to a hero. The change tip appears only when requested,
	/// the panel is active, and ShowProp found a stat that differs.
	/// </summary>
	void ShowInfo(bool showPropChange = false)
	{
		Hero hobj = PlayerMgr.Instance.Player.HeroMgr.Query(token) as Hero;
		if (hobj == null)
		{
			throw new Exception(string.Format("找不到英雄数据{0}", token));
		}

		RankInfo rankInfo = ConfigMgr.Instance.GetRankInfo(hobj.Quality);
		imgRankbg.sprite = IconMgr.GetRankbg(rankInfo.sign_bg.ToString());
		imgRankicon.sprite = IconMgr.GetRankIcon(rankInfo.sign_icon.ToString());
		txtRank.text = string.Format("<color=#{0}>{1}</color>", rankInfo.color, rankInfo.name);

		txtname.text = string.Format("<color=#{0}>{1}</color>", rankInfo.color, hobj.hInfo.name);

		if (bnCommonHelper.CanReadSlogan(hobj.Quality))
		{
			txtSlogan.text = string.Format("{0} <color=grey>(点击分享)</color>", hobj.hInfo.dialogue);
		}
		else
		{
			txtSlogan.text = "品阶不足，无法参悟";
		}

		// Skill grade 10 is treated as the cap and gets a MAX suffix.
		if (rankInfo.skill_grade == 10)
		{
			txtSkillGrade.text = string.Format("气海：{0}级（MAX）", rankInfo.skill_grade);
		}
		else
		{
			txtSkillGrade.text = string.Format("气海：{0}级", rankInfo.skill_grade);
		}


		heroitem.SetData_Ins(token);

		SetCanUplevel(hobj.hInfo.group, hobj.Level, rankInfo.grade_limit);
		// Costs are read for level + 1, and only when SetCanUplevel left the cost block visible,
		// so no grade info is fetched at a level cap.
		if (goCost.activeSelf)
		{
			int nextlevel = hobj.Level + 1;
			HeroGradeInfo ninfo = ConfigMgr.Instance.GetHeroGradeInfo(nextlevel);
			SetCost(tsMoneyCost, ninfo.cost_money, PlayerMgr.Instance.Player.Profile.Money);
			SetCost(tsExpCost, ninfo.cost_hero_exp, PlayerMgr.Instance.Player.Profile.HeroExp);
			SetCost(tsDustCost, ninfo.cost_dust, PlayerMgr.Instance.Player.Profile.Soul);
		}

		ShowProp(hobj);

		dlgEquip.SetData(hobj, OnEquipChange);
		dlgSkill.SetData(hobj, null, true);

		txtScore.text = string.Format("战斗力：{0}", bnCommonHelper.ForceScoreCalc(hobj));

		if (showPropChange && gameObject.activeSelf && sbPropChange.Length > 0)
		{
			MsgBoxMgr.Instance.ShowTipMessage(sbPropChange.ToString());
		}
	}

	/// <summary>
	/// The hero group's total cap is checked before the current rank's cap. Either one disables the
	/// button and swaps the cost block for an explanation. For example, level 30 with a rank limit
	/// of 30 and a group max of 60 shows the advance hint.
	/// </summary>
	void SetCanUplevel(int herogid, int level, int lvl_limit)
	{
		if (ConfigHelper.GetHeroTotalMaxLevel(herogid) == level)
		{
			goCost.SetActive(false);
			txtUpLevel.text = "已达等级上限";
			txtUpLevel.gameObject.SetActive(true);
			btnUplevel.interactable = false;
		}
		else if (level == lvl_limit)
		{
			goCost.SetActive(false);
			txtUpLevel.text = "进阶英雄提升等级上限";
			txtUpLevel.gameObject.SetActive(true);
			btnUplevel.interactable = false;

		}
		else
		{
			goCost.SetActive(true);
			txtUpLevel.gameObject.SetActive(false);
			btnUplevel.interactable = true;
		}
	}

	/// <summary>
	/// Shown as cost/owned, with the owned amount in red when it falls short, for example cost 500
	/// with 300 owned. A zero or negative cost hides the row.
	/// </summary>
	void SetCost(Transform ts, int cost, int total)
	{
		if (cost > 0)
		{
			ts.gameObject.SetActive(true);
			Text txt = ts.Find("val").GetComponent<Text>();
			if (cost > total)
			{
				txt.text = string.Format("{0}/<color=red>{1}</color>", cost, total);
			}
			else
			{
				txt.text = string.Format("{0}/{1}", cost, total);
			}
		}
		else
		{
			ts.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Each stat's old value is parsed from the label that still shows the last refresh, so the
	/// difference is what this refresh changed. A difference is computed only when the label parses
	/// as a number. Level and damage type are rewritten without tracking.
	/// </summary>
	void ShowProp(Hero h)
	{
		int oldVal = 0;
		int change = 0;

		Text valtxt = null;

		sbPropChange.Clear();

		valtxt = tsProp.Find("level/val").GetComponent<Text>();
		valtxt.text = h.Level.ToString();

		valtxt = tsProp.Find("hp/val").GetComponent<Text>();
		if (int.TryParse(valtxt.text, out oldVal))
		{
			change = h.HP - oldVal;
		}
		valtxt.text = h.HP.ToString();
		if (change != 0)
		{
			if (change > 0)
			{
				sbPropChange.Append(string.Format("<color=green>生命+{0}</color>", change));
			}
			else
			{
				sbPropChange.Append(string.Format("<color=red>生命{0}</color>", change));
			}
			sbPropChange.AppendLine();
		}

		valtxt = tsProp.Find("attack/val").GetComponent<Text>();
		if (int.TryParse(valtxt.text, out oldVal))
		{
			change = h.Attack - oldVal;
		}
		valtxt.text = h.Attack.ToString();
		if (change != 0)
		{
			if (change > 0)
			{
				sbPropChange.Append(string.Format("<color=green>攻击+{0}</color>", change));
			}
			else
			{
				sbPropChange.Append(string.Format("<color=red>攻击{0}</color>", change));
			}
			sbPropChange.AppendLine();
		}

		valtxt = tsProp.Find("defend/val").GetComponent<Text>();
		if (int.TryParse(valtxt.text, out oldVal))
		{
			change = h.Defend - oldVal;
		}
		valtxt.text = h.Defend.ToString();
		if (change != 0)
		{
			if (change > 0)
			{
				sbPropChange.Append(string.Format("<color=green>防御+{0}</color>", change));
			}
			else
			{
				sbPropChange.Append(string.Format("<color=red>防御{0}</color>", change));
			}
			sbPropChange.AppendLine();
		}

		valtxt = tsProp.Find("type/val").GetComponent<Text>();
		valtxt.text = DamageTypeDefine.GetName(h.hInfo.type);

		valtxt = tsProp.Find("agi/val").GetComponent<Text>();
		if (int.TryParse(valtxt.text, out oldVal))
		{
			change = h.Agi - oldVal;
		}
		valtxt.text = h.Agi.ToString();
		if (change != 0)
		{
			if (change > 0)
			{
				sbPropChange.Append(string.Format("<color=green>身法+{0}</color>", change));
			}
			else
			{
				sbPropChange.Append(string.Format("<color=red>身法{0}</color>", change));
			}
			sbPropChange.AppendLine();
		}

		valtxt = tsProp.Find("str/val").GetComponent<Text>();
		if (int.TryParse(valtxt.text, out oldVal))
		{
			change = h.Str - oldVal;
		}
		valtxt.text = h.Str.ToString();
		if (change != 0)
		{
			if (change > 0)
			{
				sbPropChange.Append(string.Format("<color=green>筋骨+{0}</color>", change));
			}
			else
			{
				sbPropChange.Append(string.Format("<color=red>筋骨{0}</color>", change));
			}
			sbPropChange.AppendLine();
		}

		valtxt = tsProp.Find("mag/val").GetComponent<Text>();
		if (int.TryParse(valtxt.text, out oldVal))
		{
			change = h.Mag - oldVal;
		}
		valtxt.text = h.Mag.ToString();
		if (change != 0)
		{
			if (change > 0)
			{
				sbPropChange.Append(string.Format("<color=green>内力+{0}</color>", change));
			}
			else
			{
				sbPropChange.Append(string.Format("<color=red>内力{0}</color>", change));
			}
			sbPropChange.AppendLine();
		}

		// Drops the last character so the tip does not end on the final line break.
		if (sbPropChange.Length > 0)
		{
			sbPropChange.Remove(sbPropChange.Length - 1, 1);
		}
	}

	/// <summary>
	/// Waits 0.3 s of real time, unaffected by time scale, before each repeat, and exits once
	/// Growing is false.
	/// </summary>
	IEnumerator grow()
	{
		while (true)
		{
			yield return new WaitForSecondsRealtime(0.3f);
			if (!Growing)
			{
				break;
			}
			OnBtnUpLevel();
		}
	}

	/// <summary>
	/// True while the level-up button is held. It is cleared on release, on a failed upgrade, or
	/// when a dust cost needs confirmation.
	/// </summary>
	bool Growing;
	void OnBtnUpLevel()
	{
		RedPointMgr.Instance.SetKnown("HeroUplevel");
		SetUpLevelRedPoint(false);

		//消耗碎片时进行提示
		if (tsDustCost.gameObject.activeSelf)
		{
			// Without this, the held loop would reopen the confirm dialog every 0.3 s.
			Growing = false;

			GameObject go = DlgMgr.Instance.ShowDlg("Hero/DlgHeroGradeUpConfirm", DlgGroup.Middle);
			DlgHeroUpLvlConfirm dlg = go.GetComponent<DlgHeroUpLvlConfirm>();
			if (dlg != null)
			{
				dlg.SetData(token, DoUplevel);
			}
		}
		else
		{
			DoUplevel();
		}

	}

	void DoUplevel()
	{
		Dbase dbReq = new Dbase();
		dbReq.Add("token", token);
		GameSession.Instance.SendAsyn(3100, dbReq, UpLevel_Callback);
	}

	/// <summary>
	/// tsDustCost still reflects the pre-upgrade cost here, because ShowInfo runs after this check,
	/// so the tip dialog follows an upgrade paid with dust. Otherwise the change tip is suppressed
	/// while the button is held, avoiding one popup per repeat.
	/// </summary>
	void UpLevel_Callback(Dbase db)
	{
		if (RpcResponseUtil.IsSuccessAll(db))
		{
			if (tsDustCost.gameObject.activeSelf)
			{
				GameObject go = DlgMgr.Instance.ShowDlg("Hero/DlgHeroGradeUpTip", DlgGroup.Middle);
				DlgHeroUpLevelTip dlg = go.GetComponent<DlgHeroUpLevelTip>();
				if (dlg != null)
				{
					dlg.SetData(token);
				}

				ShowInfo();
			}
			else
			{
				ShowInfo(!Growing);
			}
		}
		else
		{
			// A failure ends the hold loop so it stops sending requests.
			Growing = false;
			MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(db));
		}
	}

	void OnEquipChange()
	{
		ShowInfo(true);
	}

	void TakeOffAllEquip_Confirm()
	{
		Hero hobj = PlayerMgr.Instance.Player.HeroMgr.Query(token) as Hero;
		// Nothing happens when the hero wears no equipment.
		if (hobj.HasEquips())
		{
			MsgBoxMgr.Instance.ShowOKCancelMessage(string.Empty, "是否卸下英雄的所有装备？", TakeOffAllEquip);
		}
	}

	//卸下英雄的所有装备
	void TakeOffAllEquip()
	{
		Dbase dbReq = new Dbase();
		dbReq.Add("token", token);
		GameSession.Instance.SendAsyn(3106, dbReq, TakeOffAllEquip_Callback);
	}

	void TakeOffAllEquip_Callback(Dbase db)
	{
		if (RpcResponseUtil.IsSuccessAll(db))
		{
			ShowInfo(true);
		}
		else
		{
			MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(db));
		}
	}

	void ResetHero_Confirm()
	{
		// The 20-gem price is checked locally before asking, and the server call follows only
		// after confirmation.
		int total = PlayerMgr.Instance.Player.Profile.Gem;

		if (total < 20)
		{
			MsgBoxMgr.Instance.ShowTipMessage(string.Format("元宝不足，需要 {0} 元宝", 20));
			return;
		}

		MsgBoxMgr.Instance.ShowOKCancelMessage(string.Empty,
			string.Format("是否花费 <color=#7AEA77FF>{0}</color> 元宝对英雄进行重置？", 20),
			ResetHero);
	}

	void ResetHero()
	{
		Dbase dbReq = new Dbase();
		dbReq.Add("token", token);
		GameSession.Instance.SendAsyn(3107, dbReq, ResetHero_Callback);
	}

	void ResetHero_Callback(Dbase db)
	{
		if (RpcResponseUtil.IsSuccessAll(db))
		{
			ShowInfo(true);
		}
		else
		{
			MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(db));
		}
	}

	/// <summary>
	/// Ignored while the panel is hidden. Only changes to an item this hero wears trigger a
	/// refresh; other player data is not synced here.
	/// </summary>
	void OnSyncPlayerData(IDirtyObject d, Dbase db, Dbase dirtyFields)
	{
		if (!gameObject.activeSelf)
		{
			return;
		}

		if (d is Stuff && dlgEquip.HasEquip(((DataObject)d).Index)) //暂时只同步装备属性
		{
			ShowInfo();
		}
	}

	/// <summary>
	/// The owner decides which hero comes next and calls SetData again; the panel only reports the
	/// current token.
	/// </summary>
	void OnBtnPre()
	{
		if (OnPreEvent == null)
		{
			return;
		}

		OnPreEvent(token);
	}

	void OnBtnNext()
	{
		if (OnNextEvent == null)
		{
			return;
		}

		OnNextEvent(token);
	}

	void OnBtnCancel()
	{
		gameObject.SetActive(false);
	}

	void OnBeginGrow(PointerEventData pd) //按下后一直升级
	{
		// Each press starts a new coroutine; an older one still waiting out its 0.3 s is stopped
		// first, so only one repeats.
		StopAllCoroutines();
		Growing = true;
		StartCoroutine(grow());
	}

	void OnEndGrow(PointerEventData pd) //松开停止升级
	{
		Growing = false;
	}

	/// <summary>
	/// A button without a "red" child is skipped.
	/// </summary>
	void SetRuleRedPoint(bool active)
	{
		var pt = btnInfo.transform.Find("red");
		if (pt == null)
		{
			return;
		}
		pt.gameObject.SetActive(active);
	}

	void SetUpLevelRedPoint(bool active)
	{
		var pt = btnUplevel.transform.Find("red");
		if (pt == null)
		{
			return;
		}
		pt.gameObject.SetActive(active);
	}

	/// <summary>
	/// Uses the same rank check as the slogan text in ShowInfo, so heroes of too low a rank cannot
	/// share.
	/// </summary>
	void OnBtnSlogan()
	{
		Hero h = PlayerMgr.Instance.Player.HeroMgr.Query(token) as Hero;
		if (bnCommonHelper.CanReadSlogan(h.Quality))
		{
			MsgBoxMgr.Instance.ShowOKCancelMessage("提示", "是否将英雄密令分享到聊天中？帮助其他玩家获得该英雄。", ShareSlogan);
		}
	}

	void ShareSlogan()
	{
		Dbase dbReq = new Dbase();
		dbReq.Add("token", token);
		GameSession.Instance.SendAsyn(3109, dbReq, ShareSlogan_Callback);
	}

	void ShareSlogan_Callback(Dbase db)
	{
		if (RpcResponseUtil.IsSuccessAll(db))
		{
			MsgBoxMgr.Instance.ShowTipMessage("分享成功！可在聊天中查看~");
		}
		else
		{
			MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(db));
		}
	}
}
