/*
 * Shows which of four lottery pools is current and counts down to the next switch, redrawing
 * whenever the player profile syncs. Awake creates the CountDownCtrl before OnEnable uses it.
 * OnEnable registers the sync callback and draws, and OnDisable removes the callback under the
 * same instance-ID key.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Swift.Lib;
using DraroTia;

public class LotteryCampPanel : MonoBehaviour
{
    Image[] campImgs;
    Text titleTxt;
    Text campTxt;
    Text timeTxt;

    CountDownCtrl cdCtrl;

    /// <summary>
    /// Indexed by LotteryType minus one, with the first entry repeated at the end so the next pool
    /// wraps. For type 4 the title uses entry 3 and the next name uses entry 4, which equals entry
    /// 0. Types outside 1 to 4 index out of range.
    /// </summary>
    string[] typeNames = new string[] { "东","西","南","北", "东" };
    void Awake()
    {
        UICtrlPair uiKV = GetComponent<UICtrlPair>();

        campImgs = new Image[] {
            uiKV.GetCtrlComponent<Image>("1"),
            uiKV.GetCtrlComponent<Image>("2"),
            uiKV.GetCtrlComponent<Image>("3"),
            uiKV.GetCtrlComponent<Image>("4")
        };
        
        titleTxt = uiKV.GetCtrlComponent<Text>("TitleTxt");
        campTxt = uiKV.GetCtrlComponent<Text>("CampTxt");
        timeTxt = uiKV.GetCtrlComponent<Text>("TimeTxt");

        cdCtrl = this.gameObject.AddComponent<CountDownCtrl>();
    }

    void OnEnable()
    {
        IDirtyObject.RegisterSyncRoutine(IDirtyObject.DirtyType.Player, this.GetInstanceID().ToString(), this.OnSyncPlayerData);
        this.ShowInfo();
    }

    void OnDisable()
    {
        IDirtyObject.UnregisterSyncRoutine(IDirtyObject.DirtyType.Player, this.GetInstanceID().ToString());
    }

    void OnSyncPlayerData(IDirtyObject d, Dbase db, Dbase dirtyFields)
    {
        if (d is PlayerProfile)
        {
            ShowInfo();
        }
    }

    void ShowInfo()
    { 
        // Stopped first so a countdown started by an earlier draw does not keep writing an old
        // next-pool name.
        cdCtrl.Stop();

        DraroTia.PlayerData playerData = PlayerMgr.Instance.Player;
        int curType = playerData.Profile.LotteryType;

        titleTxt.text = string.Format("{0}阵营", typeNames[curType-1]);
        campTxt.text = string.Format("— 当前卡池：【{0}】", typeNames[curType-1]);
        //下一个,
        String nextName = typeNames[curType];

        for (int i = 0; i < campImgs.Length; i++)
        {
            campImgs[i].color = (i == curType - 1) ? Color.white : Color.gray;
        }

        // Ends 86400*1000 after LotterySwitchTime; the L suffix keeps the product in long.
        long endtime = playerData.Profile.LotterySwitchTime+86400*1000L;
        cdCtrl.SetData(endtime,
            delegate (long t)
            {
                timeTxt.text = String.Format("— {0} 后将切换至【{1}】阵营", DlgHelper.GetTimeDesc(t), nextName);
            },
            delegate ()
            {
                cdCtrl.Stop();
            }
        );
    }
}
