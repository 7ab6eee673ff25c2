using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    /// <summary>
    /// Wrapper for the friend list.
    /// </summary>
    [Serializable]
    public class FriendListInfo
    {
        public List<FriendAccountInfo> list;
    }
}
