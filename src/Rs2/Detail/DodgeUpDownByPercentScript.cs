/*
 * Adds the effect's first value to the dodge rate bonus and flags extraStats as changed.
 */
namespace Rs2.Detail
{
class DodgeUpDownByPercentScript : EffectScript
{
	// 회피율 UP %
	protected override void apply(EffectStats effectStats)
	{
		float percent = getEffectValue(0);
		effectStats.extraStats.dodgeRate += percent;
		effectStats.isExtraStatsChanged = true;
	}
}

} // namespace Rs2.Detail
