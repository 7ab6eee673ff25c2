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
