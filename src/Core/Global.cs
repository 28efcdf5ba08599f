using System;
using System.IO;

/// <summary>
/// Settings of this machine (environment variables GAME_SERVER_HOST, GAME_SERVER_PORT,
/// GAME_DATA_DIR) and the timers run once a frame.
/// </summary>
public static class Global
{
    public static string LoginIp
    {
        get { return Setting("GAME_SERVER_HOST", "127.0.0.1"); }
    }

    public static int LoginPort
    {
        get { return int.Parse(Setting("GAME_SERVER_PORT", "9527")); }
    }

    // Distribution channel sent with account requests.
    public static string Chanel = "pc";

    /// <summary>
    /// Folder for local files (log, PlayerPrefs): GAME_DATA_DIR, or ./run; created on demand.
    /// </summary>
    public static string DataDir
    {
        get
        {
            string dir = Setting("GAME_DATA_DIR", Path.Combine(Directory.GetCurrentDirectory(), "run"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    public static void ScheduleTimer()
    {
        DailyRefreshMgr.Instance.Check();
    }

    static string Setting(string name, string def)
    {
        string val = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(val) ? def : val;
    }
}
