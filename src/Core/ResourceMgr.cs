using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Checks, first thing at start, that the loader's resource folder (Assets/Resources) is there.
/// </summary>
public class ResourceLoadMgr
{
    public static readonly ResourceLoadMgr Instance = new ResourceLoadMgr();

    public void Init()
    {
        // Const, config and UI all load from here, so a missing folder stops the start at once.
        if (string.IsNullOrEmpty(Resources.Root) || !Directory.Exists(Resources.Root))
            throw new DirectoryNotFoundException("Assets/Resources not found (set GAME_ASSETS): " + Resources.Root);
        LogHelper.Log("resources: " + Resources.Root);
    }
}

/// <summary>
/// Index of the packaged prefabs by name, as an asset bundle names its main asset: "BonusItem"
/// gives the path of UI/.../BonusItem.prefab.txt for ABResMgr.
/// </summary>
public class ResourceMgr
{
    public static readonly ResourceMgr Instance = new ResourceMgr();

    const string Ext = ".prefab.txt";
    readonly Dictionary<string, string> paths = new Dictionary<string, string>();

    public void InitApk()
    {
        paths.Clear();
        string[] files = Directory.GetFiles(Resources.Root, "*" + Ext, SearchOption.AllDirectories);
        Array.Sort(files, StringComparer.Ordinal);
        foreach (string file in files)
        {
            string path = Path.GetRelativePath(Resources.Root, file).Replace('\\', '/');
            path = path.Substring(0, path.Length - Ext.Length);
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (!paths.ContainsKey(name))
                paths.Add(name, path);
        }
    }

    public string GetPath(string name)
    {
        string path;
        return paths.TryGetValue(name, out path) ? path : name;
    }
}
