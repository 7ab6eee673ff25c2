using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
    public partial class EffectLevelRate
    {
        //效果属性个数
        public const int valueCount = 4;

        //比率
        float[] _values;

        //默认比率: 全部为0
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EffectLevelRate()
        {
            _values = new float[valueCount];
        }

        /// <summary>
        /// Reads up to valueCount rates joined with '/', e.g. "0.1/0.2/0.3/0.4". A null or empty
        /// string, or a missing part, leaves that rate at 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EffectLevelRate(string levelRate) : this()
        {
            if (string.IsNullOrEmpty(levelRate))
            {
                return;
            }

            string[] parts = levelRate.Split('/');
            for (int i = 0; i < parts.Length && i < valueCount; i++)
            {
                float.TryParse(parts[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _values[i]);
            }
        }

        //初始化
        [MethodImpl(MethodImplOptions.NoInlining)]
        static EffectLevelRate()
        {
            //设置效果属性默认值
            defaultLevelRate = new EffectLevelRate();
        }

        //获取比率
        [MethodImpl(MethodImplOptions.NoInlining)]
        public float getValue(int index)
        {
            // index must be from 0 to valueCount - 1, i.e. 0 to 3; anything else throws
            // IndexOutOfRangeException.
            return _values[index];
        }

        //默认属性值
        public static EffectLevelRate defaultLevelRate;
    };
}
