using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's log: every line goes to game.log in the local data folder (Global.DataDir); errors
/// are also written to the console's error stream. Safe to call from any thread.
/// </summary>
public static class LogHelper
{
    static readonly object locker = new object();

    public static void Log(string msg)
    {
        Write("INFO", msg);
    }

    public static void LogError(string msg)
    {
        Write("ERROR", msg);
        Console.Error.WriteLine(msg);
    }

    /// <summary>
    /// Hooked to Application.logMessageReceived, so engine and Debug messages land in the same log.
    /// </summary>
    public static void LogFromUnity(string condition, string stackTrace, LogType type)
    {
        Write(type.ToString(), type == LogType.Log ? condition : condition + "\n" + stackTrace);
    }

    static void Write(string level, string msg)
    {
        lock (locker)
        {
            File.AppendAllText(Path.Combine(Global.DataDir, "game.log"),
                string.Format("{0:HH:mm:ss.fff} [{1}] {2}\n", DateTime.Now, level, msg));
        }
    }
}
