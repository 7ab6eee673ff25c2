/*
 * Seven abilities numbered 0 to 6; count, at 7, equals the number before it.
 */
namespace Rs2
{
	public enum Ability
	{
		strength = 0,
		dexterity = 1,
		condition = 2,
		intelligence = 3,
		wisdom = 4,
		charisma = 5,
		lucky = 6,
		count = 7
	}
}
