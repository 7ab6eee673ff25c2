/*
 * Serializable state of one expedition: its codes, three typed events with their times, and start
 * and end times. Unlike the farm types, the times are stored in the unsuffixed fields. Each
 * UTC-suffixed property converts with ToUniversalTime on read and with ToLocalTime on write, and
 * none of them treats zero ticks as a special case. The int code fields also get DataCode.Value
 * properties that cast both ways.
 */
using System;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    [Serializable]
    public class ExpeditionInfo
    {
        public int expeditionCode;
        public int expeditionKey;
        public UInt64 avatarId;
        public int npcCode;

        public ExpeditionEventType event1;
        public DateTime event1Time;

        public ExpeditionEventType event2;
        public DateTime event2Time;

        public ExpeditionEventType event3;
        public DateTime event3Time;

        public DateTime startTime;
        public DateTime endTime;

        public DataCode.Value expeditionDataCode
        {
            get { return (DataCode.Value)expeditionCode; }
            // The setter casts the enum back to int, so the field and this property read the same
            // value.
            set { expeditionCode = (int)value; }
        }

        public DataCode.Value npcDataCode
        {
            get { return (DataCode.Value)npcCode; }
            set { npcCode = (int)value; }
        }

        public DateTime startTimeUTC
        {
            get { return startTime.ToUniversalTime(); }
            set { startTime = value.ToLocalTime(); }
        }

        public DateTime event1TimeUTC
        {
            get { return event1Time.ToUniversalTime(); }
            set { event1Time = value.ToLocalTime(); }
        }

        public DateTime event2TimeUTC
        {
            get { return event2Time.ToUniversalTime(); }
            set { event2Time = value.ToLocalTime(); }
        }

        public DateTime event3TimeUTC
        {
            get { return event3Time.ToUniversalTime(); }
            set { event3Time = value.ToLocalTime(); }
        }

        public DateTime endTimeUTC
        {
            get { return endTime.ToUniversalTime(); }
            set { endTime = value.ToLocalTime(); }
        }
    }
}
