using System.Collections;
using Swift.Lib;
using DraroTia;

/// <summary>
/// The logged-in player's data, built and kept up to date from the server's pushed refresh data,
/// and the login credentials.
/// </summary>
public class PlayerMgr
{
    public static readonly PlayerMgr Instance = new PlayerMgr();

    public PlayerData Player { get; private set; }

    public Dbase LoginData { get; private set; }

    PlayerMgr()
    {
        LoginData = new Dbase();
    }

    /// <summary>
    /// Each item is one part's {rKey, rInfo}; applying it fires the field listeners and sync
    /// routines of what changed. The first push creates the player.
    /// </summary>
    public void ApplyRefresh(IEnumerable refresh, bool full)
    {
        if (Player == null)
            Player = new PlayerData();
        Player.ApplyRefresh(refresh, full);
    }
}
