// Part of the replacement for the studio's Swift framework: data domains, entity containers and entities.
using System.Collections.Generic;
using Swift.Lib;

namespace Swift
{
    public interface IDataDomain
    {
    }

    public class DataDomain : IDataDomain
    {
    }

    public delegate Entity EntityCreator(Container container, string index, Dbase db, bool isDirty);

    // Entities by index, built through the factory the derived container passes.
    public abstract class Container
    {
        readonly EntityCreator create;
        readonly Dictionary<string, Entity> entities = new Dictionary<string, Entity>();

        // db maps index to the entity's record; null means empty.
        protected Container(IDataDomain domain, EntityCreator create, Dbase db)
        {
            Domain = domain;
            this.create = create;
            if (db == null)
                return;
            foreach (KeyValuePair<string, object> kv in db)
                Add(create(this, kv.Key, Dbase.Convert<Dbase>(kv.Value), false));
        }

        public IDataDomain Domain { get; private set; }

        public abstract string RefreshKey { get; }

        public ICollection<Entity> Values
        {
            get { return entities.Values; }
        }

        public int Count
        {
            get { return entities.Count; }
        }

        // Overridden by the model's containers, which call base; nothing here calls it.
        public virtual void Init()
        {
        }

        // null for an unknown, null or empty key.
        public Entity Query(string key)
        {
            Entity e;
            return !string.IsNullOrEmpty(key) && entities.TryGetValue(key, out e) ? e : null;
        }

        void Add(Entity e)
        {
            entities[e.Index] = e;
        }

        public bool Remove(string index)
        {
            return index != null && entities.Remove(index);
        }

        // A new entity (db null gives the entity's defaults).
        public Entity Create(string index, Dbase db)
        {
            Entity e = create(this, index, db, true);
            Add(e);
            return e;
        }

        // {"rKey": RefreshKey, "rInfo": {index: record}} of every entity.
        public Dbase GetRefreshDb()
        {
            Dbase info = new Dbase();
            foreach (Entity e in entities.Values)
                info[e.Index] = e.GetReadOnlyDbase();
            Dbase db = new Dbase();
            db["rKey"] = RefreshKey;
            db["rInfo"] = info;
            return db;
        }

        // Applies an "rInfo" record: an unknown index is created, a null value removed, a known one
        // refreshed field by field; with full, entities missing from rInfo are removed.
        // onChanged gets each created or changed entity with its record and the changed fields.
        public void Refresh(Dbase rInfo, bool full, SyncRoutine onChanged)
        {
            if (full)
            {
                foreach (string index in new List<string>(entities.Keys))
                    if (rInfo == null || !rInfo.ContainsKey(index))
                        entities.Remove(index);
            }
            if (rInfo == null)
                return;
            foreach (KeyValuePair<string, object> kv in rInfo)
            {
                Dbase fields = Dbase.Convert<Dbase>(kv.Value);
                if (fields == null)
                {
                    Remove(kv.Key);
                    continue;
                }
                Entity e = Query(kv.Key);
                Dbase changed;
                if (e == null)
                {
                    e = create(this, kv.Key, fields, false);
                    Add(e);
                    changed = new Dbase(e.GetDbase());
                }
                else
                {
                    changed = e.Refresh(fields);
                }
                if (changed.Count > 0 && onChanged != null)
                    onChanged(e, e.GetDbase(), changed);
            }
        }
    }

    public class Entity : DataObject
    {
        public Entity(Container container, string index, Dbase db, bool isDirty)
            : base(container.Domain, index, db, isDirty)
        {
        }

        // The domain that owns this entity's container.
        public T GetOwner<T>()
        {
            return (T)(object)domain;
        }
    }
}
