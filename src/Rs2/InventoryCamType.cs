#define UNITY_ENGINE

namespace Rs2
{
    // @EnumType.cs_BEGIN

    /// <summary>
    /// InventoryCamType 열거형
    /// 사용 : InventoryCamType.Value value
    /// </summary>
    public static class InventoryCamType
    {
        /// <summary>
        /// 열거형 값이 범위 내에 있는지 있는지 검사
        /// 사용 : InventoryCamType.isValid(InventoryCamType) 메서드 이용
        /// </summary>
        public enum Value
        {
            /// <summary>
            /// normal counts as outside the valid range, even though it is value 0.
            /// </summary>
            normal,      // 하단_정사       //0
            small,       // 하단_우측_멀리      //1
            middle,      // 하단_우측_가까이      //2
            big,         // 상단_정면_가까이      //3
            boundary,
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool isValid(Value value)
        {
            // Both normal and boundary are rejected, so only small, middle and big pass.
            if (value <= Value.normal || Value.boundary <= value)
            {
                return false;
            }

            return true;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int getIndex(Value value)
        {
            if (isValid(value))
            {
                // Shifted down by one so that the valid presets map to 0, 1 and 2. An invalid
                // value, including normal, also returns 0, so it looks the same as small.
                return (int)value - 1;
            }

            return 0;
        }
    }
    // @EnumType.cs_END
}
