// Part of the stand-in for the Unity engine: the host side (frame step, life cycle, coroutines,
// pending destroys, finding objects by path, the text dump). Not a Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static readonly List<Transform> roots = new List<Transform>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<Tuple<Type, string>, MethodInfo> messages = new Dictionary<Tuple<Type, string>, MethodInfo>();
        static bool quitSent;

        public static bool QuitRequested { get; internal set; }

        // One frame: Start for new components, Update, coroutines, LateUpdate, pending destroys;
        // after Application.Quit, OnApplicationQuit once and no more frames.
        public static void Step(float dt = 1f / 30f)
        {
            if (quitSent)
            {
                return;
            }
            Time.Advance(dt);
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            // Only Start, Update, LateUpdate and OnApplicationQuit are ever sent; FixedUpdate is
            // never called, unlike Unity, which calls it on its fixed time step.
            SendStarted("Update");
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && co.Ready)
                {
                    co.Advance();
                }
            }
            coroutines.RemoveAll(co => co.done);
            SendStarted("LateUpdate");
            while (pendingDestroy.Count > 0)
            {
                Object obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
            if (QuitRequested)
            {
                // Nothing is disabled or destroyed after OnApplicationQuit, so OnDisable and
                // OnDestroy never follow it, unlike Unity, which tears the scene down on quit and
                // sends both.
                quitSent = true;
                foreach (MonoBehaviour mb in Behaviours())
                {
                    Send(mb, "OnApplicationQuit");
                }
            }
        }

        // Frames until that much game time has passed, paced to the wall clock so that network
        // replies and real-time timers keep up with the game.
        public static void Wait(float seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            double start = Time.now;
            while (Time.now < start + seconds - 1e-4 && !QuitRequested)
            {
                Step();
                double ahead = (Time.now - start) * 1000 - watch.Elapsed.TotalMilliseconds;
                if (ahead > 1)
                {
                    Thread.Sleep((int)ahead);
                }
            }
        }

        // Destroys every object at once and clears the engine's state (for tests).
        public static void Reset()
        {
            foreach (Transform t in roots.ToArray())
            {
                DestroyNow(t.gameObject);
            }
            roots.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            pointer = null;
            QuitRequested = false;
            quitSent = false;
            Time.Reset();
            Resources.ClearCache();
            PlayerPrefs.Unload();
            Application.ClearHandlers();
        }

        // "A/B/C": A is the first active object of that name in the scene (roots first, then
        // breadth-first), B and C are child names; a trailing "(Clone)" is ignored. "B#2" is the
        // second active child named B, in the order Dump lists them.
        public static GameObject Find(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            Queue<Transform> queue = new Queue<Transform>(roots);
            Transform t = null;
            while (queue.Count > 0 && t == null)
            {
                Transform next = queue.Dequeue();
                if (next.gameObject.activeInHierarchy)
                {
                    if (SameName(next.name, parts[0]))
                    {
                        t = next;
                    }
                    foreach (Transform child in next.children)
                    {
                        queue.Enqueue(child);
                    }
                }
            }
            for (int i = 1; i < parts.Length && t != null; i++)
            {
                string[] part = parts[i].Split('#');
                int n = part.Length > 1 ? int.Parse(part[1]) : 1;
                List<Transform> named = t.children.FindAll(c => SameName(c.name, part[0]) && c.gameObject.activeSelf);
                t = named.Count >= n ? named[n - 1] : n == 1 ? t.children.Find(c => SameName(c.name, part[0])) : null;
            }
            return t != null ? t.gameObject : null;
        }

        static bool SameName(string name, string wanted)
        {
            return name == wanted || (name.EndsWith("(Clone)") && name.Substring(0, name.Length - 7) == wanted);
        }

        // The active hierarchy (or the part under path) as text: one object a line, two spaces of
        // indent a level, then its visible state. null when path names no active object.
        public static string Dump(string path = null)
        {
            StringBuilder sb = new StringBuilder();
            if (path == null)
            {
                foreach (Transform t in roots)
                {
                    DumpTree(t, 0, sb);
                }
                return sb.ToString();
            }
            GameObject go = Find(path);
            if (go == null || !go.activeInHierarchy)
            {
                return null;
            }
            DumpTree(go.transform, 0, sb);
            return sb.ToString();
        }

        static void DumpTree(Transform t, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            sb.Append(' ', depth * 2).Append(t.name);
            foreach (Component c in t.gameObject.components)
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.enabled)
                {
                    AppendState(b, sb);
                }
            }
            sb.Append('\n');
            foreach (Transform child in t.children)
            {
                DumpTree(child, depth + 1, sb);
            }
        }

        static void AppendState(Behaviour b, StringBuilder sb)
        {
            Text text = b as Text;
            InputField input = b as InputField;
            Toggle toggle = b as Toggle;
            Slider slider = b as Slider;
            Image image = b as Image;
            if (text != null || input != null)
            {
                string s = text != null ? text.text : input.text;
                sb.Append(" text=\"").Append(s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n")).Append('"');
            }
            if (toggle != null)
            {
                sb.Append(toggle.isOn ? " isOn=true" : " isOn=false");
            }
            if (slider != null)
            {
                sb.Append(" value=").Append(slider.value.ToString("0.###", CultureInfo.InvariantCulture));
            }
            if (image != null && image.sprite != null)
            {
                sb.Append(" sprite=").Append(image.sprite.name);
            }
            if (image != null && image.fillAmount < 1f)
            {
                sb.Append(" fill=").Append(image.fillAmount.ToString("0.###", CultureInfo.InvariantCulture));
            }
            if (b is Selectable && !((Selectable)b).interactable)
            {
                sb.Append(" interactable=false");
            }
        }

        static void SendStarted(string message)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.started && mb.isActiveAndEnabled)
                {
                    Send(mb, message);
                }
            }
        }

        // Every MonoBehaviour under an active object, in tree order.
        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (Transform t in roots.ToArray())
            {
                Collect(t, list);
            }
            return list;
        }

        static void Collect(Transform t, List<MonoBehaviour> list)
        {
            if (!t.gameObject.activeCached)
            {
                return;
            }
            foreach (Component c in t.gameObject.components)
            {
                if (c is MonoBehaviour)
                {
                    list.Add((MonoBehaviour)c);
                }
            }
            foreach (Transform child in t.children)
            {
                Collect(child, list);
            }
        }

        // Runs the life cycle after activeSelf or the parent changed: objects that became active
        // wake (Awake once, then OnEnable), objects that became inactive get OnDisable and lose
        // their coroutines. Parents go before children.
        internal static void Refresh(GameObject go)
        {
            bool active = go.activeInHierarchy;
            if (active == go.activeCached)
            {
                return;
            }
            go.activeCached = active;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (active)
                {
                    Wake(c);
                }
                else if (mb != null && mb.awoken && !mb.destroyed)
                {
                    if (mb.enabled)
                    {
                        Send(mb, "OnDisable");
                    }
                    StopCoroutines(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void Wake(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed)
            {
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.isActiveAndEnabled)
            {
                Send(mb, "OnEnable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb != null && mb.awoken && mb.gameObject.activeCached)
            {
                Send(mb, mb.enabled ? "OnEnable" : "OnDisable");
            }
        }

        // Calls a message method by name (any access, inherited ones too); errors are logged,
        // as Unity does, and the frame goes on.
        internal static void Send(MonoBehaviour mb, string message)
        {
            Tuple<Type, string> key = Tuple.Create(mb.GetType(), message);
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
            {
                for (Type t = key.Item1; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[key] = method;
            }
            if (method == null)
            {
                return;
            }
            try
            {
                // The returned value is dropped, so a Start or other message written as an
                // IEnumerator only builds its iterator and none of its body runs, unlike Unity,
                // which runs an IEnumerator Start as a coroutine.
                method.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(mb, routine);
            coroutines.Add(co);
            co.Advance();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == mb)
                {
                    co.done = true;
                }
            }
        }

        // OnDisable (if it was on) and OnDestroy (if it woke) for each component, children too,
        // then the object leaves the tree.
        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                foreach (Component c in go.components.ToArray())
                {
                    Kill(c);
                }
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                List<Transform> siblings = go.transform.Siblings;
                if (siblings != null)
                {
                    siblings.Remove(go.transform);
                }
                go.activeCached = false;
            }
            else if (comp != null && !(comp is Transform))
            {
                Kill(comp);
                comp.gameObject.components.Remove(comp);
            }
            obj.destroyed = true;
        }

        static void Kill(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.awoken)
            {
                if (mb.enabled && mb.gameObject.activeCached)
                {
                    Send(mb, "OnDisable");
                }
                Send(mb, "OnDestroy");
                StopCoroutines(mb);
            }
            c.destroyed = true;
        }
    }
}
