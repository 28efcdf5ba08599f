/*
 * Victory panel that lists battle rewards and offers a button to the next stage. SetData records
 * the stage type and shows the next button only when a following main or tower stage exists. It
 * also creates one BonusCtrl per reward and opens BonusDlg for any pet stones. The next button
 * recomputes the following stage from the current profile at click time. It then opens
 * StageViewDlg for main stages, or TeamDlg directly for tower stages.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Swift;
using Swift.Lib;
using DraroTia;
using Game;
using Game.Config;
using UnityEngine.EventSystems;

public class WinPanel : MonoBehaviour
{
    private GameObject bonusPrefab; //奖励预制
    private Transform bonusContent; //奖励展示区
    private Button nextBtn; //下一关

    /// <summary>
    /// Set by SetData and read by the next button: 1 is the main line and 2 is the tower, and any
    /// other value finds no next stage.
    /// </summary>
    private int stageType; //当前关卡类型        
    private void Awake()
    {
        UICtrlPair cp = GetComponent<UICtrlPair>();
        bonusContent = cp.GetCtrlComponent<Transform>("BonusLst");
        nextBtn = cp.GetCtrlComponent<Button>("NextBtn");

        nextBtn.onClick.AddListener(delegate ()
        {
            // The summary closes before the next dialog opens, and it stays closed even if no next
            // stage info is found.
            DlgMgr.Instance.HideDlg("SummaryDlg");
            PlayerData player = PlayerMgr.Instance.Player;
            if(player != null)
            {
                int nextStage = 0;
                // The stage is looked up again instead of reusing SetData's result, so it reflects
                // the profile as it is at the time of the click.
                if(stageType == 1)
                {
                    nextStage = ConfigMgr.Instance.GetMainNextStage(player.Profile.MainStage); //从关卡配置表里读取                    
                }
                else if(stageType == 2)
                {
                    nextStage = ConfigMgr.Instance.GetTowerNextStage(player.Profile.TowerStage); //从爬塔配置表里读取
                }
                StageInfo info = ConfigMgr.Instance.GetStageInfo(nextStage);
                if(info != null)
                {
                    if(stageType == 1)
                    {
                        GameObject go = DlgMgr.Instance.ShowDlg("StageViewDlg", DlgGroup.Middle);
                        StageViewDlg dlg = go.GetComponent<StageViewDlg>();
                        dlg.SetData(info);
                    }
                    else
                    {
                        GameObject go = DlgMgr.Instance.ShowDlg("TeamDlg", DlgGroup.Middle);
                        TeamDlg dlg = go.GetComponent<TeamDlg>();
                        dlg.SetData(info);
                    }                    
                }                
            }
        });
        
        //背景按钮
        EventTriggerListener.Get(cp.GetCtrl("BG")).onPointerClick.AddListener(delegate (PointerEventData e)
        {            
            DlgMgr.Instance.HideDlg("SummaryDlg");  //点空白区域关闭
        });        

        bonusPrefab = ABResMgr.LoadMainAsset<GameObject>("BonusItem");        
    }

    /// <summary>
    /// 设置胜利界面数据
    /// </summary>
    /// <param name="stageType">1==主线关卡 2==爬塔关卡</param>
    /// <param name="bonusLst"></param>
    public void SetData(int stageType, List<Dbase> bonusLst)
    {
        //计算下一关信息
        this.stageType = stageType; //设置关卡类型
        PlayerData player = PlayerMgr.Instance.Player;
        int nextStage = 0;
        if(stageType == 1)
        {
            nextStage = ConfigMgr.Instance.GetMainNextStage(player.Profile.MainStage);  //查找下一关，从关卡配置表里读取
        }
        else if(stageType == 2)
        {
            nextStage = ConfigMgr.Instance.GetTowerNextStage(player.Profile.TowerStage); //查找下一关，从爬塔配置表里读取
        }
        // For a stage type other than 1 or 2, nextStage stays 0 and the button is hidden.
        nextBtn.gameObject.SetActive(nextStage != 0); //如果下一关存在则按钮显示，无下一关则不显示

        List<Dbase> petLst = new List<Dbase>();
        GameObjectUtil.ClearChildren(bonusContent);
        if(bonusLst != null)
        {
            foreach(Dbase db in bonusLst)
            {
                // Each reward Dbase carries type, num and para, which are passed in that order to
                // BonusCtrl.
                int type = db.QueryInt("type"); //读
                int num = db.QueryInt("num");
                int para = db.QueryInt("para");
                GameObject go = GameObjectUtil.CreateItem(bonusPrefab, bonusContent);
                BonusCtrl bonusCtrl = go.GetComponent<BonusCtrl>();
                bonusCtrl.SetData(type, num, para, string.Empty, HeroItemState.Normal);

                if(type == (int)RewardType.PetStone) //如果是宠物石
                {
                    petLst.Add(db);
                }
            }
        }
        //弹出宠物奖励界面
        if(petLst.Count > 0)
        {
            GameObject go = DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle);
            BonusDlg dlg = go.GetComponent<BonusDlg>();
            dlg.SetData(petLst, string.Empty);
        }
    }
}
