/*
 * Packs a tower id and a floor into a tower data code and reads them back: the floor is the low
 * byte and the id starts at bit 10.
 */
namespace Rs2
{
    //爬塔，深度活动代码包装
    public class TowerCode
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TowerCode()
        {
        }

        //从十六进制代码中获取具体id
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int getTowerId(DataCode.Value value)
        {
            // For example id 3 and floor 5 make an offset of 0xC05 above the tower minimum; masked
            // and shifted by 10 it gives 3, and bits 8 and 9 are dropped.
            return ((((int)value & 0xFFFF00) >> 10));
        }

        //从十六进制代码中获取爬到某层的信息
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static byte getFloor(DataCode.Value value)
        {
            return (byte)((int)value & 0xFF);
        }

        //生成代码
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static DataCode.Value makeTowerCode(ushort towerId, byte index)
        {
            DataCode.Value d = DataCode.getMinDataCode(CodeType.Value.Tower);
            return (d + (towerId * 0x00000400) + index);
        }
    };
}
