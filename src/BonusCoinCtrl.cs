/*
 * Fills one currency reward slot. Awake finds the icon, name and count controls through
 * UICtrlPair, and SetData fills them from a loot type and an amount.
 */
using Game.Config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Currency reward: the loot type's icon and name, and the amount.
/// </summary>
public class BonusCoinCtrl : MonoBehaviour
{
    private Image icon;
    private Text nameTxt;
    private Text cntTxt;

    private void Awake()
    {
        var pair = GetComponent<UICtrlPair>();
        this.icon = pair.GetCtrlComponent<Image>("Icon");
        this.nameTxt = pair.GetCtrlComponent<Text>("NameTxt");
        this.cntTxt = pair.GetCtrlComponent<Text>("CntTxt");
    }

    /// <summary>
    /// The type is used twice: its decimal text is the icon key, and the number itself looks up the
    /// name.
    /// </summary>
    public void SetData(int type, int num)
    {
        this.icon.sprite = IconMgr.GetBonus(type.ToString());
        this.nameTxt.text = BonusType.GetBonusName(type);
        this.cntTxt.text = num.ToString();
    }
}
