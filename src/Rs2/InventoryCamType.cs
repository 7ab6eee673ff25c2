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
            /// normal is the first valid value, 0.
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
            // Values below normal and from boundary upward are rejected, so normal, small, middle and big pass.
            if (value < Value.normal || Value.boundary <= value)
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
                // The valid presets map to 0, 1, 2 and 3. An invalid
                // value also returns 0, so it looks the same as normal.
                return (int)value;
            }

            return 0;
        }
    }
    // @EnumType.cs_END
}
