// Part of the replacement for the studio's Swift framework: the string-keyed record Dbase and its JSON form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Swift.Lib
{
    // Values may be in their wire form (long, double, List<object>, nested Dbase); the Query
    // helpers and DataObject.Get convert them to the type asked for.
    public class Dbase : Dictionary<string, object>
    {
        public Dbase()
        {
        }

        public Dbase(IDictionary<string, object> src) : base(src)
        {
        }

        public void Set(string key, object value)
        {
            this[key] = value;
        }

        // A missing key gives 0, null, or a null list.
        public int QueryInt(string key)
        {
            return Query<int>(key);
        }

        public string QueryString(string key)
        {
            return Query<string>(key);
        }

        public List<T> QueryList<T>(string key)
        {
            return Query<List<T>>(key);
        }

        public List<Dbase> QueryDbaseList(string key)
        {
            return Query<List<Dbase>>(key);
        }

        // The value converted to T; default(T) when missing.
        public T Query<T>(string key)
        {
            object v;
            return key != null && TryGetValue(key, out v) ? Convert<T>(v) : default(T);
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public override string ToString()
        {
            return ToJson();
        }

        // Objects come back as Dbase, arrays as List<object>, whole numbers as long.
        public static Dbase FromJson(string json)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                return Convert<Dbase>(JToken.ReadFrom(reader));
            }
        }

        static object FromToken(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Object:
                    Dbase db = new Dbase();
                    foreach (JProperty p in ((JObject)t).Properties())
                        db[p.Name] = FromToken(p.Value);
                    return db;
                case JTokenType.Array:
                    List<object> list = new List<object>();
                    foreach (JToken c in t)
                        list.Add(FromToken(c));
                    return list;
                case JTokenType.Integer:
                    return t.Value<long>();
                default:
                    return ((JValue)t).Value;
            }
        }

        internal static T Convert<T>(object v)
        {
            object r = ConvertTo(v, typeof(T));
            return r == null ? default(T) : (T)r;
        }

        // Numbers and strings through IConvertible; lists and arrays element by element;
        // any string-keyed map (or JSON token) into a Dbase. A value already of type t is kept.
        internal static object ConvertTo(object v, Type t)
        {
            if (v is JToken)
                v = FromToken((JToken)v);
            if (v == null || t.IsInstanceOfType(v))
                return v;
            if (t == typeof(string))
                return System.Convert.ToString(v, CultureInfo.InvariantCulture);
            if (t == typeof(Dbase) && v is IDictionary)
            {
                Dbase db = new Dbase();
                foreach (DictionaryEntry e in (IDictionary)v)
                    db[e.Key.ToString()] = e.Value;
                return db;
            }
            IList list = v as IList;
            if (list != null && t.IsArray)
            {
                Type et = t.GetElementType();
                Array a = Array.CreateInstance(et, list.Count);
                for (int i = 0; i < list.Count; i++)
                    a.SetValue(ConvertTo(list[i], et), i);
                return a;
            }
            if (list != null && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                IList l = (IList)Activator.CreateInstance(t);
                foreach (object o in list)
                    l.Add(ConvertTo(o, et));
                return l;
            }
            return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }
    }
}
