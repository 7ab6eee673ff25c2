/*
 * Packs a tutorial order, category and index into a tutorial data code and reads them back; each
 * reader returns 0 for a code of another type.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
    //教学关代码
    public static class TutorialCode
    {
        //获取顺序
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte getOrder(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.Tutorial)
                return 0;
            return (byte)(((int)value & 0xFF0000) >> 16);
        }

        //获取类型
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static byte getCategory(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.Tutorial)
                return 0;
            // Category occupies bits 9 to 15, just above the nine index bits.
            return (byte)(((int)value & 0x00FF00) >> 9);
        }

        //获取索引
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static short getIndex(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.Tutorial)
                return 0;
            return (short)((int)value & 0x0001FF);
        }

        //生成教学关代码
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataCode.Value makeTutorialCode(byte order, byte category, short index)
        {
            // For example order 2, category 3 and index 5 add 0x020605 to the minimum code, and
            // from that offset the readers recover 2, 3 and 5. A category above 127 or an index
            // above 511 spills into the next field up.
            DataCode.Value d = default(DataCode.Value);

            d = DataCode.getMinDataCode(CodeType.Value.Tutorial);

            //顺序
            d += (order * 0x010000);

            //类别
            d += (category * 0x000200);

            //索引
            d += index;

            return d;
        }
    };

}
