/*
 * Names how a projectile group flies and sorts those kinds into overlapping traits. isStrait and
 * isLob split the seven valid values: 0, 2, 4 and 5 count as straight, 1, 3 and 6 as lobbed; the
 * other checks single out horizontal, fixed-distance, following and bouncing flight.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
    //数据代码投射子弹团类型
    public static class SkillProjectileType
    {
        public enum Value : byte
        {
            //直线
            Strait = 0x00,
            //投射
            Lob = 0x01,

            //追踪
            StraitAndFollow = 0x02,
            //投射追踪
            LobAndFollow = 0x03,

            //反弹
            StraitAndBounce = 0x04,
            //水平
            HorizontalStrait = 0x05,
            //距离
            LobDistance = 0x06,

            //最大值
            Boundary,
        };

        //是否合法
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isValid(Value value)
        {
            // The byte cast keeps the lower bound always true, so values 0 to 6 pass.
            return ((0 <= (byte)value) && ((byte)value < (byte)Value.Boundary));
        }

        //是否直线
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isStrait(Value value)
        {
            return (Value.Strait == value) || (Value.StraitAndFollow == value) || (Value.StraitAndBounce == value) || (Value.HorizontalStrait == value);
        }
        //是否投掷
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isLob(Value value)
        {
            return (Value.Lob == value) || (Value.LobAndFollow == value) || (Value.LobDistance == value);
        }
        //是否水平
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isHorizontal(Value value)
        {
            // HorizontalStrait also counts as straight in isStrait.
            return (Value.HorizontalStrait == value);
        }
        //是否指定飞行距离
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isToDistance(Value value)
        {
            return (Value.LobDistance == value);
        }
        //是否需要追踪目标
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool shouldFollowTarget(Value value)
        {
            // An ordered range over values 2 to 4, so it holds for StraitAndFollow, LobAndFollow
            // and also StraitAndBounce.
            return ((Value.StraitAndFollow <= value) && (value <= Value.StraitAndBounce));
        }
        //是否需要碰撞反弹
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool shouldBounce(Value value)
        {
            // StraitAndBounce thus passes both this check and shouldFollowTarget.
            return (Value.StraitAndBounce == value);
        }
    };
}
