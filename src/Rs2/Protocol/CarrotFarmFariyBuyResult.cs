/*
 * Serializable result of a fairy purchase: its type, cost and end time. The end time is stored in
 * UTC, and endTime gives it in local time.
 */
using System;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    [Serializable]
    public class CarrotFarmFariyBuyResult
    {
        public FariyBuyType type;
        public int cost;
        public DateTime endTimeUTC;

        public DateTime endTime
        {
            get
            {
                // A zero-tick value means no end time is set, so it is returned unconverted
                // instead of being shifted by the local offset.
                if (endTimeUTC.Ticks == 0)
                    return endTimeUTC;

                return endTimeUTC.ToLocalTime();
            }

            set { endTimeUTC = value.ToUniversalTime(); }
        }
    }
}
