/*
 * Names when a camera shake may trigger; shouldShake returns true only for Begin, End and Hit, not
 * for None or values from Boundary up.
 */
using System.Runtime.CompilerServices;

namespace Rs2
{
    //相机晃动触发条件
    public static class CameraShakeCondition
    {
        public enum Value : byte
        {
            None = 0x00,

            Begin,
            End,
            Hit,

            Boundary,
        };

        //触发条件
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool shouldShake(Value value)
        {
            return ((Value.Begin <= value) && (value < Value.Boundary));
        }
    };
}
