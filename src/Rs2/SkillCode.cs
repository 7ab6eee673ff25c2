/*
 * Builds skill codes and splits them: the low byte is the level, bits 8 to 23 the group.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
    public static class SkillCode
    {
        //获取技能组代码
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataCode.Value getSkillGroup(DataCode.Value value)
        {
            //获取技能组信息(去除最后一个byte以后剩下的信息)
            return (DataCode.Value)(((int)value & 0xFFFF00) >> 8);
        }

        //获取技能等级
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int getSkillLevel(DataCode.Value value)
        {
            return ((int)value & 0xFF);
        }

        //生成技能代码
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataCode.Value make(DataCode.Value skillGroupCode, int skillIndex)
        {
            // For example group 0x12 and index 3 add 0x1203 to the skill type's minimum code;
            // reading that offset alone, getSkillLevel gives 3 and getSkillGroup gives 0x12.
            return (DataCode.Value)((int)DataCode.getMinDataCode(CodeType.Value.Skill) + ((int)skillGroupCode << 8) + skillIndex);
        }
    };
}
