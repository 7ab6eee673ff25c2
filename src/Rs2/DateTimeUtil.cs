/*
 * Date helpers that compare timestamps against TimeManager's server clock and round-trip DateTime
 * values through a slash-separated text form. DateTime.MinValue is the shared marker for "no
 * limit". isInfinite recognises it, isExpired never treats it as expired, and toDateTime returns
 * it for text with too few parts.
 */
using System;

namespace Rs2
{
    public static class DateTimeUtil
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool isInfinite(DateTime time)
    {
        if (time == DateTime.MinValue) {
            return true;
        }
        return false;
    }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool isExpired(DateTime time)
    {
        // A time is expired only when it is strictly earlier than the server time converted to
        // local time. A time equal to now, or MinValue, still counts as valid.
        if (isInfinite(time) || DateTime.Compare(time, TimeManager.serverTimeUTC.ToLocalTime()) >= 0) {
            return false;
        }
        return true;
    }
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool isPassedMoreADay(DateTime tTime)
    {
        TimeSpan tSpan = TimeManager.serverTimeUTC.ToLocalTime() - tTime;

        // TimeSpan.Days counts whole days and truncates, so 23h59m passed gives 0 and returns
        // false, while exactly 24h gives 1. A future time gives a negative span and also returns
        // false.
        if(0 >= tSpan.Days) {
            return false;
        }
        return true;
    }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool isPassedMoreTime(DateTime tTime, TimeSpan diff)
    {
        var now = TimeManager.serverTimeUTC.ToLocalTime();
        TimeSpan timePassed = now - tTime;
        // The check is strictly greater, so if exactly diff has passed the result is false.
        return timePassed > diff;
    }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static bool isToDay(DateTime tTime)
    {
        DateTime tNowTime = TimeManager.serverTime;
        // Only the calendar parts are compared, after tTime is brought into the server's local
        // time, so the time of day is ignored.
        DateTime tmpTime = TimeManager.toServerLocalTime(tTime);
                
        if(tmpTime.Year != tNowTime.Year) {
            return false;
        }

        if(tmpTime.Month != tNowTime.Month) {
            return false;
        }

        if(tmpTime.Day != tNowTime.Day) {
            return false;
        }

        return true;
    }
    
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string toString(DateTime date)
    {
        // Parts are not zero-padded, so month 3 is written as 3, not 03. Milliseconds are dropped,
        // so a round trip through toDateTime loses them.
        return string.Format("{0}/{1}/{2}/{3}/{4}/{5}", date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second);
    }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static DateTime toDateTime(string strDateTime)
    {
        string[] strSplitedDateTime = strDateTime.Split('/');

        // Fewer than six parts yields MinValue, which isInfinite reads as no limit. Parts past the
        // sixth are ignored.
        if(6 > strSplitedDateTime.Length) {
            return DateTime.MinValue;
        }
        // A non-numeric part makes Convert.ToInt32 throw, and an out-of-range part such as month
        // 13 makes the DateTime constructor throw.
        return new DateTime(Convert.ToInt32(strSplitedDateTime[0]), Convert.ToInt32(strSplitedDateTime[1]), Convert.ToInt32(strSplitedDateTime[2]), Convert.ToInt32(strSplitedDateTime[3]), Convert.ToInt32(strSplitedDateTime[4]), Convert.ToInt32(strSplitedDateTime[5]));
    }
} 
}
