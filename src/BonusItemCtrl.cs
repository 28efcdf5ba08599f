/*
 * Shows an item reward: the count is written first, then the icon and frame are taken from the
 * item config.
 */
using Game.Config;
using UnityEngine;
using UnityEngine.UI;


public class BonusItemCtrl : MonoBehaviour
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

    public void SetData(int itemId, int num)
    {
        this.cntTxt.text = num.ToString();

        ItemInfo info = ConfigMgr.Instance.GetItemInfo(itemId);
        // With no config entry, the icon falls back to the bonus sprite keyed "0" and the frame is
        // left as it was.
        if (info == null)
        {
            this.icon.sprite = IconMgr.GetBonus("0");
        }
        else
        {
            this.icon.sprite = IconMgr.GetItem(info.icon.ToString());
            this.frame.sprite = IconMgr.GetComFrame(info.rank.ToString());
        }
    }
}
