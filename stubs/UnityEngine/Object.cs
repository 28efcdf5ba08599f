// Part of the stand-in for the Unity engine: UnityEngine.Object with Instantiate, Destroy and the
// "destroyed object equals null" rule.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        readonly int id = Interlocked.Increment(ref lastId);
        string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID()
        {
            return id;
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return id;
        }

        // As in Unity: a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null, bNull = (object)b == null;
            if (aNull || bNull)
            {
                return (aNull || a.destroyed) && (bNull || b.destroyed);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static GameObject Instantiate(GameObject original)
        {
            return Clone(original, null, true);
        }

        // The copy keeps its local position, scale and activeSelf under the new parent.
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            return Clone(original, parent, true);
        }

        // Takes effect at the end of the frame, as in Unity.
        public static void Destroy(Object obj)
        {
            Engine.pendingDestroy.Add(obj);
        }

        // Copies the object's tree and the serialized fields of its components; references into
        // the copied tree point to the copies. A live copy joins the scene and wakes before return.
        internal static GameObject Clone(GameObject original, Transform parent, bool live)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, map);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            copy.asset = !live;
            copy.transform.Attach(parent);
            if (live)
            {
                Engine.Refresh(copy);
            }
            return copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, true);
            go.activeSelfValue = src.activeSelf;
            go.tag = src.tag;
            if (src.transform is RectTransform)
            {
                go.UseRectTransform();
            }
            map[src] = go;
            foreach (Component c in src.components)
            {
                map[c] = c is Transform ? go.transform : go.AddRaw(c.GetType());
            }
            foreach (Transform child in src.transform.children)
            {
                CopyTree(child.gameObject, map).transform.Attach(go.transform);
            }
            return go;
        }

        // Unity's serialization rules: public or [SerializeField] instance fields, not readonly,
        // not [NonSerialized], of a serializable type.
        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))
                    {
                        f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map));
                    }
                }
            }
        }

        // The kinds the game's components serialize: values, strings, engine objects, and
        // one-dimensional arrays of them.
        static bool Serializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            }
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
        {
            Object obj = value as Object;
            Array array = value as Array;
            if (obj != null)
            {
                Object copy;
                return map.TryGetValue(obj, out copy) ? copy : obj;
            }
            if (array != null)
            {
                Type elem = type.GetElementType();
                Array result = Array.CreateInstance(elem, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    result.SetValue(CopyValue(array.GetValue(i), elem, map), i);
                }
                return result;
            }
            return value;
        }
    }
}
