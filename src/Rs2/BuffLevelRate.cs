/*
 * Builds a buff's level rates from its template: three effect rate strings fill the first three
 * slots, the fourth stays all zero, and the battle rate is copied.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
    public class BuffLevelRate : SkillLevelRate
    {
        //战斗增加比例
        public float actLevelRate { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public BuffLevelRate(BuffTemplate template)
            : base(template.entry.effect_code_1_rate, template.entry.effect_code_2_rate, template.entry.effect_code_3_rate)
        {
            actLevelRate = template.entry.act_level_rate;
        }
    };
}
