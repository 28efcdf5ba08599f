using UnityEngine;
using Game;

/// <summary>
/// One-time "seen" flags behind red dots, kept in PlayerPrefs so they survive a restart; marking
/// one raises "RedPointRead" so the screens redraw their dots.
/// </summary>
public class RedPointMgr
{
    public static readonly RedPointMgr Instance = new RedPointMgr();

    public bool CheckKnown(string key)
    {
        return PlayerPrefs.GetInt("known_" + key, 0) == 1;
    }

    public void SetKnown(string key)
    {
        PlayerPrefs.SetInt("known_" + key, 1);
        EventSystemManager.Instance.Execute("RedPointRead");
    }
}
