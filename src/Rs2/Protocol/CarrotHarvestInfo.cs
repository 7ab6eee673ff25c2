/*
 * Serializable harvest result for one field: carrots added, sprinklers left and a UTC completion
 * time that completeTime reads back in local time.
 */
using System;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    [Serializable]
    public class CarrotHarvestInfo
    {
        public byte fieldNumber;
        public int addCount;
        public int leftSprinkler;
        public DateTime completeTimeUTC;

        public DateTime completeTime
        {
            get
            {
                // Zero ticks stands for no completion time, so it is passed through unconverted
                // and stays distinguishable from a real time.
                if (completeTimeUTC.Ticks == 0)
                    return completeTimeUTC;

                return completeTimeUTC.ToLocalTime();
            }

            set { completeTimeUTC = value.ToUniversalTime(); }
        }
    }
}
