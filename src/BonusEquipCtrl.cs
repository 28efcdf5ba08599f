/*
 * Shows an equipment reward: Awake finds the frame, icon and count children, and SetData fills
 * them from the item config for the given id.
 */
using Game.Config;
using UnityEngine;
using UnityEngine.UI;

public class BonusEquipCtrl : MonoBehaviour
{
	private Image frame;
	private Image icon;
	private Text cntTxt;

	private void Awake()
    {
        var pair = GetComponent<UICtrlPair>();
        this.frame = pair.GetCtrlComponent<Image>("Frame");
        this.icon = pair.GetCtrlComponent<Image>("Icon");
        this.cntTxt = pair.GetCtrlComponent<Text>("CntTxt");
	}

    public void SetData(int equipId, int num)
    {
        ItemInfo info = ConfigMgr.Instance.GetItemInfo(equipId);
        // An unknown id returns before anything is written, so the earlier frame, icon and count
        // stay on screen.
        if (info == null) return;

        this.frame.sprite = IconMgr.GetComFrame(info.rank.ToString());
        this.icon.sprite = IconMgr.GetEquip(info.icon.ToString());
        this.cntTxt.text = num.ToString();
    }

}
