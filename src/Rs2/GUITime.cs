/*
 * Turns durations into display strings. The tick methods take 100-nanosecond ticks: 10,000,000 per
 * second, 600,000,000 per minute, 36,000,000,000 per hour and 864,000,000,000 per day. The post
 * and shop formatters pick the largest nonzero unit and show it with the next smaller one,
 * dropping finer parts. elapsedTimeToString instead takes whole seconds and uses the getHour,
 * getMin and getSec helpers.
 */
using System.Runtime.CompilerServices;

namespace Rs2
{
    public static class GUITime
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ticksToTimeString(long tick)
        {
            // Hours do not wrap at a day: 99,000,000,000 ticks gives hour 2 and minute 45, shown
            // as "45", while 27 hours gives hour 27.
            var hour = tick / 36000000000;
            var min = tick % 36000000000 / 600000000;
            return string.Format(L10n.getText("txt_ui_time_type_01"), hour, min.ToString("D2"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string tickToTimeStringForPost(long tick)
        {
            // Example: 1,296,000,000,000 ticks (1.5 days) gives day 1 and hour 12, and any minutes
            // are dropped.
            var day = tick / 864000000000;
            if (day > 0)
            {
                var hour = tick % 864000000000 / 36000000000;
                return string.Format(L10n.getText("txt_ui_time_post_day_hour"), day, hour);
            }

            var hour2 = tick / 36000000000;
            if (hour2 > 0)
            {
                var min = tick % 36000000000 / 600000000;
                return string.Format(L10n.getText("txt_ui_time_post_hour_minute"), hour2, min);
            }

            var minute = tick / 600000000;
            if (minute > 0)
            {
                var sec = tick % 600000000 / 10000000;
                return string.Format(L10n.getText("txt_ui_time_post_minute_second"), minute, sec);
            }

            // Under one minute, this post formatter and the shop formatter use the same seconds
            // key. Zero or negative ticks also reach this branch.
            var second = tick / 10000000;
            return string.Format(L10n.getText("txt_ui_time_shop_second"), second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string tickToTimeStringForShop(long tick)
        {
            // Same cascade as tickToTimeStringForPost, using shop text keys.
            var day = tick / 864000000000;
            if (day > 0)
            {
                var hour = tick % 864000000000 / 36000000000;
                return string.Format(L10n.getText("txt_ui_time_shop_day_hour"), day, hour);
            }

            var hour2 = tick / 36000000000;
            if (hour2 > 0)
            {
                var min = tick % 36000000000 / 600000000;
                return string.Format(L10n.getText("txt_ui_time_shop_hour_minute"), hour2, min);
            }

            var minute = tick / 600000000;
            if (minute > 0)
            {
                var sec = tick % 600000000 / 10000000;
                return string.Format(L10n.getText("txt_ui_time_shop_minute_second"), minute, sec);
            }

            var second = tick / 10000000;
            return string.Format(L10n.getText("txt_ui_time_shop_second"), second);
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string elapsedTimeToString(int time)
        {
            // Example: 90061 seconds gives day 1, then "01", "01", "01" for hour, minute and
            // second; getHour wraps within the day, so it never reaches 24.
            if (time >= 86400)
            {
                var day = time / 86400;
                return string.Format(
                    L10n.getText("txt_ui_time_with_day_4"),
                    day.ToString(),
                    getHour(time).ToString("D2"),
                    getMin(time).ToString("D2"),
                    getSec(time).ToString("D2"));
            }

            // Example: 3725 seconds gives "01:02:05"; under an hour, the hour field is left out.
            if (time >= 3600)
            {
                return string.Format("{0}:{1}:{2}",
                    getHour(time).ToString("D2"),
                    getMin(time).ToString("D2"),
                    getSec(time).ToString("D2"));
            }

            if (time >= 60)
            {
                return string.Format("{0}:{1}",
                    getMin(time).ToString("D2"),
                    getSec(time).ToString("D2"));
            }

            // Under a minute the minutes are a fixed "00"; negative input also ends up here.
            return string.Format("00:{0}", time.ToString("D2"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int getHour(int timeSec)
        {
            // Takes the remainder within a day first, so the result is always 0 to 23 for
            // non-negative input.
            return timeSec % 86400 / 3600;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int getMin(int timeSec)
        {
            return timeSec % 3600 / 60;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int getSec(int timeSec)
        {
            return timeSec % 60;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ticksToTimeStringMin(long tick)
        {
            // Hours are dropped: 1 hour 5 minutes 30 seconds of ticks gives "05:30".
            var min = tick % 36000000000 / 600000000;
            var sec = tick % 600000000 / 10000000;
            return string.Format("{0:D2}:{1:D2}", min, sec);
        }
    }
}
