/*
 * Battle summary panel that shows either the win panel or the lose panel and forwards the data to
 * the visible one; only the win panel receives the bonus list, which may stay null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Swift.Lib;
using ProjectS.Game;
using DraroTia;

/// <summary>
/// 战斗结算面板
/// </summary>
public class SummaryDlg : MonoBehaviour
{
    private WinPanel winPanel;
    private LosePanel losePanel;

    private void Awake()
    {
        UICtrlPair cp = GetComponent<UICtrlPair>();
        winPanel = cp.GetCtrlComponent<WinPanel>("Win");
        losePanel = cp.GetCtrlComponent<LosePanel>("Lose");
    }

    public void SetData(bool isWin, int stageType, List<Dbase> bonusLst = null)
    {        
        winPanel.gameObject.SetActive(isWin);
        losePanel.gameObject.SetActive(!isWin);
        if(isWin)
        {
            winPanel.SetData(stageType, bonusLst);
        }
        else
        {
            losePanel.SetData(stageType);
        }
    }
}
