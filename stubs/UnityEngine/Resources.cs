// Part of the stand-in for the Unity engine: Resources.Load and the prefab layout loader.
//
// A prefab is a plain layout file Assets/Resources/<path>.prefab.txt:
//
//   # comment lines and blank lines are ignored
//   DlgLogin RectTransform DlgLogin DlgLogin.btnLogin=btnLogin DlgLogin.BattleDlg=BattleDlg
//     btnLogin Image Button
//       Text Text text="登录"
//     Toggles ToggleGroup
//       tab1 Toggle group=Toggles isOn=true
//     BattleDlg BattleDlg inactive
//     Item prefab=UI/Ctrl/StuffItem inactive tag=SkillSlot
//
// - One object a line, two spaces of indent per level (one root); the first token is the name.
// - Bare words after it are component type names (short class name, from this assembly or any
//   loaded one that references it, such as Assembly-CSharp), added in order with their
//   [RequireComponent]s; every object has a Transform, replaced by a RectTransform when listed.
// - key=value tokens are attributes; a value with spaces goes in double quotes:
//   inactive (a bare word), tag=X, text=... (the Text on the object), isOn=true,
//   group=PATH (the ToggleGroup on the object at PATH), prefab=UI/Path (the object is a copy of
//   that prefab, named by this line; its own lines may add components and children), and
//   inspector fields Comp.field=VALUE (a public field): for a component field, VALUE is a path
//   from the prefab's root giving that object's component of the field's type; arrays are
//   comma-separated; anything else is a literal (number, string, bool).
// - Attributes are applied after the whole tree is built, in file order.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Resources
    {
        static string root;
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        // The Assets/Resources folder: GAME_ASSETS/Resources, or found upward from the current
        // directory, then from the program's folder.
        public static string Root
        {
            get
            {
                if (root == null)
                {
                    string assets = Environment.GetEnvironmentVariable("GAME_ASSETS");
                    root = !string.IsNullOrEmpty(assets) ? Path.Combine(assets, "Resources") : SearchUp(Directory.GetCurrentDirectory()) ?? SearchUp(AppContext.BaseDirectory);
                }
                return root;
            }
            set
            {
                root = value;
                cache.Clear();
            }
        }

        static string SearchUp(string dir)
        {
            for (; dir != null; dir = Path.GetDirectoryName(dir))
            {
                string candidate = Path.Combine(dir, "Assets", "Resources");
                if (Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        // GameObject: the prefab of <path>.prefab.txt (one shared asset; copy it with Instantiate).
        // TextAsset: the file <path>.<any extension>. Sprite: a placeholder named after the path.
        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).Name + ":" + path;
            Object found;
            if (!cache.TryGetValue(key, out found))
            {
                found = typeof(T) == typeof(Sprite) ? new Sprite { name = path }
                    : typeof(T) == typeof(GameObject) ? LoadPrefab(path)
                    : typeof(T) == typeof(TextAsset) ? LoadText(path)
                    : null;
                cache[key] = found;
            }
            return found as T;
        }

        internal static void ClearCache()
        {
            cache.Clear();
        }

        static TextAsset LoadText(string path)
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path));
            string name = Path.GetFileName(path);
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == name).OrderBy(f => f).FirstOrDefault() : null;
            return file == null ? null : new TextAsset { name = name, text = File.ReadAllText(file) };
        }

        static GameObject LoadPrefab(string path)
        {
            string file = Path.Combine(Root, path + ".prefab.txt");
            if (!File.Exists(file))
            {
                return null;
            }
            List<GameObject> stack = new List<GameObject>();
            List<Tuple<GameObject, string, int>> attributes = new List<Tuple<GameObject, string, int>>();
            string[] lines = File.ReadAllLines(file);
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].TrimEnd();
                if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                int depth = (line.Length - line.TrimStart(' ').Length) / 2;
                if (depth > stack.Count || (depth == 0 && stack.Count > 0))
                {
                    throw new FormatException(file + ":" + (i + 1) + ": bad indent");
                }
                List<string> tokens = Tokens(line.Trim());
                Transform parent = depth > 0 ? stack[depth - 1].transform : null;
                string prefab = tokens.Where(t => t.StartsWith("prefab=")).Select(t => t.Substring(7)).FirstOrDefault();
                GameObject go;
                if (prefab != null)
                {
                    GameObject original = Load<GameObject>(prefab);
                    if (original == null)
                    {
                        throw new FormatException(file + ":" + (i + 1) + ": no prefab " + prefab);
                    }
                    go = Object.Clone(original, parent, false);
                    go.name = tokens[0];
                }
                else
                {
                    go = new GameObject(tokens[0], true);
                    go.transform.Attach(parent);
                }
                stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(go);
                foreach (string token in tokens.Skip(1))
                {
                    if (token == "inactive")
                    {
                        go.activeSelfValue = false;
                    }
                    else if (token.Contains('='))
                    {
                        attributes.Add(Tuple.Create(go, token, i + 1));
                    }
                    else
                    {
                        go.AddComponent(ComponentType(token, file + ":" + (i + 1)));
                    }
                }
            }
            foreach (Tuple<GameObject, string, int> a in attributes)
            {
                try
                {
                    Apply(stack[0], a.Item1, a.Item2);
                }
                catch (Exception e)
                {
                    throw new FormatException(file + ":" + a.Item3 + ": " + a.Item2 + ": " + e.Message, e);
                }
            }
            return stack.Count > 0 ? stack[0] : null;
        }

        static List<string> Tokens(string line)
        {
            List<string> tokens = new List<string>();
            StringBuilder sb = new StringBuilder();
            bool quoted = false;
            foreach (char ch in line)
            {
                if (ch == '"')
                {
                    quoted = !quoted;
                }
                else if (!quoted && (ch == ' ' || ch == '\t'))
                {
                    if (sb.Length > 0)
                    {
                        tokens.Add(sb.ToString());
                    }
                    sb.Clear();
                }
                else
                {
                    sb.Append(ch);
                }
            }
            if (sb.Length > 0)
            {
                tokens.Add(sb.ToString());
            }
            return tokens;
        }

        static void Apply(GameObject root, GameObject go, string token)
        {
            int eq = token.IndexOf('=');
            string key = token.Substring(0, eq), value = token.Substring(eq + 1);
            switch (key)
            {
                case "prefab":
                    break;
                case "tag":
                    go.tag = value;
                    break;
                case "text":
                    go.GetComponent<Text>().text = value;
                    break;
                case "isOn":
                    go.GetComponent<Toggle>().isOn = bool.Parse(value);
                    break;
                case "group":
                    go.GetComponent<Toggle>().group = (ToggleGroup)Reference(root, value, typeof(ToggleGroup));
                    break;
                default:
                    int dot = key.IndexOf('.');
                    Component comp = dot > 0 ? go.GetComponent(ComponentType(key.Substring(0, dot), key)) : null;
                    if (comp == null)
                    {
                        throw new ArgumentException("no such component on " + go.name);
                    }
                    FieldInfo field = comp.GetType().GetField(key.Substring(dot + 1));
                    if (field == null)
                    {
                        throw new ArgumentException("no field " + key.Substring(dot + 1));
                    }
                    field.SetValue(comp, Convert(value, field.FieldType, root));
                    break;
            }
        }

        static object Convert(string value, Type type, GameObject root)
        {
            if (type.IsArray)
            {
                string[] parts = value.Split(',');
                Array items = Array.CreateInstance(type.GetElementType(), parts.Length);
                for (int i = 0; i < parts.Length; i++)
                {
                    items.SetValue(Convert(parts[i].Trim(), type.GetElementType(), root), i);
                }
                return items;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Reference(root, value, type);
            }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        // A path from the prefab's root to an object's component of type.
        static Component Reference(GameObject root, string path, Type type)
        {
            Transform t = root.transform.Find(path);
            if (t == null)
            {
                throw new ArgumentException("no object at " + path);
            }
            Component found = t.gameObject.GetComponent(type);
            if (found == null)
            {
                throw new ArgumentException("no " + type.Name + " on " + path);
            }
            return found;
        }

        // A component class by short name, from this assembly or one that references it.
        static Type ComponentType(string name, string where)
        {
            Type found;
            if (types.TryGetValue(name, out found))
            {
                return found;
            }
            Assembly unity = typeof(Component).Assembly;
            if (File.Exists(Path.Combine(AppContext.BaseDirectory, "Assembly-CSharp.dll")))
            {
                Assembly.Load("Assembly-CSharp");
            }
            foreach (Assembly a in new[] { unity }.Concat(AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == unity.GetName().Name))))
            {
                foreach (Type t in a.GetTypes())
                {
                    if (typeof(Component).IsAssignableFrom(t) && t.Name == name)
                    {
                        return types[name] = t;
                    }
                }
            }
            throw new FormatException(where + ": unknown component " + name);
        }
    }
}
