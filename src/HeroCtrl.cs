/*
 * Drives one battle hero slot: a portrait created on the first SetData, a defeat marker, and tween
 * animations for entering, attacking, being hurt and healing. Awake takes the TweenPosition
 * components on this object by position. It fetches the masks, damage text and anchor point by
 * name. The timing properties add each tween's duration and delay, so a caller can wait that long
 * before its next step.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HeroCtrl : MonoBehaviour
{
    private GameObject heroPrefab;
    private Transform heroPoint;
    private BatHeroItemCtrl portraitCtrl;

    private GameObject loseOb;
    
    public Transform Trans;
    private TweenPosition enterTp;
    private TweenAlpha enterTa;
    private TweenPosition attackTp;
    private TweenPosition inHurtTp;
    private TweenAlpha inHurtTa;
    private Text dmgTxt;
    private TweenPosition dmgTxtTp;
    private TweenAlpha dmgTxtTa;
    private Text orderTxt;

    private int heroId;
    private int order;

    private Color healCol = Color.green;
    private Color hurtCol = Color.red;


    private void Awake()
    {
        this.Trans = this.transform;

        // Relies on component order: this object needs at least three TweenPosition components, in
        // the order enter, attack, hurt.
        var tps = this.GetComponents<TweenPosition>();
        this.enterTp = tps[0];
        this.attackTp = tps[1];
        this.inHurtTp = tps[2];

        var pair = GetComponent<UICtrlPair>();

        this.loseOb = pair.GetCtrl("LoseOb");
        this.enterTa = pair.GetCtrlComponent<TweenAlpha>("EnterMask");
        this.inHurtTa = pair.GetCtrlComponent<TweenAlpha>("InHurtMask");
        this.dmgTxt = pair.GetCtrlComponent<Text>("DmgTxt");
        // DmgTxt holds the text and both of its tweens, so heal and hurt share one floating
        // number.
        this.dmgTxtTa = pair.GetCtrlComponent<TweenAlpha>("DmgTxt");
        this.dmgTxtTp = pair.GetCtrlComponent<TweenPosition>("DmgTxt");
        this.orderTxt = pair.GetCtrlComponent<Text>("OrderTxt");

        this.heroPoint = pair.GetCtrlComponent<Transform>("HeroPoint");
        // The prefab is loaded here but instantiated only on the first SetData.
        this.heroPrefab = ABResMgr.LoadMainAsset<GameObject>("BatHeroItem");
    }

    public float EnterTime
    {
        get
        {
            // Time until the enter tween ends after RePlay, e.g. duration 0.3 plus delay 0.1 gives
            // 0.4.
            return this.enterTp.duration + this.enterTp.delay;
        }
    }

    public float AttackTime
    {
        get
        {
            return this.attackTp.duration + this.attackTp.delay;
        }
    }

    public float InhurtTime
    {
        get
        {
            return this.inHurtTp.duration + this.inHurtTp.delay;
        }
    }

    public float HealTime
    {
        get
        {
            // Heal and hurt both play the damage-text tweens, so this is also the length of the
            // floating number in GetHurt.
            return this.dmgTxtTp.duration + this.dmgTxtTp.delay;
        }
    }

    public void SetData(int id, int order, int level, bool isNpc)
    {
        // The portrait is created once and reused by later calls; SetAsFirstSibling puts it first
        // among the hero point's children.
        if (null == portraitCtrl)
        {
            GameObject obj = GameObjectUtil.CreateItem(this.heroPrefab, this.heroPoint);
            obj.transform.SetAsFirstSibling();
            this.portraitCtrl = obj.GetComponent<BatHeroItemCtrl>();
        }
        this.portraitCtrl.SetActor(id, order, level, isNpc);
        // Hides any defeat marker left by SetDie, so a reused slot starts alive.
        this.loseOb.SetActive(false);
    }

    /// <summary>
    /// Needs SetData first, because the portrait exists only after it.
    /// </summary>
    public void ShowName(bool show)
    {
        this.portraitCtrl.ShowName(show);
    }

    public void Enter(Action onComplete)
    {
        this.enterTp.RePlay();
        this.enterTa.RePlay();

    }

    public void DoAttack(Action onComplete)
    {
        this.attackTp.RePlay();
    }

    public void GetHeal(int val, Action onCpmplete)
    {
        this.dmgTxt.color = this.healCol;
        this.dmgTxt.text = val.ToString();
        this.dmgTxtTa.RePlay();
        this.dmgTxtTp.RePlay();
    }

    public void GetHurt(int dmg, Action onComplete)
    {
        this.dmgTxt.color = this.hurtCol;
        // Damage is shown negated in red, so dmg 120 shows -120; GetHeal shows its value as given,
        // in green.
        this.dmgTxt.text = (-dmg).ToString();
        this.dmgTxtTa.RePlay();
        this.dmgTxtTp.RePlay();
        this.inHurtTp.RePlay();
        this.inHurtTa.RePlay();
    }

    public void SetDie()
    {
        this.loseOb.SetActive(true);
    }
}
