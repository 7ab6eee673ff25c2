using System;
using System.Runtime.CompilerServices;

namespace Rs2.Protocol
{
    /// <summary>
    /// /// 푸시 알림 옵션
    /// <para>bit의 0번째(최하위) : 밤 시간 허용</para>
    /// <para>bit의 1번째 : 낮 시간 허용</para>
    /// 
    /// 24시간 기준에서 22시~08시는 밤으로 간주
    /// </summary>
    [Serializable]
    public class PushOptionInfo
    {
        /// <summary>
        /// 낮 시간 대 Push 알림 On/Off 옵션
        /// <para>밤 : 오후 10시 ~ 오전 8시</para>
        /// <para>낮 : 오전 8시 ~ 오후 10시</para>
        /// <para>1 : On, 0 : Off</para>
        /// </summary>
        public byte dayOn;

        /// <summary>
        ///  밤 시간 대 Push 알림 On/Off 옵션
        /// <para>밤 : 오후 10시 ~ 오전 8시</para>
        /// <para>낮 : 오전 8시 ~ 오후 10시</para>
        /// <para>1 : On, 0 : Off</para>
        /// </summary>
        public byte nightOn;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PushOptionInfo()
        {
            // A new instance starts with both day and night notifications on.
            dayOn = 1;
            nightOn = 1;
        }

        /// <summary>
        /// 낮 Push On/Off
        /// </summary>
        public bool isDayOn
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A field value other than 0 or 1 reads as off here, but it still passes through
                // optionValue unchanged.
                return dayOn == 1;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.dayOn = (byte)(value ? 1 : 0);
            }
        }

        /// <summary>
        /// 밤 Push On/Off
        /// </summary>
        public bool isNightOn
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return nightOn == 1;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.nightOn = (byte)(value ? 1 : 0);
            }
        }

        /// <summary>
        /// <para>/// 푸시 알림 옵션 값</para>
        /// <para>bit의 0번째(최하위) : 밤 시간 허용</para>
        /// <para>bit의 1번째 : 낮 시간 허용</para>
        /// </summary>
        public Int32 optionValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Night is bit 0 and day is bit 1. Day on with night off gives 2, and both on
                // gives 3.
                return ((Int32)nightOn) | (((Int32)dayOn) << 1);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Only the low two bits are read and higher bits are dropped, so a value of 7
                // stores the same as 3.
                dayOn = (byte)((value >> 1) & 1);
                nightOn = (byte)((value >> 0) & 1);
            }
        }
    }
}
