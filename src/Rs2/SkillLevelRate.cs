/*
 * Holds four EffectLevelRate objects, one per effect slot, each parsed from a '/'-separated rate
 * string. The constructor allocates the array and then parse fills all four entries; a null
 * string, the default for the fourth, leaves that slot's rates at zero.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
    public class SkillLevelRate
    {
        public const int effectLevelRateCount = 4;

        //效果比例
        EffectLevelRate[] _effectLevelRates;
        public EffectLevelRate[] effectLevelRates
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _effectLevelRates; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SkillLevelRate(string levelRate1, string levelRate2, string levelRate3, string levelRate4 = null)
        {
            _effectLevelRates = new EffectLevelRate[effectLevelRateCount];
            // Must follow the allocation above, since parse writes into that array.
            parse(levelRate1, levelRate2, levelRate3, levelRate4);
        }

        //分析
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void parse(string levelRate1, string levelRate2, string levelRate3, string levelRate4 = null)
        {
            effectLevelRates[0] = new EffectLevelRate(levelRate1);
            effectLevelRates[1] = new EffectLevelRate(levelRate2);
            effectLevelRates[2] = new EffectLevelRate(levelRate3);
            effectLevelRates[3] = new EffectLevelRate(levelRate4);
        }
    };
}
