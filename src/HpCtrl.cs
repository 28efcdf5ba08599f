/*
 * Tracks a hit point value against a maximum and shows it as text and a fill bar. SetData sets
 * both values. ChangeHp adds a positive or negative amount, clamps the result to the range 0 to
 * total, and reports whether it reached zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class HpCtrl : MonoBehaviour
{
    private Text hpTxt;
    private Image hpImg;

    private int curHp;
    private int totalHp;

    private void Awake()
    {
        var pair = GetComponent<UICtrlPair>();
        this.hpTxt = pair.GetCtrlComponent<Text>("HpTxt");
        this.hpImg = pair.GetCtrlComponent<Image>("HpImg");
    }

    public int CurHP
    {
        get
        {
            return this.curHp;
        }
    }

    public void SetData(int curHp, int totalHp)
    {
        this.curHp = curHp;
        this.totalHp = totalHp;

        this.ShowInfo();
    }

    public bool ChangeHp(int val)
    {
        this.curHp += val;
        // E.g. cur 30, total 100, val -50 gives -20, which is clamped to 0, so ChangeHp returns
        // true; val +90 from 30 caps at 100.
        this.curHp = this.curHp < 0 ? 0 : this.curHp > this.totalHp ? this.totalHp : this.curHp;
        this.ShowInfo();
        return this.curHp == 0;
    }

    private void ShowInfo()
    {
        this.hpTxt.text = string.Format("{0}/{1}", this.curHp, this.totalHp);
        // Float division gives the bar fraction, e.g. 25 of 100 fills a quarter.
        this.hpImg.fillAmount = (this.curHp * 1.0f) / this.totalHp;
    }
}
