/*
 * Builds the team screen for one stage and runs its fight. SetData lists the stage's enemies and
 * the owned heroes, keeping earlier picks that still exist; OnHeroClick toggles tokens in team,
 * capped at MaxTeam, and ShowTeam repaints highlights and the count from team and heroItems.
 * OnFight simulates the battle locally, hides this dialog and opens BattleDlg with the report.
 * Only when BattleDlg invokes its callback does SendResult report the stage and outcome, opening
 * SummaryDlg on success. SetData must run before OnFight, since it sets stageInfo.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Swift;
using Swift.Lib;
using Swift.Server;
using DraroTia;
using DraroTia.Battle;
using Game.Config;

/// <summary>
/// 队伍界面: the stage's enemies and the player's heroes. A click puts a hero in or out of the
/// team (in fight order); the fight button runs the battle, plays it, reports the result to the
/// server and opens the summary.
/// </summary>
public class TeamDlg : MonoBehaviour
{
    const int MaxTeam = 3; // three a side, as in the test battle

    private Text nameTxt;
    private Text countTxt;
    private Transform enemyContent;
    private Transform heroContent;
    private GameObject heroPrefab;

    private StageInfo stageInfo;
    private List<string> team = new List<string>(); // picked hero tokens in fight order
    /// <summary>
    /// Hero token to its row control, rebuilt on each SetData; ShowTeam colours only the rows held
    /// here.
    /// </summary>
    private Dictionary<string, HeroItemCtrl> heroItems = new Dictionary<string, HeroItemCtrl>();

    private void Awake()
    {
        UICtrlPair cp = GetComponent<UICtrlPair>();
        nameTxt = cp.GetCtrlComponent<Text>("NameTxt");
        countTxt = cp.GetCtrlComponent<Text>("CountTxt");
        enemyContent = cp.GetCtrlComponent<Transform>("EnemyLst");
        heroContent = cp.GetCtrlComponent<Transform>("HeroLst");
        cp.GetCtrlComponent<Button>("FightBtn").onClick.AddListener(OnFight);
        cp.GetCtrlComponent<Button>("CloseBtn").onClick.AddListener(() => gameObject.SetActive(false));
        // The one prefab serves both the enemy rows and the hero rows.
        heroPrefab = ABResMgr.LoadMainAsset<GameObject>("HeroItem");
    }

    public void SetData(StageInfo info)
    {
        stageInfo = info;
        nameTxt.text = info.name;
        GameObjectUtil.ClearChildren(enemyContent);
        for (int i = 0; i < info.Npcs.Count; ++i)
        {
            GameObject go = GameObjectUtil.CreateItem(heroPrefab, enemyContent);
            // Enemy rows get no click handler, so they cannot be picked.
            go.GetComponent<HeroItemCtrl>().SetNpc_Tmp(info.Npcs[i]);
        }

        // Picks that are no longer owned heroes are dropped; the rest are kept between stages.
        PlayerData player = PlayerMgr.Instance.Player;
        team.RemoveAll(t => player.HeroMgr.Query(t) == null);
        heroItems.Clear();
        GameObjectUtil.ClearChildren(heroContent);
        foreach (Hero hero in player.HeroMgr.Values)
        {
            GameObject go = GameObjectUtil.CreateItem(heroPrefab, heroContent);
            HeroItemCtrl ctrl = go.GetComponent<HeroItemCtrl>();
            ctrl.SetData(hero, OnHeroClick);
            // Keyed by token, so the lookup in ShowTeam matches the tokens kept in team.
            heroItems[hero.Token] = ctrl;
        }
        ShowTeam();
    }

    private void OnHeroClick(string token, int id)
    {
        // Remove returning true means the hero was picked, so the click unpicks it; otherwise it
        // is appended, which makes click order the fight order. Example: team A, B, C, a click on
        // B gives A, C, then a click on D gives A, C, D.
        if (!team.Remove(token))
        {
            // A full team rejects the new pick with a tip and leaves team unchanged.
            if (team.Count >= MaxTeam)
            {
                MsgBoxMgr.Instance.ShowTipMessage(string.Format("最多上阵{0}名英雄", MaxTeam));
                return;
            }
            team.Add(token);
        }
        ShowTeam();
    }

    private void ShowTeam()
    {
        foreach (KeyValuePair<string, HeroItemCtrl> kv in heroItems)
        {
            kv.Value.SetState(team.Contains(kv.Key) ? HeroItemState.SelGreen : HeroItemState.Normal);
        }
        countTxt.text = string.Format("上阵：{0}/{1}", team.Count, MaxTeam);
    }

    private void OnFight()
    {
        if (team.Count == 0)
        {
            MsgBoxMgr.Instance.ShowTipMessage("请选择上阵英雄");
            return;
        }
        // Captured so the deferred SendResult reports this fight's stage even if SetData runs
        // again before playback ends.
        StageInfo info = stageInfo;
        List<string> npcs = info.Npcs.ConvertAll(n => n.ToString());
        // The team is passed as a new list, so later clicks do not change the battle's lineup.
        DraroTia.Battle.Battle battle = BattleMgr.NewBattle(PlayerMgr.Instance.Player, new List<string>(team), npcs, false, true);
        battle.RunBattle();
        Dbase report = battle.report.GetData();
        // Any result other than 1 is sent as a loss.
        bool win = report.QueryInt("result") == 1; // the left side is the player's

        gameObject.SetActive(false);
        GameObject go = DlgMgr.Instance.ShowDlg("BattleDlg", DlgGroup.Middle);
        // The outcome is fixed before playback; the server hears of it only when BattleDlg invokes
        // this callback.
        go.GetComponent<BattleDlg>().SetData(report, () => SendResult(info, win));
    }

    private void SendResult(StageInfo info, bool win)
    {
        Dbase args = new Dbase();
        args.Add("stage", info.id);
        args.Add("win", win);
        GameSession.Instance.SendAsyn((int)RpcCmd.StageResult, args, delegate (Dbase res)
        {
            if (!RpcResponseUtil.IsSuccessAll(res))
            {
                // On failure only the error tip shows and no summary opens.
                MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                return;
            }
            GameObject go = DlgMgr.Instance.ShowDlg("SummaryDlg", DlgGroup.Middle);
            go.GetComponent<SummaryDlg>().SetData(win, info.type, res.QueryDbaseList("bonusLst"));
        });
    }
}
