/*
 * Serializable state of one carrot field, identified by its field number. It stores the last
 * update time in UTC and exposes it in local time.
 */
using System;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    [Serializable]
    public class CarrotFieldInfo
    {
        public byte fieldNum;
        public DateTime lastUpdateTimeUTC;

        public DateTime lastUpdateTime
        {
            get
            {
                if (lastUpdateTimeUTC.Ticks == 0)
                    return lastUpdateTimeUTC;

                return lastUpdateTimeUTC.ToLocalTime();
            }

            // ToUniversalTime leaves a value whose Kind is already Utc unchanged, so either kind
            // of input can be assigned here.
            set { lastUpdateTimeUTC = value.ToUniversalTime(); }
        }
    }
}
