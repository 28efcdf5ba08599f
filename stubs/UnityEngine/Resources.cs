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
// - Bare words after it are component type names (short or full class name, from this assembly
//   or any loaded one that references it, such as Assembly-CSharp), added in order with their
//   [RequireComponent]s; every object has a Transform, replaced by a RectTransform when listed.
// - key=value tokens are attributes; a value with spaces goes in double quotes (\" \\ \n escapes):
//   inactive (a bare word), tag=X, text=... (the Text or InputField on the object), isOn=true,
//   interactable=false, value=0.5 (Slider), group=PATH (the ToggleGroup on the object at PATH),
//   sprite=NAME (a placeholder sprite), prefab=UI/Path (the object is a copy of that prefab,
//   named by this line; its own lines may add components and children), and inspector fields
//   Comp.field=VALUE: for a GameObject, Transform or component field, VALUE is a path from the
//   prefab's root ("." is the root; a path that names no object there may name a prefab under
//   Resources), giving that object, its Transform or its component of the field's type; a Sprite
//   field takes a sprite name; arrays and Lists are comma-separated; anything else is a literal
//   (number, string, bool, enum name).
// - Attributes are applied after the whole tree is built, in file order.
using System;
using System.Collections;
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
            cache["GameObject:" + path] = null;     // a layout that includes itself finds nothing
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
                    go = (GameObject)Object.Clone(original, parent, false);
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
            bool quoted = false, any = false;
            for (int i = 0; i < line.Length; i++)
            {
                char ch = line[i];
                if (quoted && ch == '\\' && i + 1 < line.Length)
                {
                    char next = line[++i];
                    sb.Append(next == 'n' ? '\n' : next);
                }
                else if (ch == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (!quoted && (ch == ' ' || ch == '\t'))
                {
                    if (sb.Length > 0 || any)
                    {
                        tokens.Add(sb.ToString());
                    }
                    sb.Clear();
                    any = false;
                }
                else
                {
                    sb.Append(ch);
                }
            }
            if (sb.Length > 0 || any)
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
                    if (go.GetComponent<Text>() != null)
                    {
                        go.GetComponent<Text>().text = value;
                    }
                    else
                    {
                        go.GetComponent<InputField>().text = value;
                    }
                    break;
                case "isOn":
                    go.GetComponent<Toggle>().isOn = bool.Parse(value);
                    break;
                case "interactable":
                    go.GetComponent<Selectable>().interactable = bool.Parse(value);
                    break;
                case "value":
                    go.GetComponent<Slider>().value = float.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case "group":
                    go.GetComponent<Toggle>().group = (ToggleGroup)Reference(root, value, typeof(ToggleGroup));
                    break;
                case "sprite":
                    go.GetComponent<Image>().sprite = Load<Sprite>(value);
                    break;
                default:
                    int dot = key.IndexOf('.');
                    Component comp = dot > 0 ? go.GetComponent(ComponentType(key.Substring(0, dot), key)) : null;
                    if (comp == null)
                    {
                        throw new ArgumentException("no such component on " + go.name);
                    }
                    SetMember(comp, key.Substring(dot + 1), root, value);
                    break;
            }
        }

        static void SetMember(Component comp, string member, GameObject root, string value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = comp.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(member, flags);
                if (field != null)
                {
                    field.SetValue(comp, Convert(value, field.FieldType, root));
                    return;
                }
                PropertyInfo prop = t.GetProperty(member, flags);
                if (prop != null && prop.CanWrite)
                {
                    prop.SetValue(comp, Convert(value, prop.PropertyType, root));
                    return;
                }
            }
            throw new ArgumentException("no field " + member);
        }

        static object Convert(string value, Type type, GameObject root)
        {
            bool isList = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
            if (type.IsArray || isList)
            {
                Type elem = isList ? type.GetGenericArguments()[0] : type.GetElementType();
                string[] parts = value.Length == 0 ? new string[0] : value.Split(',');
                IList items = isList ? (IList)Activator.CreateInstance(type) : Array.CreateInstance(elem, parts.Length);
                for (int i = 0; i < parts.Length; i++)
                {
                    object item = Convert(parts[i].Trim(), elem, root);
                    if (isList)
                    {
                        items.Add(item);
                    }
                    else
                    {
                        items[i] = item;
                    }
                }
                return items;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return value.Length == 0 || value == "null" ? null : type == typeof(Sprite) ? Load<Sprite>(value) : Reference(root, value, type);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, value);
            }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        // A path from the prefab's root to a GameObject, its Transform or its component of type.
        static Object Reference(GameObject root, string path, Type type)
        {
            Transform t = path == "." ? root.transform : root.transform.Find(path);
            GameObject go = t != null ? t.gameObject : Load<GameObject>(path);
            if (go == null)
            {
                throw new ArgumentException("no object at " + path);
            }
            Object found = type.IsAssignableFrom(typeof(GameObject)) ? go : go.GetComponent(type);
            if (found == null)
            {
                throw new ArgumentException("no " + type.Name + " on " + path);
            }
            return found;
        }

        // A component class by short or full name, from this assembly or one that references it.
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
                    if (typeof(Component).IsAssignableFrom(t) && (t.Name == name || t.FullName == name))
                    {
                        return types[name] = t;
                    }
                }
            }
            throw new FormatException(where + ": unknown component " + name);
        }
    }
}
