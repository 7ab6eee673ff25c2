/*
 * Two effect scripts add the effect's first value to the defense bonus in extraStats: one adds it
 * as a rate, the other as a flat amount.
 */
namespace Rs2.Detail
{
class DefUpDownByPercentScript : EffectScript
{
	// 방어력 UP %
	protected override void apply(EffectStats effectStats)
	{
		BaseEntity character = isToCaster ? caster : castee;
		float percent = getEffectValue(0);
		effectStats.extraStats.defenseRate += percent;
		effectStats.isExtraStatsChanged = true;
	}
}

class DefUpDownByNScript : EffectScript
{
	// 방어력 UP N
	protected override void apply(EffectStats effectStats)
	{
		float n = getEffectValue(0);
		// The int cast truncates toward zero, so a value of 2.7 adds 2.
		effectStats.extraStats.defense += (int) n;
		effectStats.isExtraStatsChanged = true;
	}
}

} // namespace Rs2.Detail
