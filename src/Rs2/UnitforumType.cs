/*
 * Unitforum entry kinds Job 0 through Equip 5; Boundary (6) is their count.
 */
namespace Rs2
{
	public enum UnitforumType
	{
		Job = 0,
		ActiveSkill,
		PassiveSkill,
		Supporter,
		Prefix,
		Equip,
		
		Boundary,
	}
}
