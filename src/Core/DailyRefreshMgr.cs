using System;

/// <summary>
/// Raises onDailyRefresh once when the game day turns (checked each frame by Global.ScheduleTimer).
/// </summary>
public class DailyRefreshMgr
{
    public static readonly DailyRefreshMgr Instance = new DailyRefreshMgr();

    public event Action onDailyRefresh;

    DateTime day = GameDay();

    public void Check()
    {
        DateTime today = GameDay();
        if (today == day)
            return;
        day = today;
        if (onDailyRefresh != null)
            onDailyRefresh();
    }

    // The game day turns at 08:00, the hour the shops refresh (ShopDlg).
    static DateTime GameDay()
    {
        return DateTime.Now.AddHours(-8).Date;
    }
}
