// Stand-in for the game's server (not the real server, which is not rebuilt): it keeps every request the client
// sends, newest last, and hands the client whatever message the host or a test gives it. It computes nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    public class GameServer
    {
        public readonly List<object> Requests = new List<object>();

        /// <summary>The client's dispatch: where the messages the server sends arrive.</summary>
        public Action<object> ToClient;

        public void Receive(object request) { Requests.Add(request); }

        /// <summary>Sends a message to the client.</summary>
        public void Push(object message) { ToClient(message); }

        /// <summary>The newest request of a kind, or null.</summary>
        public T Last<T>() where T : class { return Requests.OfType<T>().LastOrDefault(); }
    }
}
