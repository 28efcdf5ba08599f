// Part of the replacement for the studio's Swift framework: the dispatcher of pushed messages by id.
using System;
using System.Collections.Generic;
using Swift.Lib;

namespace Swift.Cmd
{
    public static class MessageDispatcher
    {
        static readonly Dictionary<ushort, Action<Dbase>> handlers = new Dictionary<ushort, Action<Dbase>>();

        // One handler per message id; registering again replaces it, so a rebuilt scene does not
        // handle a message twice.
        public static void Register(ushort msgID, Action<Dbase> handler)
        {
            lock (handlers)
                handlers[msgID] = handler;
        }

        public static void ProcessCommand(ushort msgID, Dbase args)
        {
            Action<Dbase> h;
            lock (handlers)
                handlers.TryGetValue(msgID, out h);
            if (h != null)
                h(args);
            else
                Console.Error.WriteLine("MessageDispatcher: no handler for message " + msgID);
        }
    }
}
