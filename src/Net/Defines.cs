// Request ids, code values and states shared by the client and the server stand-in.

/// <summary>Named request ids.</summary>
public enum RpcCmd
{
    Login = 1001,
    AccountReset = 1002,
    RankUp = 3110,
    EnhanceEquip = 3111,
    RefreshShop = 3201,
    BuyShop = 3202,
    Sign = 3401,
    TaskReward = 3402,
    StageResult = 3600,
    ChatHistory = 3700,
}

namespace Packet.Misc
{
    public enum ERpc
    {
        RPC_INPUT_CDKEY_ASYNC = 3403,
    }
}

namespace Pb
{
    /// <summary>Loot types, the currency codes of CostFunc.cs.</summary>
    public enum ELootDef
    {
        ELTD_GEM = 1,
        ELTD_SILVER = 3,
        ELTD_SOUL = 7,
    }
}

/// <summary>Sections of RuleDlg, in its order.</summary>
public enum RuleType
{
    Tower = 1,
    Bonus,
    Arena,
    Reset,
    LotteryNormal,
    LotteryCamp,
    Skill,
    RankUp,
    Test,
}

/// <summary>Kinds of IDirtyObject sync routines.</summary>
public enum DirtyType
{
    PlayerData = 0,
}

/// <summary>The one overlay a HeroItemCtrl shows.</summary>
public enum HeroItemState
{
    Normal,
    Locked,
    SelGreen,
    SelYellow,
    UpArrow,
    PlusSign,
    RankMax,
    Highlight,
    RedPoint,
    Chief,
}
