/*
 * Four scripts add the effect's first value to the maximum HP or maximum CP bonus in extraStats.
 * Each adds it either as a rate or as a flat amount truncated to int, and flags extraStats as
 * changed.
 */
namespace Rs2.Detail
{
class MaxHpUpDownByPercentScript : EffectScript
{
	// 최대 HP UP %
	protected override void apply(EffectStats effectStats)
	{
		float percent = getEffectValue(0);
		// Rates add up, so two effects of 0.1 each give a total of 0.2.
		effectStats.extraStats.maxHpRate += percent;
		effectStats.isExtraStatsChanged = true;
	}
}

class MaxHpUpDownByNScript : EffectScript
{
	// 최대 HP UP N
	protected override void apply(EffectStats effectStats)
	{
		float n = getEffectValue(0);
		effectStats.extraStats.maxHp += (int) n;
		effectStats.isExtraStatsChanged = true;
	}
}

class MaxCpUpDownByPercentScript : EffectScript
{
	// 최대 CP 증가 %
	protected override void apply(EffectStats effectStats)
	{
		float percent = getEffectValue(0);
		effectStats.extraStats.maxCpRate += percent;
		effectStats.isExtraStatsChanged = true;
	}
}
class MaxCpUpDownByNScript : EffectScript
{
	// 최대 CP UP N
	protected override void apply(EffectStats effectStats)
	{
		float n = getEffectValue(0);
		effectStats.extraStats.maxCp += (int)n;
		effectStats.isExtraStatsChanged = true;
	}
}

} // namespace Rs2.Detail
