// Part of the stand-in for the Unity engine: GameObject, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each object's components in one list with the Transform in the first slot, works out
    /// activeInHierarchy from the object's own flag, destruction and its parents, and hands waking
    /// and refresh work to Engine when active state or components change.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset;            // a root outside the scene: a prefab, or a copy being built
        internal bool activeCached;     // activeInHierarchy as the life cycle last saw it
        internal bool activeSelfValue = true;

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            this.asset = asset;
            components.Add(new Transform { go = this });
            if (!asset)
            {
                Engine.roots.Add(transform);
                activeCached = true;
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        /// <summary>
        /// Unlike Unity, where any script can assign a tag, the setter here is internal, so game
        /// code cannot change it.
        /// </summary>
        public string tag { get; internal set; } = "Untagged";

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parent;
                return activeSelfValue && !destroyed && (parent != null ? parent.gameObject.activeInHierarchy : !asset);
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value || destroyed)
            {
                return;
            }
            activeSelfValue = value;
            Engine.Refresh(this);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        internal Component GetComponent(Type type)
        {
            return components.Find(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Adds the [RequireComponent] types first; on an active object the new component wakes at once.
        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            Component c = AddRaw(type);
            if (activeCached)
            {
                Engine.Wake(c);
            }
            return c;
        }

        internal Component AddRaw(Type type)
        {
            if (type == typeof(RectTransform))
            {
                return UseRectTransform();
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            return c;
        }

        // Like Unity, adding a RectTransform replaces the plain Transform in place.
        internal RectTransform UseRectTransform()
        {
            Transform old = transform;
            if (old is RectTransform)
            {
                return (RectTransform)old;
            }
            RectTransform rt = new RectTransform();
            rt.go = this;
            rt.localPosition = old.localPosition;
            rt.localScale = old.localScale;
            List<Transform> siblings = old.Siblings;
            if (siblings != null)
            {
                siblings[siblings.IndexOf(old)] = rt;
            }
            rt.parentTransform = old.parentTransform;
            rt.children.AddRange(old.children);
            foreach (Transform child in rt.children)
            {
                child.parentTransform = rt;
            }
            components[0] = rt;
            old.destroyed = true;
            return rt;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go.transform; }
        }

        public override string name
        {
            get { return go.name; }
            set { go.name = value; }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return go.GetComponents<T>();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && !destroyed && go.activeInHierarchy; }
        }
    }

    // The engine calls the message methods (Awake, OnEnable, Start, Update, LateUpdate, OnDisable,
    // OnDestroy, OnApplicationQuit) by name, whatever their access; this class declares none.
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>
        /// Only the IEnumerator overload exists here; Unity also starts coroutines by method name
        /// and has StopCoroutine.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }
    }
}
