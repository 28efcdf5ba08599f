using System;
using System.Collections.Generic;
using Swift.Lib;

namespace Game
{
    /// <summary>
    /// Events by name: screens listen with AddListener, others raise them with Execute, and remove
    /// theirs at destroy with RemoveListeners.
    /// </summary>
    public class EventSystemManager
    {
        public static readonly EventSystemManager Instance = new EventSystemManager();

        readonly Dictionary<string, Action<Dbase>> listeners = new Dictionary<string, Action<Dbase>>();

        public void AddListener(string evt, Action<Dbase> cb)
        {
            Action<Dbase> cbs;
            listeners.TryGetValue(evt, out cbs);
            listeners[evt] = cbs + cb;
        }

        // Removes every listener that owner's methods (or lambdas over its members) added.
        public void RemoveListeners(object owner)
        {
            foreach (string evt in new List<string>(listeners.Keys))
            {
                if (listeners[evt] == null)
                    continue;
                foreach (Action<Dbase> cb in listeners[evt].GetInvocationList())
                {
                    if (cb.Target == owner)
                        listeners[evt] -= cb;
                }
            }
        }

        public void Execute(string evt, Dbase args = null)
        {
            Action<Dbase> cbs;
            if (listeners.TryGetValue(evt, out cbs) && cbs != null)
                cbs(args);
        }
    }
}
