/*
 * Three scripts add the effect's first value to the binding resistance, critical resistance and
 * block rate bonuses in extraStats. Each one flags extraStats as changed.
 */
namespace Rs2.Detail
{
class MezResistUpDownByPercentScript : EffectScript
{
	// 결속 저항 UP %
	protected override void apply(EffectStats effectStats)
	{
		float percent = getEffectValue(0);
		effectStats.extraStats.mezResistRate += percent;
		effectStats.isExtraStatsChanged = true;
	}
}

class CriticalResistUpDownByPercentScript : EffectScript
{
	protected override void apply(EffectStats effectStats)
	{
		BaseEntity character = (isToCaster ? caster : castee);

		float percent = getEffectValue(0);

		// The value is added as it is, so a negative value lowers the resistance.
		effectStats.extraStats.criticalResistRate += percent;
		effectStats.isExtraStatsChanged = true;
	}
}

class BlockUpDownByPercentScript : EffectScript
{
	// 방어율 UP %
	protected override void apply(EffectStats effectStats)
	{
		float percent = getEffectValue(0);
		effectStats.extraStats.blockRate += percent;
		effectStats.isExtraStatsChanged = true;
	}
}

} // namespace Rs2.Detail
