/*
 * Trigger condition kinds in declared order; Boundary (4) gives their count.
 */
namespace Rs2
{
	public enum TriggerConditionType
	{
		MonsterPopulation,
		MonsterPopulationWithRepeating,
		BreakableEntity,
		Completion,

		Boundary
	}
}
