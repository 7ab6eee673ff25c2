/*
 * Serializable farm purchase state: a fairy time stored in UTC and a sprinkler count. fairyTime
 * converts between local time and the stored UTC value.
 */
using System;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    [Serializable]
    public class CarrotFarmPurchase
    {
        public DateTime fairyTimeUTC;
        public short sprinklerCount;

        public DateTime fairyTime
        {
            get
            {
                // Only a nonzero time is converted, because zero ticks means the time is unset and
                // is returned as is.
                if (fairyTimeUTC.Ticks != 0)
                    return fairyTimeUTC.ToLocalTime();

                return fairyTimeUTC;
            }

            set { fairyTimeUTC = value.ToUniversalTime(); }
        }
    }
}
