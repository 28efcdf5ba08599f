// Part of the stand-in for the Unity engine: UnityEngine.Object with Instantiate, Destroy and the
// "destroyed object equals null" rule.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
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

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, true);
        }

        // The copy keeps its local position, scale and activeSelf under the new parent.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, true);
        }

        // Takes effect at the end of the frame, as in Unity.
        public static void Destroy(Object obj)
        {
            Engine.pendingDestroy.Add(obj);
        }

        // Copies the object's tree and the serialized fields of its components; references into
        // the copied tree point to the copies. A live copy joins the scene and wakes before return.
        internal static Object Clone(Object original, Transform parent, bool live)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(src, map);
            copy.name = src.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), typeof(Component), map);
                }
            }
            copy.asset = !live;
            copy.transform.Attach(parent);
            if (live)
            {
                Engine.Refresh(copy);
            }
            return map[original];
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
        static void CopyFields(object src, object dst, Type type, Type stop, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t != stop; t = t.BaseType)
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

        static bool Serializable(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            }
            if (t.IsGenericType)
            {
                return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            }
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map)
        {
            if (value == null || value is string || type.IsValueType)
            {
                return value;
            }
            Object obj = value as Object;
            if (obj != null)
            {
                Object copy;
                return map.TryGetValue(obj, out copy) ? copy : obj;
            }
            if (value is Array array)
            {
                Type elem = type.GetElementType();
                Array result = Array.CreateInstance(elem, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    result.SetValue(CopyValue(array.GetValue(i), elem, map), i);
                }
                return result;
            }
            if (value is IList list)
            {
                IList result = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    result.Add(CopyValue(item, type.GetGenericArguments()[0], map));
                }
                return result;
            }
            object inner = RuntimeHelpers.GetUninitializedObject(value.GetType());
            CopyFields(value, inner, value.GetType(), null, map);
            return inner;
        }
    }
}
