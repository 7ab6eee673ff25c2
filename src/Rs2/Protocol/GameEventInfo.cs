/*
 * Holds one event row as the server sends it. The days are stored in UTC, and the time of day and
 * duration are kept as strings; GameEvent parses those strings and reads the days through the
 * local-time properties.
 */
namespace Rs2.Protocol
{
    using System;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    [Serializable]
    public class GameEventInfo
    {
        public int eventId;
        public GameEventType type;
        public GameEventCycleType cycleType;
        public short cycleValue;
        public DateTime startDayUTC;
        public DateTime endDayUTC;
        public string startTimeInDay;
        public string durationAtOnce;
        public int value;

        /// <summary>
        /// A read-only conversion; the row itself keeps only the UTC value.
        /// </summary>
        public System.DateTime startDayLocal
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.startDayUTC.ToLocalTime();
            }
        }

        public System.DateTime endDayLocal
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.endDayUTC.ToLocalTime();
            }
        }
    }
}
