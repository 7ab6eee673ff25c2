/*
 * Serializable record of cash points sent to an account. The send time is stored in UTC and
 * exposed in local time through sendTime.
 */
using System;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    [Serializable]
    public class FriendSendCashPoint
    {
        public UInt64 accountId;
        public Int32 point;
        public DateTime sendTimeUTC;

        public DateTime sendTime
        {
            get { return sendTimeUTC.ToLocalTime(); }
            set { sendTimeUTC = value.ToUniversalTime(); }
        }
    }
}
