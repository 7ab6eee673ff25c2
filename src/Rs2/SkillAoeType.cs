/*
 * Names the shapes a skill's area of effect can take.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
    //技能造成影响区域
    public static class SkillAoeType
    {
        public enum Value : byte
        {
            //圆形
            Circle = 0x00,
            //矩形
            Rectangle,

            //最大值
            Boundary
        };

        //是否合法
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isValid(Value value)
        {
            // Accepts only Circle (0) and Rectangle (1); the byte cast keeps the lower bound
            // always true.
            return ((0 <= (byte)value) && ((byte)value < (byte)Value.Boundary));
        }
    };
}
