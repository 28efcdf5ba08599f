/*
 * Stage detail dialog that shows a stage's texts, its enemy team and its rewards, and passes the
 * stage to TeamDlg for battle. SetData stores the StageInfo and rebuilds both item lists from it,
 * and the battle button later uses that stored value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Swift;
using Swift.Lib;
using ProjectS.Game;
using Game.Config;

/// <summary>
/// 关卡详情界面
/// </summary>
public class StageViewDlg : MonoBehaviour
{
    private Text stageTxt; //关卡介绍
    private Text nameTxt; //关卡名称
    private Text descTxt; //描述

    private GameObject heroPrefab;
    private Transform heroContent; //关卡队伍信息
    private GameObject bonusPrefab;
    private Transform bonusContent; //关卡奖励信息

    private StageInfo stageInfo;

    private void Awake()
    {
        UICtrlPair cp = GetComponent<UICtrlPair>();
        stageTxt = cp.GetCtrlComponent<Text>("StageTxt");
        nameTxt = cp.GetCtrlComponent<Text>("NameTxt");
        descTxt = cp.GetCtrlComponent<Text>("DescTxt");
        heroContent = cp.GetCtrlComponent<Transform>("HeroLst");
        bonusContent = cp.GetCtrlComponent<Transform>("BonusLst");
        //挑战按钮
        cp.GetCtrlComponent<Button>("BattleBtn").onClick.AddListener(delegate ()
        {
            gameObject.SetActive(false); //关闭当前界面
            // The dialog closes even when no stage was set, but TeamDlg opens only with a stored
            // stage.
            if(stageInfo != null)
            {                
                GameObject go = DlgMgr.Instance.ShowDlg("TeamDlg", DlgGroup.Middle); //打开队伍界面

                TeamDlg dlg = go.GetComponent<TeamDlg>();
                dlg.SetData(stageInfo); //设置队伍数据
            }            
        });

        cp.GetCtrlComponent<Button>("CloseBtn").onClick.AddListener(delegate ()
        {
            gameObject.SetActive(false);
        });

        heroPrefab = ABResMgr.LoadMainAsset<GameObject>("HeroItem");
        bonusPrefab = ABResMgr.LoadMainAsset<GameObject>("BonusItem");
    }    

    public void SetData(StageInfo stageInfo)
    {
        this.stageInfo = stageInfo;
        // A null stage is stored, so the battle button opens nothing, while the texts and lists
        // from the previous call stay on screen.
        if(stageInfo == null)
        {
            return;
        }        
        //名称
        stageTxt.text = stageInfo.process_desc;
        nameTxt.text = stageInfo.name;
        //描述
        descTxt.text = stageInfo.desc.Replace("\\n", "\n");
        //队伍信息
        GameObjectUtil.ClearChildren(heroContent);
        for(int i = 0; i < stageInfo.Npcs.Count; ++i)
        {
            GameObject go = GameObjectUtil.CreateItem(heroPrefab, heroContent);
            // The bottom-centre pivot makes the 1.2 scale for chief NPCs grow upward from the
            // row's baseline.
            go.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0f);
            HeroItemCtrl ctrl = go.GetComponent<HeroItemCtrl>();
            ctrl.SetNpc_Tmp(stageInfo.Npcs[i]);

            NpcInfo npcInfo = ConfigMgr.Instance.GetNpcInfo(stageInfo.Npcs[i]);
            // A missing NpcInfo leaves the item at normal size and state.
            if(npcInfo != null && npcInfo.chief == 1)
            {
                go.transform.localScale *= 1.2f;
                ctrl.SetState(HeroItemState.Chief);
            }
        }        
        //奖励信息
        GameObjectUtil.ClearChildren(bonusContent);
        // bonusDic maps a reward type to a list of entries, and each int array passes its first
        // two values to BonusCtrl after the type.
        foreach(KeyValuePair<int, List<int[]>> kv in stageInfo.bonusDic)
        {
            int type = kv.Key;
            List<int[]> lst = kv.Value;
            for(int i = 0; i < lst.Count; ++i)
            {                
                GameObject go = GameObjectUtil.CreateItem(bonusPrefab, bonusContent);
                BonusCtrl bonusCtrl = go.GetComponent<BonusCtrl>();
                bonusCtrl.SetData(type, lst[i][0], lst[i][1], string.Empty, HeroItemState.Normal);
            }
        }        
    }
}
