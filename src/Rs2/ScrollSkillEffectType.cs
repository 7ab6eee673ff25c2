/*
 * Kinds of scroll skill effect, attackPower, shootCount, duration or aoeCount; none is 0.
 */
namespace Rs2
{
	public enum ScrollSkillEffectType
	{
        none,
        attackPower,
		shootCount,
		duration,
		aoeCount,
	}
}
