/*
 * Byte-sized bonus kinds; all is 0, the stats run 1 to 7, and count is 11.
 */
namespace Rs2
{
	public enum AchievementBonusType : byte
	{
		all = 0,
		strength = 1,
		dexterity = 2,
		condition = 3,
		intelligence = 4,
		wisdom = 5,
		charisma = 6,
		lucky = 7,
		maxHp = 8,
		maxCp = 9,
		addTowerKey = 10,
		count = 11
	}
}
