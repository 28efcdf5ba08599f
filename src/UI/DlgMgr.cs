using System.Collections.Generic;
using UnityEngine;

/// <summary>Layers of the UI root, bottom first: the later one is drawn on top.</summary>
public enum DlgGroup
{
    Bottom,
    Middle,
}

/// <summary>
/// Opens dialogs by path: prefab UI/&lt;path&gt; is loaded once into its group's layer under the UI
/// root, named by the path's last segment, and shown again on later calls; dialogs hide themselves
/// by deactivating.
/// </summary>
public class DlgMgr
{
    public static readonly DlgMgr Instance = new DlgMgr();

    readonly Dictionary<string, GameObject> dlgs = new Dictionary<string, GameObject>();
    Transform root;

    /// <summary>
    /// The UI root, holding one layer per DlgGroup; message boxes go after the layers, on top.
    /// </summary>
    public Transform Root
    {
        get
        {
            if (root == null)
            {
                root = new GameObject("UIRoot").transform;
                foreach (DlgGroup group in System.Enum.GetValues(typeof(DlgGroup)))
                    new GameObject(group.ToString()).transform.SetParent(root);
            }
            return root;
        }
    }

    public GameObject ShowDlg(string path, DlgGroup group = DlgGroup.Bottom)
    {
        GameObject dlg = FindDlg(path);
        if (dlg == null)
        {
            dlg = LoadDlg(path, Root.Find(group.ToString()));
            if (dlg == null)
                return null;
            dlgs[path] = dlg;
        }
        dlg.SetActive(true);
        dlg.transform.SetAsLastSibling();
        return dlg;
    }

    public void HideDlg(string path)
    {
        GameObject dlg = FindDlg(path);
        if (dlg != null)
            dlg.SetActive(false);
    }

    /// <summary>
    /// The dialog shown under that path, hidden or not; null if never shown (or destroyed).
    /// </summary>
    public GameObject FindDlg(string path)
    {
        GameObject dlg;
        dlgs.TryGetValue(path, out dlg);
        return dlg;
    }

    /// <summary>
    /// A new instance of UI/&lt;path&gt; under parent on every call.
    /// </summary>
    public GameObject LoadDlg(string path, Transform parent)
    {
        GameObject prefab = Resources.Load<GameObject>("UI/" + path);
        if (prefab == null)
        {
            LogHelper.LogError("no prefab UI/" + path);
            return null;
        }
        GameObject go = GameObject.Instantiate(prefab, parent);
        go.name = path.Substring(path.LastIndexOf('/') + 1);
        return go;
    }
}

/// <summary>
/// The main asset of a bundle by name: here the packaged prefab of that name (ResourceMgr).
/// </summary>
public static class ABResMgr
{
    public static T LoadMainAsset<T>(string name) where T : Object
    {
        return Resources.Load<T>(ResourceMgr.Instance.GetPath(name));
    }
}

public static class GameObjectUtil
{
    /// <summary>
    /// A copy of the prefab or template under parent, active even when the template is hidden.
    /// </summary>
    public static GameObject CreateItem(GameObject prefab, Transform parent)
    {
        GameObject go = GameObject.Instantiate(prefab, parent);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Hides and destroys every child; as in Unity, the objects go at the end of the frame.
    /// </summary>
    public static void ClearChildren(Transform parent)
    {
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            GameObject child = parent.GetChild(i).gameObject;
            child.SetActive(false);
            GameObject.Destroy(child);
        }
    }
}
