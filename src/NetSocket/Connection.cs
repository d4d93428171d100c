using System;
using UnityEngine;

namespace NetSocket
{
    /// <summary>The connection's clock: the server's time, kept going by the game's own clock.</summary>
    public class Connection
    {
        static readonly long _startServerTm = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        /// <summary>The server's time in milliseconds.</summary>
        public static long cur_server_tm
        {
            get { return _startServerTm + (long)(Time.time * 1000); }
        }
    }
}
