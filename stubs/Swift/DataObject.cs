// Part of the replacement for the studio's Swift framework: DataObject (typed fields over a Dbase) and the IDirtyObject sync routines.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Swift.Lib
{
    public delegate void SyncRoutine(IDirtyObject d, Dbase props, Dbase dirtyFields);

    // Routines registered by type and key; RaiseSync calls every routine of a type.
    public interface IDirtyObject
    {
        enum DirtyType
        {
            Player = 0,
        }

        private static readonly Dictionary<int, Dictionary<string, SyncRoutine>> routines =
            new Dictionary<int, Dictionary<string, SyncRoutine>>();

        static void RegisterSyncRoutine(int type, string key, SyncRoutine r)
        {
            Dictionary<string, SyncRoutine> byKey;
            if (!routines.TryGetValue(type, out byKey))
                routines[type] = byKey = new Dictionary<string, SyncRoutine>();
            byKey[key] = r;
        }

        static void RegisterSyncRoutine(DirtyType type, string key, SyncRoutine r)
        {
            RegisterSyncRoutine((int)type, key, r);
        }

        static void UnregisterSyncRoutine(int type, string key)
        {
            Dictionary<string, SyncRoutine> byKey;
            if (routines.TryGetValue(type, out byKey))
                byKey.Remove(key);
        }

        static void UnregisterSyncRoutine(DirtyType type, string key)
        {
            UnregisterSyncRoutine((int)type, key);
        }

        static void RaiseSync(int type, IDirtyObject d, Dbase props, Dbase dirtyFields)
        {
            Dictionary<string, SyncRoutine> byKey;
            if (!routines.TryGetValue(type, out byKey))
                return;
            // A copy, because a routine may register or remove routines while it runs.
            foreach (SyncRoutine r in new List<SyncRoutine>(byKey.Values))
                r(d, props, dirtyFields);
        }
    }

    public class DataObject : IDirtyObject
    {
        protected readonly IDataDomain domain;
        readonly Dbase db;
        readonly Dictionary<string, Action<object, object>> listeners = new Dictionary<string, Action<object, object>>();

        // isDirty is taken for the call form; nothing reads it.
        public DataObject(IDataDomain domain, string index, Dbase db, bool isDirty)
        {
            this.domain = domain;
            Index = index;
            this.db = db ?? new Dbase();
            foreach (string key in new List<string>(this.db.Keys))
                this.db[key] = Normalize(this.db[key]);
        }

        public string Index { get; private set; }

        // Overridden by the model's objects, which call base; nothing here calls it.
        public virtual void Init()
        {
        }

        // A missing field reads as default(T). An array, list or Dbase converted from its wire form
        // replaces the stored value, so every later Get gives the same instance.
        public T Get<T>(string key)
        {
            object v;
            if (!db.TryGetValue(key, out v))
                return default(T);
            object r = Dbase.ConvertTo(v, typeof(T));
            if (r != v && r != null && !(r is string) && !r.GetType().IsValueType)
                db[key] = r;
            return r == null ? default(T) : (T)r;
        }

        public T[] GetArray<T>(string key)
        {
            return Get<T[]>(key);
        }

        public void Set<T>(string key, T value)
        {
            Store(key, value, true);
        }

        public Dbase GetDbase()
        {
            return db;
        }

        // A shallow copy of the record.
        public Dbase GetReadOnlyDbase()
        {
            return new Dbase(db);
        }

        // The callback gets (old value, new value) whenever the field changes.
        public void AddListener(string field, Action<object, object> cb)
        {
            Action<object, object> cur;
            listeners.TryGetValue(field, out cur);
            listeners[field] = cur + cb;
        }

        public void RemoveListener(string field, Action<object, object> cb)
        {
            Action<object, object> cur;
            if (listeners.TryGetValue(field, out cur))
                listeners[field] = cur - cb;
        }

        // Sets each field from a record that came over the wire; returns the fields that changed.
        public Dbase Refresh(Dbase fields)
        {
            Dbase changed = new Dbase();
            if (fields == null)
                return changed;
            foreach (KeyValuePair<string, object> kv in fields)
            {
                object v = Normalize(kv.Value);
                if (Store(kv.Key, v, false))
                    changed[kv.Key] = v;
            }
            return changed;
        }

        // A change is a different value (compared by JSON form, so 5 and 5L or int[] and the
        // same List<object> are equal) or, from Set, the same reference again.
        bool Store(string key, object value, bool sameRefCounts)
        {
            object old;
            db.TryGetValue(key, out old);
            bool changed = (sameRefCounts && old != null && !(old is string) && ReferenceEquals(old, value))
                || JsonConvert.SerializeObject(old) != JsonConvert.SerializeObject(value);
            if (!changed)
                return false;
            db[key] = value;
            Action<object, object> cb;
            if (listeners.TryGetValue(key, out cb) && cb != null)
                cb(old, value);
            return true;
        }

        // Whole numbers from JSON arrive as long; those that fit are kept as int, so listeners
        // and casts see the type the model stores.
        static object Normalize(object v)
        {
            if (v is long && (long)v >= int.MinValue && (long)v <= int.MaxValue)
                return (int)(long)v;
            return v;
        }
    }
}
