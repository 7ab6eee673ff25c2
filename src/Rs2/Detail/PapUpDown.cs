/*
 * Raises physical attack by the effect's first value, applied equally to normal and critical
 * physical attack, as a rate or as a flat bonus.
 */
namespace Rs2.Detail
{
class PapUpDownByPercentScript : EffectScript
{
	// 물리 공격력 증가 %
	protected override void apply(EffectStats effectStats)
	{
		float percent = getEffectValue(0);
		effectStats.extraStats.physicalApRate += percent;
		effectStats.extraStats.physicalCriticalApRate += percent;
		effectStats.isExtraStatsChanged = true;
	}
}

class PapUpDownByNScript : EffectScript
{
	// 물리 공격력 UP N
	protected override void apply(EffectStats effectStats)
	{
		float n = getEffectValue(0);
		// The cast truncates toward zero, so -1.5 adds -1.
		effectStats.extraStats.physicalAp += (int) n;
		effectStats.extraStats.physicalCriticalAp += (int) n;
		effectStats.isExtraStatsChanged = true;
	}
}

} // namespace Rs2.Detail
