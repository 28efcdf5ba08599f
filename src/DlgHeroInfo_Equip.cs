/*
 * Shows a hero's six equipment slots and turns clicks on them into equipment dialogs and server
 * requests. SetData stores the hero and a change callback, then fills slots 1 to 4 from the hero's
 * equipment. Each filled slot shows an icon, and each empty slot shows a red point when the player
 * has free equipment for it. Clicking a filled slot opens an info dialog whose take-off and
 * replace actions call back here, and clicking an empty slot opens a picker. Equip and take-off
 * replies only run the change callback, so the slots show the new state only when SetData is
 * called again.
 */
using System;
using System.Collections.Generic;
using Game.Config;
using DraroTia;
using DraroTia.Business;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DlgHeroInfo_Equip : MonoBehaviour
{
    private Transform tsE1;
    private Transform tsE2;
    private Transform tsE3;
    private Transform tsE4;
    private Transform tsE5;
    private Transform tsE6;
    /// <summary>
    /// Maps slot numbers to slot transforms. Only slots 1 to 4 are added, so ShowInfo never draws
    /// slots 5 and 6.
    /// </summary>
    private Dictionary<int, Transform> dic;

    // event
    private Action OnSetEquipEvent;

    // data
    private Hero hero;

	void Awake ()
    {
        #region Bind
        // Every slot is looked up by name and must have a "btn" child; a missing child makes the
        // chained GetComponent call throw.
        UICtrlPair pair = this.GetComponent<UICtrlPair>();

		this.tsE1 = pair.GetCtrlComponent<Transform>("e1");
		this.tsE1.Find("btn").GetComponent<Button>().onClick.AddListener(this.OnE1Click);

		this.tsE2 = pair.GetCtrlComponent<Transform>("e2");
		this.tsE2.Find("btn").GetComponent<Button>().onClick.AddListener(this.OnE2Click);

		this.tsE3 = pair.GetCtrlComponent<Transform>("e3");
		this.tsE3.Find("btn").GetComponent<Button>().onClick.AddListener(this.OnE3Click);

		this.tsE4 = pair.GetCtrlComponent<Transform>("e4");
		this.tsE4.Find("btn").GetComponent<Button>().onClick.AddListener(this.OnE4Click);

		this.tsE5 = pair.GetCtrlComponent<Transform>("e5");
		this.tsE5.Find("btn").GetComponent<Button>().onClick.AddListener(this.OnE5Click);

		this.tsE6 = pair.GetCtrlComponent<Transform>("e6");
		this.tsE6.Find("btn").GetComponent<Button>().onClick.AddListener(this.OnE6Click);

		this.dic = new Dictionary<int, Transform>();
		this.dic.Add(1, this.tsE1);
		this.dic.Add(2, this.tsE2);
		this.dic.Add(3, this.tsE3);
		this.dic.Add(4, this.tsE4);

		#endregion
    }

	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
        
	}

    /// <summary>
    /// Must be called before any slot is clicked, since every handler reads this.hero.
    /// </summary>
    public void SetData(Hero h, Action SetEquipEvent)
    {
        this.hero = h;
        this.OnSetEquipEvent = SetEquipEvent;

        this.ShowInfo();
    }

    /// <summary>
    /// Token-based check passed straight to the hero, unlike the slot-number overload that ShowInfo
    /// and the click handlers use.
    /// </summary>
    public bool HasEquip(string etoken)
    {
        return this.hero.HasEquip(etoken);
    }

    #region Show


    private void ShowInfo()
    {
        foreach (var item in this.dic)
        {
            if (this.hero.HasEquip(item.Key))
            {
                // Equipment tokens are stored under the slot number as a string key; for example,
                // slot 3 is read from "3".
                string etoken = this.hero.Equip.QueryString(item.Key.ToString());
                this.SetEquipIcon(item.Value, etoken);
            }
            else
            {
                this.SetEmpty(item.Value, item.Key);
            }
        }
    }

    /// <summary>
    /// Hides the empty-slot red point, shows the item, and turns off raycast targeting on the icon
    /// so it does not capture pointer events on the slot.
    /// </summary>
    private void SetEquipIcon(Transform ts, string token)
    {
        StuffItemCtrl sc = ts.Find("equip").GetComponent<StuffItemCtrl>();
        Transform tsRedPoint = ts.Find("btn/redpoint");
        if (tsRedPoint != null)
        {
            tsRedPoint.gameObject.SetActive(false);
        }
        sc.gameObject.SetActive(true);
        
        sc.SetData_Ins(token, null, false, true);
        sc.SetRaycastTarget(false);
    }

    /// <summary>
    /// The slot index is forwarded so the red point lights only when the player has free equipment
    /// for that slot; the red point child is optional.
    /// </summary>
    private void SetEmpty(Transform ts, int equipindex)
    {
        ts.Find("equip").gameObject.SetActive(false);
        Transform tsRedPoint = ts.Find("btn/redpoint");
        if (tsRedPoint != null)
        {
            tsRedPoint.gameObject.SetActive(bnCommonHelper.HasFreeEquipForHero(PlayerMgr.Instance.Player, equipindex));
        }
    }

    #endregion

    #region Event

    /// <summary>
    /// Slots 1 to 4 share one pattern: a filled slot opens its info dialog with actions enabled,
    /// and an empty slot opens the picker for that index.
    /// </summary>
    private void OnE1Click()
    {
        int index = 1;
        if (this.hero.HasEquip(index))
        {
            this.ShowEquipInfo(index, true);
        }
        else
        {
            this.SelectEquip(index);
        }
    }

    private void OnE2Click()
    {
        int index = 2;
        if (this.hero.HasEquip(index))
        {
            this.ShowEquipInfo(index, true);
        }
        else
        {
            this.SelectEquip(index);
        }
    }

    private void OnE3Click()
    {
        int index = 3;
        if (this.hero.HasEquip(index))
        {
            this.ShowEquipInfo(index, true);
        }
        else
        {
            this.SelectEquip(index);
        }
    }

    private void OnE4Click()
    {
        int index = 4;
        if (this.hero.HasEquip(index))
        {
            this.ShowEquipInfo(index, true);
        }
        else 
        {
            this.SelectEquip(index);
        }
    }

    /// <summary>
    /// Slots 5 and 6 only show a fixed tip message and open no dialog.
    /// </summary>
    private void OnE5Click()
    {
        MsgBoxMgr.Instance.ShowTipMessage("功能暂未开启");
    }

    private void OnE6Click()
    {
        MsgBoxMgr.Instance.ShowTipMessage("功能暂未开启");
    }

    /// <summary>
    /// When hasfunc is true, the dialog's take-off and replace hooks are wired here, so replace
    /// reopens the picker for the same slot index.
    /// </summary>
    private void ShowEquipInfo(int index, bool hasfunc)
    {
        GameObject go = DlgMgr.Instance.ShowDlg("CommonInfo/DlgEquipInfo", DlgGroup.Middle);
        DlgEquipInfo dlg = go.GetComponent<DlgEquipInfo>();
        if (dlg != null)
        {
            string etoken = this.hero.Equip.QueryString(index.ToString());
            dlg.SetData(etoken, index, true, hasfunc);
            if (hasfunc)
            {
                dlg.OnTakeOffEvent = this.TakeOff;
                dlg.OnReplaceEvent = this.SelectEquip;
            }
        }
    }

    #endregion

    #region TakeOffRpc

    /// <summary>
    /// The request carries the hero token and the slot index, and its reply goes to
    /// TakeOff_Callback.
    /// </summary>
    private void TakeOff(int index)
    {
        Dbase db = new Dbase();
        db.Add("token", this.hero.Token);
        db.Add("index", index);

        GameSession.Instance.SendAsyn(3105, db, this.TakeOff_Callback);
    }

    private void TakeOff_Callback(Dbase args)
    {
        if (RpcResponseUtil.IsSuccessAll(args))
        {
            if (this.OnSetEquipEvent == null)
            {
                return;
            }
            this.OnSetEquipEvent();
        }
        else
        {
            // On failure the server's description is shown in an OK box and no callback runs.
            MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(args));
        }
    }

    #endregion

    #region SetEquip

    private void SelectEquip(int index)
    {
        GameObject go = DlgMgr.Instance.ShowDlg("Hero/DlgSelectEquip", DlgGroup.Middle);
        DlgSelectEquip dlg = go.GetComponent<DlgSelectEquip>();
        if (dlg != null)
        {
            // The slot's current token is passed so the picker knows what is equipped; the choice
            // comes back through SetEquip.
            string etoken = this.hero.Equip.QueryString(index.ToString());
            dlg.SetData(etoken, index, this.SetEquip);
        }
    }

    private void SetEquip(int index, string etoken)
    {
        // Indices above 4 are refused locally with a message and no request is sent; for example,
        // index 5 never reaches the server.
        if (index > 4)
        {
            MsgBoxMgr.Instance.ShowOKMessage(string.Empty, "装备栏未解锁！");
            return;
        }	
        Dbase db = new Dbase();
        // This request keys the hero as "htoken", while the take-off request uses "token".
        db.Add("htoken", this.hero.Token);
        db.Add("index", index);
        db.Add("etoken", etoken);
        GameSession.Instance.SendAsyn(3102, db, this.SetEquip_Callback);
    }

    private void SetEquip_Callback(Dbase args)
    {
        if (RpcResponseUtil.IsSuccessAll(args))
        {
            if (this.OnSetEquipEvent == null)
            {
                return;
            }
            this.OnSetEquipEvent();
        }
        else
        {
            MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(args));
        }
    }

    #endregion
}
