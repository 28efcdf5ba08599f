// Host example: does Unity's part for the game (the boot scene, the frame loop, input by object
// path, the screen as text). Commands, one a line, from the file named by the first argument or
// from standard input: click PATH, press PATH, release PATH, drag FROM TO, input PATH TEXT,
// wait SECONDS, dump [PATH], quit. A frame passes after each command.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        GameObject loginPrefab = Resources.Root != null ? Resources.Load<GameObject>("UI/DlgLogin") : null;
        if (loginPrefab == null)
        {
            Console.Error.WriteLine("No Assets/Resources/UI/DlgLogin.prefab.txt found; set GAME_ASSETS.");
            return 1;
        }
        // The boot scene: StartUp first (its Awake sets up the managers), then the login screen.
        new GameObject("StartUp").AddComponent<StartUp>();
        GameObject.Instantiate(loginPrefab).name = "DlgLogin";
        Engine.Step();

        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        string line;
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            string path = words.Length > 1 ? words[1] : null;
            string rest = words.Length > 2 ? words[2] : "";
            bool taken = true;
            switch (words[0])
            {
                case "click": taken = Engine.Click(path); break;
                case "press": taken = Engine.Press(path); break;
                case "release": taken = Engine.Release(path); break;
                case "drag": taken = Engine.Drag(path, rest); break;
                case "input": taken = Engine.Input(path, rest); break;
                case "wait": Engine.Wait(float.Parse(path, CultureInfo.InvariantCulture)); break;
                case "dump": Console.Write(Engine.Dump(path) ?? "no active object at " + path + "\n"); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine("unknown command " + words[0]); break;
            }
            if (!taken)
            {
                Console.WriteLine("nothing took it");
            }
            Engine.Step();
        }
        // Shutdown: OnApplicationQuit reaches the scripts.
        Application.Quit();
        Engine.Step();
        return 0;
    }
}
