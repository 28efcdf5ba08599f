/*
 * Shows an equipment detail popup in two modes: SetData fills it from an owned item looked up by
 * token in the player's item manager, and SetData_Tmp fills it from a config item id for previews
 * or purchase. Both paths write the name, rank, score, type and guide text, rebuild the stat list
 * through LoadEquipProp and AddEPropItem, and choose which action buttons show. The button
 * handlers pass the stored index, item id or tag back to the owner through the public callbacks,
 * and skip any callback that is unset. Both SetData calls rely on the controls that Awake
 * resolves.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Swift.Lib;
using DraroTia;
using Game.Config;
using DraroTia.Business;

public class DlgEquipInfo : MonoBehaviour
{
	Text txtName;
	Text txtRank;

	StuffItemCtrl equipCtrl;
	Text txtScore;
	Text txtType;
	Transform tsPropList;
	GameObject goPropItem;
	Text txtDesc;
	Text txtGuide;

	Button btnTakeOff;
	Button btnReplace;
	Button btnClose;
	Button btnUpgrade;

	Button btnBuy;

	/// <summary>
	/// Index and token of the owned item set by SetData. The index goes back through the take-off
	/// and replace callbacks, and the token goes to the enhance dialog.
	/// </summary>
	int eindex;
	string etoken;

	/// <summary>
	/// Config id and tag set by SetData_Tmp, passed unchanged to OnBuyEvent.
	/// </summary>
	int eid;
	string itag;

	public Action<int> OnTakeOffEvent;
	public Action<int> OnReplaceEvent;
	public Action<int, string> OnBuyEvent;

	void Awake()
	{
		UICtrlPair uiCtrls = GetComponent<UICtrlPair>();
		txtName = uiCtrls.GetCtrlComponent<Text>("name");
		txtRank = uiCtrls.GetCtrlComponent<Text>("rank");

		equipCtrl = uiCtrls.GetCtrlComponent<StuffItemCtrl>("icon");
		txtScore = uiCtrls.GetCtrlComponent<Text>("score");
		txtType = uiCtrls.GetCtrlComponent<Text>("type");
		tsPropList = uiCtrls.GetCtrlComponent<Transform>("proplist");
		goPropItem = uiCtrls.GetCtrl("propitem");

		txtDesc = uiCtrls.GetCtrlComponent<Text>("desc");
		txtGuide = uiCtrls.GetCtrlComponent<Text>("guide");

		btnTakeOff = uiCtrls.GetCtrlComponent<Button>("btntakeoff");
		btnReplace = uiCtrls.GetCtrlComponent<Button>("btnreplace");
		btnClose = uiCtrls.GetCtrlComponent<Button>("btnclose");
		btnUpgrade = uiCtrls.GetCtrlComponent<Button>("btnupgrade");

		btnBuy = uiCtrls.GetCtrlComponent<Button>("btnbuy");

		btnTakeOff.onClick.AddListener(OnBtnTakeOff);
		btnReplace.onClick.AddListener(OnBtnReplace);
		btnClose.onClick.AddListener(OnBtnClose);
		btnUpgrade.onClick.AddListener(OnBtnUpgrade);
		btnBuy.onClick.AddListener(OnBtnBuy);

		// Clicking the background hides the dialog, the same as the close button.
		var bg = uiCtrls.GetCtrl("bg");
		EventTriggerListener.Get(bg).onPointerClick.AddListener((d) =>
		{
			gameObject.SetActive(false);
		});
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
	/// index is only stored for the take-off and replace callbacks. hasEnhancefunc is forced to
	/// false when the item's rank has an enhance_limit of 0, so the upgrade button never shows for
	/// such ranks. The buy button is always hidden in this mode.
	/// </summary>
	public void SetData(string token, int index = 0, bool hasEnhancefunc = false, bool hasUpDownfunc = false)
	{
		this.etoken = token;
		this.eindex = index;
		Stuff equip = PlayerMgr.Instance.Player.StuffMgr.Query(token) as Stuff;
		equipCtrl.SetData_Ins(etoken);

		ItemInfo info = equip.stInfo;
		RankInfo rankInfo = ConfigMgr.Instance.GetRankInfo(info.rank);

		//可升级属性
		if (rankInfo.enhance_limit == 0)
		{
			hasEnhancefunc = false;
		}

		txtName.text = string.Format("<color=#{0}>{1}</color>", rankInfo.color, info.name);
		txtRank.text = string.Format("<color=#{0}>{1}</color>", rankInfo.color, rankInfo.name);
		txtScore.text = string.Format("战斗力：{0}", bnCommonHelper.ForceScoreCalc_Equip(equip.id));
		txtType.text = string.Format("装备类型：{0}", ItemSubTypeDefine.GetName(info.sub_type));
		txtGuide.text = info.desc;
		// The owned item's level drives the blue bonus appended to each stat line.
		LoadEquipProp(info.relation, equip.Level);

		btnTakeOff.gameObject.SetActive(hasUpDownfunc);
		btnReplace.gameObject.SetActive(hasUpDownfunc);
		btnUpgrade.gameObject.SetActive(hasEnhancefunc);
		btnBuy.gameObject.SetActive(false);
	}

	/// <summary>
	/// Previews an item that is not owned. Level 0 is passed, so stats show base values with no
	/// bonus, and only the buy button may show. OnBuy replaces any earlier buy callback, and a null
	/// OnBuy makes the buy button do nothing.
	/// </summary>
	public void SetData_Tmp(int itemId, string itemtag, bool canBuy, Action<int, string> OnBuy = null)
	{
		eid = itemId;
		itag = itemtag;
		OnBuyEvent = OnBuy;

		var info = ConfigMgr.Instance.GetItemInfo(eid);
		equipCtrl.SetData_Tmp(itemId, 0);

		RankInfo rankInfo = ConfigMgr.Instance.GetRankInfo(info.rank);
		txtName.text = string.Format("<color=#{0}>{1}</color>", rankInfo.color, info.name);
		txtRank.text = string.Format("<color=#{0}>{1}</color>", rankInfo.color, rankInfo.name);
		txtScore.text = string.Format("战斗力：{0}", bnCommonHelper.ForceScoreCalc_Equip(itemId));
		txtType.text = string.Format("装备类型：{0}", ItemSubTypeDefine.GetName(info.sub_type));
		txtGuide.text = info.desc;
		LoadEquipProp(info.relation, 0);

		btnTakeOff.gameObject.SetActive(false);
		btnReplace.gameObject.SetActive(false);
		btnUpgrade.gameObject.SetActive(false);
		btnBuy.gameObject.SetActive(canBuy);
	}

	/// <summary>
	/// Clears earlier rows first, so repeated SetData calls do not stack stats. Throws if the
	/// relation id has no property config.
	/// </summary>
	void LoadEquipProp(int ePropID, int level)
	{
		GameObjectUtil.ClearChildren(tsPropList);

		EquipPropInfo prop = ConfigMgr.Instance.GetEquipPropInfo(ePropID);
		if (prop == null)
		{
			throw new Exception(string.Format("找不到装备属性id={0}", ePropID));
		}

		AddEPropItem("生命加成", prop.add_hp, level);
		AddEPropItem("攻击加成", prop.add_attack, level);
		AddEPropItem("防御加成", prop.add_defend, level);
		AddEPropItem("身法加成", prop.add_agi, level);
		AddEPropItem("筋骨加成", prop.add_str, level);
		AddEPropItem("内力加成", prop.add_mag, level);

		// The same six stats again as percentage bonuses; each nonzero field gets its own row.
		AddEPropItem("生命加成", prop.add_hp_percent, level, true);
		AddEPropItem("攻击加成", prop.add_attack_percent, level, true);
		AddEPropItem("防御加成", prop.add_defend_percent, level, true);
		AddEPropItem("身法加成", prop.add_agi_percent, level, true);
		AddEPropItem("筋骨加成", prop.add_str_percent, level, true);
		AddEPropItem("内力加成", prop.add_mag_percent, level, true);
	}

	/// <summary>
	/// A zero value adds no row. Percent values are stored in hundredths, so 250 shows as 2.5%.
	/// When level is above 0, a bonus of val × level × 10 / 100, rounded, is appended. For example,
	/// flat 50 at level 2 gives "50 + 10", and percent 200 at level 3 gives add 60, shown as "2.0%
	/// + 0.6%".
	/// </summary>
	void AddEPropItem(string title, int val, int level, bool ratio = false)
	{
		if (val == 0)
		{
			return;
		}

		string str = string.Empty;
		if (ratio)
		{
			if (level == 0)
			{
				str = string.Format("{0}：{1:F1}%", title, val / 100.0f);
			}
			else
			{
				int add = (int)Math.Round(val * (level * 10) / 100.0f);
				str = string.Format("{0}：{1:F1}% <color=blue>+ {2:F1}%</color>", title, val / 100.0f, add / 100.0f);
			}
		}
		else
		{

			if (level == 0)
			{
				str = string.Format("{0}：{1}", title, val);
			}
			else
			{
				int add = (int)Math.Round(val * (level * 10) / 100.0f);
				str = string.Format("{0}：{1} <color=blue>+ {2}</color>", title, val, add);
			}
		}

		// Each row is a copy of the propitem template placed under the list.
		GameObject go = GameObjectUtil.CreateItem(goPropItem, tsPropList);
		var txt = go.GetComponent<Text>();
		txt.text = str;
	}

	/// <summary>
	/// Opens the enhance dialog for the same token. This dialog hides only if that dialog and its
	/// component were found.
	/// </summary>
	void OnBtnUpgrade()
	{
		var go = DlgMgr.Instance.ShowDlg("EnhanceDlg", DlgGroup.Middle);
		if (go != null)
		{
			DlgEnhance dlg = go.GetComponent<DlgEnhance>();
			if (dlg != null)
			{
				dlg.SetData(etoken);

				gameObject.SetActive(false); //关闭当前对话框
			}
		}
	}

	void OnBtnBuy()
	{
		if (OnBuyEvent == null)
		{
			return;
		}

		OnBuyEvent(eid, itag);
	}

	void OnBtnClose()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The dialog hides even when no callback is set.
	/// </summary>
	void OnBtnReplace()
	{
		gameObject.SetActive(false);
		if (OnReplaceEvent == null)
		{
			return;
		}

		OnReplaceEvent(eindex);
	}

	void OnBtnTakeOff()
	{
		gameObject.SetActive(false);
		if (OnTakeOffEvent == null)
		{
			return;
		}

		OnTakeOffEvent(eindex);
	}
}
