/*
 * Three views numbered 0 to 2; Boundary at 3 equals their count.
 */
namespace Rs2
{
	public enum DamageMeterState
	{
		Deal = 0,
		Heal = 1,
		AllyStatus = 2,
		Boundary = 3
	}
}
