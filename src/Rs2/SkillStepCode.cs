/*
 * Builds and reads skill step codes, whose low four bits hold the step (0 to 15); both readers
 * return 0 for codes of any other type.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
    //技能代码
    public static class SkillStepCode
    {
        //获取代码组
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint getStepGroupCode(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.SkillStep)
                return 0;
            // Keeps bits 4 to 23 in place, without shifting them down.
            return (uint)((int)value & 0xFFFFF0);
        }

        //获取阶段
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int getStep(DataCode.Value value)
        {
            if (DataCode.getCodeType(value) != CodeType.Value.SkillStep)
                return 0;
            return ((int)value & 0x0F);
        }

        //生成步骤代码
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataCode.Value make(uint stepGroupCode, int step)
        {
            // For example group 5 and step 2 add 0x52 to the step type's minimum code.
            return (DataCode.Value)((uint)DataCode.getMinDataCode(CodeType.Value.SkillStep) + (stepGroupCode << 4) + step);
        }
    };
}
