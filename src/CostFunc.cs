/// <summary>
/// Each subclass handles checking and deducting one player currency, and each is tied to a fixed
/// type code from 1 to 11 through FuncType. Check compares the matching PlayerProfile balance with
/// the requested amount. It returns an empty string when the balance is enough and a shortage
/// message when it is not. Cost passes the amount to the profile's matching Sub method, which
/// ignores amounts of zero or less and stops the balance at zero. CostMgr registers one instance of
/// each subclass under its FuncType, so these codes must stay distinct.
/// </summary>
public abstract class CostFunc
{
    /// <summary>
    /// This is the CostMgr dictionary key, so if two subclasses returned the same code, CostMgr's
    /// registration would throw.
    /// </summary>
    public abstract int FuncType { get; }
    /// <summary>
    /// The result is a message rather than a bool: an empty string means the balance covers num,
    /// and any other text is the reason it does not.
    /// </summary>
    public abstract string Check(DraroTia.PlayerData player, int num);
    /// <summary>
    /// This deducts without checking first, so a shortfall is only refused if Check runs
    /// beforehand.
    /// </summary>
    public abstract void Cost(DraroTia.PlayerData player, int num);
}



public class CostGemFunc : CostFunc
{
    public override int FuncType { get { return 1; } }
    public override string Check(DraroTia.PlayerData player, int num)
    {
        // The test is strictly less-than. With Gem at 100, num 100 passes and num 101 fails. A num
        // of zero or less passes whenever the balance is not negative.
        return player.Profile.Gem < num ? "元宝不足" : string.Empty;
    }

    public override void Cost(DraroTia.PlayerData player, int num)
    {
        // SubGem returns early when num is zero or less and stops the balance at 0, so calling
        // Cost without Check first leaves 0 rather than a debt.
        player.Profile.SubGem(num);
    }
}

public class CostFriendShipFunc : CostFunc
{
    public override int FuncType { get { return 2; } }
    public override string Check(DraroTia.PlayerData player, int num)
    {
        return player.Profile.FriendShip < num ? "情谊不足" : string.Empty;
    }

    public override void Cost(DraroTia.PlayerData player, int num)
    {
        player.Profile.SubFriendShip(num);
    }
}

public class CostMoneyFunc : CostFunc
{
    public override int FuncType { get { return 3; } }
    public override string Check(DraroTia.PlayerData player, int num)
    {
        return player.Profile.Money < num ? "银两不足" : string.Empty;
    }

    public override void Cost(DraroTia.PlayerData player, int num)
    {
        player.Profile.SubMoney(num);
    }
}

public class CostPrestigeFunc : CostFunc
{
    public override int FuncType { get { return 4; } }
    public override string Check(DraroTia.PlayerData player, int num)
    {
        return player.Profile.Prestige < num ? "名望不足" : string.Empty;
    }

    public override void Cost(DraroTia.PlayerData player, int num)
    {
        player.Profile.SubPrestige(num);
    }
}

public class CostSectExpFunc : CostFunc
{
    public override int FuncType { get { return 5; } }
    public override string Check(DraroTia.PlayerData player, int num)
    {
        return player.Profile.SectExp < num ? "门派不足" : string.Empty;
    }

    public override void Cost(DraroTia.PlayerData player, int num)
    {
        player.Profile.SubSectExp(num);
    }
}

public class CostHeroExpFunc : CostFunc
{
    public override int FuncType { get { return 6; } }
    public override string Check(DraroTia.PlayerData player, int num)
    {
        return player.Profile.HeroExp < num ? "英雄经验不足" : string.Empty;
    }

    public override void Cost(DraroTia.PlayerData player, int num)
    {
        player.Profile.SubHeroExp(num);
    }
}

public class CostSoulFunc : CostFunc
{
    public override int FuncType { get { return 7; } }
    public override string Check(DraroTia.PlayerData player, int num)
    {
        return player.Profile.Soul < num ? "英雄武魂不足" : string.Empty;
    }

    public override void Cost(DraroTia.PlayerData player, int num)
    {
        player.Profile.SubSoul(num);
    }
}

public class CostDisbandCoinFunc : CostFunc
{
    public override int FuncType { get { return 8; } }
    public override string Check(DraroTia.PlayerData player, int num)
    {
        return player.Profile.DisbandCoin < num ? "遣散币不足" : string.Empty;
    }

    public override void Cost(DraroTia.PlayerData player, int num)
    {
        player.Profile.SubDisbandCoin(num);
    }
}

public class CostGuildCoinFunc : CostFunc
{
    public override int FuncType { get { return 9; } }
    public override string Check(DraroTia.PlayerData player, int num)
    {
        return player.Profile.GuildCoin < num ? "工会金币不足" : string.Empty;
    }

    public override void Cost(DraroTia.PlayerData player, int num)
    {
        player.Profile.SubGuildCoin(num);
    }
}

public class CostPuzzleCoinFunc : CostFunc
{
    public override int FuncType { get { return 10; } }
    public override string Check(DraroTia.PlayerData player, int num)
    {
        return player.Profile.PuzzleCoin < num ? "迷宫不足" : string.Empty;
    }

    public override void Cost(DraroTia.PlayerData player, int num)
    {
        player.Profile.SubPuzzleCoin(num);
    }
}

public class CostPvpCoinFunc : CostFunc
{
    public override int FuncType { get { return 11; } }
    public override string Check(DraroTia.PlayerData player, int num)
    {
        return player.Profile.PvpCoin < num ? "竞技场金币不足" : string.Empty;
    }

    public override void Cost(DraroTia.PlayerData player, int num)
    {
        player.Profile.SubPvpCoin(num);
    }
}
