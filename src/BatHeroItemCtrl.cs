using UnityEngine;
using UnityEngine.UI;
using Game.Config;

/// <summary>
/// Portrait of one fighter in the battle dialog: head, rank frame, name, level and fight order.
/// The id is an NPC id when isNpc is set, otherwise a hero config id.
/// </summary>
public class BatHeroItemCtrl : MonoBehaviour
{
    private Image imgHead;
    private Image imgFrame;
    private Text txtName;
    private Text txtLevel;
    private Text txtOrder;

    private void Awake()
    {
        var pair = GetComponent<UICtrlPair>();
        this.imgHead = pair.GetCtrlComponent<Image>("head");
        this.imgFrame = pair.GetCtrlComponent<Image>("frame");
        this.txtName = pair.GetCtrlComponent<Text>("NameTxt");
        this.txtLevel = pair.GetCtrlComponent<Text>("LevelTxt");
        this.txtOrder = pair.GetCtrlComponent<Text>("OrderTxt");
    }

    public void SetActor(int id, int order, int level, bool isNpc)
    {
        if (isNpc)
        {
            NpcInfo ninfo = ConfigMgr.Instance.GetNpcInfo(id);
            if (ninfo != null)
            {
                this.imgHead.sprite = IconMgr.GetNpc(ninfo.icon.ToString());
                this.imgFrame.sprite = IconMgr.GetHeroFrame(ninfo.rank.ToString());
                this.txtName.text = ninfo.name;
                level = ninfo.grade; // an NPC shows its config grade, as HeroItemCtrl does
            }
        }
        else
        {
            HeroInfo hinfo = ConfigMgr.Instance.GetHeroInfo(id);
            if (hinfo != null)
            {
                this.imgHead.sprite = IconMgr.GetHero(hinfo.icon.ToString());
                this.imgFrame.sprite = IconMgr.GetHeroFrame(hinfo.rank.ToString());
                this.txtName.text = hinfo.name;
            }
        }
        this.txtLevel.text = string.Format("{0}级", level);
        this.txtOrder.text = order.ToString();
    }

    public void ShowName(bool show)
    {
        this.txtName.gameObject.SetActive(show);
    }
}
