/*
 * Six lists numbered 0 to 5; Boundary at 6 equals their count.
 */
namespace Rs2
{
	public enum ConfigList
	{
		PlayerSpawnPoints = 0,
		TriggerAreas = 1,
		Waves = 2,
		TriggerConditions = 3,
		BreakableObject = 4,
		WayPoints = 5,
		Boundary = 6
	}
}
