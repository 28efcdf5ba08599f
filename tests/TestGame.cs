using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Swift.Lib;
using Xunit;

// The engine stand-in and the game keep static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Shared test helper: a fresh data folder (GAME_DATA_DIR), the server stand-in on a free loopback
/// port with a copy of the sample save, the boot scene as example/ builds it (a StartUp object and
/// UI/DlgLogin), the login, and frame stepping until a condition holds.
/// </summary>
public sealed class TestGame : IDisposable
{
    public readonly string DataDir;
    public readonly string SavePath;
    readonly GameServer.Server server;

    /// <param name="editSave">changes the save copy before the server reads it</param>
    public TestGame(bool withServer = true, bool login = true, Action<Dbase> editSave = null)
    {
        Engine.Reset();

        DataDir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
        SavePath = Path.Combine(DataDir, "save.json");
        File.Copy(Path.Combine(RepoDir(), "stubs/GameServer/save.sample.json"), SavePath);
        if (editSave != null)
        {
            Dbase save = Dbase.FromJson(File.ReadAllText(SavePath));
            editSave(save);
            File.WriteAllText(SavePath, save.ToJson());
        }
        int port = FreePort();
        Environment.SetEnvironmentVariable("GAME_ASSETS", Path.Combine(RepoDir(), "Assets"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
        Environment.SetEnvironmentVariable("GAME_SERVER_HOST", "127.0.0.1");
        Environment.SetEnvironmentVariable("GAME_SERVER_PORT", port.ToString());
        if (withServer)
        {
            server = new GameServer.Server(SavePath);
            server.Start("127.0.0.1", port);
        }

        new GameObject("StartUp").AddComponent<StartUp>();
        GameObject dlg = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/DlgLogin"));
        dlg.name = "DlgLogin";
        Engine.Step();
        if (login)
            Login("1001");
    }

    public void Login(string id)
    {
        Engine.Input("DlgLogin/ipfTempID", id);
        Assert.True(Engine.Click("DlgLogin/btnLogin"));
        Assert.True(StepUntil(() => Engine.Find("MainDlg") != null), "main screen not shown");
        Engine.Step();
    }

    /// <summary>
    /// Steps frames (with real time passing, for the network threads) until cond holds; dt 0
    /// waits for replies without game time passing.
    /// </summary>
    public static bool StepUntil(Func<bool> cond, double seconds = 10, float dt = 1f / 30f)
    {
        Stopwatch sw = Stopwatch.StartNew();
        while (!cond())
        {
            if (sw.Elapsed.TotalSeconds > seconds)
                return false;
            Thread.Sleep(2);
            Engine.Step(dt);
        }
        return true;
    }

    public static bool Shown(string path)
    {
        GameObject go = Engine.Find(path);
        return go != null && go.activeInHierarchy;
    }

    public static string Text(string path)
    {
        GameObject go = Engine.Find(path);
        Assert.True(go != null, path + " not found");
        return go.GetComponent<Text>().text;
    }

    public void Dispose()
    {
        if (server != null)
            server.Stop();
        Engine.Reset();
    }

    static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    // The folder above tests/, wherever the build output is (e.g. --artifacts-path).
    static string RepoDir([CallerFilePath] string file = null)
    {
        return Path.GetDirectoryName(Path.GetDirectoryName(file));
    }
}
