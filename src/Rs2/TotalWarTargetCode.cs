/*
 * Builds and recognises total-war target codes: a code is the type's minimum plus an index, and
 * isValid only checks the code's type.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
    //极阵战斗目标
    public static class TotalWarTargetCode
    {
        //是否是极阵战斗目标代码
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool isValid(DataCode.Value value)
        {
            return (DataCode.getCodeType(value) == CodeType.Value.TotalWarTarget);
        }

        //生成极阵战斗目标代码
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataCode.Value makeCode(int index)
        {
            // Index 0 gives the minimum code itself.
            return (DataCode.Value)((int)DataCode.getMinDataCode(CodeType.Value.TotalWarTarget) + index);
        }
    };
}
