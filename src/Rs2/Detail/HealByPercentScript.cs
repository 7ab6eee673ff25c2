/*
 * Adds HP in proportion to the caster's magic attack.
 */
namespace Rs2.Detail
{
class HealByPercentScript : EffectScript
{
	// HP 흡수 %
	protected override void apply(EffectStats effectStats)
	{
		BaseCharacter character = caster as BaseCharacter;
		float percent = getEffectValue(0);
		// The int cast applies to magicAp alone, before it is multiplied by percent.
		effectStats.hp += Stats.toInteger((int) character.avatarStats.magicAp * percent);
	}
}

} // namespace Rs2.Detail
