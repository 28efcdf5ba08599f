/*
 * Sign-in dialog that fills its inspector-assigned item controls and redraws them whenever the
 * RefreshSign event fires.
 */
using UnityEngine;
using UnityEngine.UI;
using ProjectS.Game;
using Swift;
using Swift.Lib;
using Swift.Server;
using Game;
using Game.Config;

/// <summary>
/// 签到界面
/// </summary>
public class SignDlg : MonoBehaviour
{
    public SignItemCtrl[] ctrls;

    //初始化
    private void Awake()
    {
        //注册刷新事件
        EventSystemManager.Instance.AddListener("RefreshSign", delegate (Dbase d)
        {
            SetData();
        });
        GetComponent<UICtrlPair>().GetCtrlComponent<Button>("CloseBtn").onClick.AddListener(() => gameObject.SetActive(false));
    }    

    private void OnDestroy()
    {
        // RemoveListeners is called with this component on destroy, paired with the listener added
        // in Awake.
        EventSystemManager.Instance.RemoveListeners(this);
    }

    public void SetData()
    {
        for(int i = 0; i < ctrls.Length; ++i)
        {
            // Items get 1-based indices: ctrls[0] receives 1 and ctrls[2] receives 3.
            ctrls[i].SetData(i + 1);
        }
    }
}
