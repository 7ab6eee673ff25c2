/*
 * Classifies how a projectile picks its target and offers checks on those kinds.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
    //数据代码投射子弹对象类型
    public static class ProjectileTargetType
    {
        public enum Value : byte
        {
            //正常
            Normal = 0x00,
            //固定
            Fix,
            //随机选择其它队伍的角色为目标
            Random,
            //前方
            Forward,

            //最大值
            Boundary,
        };

        //是否合法
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isValid(Value value)
        {
            // The byte cast makes the lower bound always hold, so only values 0 to 3 (Normal to
            // Forward) pass.
            return ((0 <= (byte)value) && ((byte)value < (byte)Value.Boundary));
        }

        //是否能够选择目标
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool canSelectTarget(Value value)
        {
            // Fix and Forward, like any out-of-range value, yield false.
            return (Value.Normal == value) || (Value.Random == value);
        }
    };
}
