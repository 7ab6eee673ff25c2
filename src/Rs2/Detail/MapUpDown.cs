/*
 * Raises magic attack by the effect's first value. The same amount goes to both normal and
 * critical magic attack, either as a rate or as a flat bonus.
 */
namespace Rs2.Detail
{
class MapUpDownByPercentScript : EffectScript
{
	// 마법 공격력 증가 %
	protected override void apply(EffectStats effectStats)
	{
		float percent = getEffectValue(0);
		effectStats.extraStats.magicApRate += percent;
		effectStats.extraStats.magicCriticalApRate += percent;
		effectStats.isExtraStatsChanged = true;
	}
}

class MapUpDownByNScript : EffectScript
{
	// 마법 공격력 증가 N
	protected override void apply(EffectStats effectStats)
	{
		float n = getEffectValue(0);
		// The value is truncated toward zero before it is added to each field.
		effectStats.extraStats.magicAp += (int)n;
		effectStats.extraStats.magicCriticalAp += (int)n;
		effectStats.isExtraStatsChanged = true;
	}
}

} // namespace Rs2.Detail
