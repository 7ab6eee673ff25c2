/*
 * Records points sent to a set of friends: their ulong ids, the point amount and when it was sent,
 * kept in UTC with a local-time view for display.
 */
namespace Rs2.Protocol
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    [Serializable]
    public class FriendSendCashPointAll
    {
        public List<ulong> sendedFriend;
        public int point;
        public DateTime sendTimeUTC;

        /// <summary>
        /// The getter converts to local time and the setter converts back to UTC, so only
        /// sendTimeUTC is stored.
        /// </summary>
        public System.DateTime sendTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.sendTimeUTC.ToLocalTime();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.sendTimeUTC = value.ToUniversalTime();
            }
        }
    }
}
