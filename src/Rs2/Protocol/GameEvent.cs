/*
 * Builds a runtime event from a GameEventInfo row and answers whether the event is active now.
 * isEnabled first rejects times before the first window and, for a once event, times after it. It
 * then hands off to isEnableDay, which applies the cycle rule. A once event uses one window from
 * its start. A daily event finds today's window from its day offset to startDay. A weekly event
 * tests day-of-week bits and delegates the window test to isEnableTime. Some checks read
 * TimeManager.serverTime and others the device clock through DateTime.Now or DateTime.UtcNow.
 */
namespace Rs2.Protocol
{
    using System;
    using System.Runtime.CompilerServices;
    using UnityEngine;

    public class GameEvent
    {
        private int eventId;
        private GameEventType type;
        private GameEventCycleType cycleType;
        /// <summary>
        /// For a weekly event this is a day mask with bit (int)DayOfWeek, Sunday being bit 0; a
        /// value of 34 (2 + 32) selects Monday and Friday.
        /// </summary>
        private short cycleValue;
        private DateTime startDay;
        private DateTime endDay;
        /// <summary>
        /// Offset from midnight where each window opens; durationAtOnce is how long every window
        /// stays open.
        /// </summary>
        private TimeSpan startTimeInDay;
        private TimeSpan durationAtOnce;
        private int eventValue;

        /// <summary>
        /// Takes the server's row: its days as local time, its time of day and duration parsed
        /// from their "hh:mm:ss" strings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GameEvent(GameEventInfo info)
        {
            this.eventId = info.eventId;
            this.type = info.type;
            this.cycleType = info.cycleType;
            this.cycleValue = info.cycleValue;
            this.startDay = info.startDayLocal;
            this.endDay = info.endDayLocal;
            // TimeSpan.Parse throws on a null or malformed string, so one bad row stops the event
            // from being constructed.
            this.startTimeInDay = TimeSpan.Parse(info.startTimeInDay, System.Globalization.CultureInfo.InvariantCulture);
            this.durationAtOnce = TimeSpan.Parse(info.durationAtOnce, System.Globalization.CultureInfo.InvariantCulture);
            this.eventValue = info.value;
        }

        public GameEventType getType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.type;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.type = value;
            }
        }

        public int getId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.eventId;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.eventId = value;
            }
        }

        public DataCode.Value buffDataCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The int is reinterpreted as a DataCode.Value without any range check.
                return (DataCode.Value) this.eventValue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.eventValue = (int) value;
            }
        }

        public bool beforeEnable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Compares against startDay alone, not getStartTime, so the time of day on the
                // first day is not considered.
                return (TimeManager.serverTime < this.startDay);
            }
        }

        public bool afterEnable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // True only once server time is strictly past endDay; isEnabled does not consult
                // endDay, so callers check this separately.
                return (this.endDay < TimeManager.serverTime);
            }
        }

        public DateTime getStartTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The first window opens on startDay plus the time of day; startDay at midnight
                // plus 20:00:00 gives 20:00 that day.
                return this.startDay.Add(this.startTimeInDay);
            }
        }

        public DateTime getEndTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // With a 20:00 start and a duration of 02:00:00 this is 22:00 the same day.
                return this.getStartTime.Add(this.durationAtOnce);
            }
        }

        /// <summary>
        /// Before getStartTime, and for a once event after getEndTime, this returns false before the
        /// cycle is looked at; both bounds are inclusive because only a positive gap rejects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isEnabled()
        {
            DateTime now = DateTime.Now;
            DateTime startTime = this.getStartTime;
            TimeSpan untilStart = startTime.Subtract(now);
            if (untilStart.TotalSeconds > 0.0)
            {
                return false;
            }
            TimeSpan sinceEnd = now.Subtract(this.getEndTime);
            if ((this.cycleType == GameEventCycleType.Once) && (sinceEnd.TotalSeconds > 0.0))
            {
                return false;
            }
            // Daily and weekly events pass this point even after the first window has ended, so
            // their later windows are decided by isEnableDay alone.
            return this.isEnableDay();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool isEnableDay()
        {
            DateTime now = TimeManager.serverTime;
            GameEventCycleType cycle = this.cycleType;
            if (cycle == GameEventCycleType.Once)
            {
                // Elapsed time since the first start must not exceed the duration; a start at
                // 20:00 with two hours gives true at 21:59 and false at 22:01.
                return (DateTime.Now.Subtract(this.getStartTime) <= this.durationAtOnce);
            }
            if (cycle == GameEventCycleType.Daily)
            {
                // dayDiff is the day count since startDay (the time manager counts from today to
                // startDay); zero or less falls back to the first day's window.
                int dayDiff = -TimeManager.dateDiffWithServerTime(this.startDay);
                // When startDay was yesterday, this still catches yesterday's window if it runs
                // past midnight into today.
                if ((dayDiff == 1) && (DateTime.Now.Subtract(this.getStartTime) <= this.durationAtOnce))
                {
                    return true;
                }
                if (0 >= dayDiff)
                {
                    return (DateTime.Now.Subtract(this.getStartTime) <= this.durationAtOnce);
                }
                // The window is placed dayDiff days after startDay; with a start at 20:00 and two
                // hours, 21:30 gives 1:30 ≤ 2:00 and true, while 22:30 gives false.
                DateTime day = this.startDay.AddDays((double) dayDiff);
                return (DateTime.Now.Subtract(day.Add(this.startTimeInDay)) <= this.durationAtOnce);
            }
            if (cycle != GameEventCycleType.Week)
            {
                // Any cycle type other than once, daily or week is never enabled.
                return false;
            }
            // On a Wednesday (DayOfWeek 3) the flag is 8, and it matches only if bit 3 is set in
            // cycleValue.
            short dayFlag = (short) (1 << ((int) now.DayOfWeek));
            if (((this.cycleValue & dayFlag) != 0) && this.isEnableTime(now))
            {
                return true;
            }
            // Moving back by the duration catches a window begun on an earlier day that crosses
            // midnight. For a 23:00 start lasting three hours, Tuesday 01:00 shifts to Monday
            // 22:00, and Monday's bit is tested. isEnableTime then builds Monday 23:00 to Tuesday
            // 02:00.
            DateTime shifted = now - this.durationAtOnce;
            dayFlag = (short) (1 << ((int) shifted.DayOfWeek));
            if ((this.cycleValue & dayFlag) != 0)
            {
                return this.isEnableTime(shifted);
            }
            return false;
        }

        /// <summary>
        /// The window is built on the date of targetDay, so a window carried over from yesterday is
        /// matched when yesterday's time is passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool isEnableTime(DateTime targetDay)
        {
            DateTime start = targetDay.Date + this.startTimeInDay;
            DateTime end = start + this.durationAtOnce;
            // Both ends are compared in UTC; the start is inclusive and the end exclusive.
            if (start.ToUniversalTime() <= DateTime.UtcNow)
            {
                return (DateTime.UtcNow < end.ToUniversalTime());
            }
            return false;
        }
    }
}
