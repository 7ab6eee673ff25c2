/*
 * Three scripts change current HP or CP in effectStats. Two scale the target's maximum by the
 * effect value, and one adds a flat amount. None of them set isExtraStatsChanged.
 */
namespace Rs2.Detail
{
class HpUpDownByPercentScript : EffectScript
{
	// HP UP %
	protected override void apply(EffectStats effectStats)
	{
		// The target must be a BaseCharacter, because the next lines read its avatarStats.
		BaseCharacter character = (isToCaster ? caster : castee) as BaseCharacter;
		float percent = getEffectValue(0);
		// With maxHp 500 and a value of 0.1, the product is 50.0 before Stats.toInteger.
		effectStats.hp += Stats.toInteger((int) character.avatarStats.maxHp * percent);
	}
}

class HpUpDownByNScript : EffectScript
{
	// HP UP N
	protected override void apply(EffectStats effectStats)
	{
		float n = getEffectValue(0);
		effectStats.hp += (int) n;
	}
}

class CpUpDownByPercentScript : EffectScript
{
	// CP UP %
	protected override void apply(EffectStats effectStats)
	{
		BaseCharacter character = (isToCaster ? caster : castee) as BaseCharacter;
		float percent = getEffectValue(0);
		effectStats.cp += Stats.toInteger((int) character.avatarStats.maxCp * percent);
	}
}

} // namespace Rs2.Detail
