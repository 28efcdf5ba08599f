using Game.Config;
using DraroTia;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 任务: every config task with its state from Profile.TaskList (0 under way, 1 done and
/// unclaimed, 2 claimed); the list follows the profile's "task" field.
/// </summary>
public class TaskDlg : MonoBehaviour
{
    private Transform lst;
    private GameObject item;

    private void Awake()
    {
        UICtrlPair cp = GetComponent<UICtrlPair>();
        lst = cp.GetCtrlComponent<Transform>("Lst");
        item = cp.GetCtrl("Item");
        cp.GetCtrlComponent<Button>("CloseBtn").onClick.AddListener(() => gameObject.SetActive(false));
        PlayerMgr.Instance.Player.Profile.AddListener("task", OnTaskChanged);
    }

    private void OnDestroy()
    {
        PlayerMgr.Instance.Player.Profile.RemoveListener("task", OnTaskChanged);
    }

    private void OnTaskChanged(object oldval, object newval)
    {
        if (gameObject.activeSelf) SetData();
    }

    public void SetData()
    {
        GameObjectUtil.ClearChildren(lst);
        PlayerProfile profile = PlayerMgr.Instance.Player.Profile;
        foreach (TaskInfo info in ConfigMgr.Instance.GetTaskInfos())
        {
            // A task past the end of TaskList (-1) counts as under way.
            int state = profile.GetTaskState(info.id);
            Transform tf = GameObjectUtil.CreateItem(item, lst).transform;
            tf.name = info.id.ToString();
            tf.Find("NameTxt").GetComponent<Text>().text = info.name;
            tf.Find("DescTxt").GetComponent<Text>().text = info.desc;
            tf.Find("StateTxt").GetComponent<Text>().text = state == 2 ? "已领取" : (state == 1 ? "已完成" : "未完成");
            BonusDlg.ShowBonus(tf.Find("Lst"), info.bonusDic);
            Button btn = tf.Find("GetBtn").GetComponent<Button>();
            btn.gameObject.SetActive(state == 1);
            int id = info.id;
            btn.onClick.AddListener(() => OnGetBtn(id));
        }
    }

    /// <summary>
    /// The server pushes the new task states before it replies, so the list has already redrawn
    /// when the rewards show.
    /// </summary>
    private void OnGetBtn(int id)
    {
        Dbase args = new Dbase();
        args.Add("id", id);
        GameSession.Instance.SendAsyn((int)RpcCmd.TaskReward, args, (Dbase res) => BonusDlg.ShowReply(res));
    }
}
