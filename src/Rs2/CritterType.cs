/*
 * Two critter kinds; Wanderer, at zero, is the default value.
 */
namespace Rs2
{
	public enum CritterType
	{
		Wanderer = 0,
		Vigilance = 1
	}
}
