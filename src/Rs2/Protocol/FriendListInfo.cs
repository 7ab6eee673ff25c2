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
        public DateTime updateTimeUTC;

        public DateTime updateTime
        {
            get { return updateTimeUTC.ToLocalTime(); }
        }

        /// <summary>
        /// The list keyed by account id, built anew on each read; a later entry of the same
        /// account replaces an earlier one.
        /// </summary>
        public Dictionary<ulong, FriendAccountInfo> friendMap
        {
            get
            {
                var map = new Dictionary<ulong, FriendAccountInfo>();
                if (list != null)
                {
                    foreach (var friend in list)
                        map[friend.accountId] = friend;
                }
                return map;
            }
        }
    }
}
