/*
 * Six sources numbered 0 to 5; Character, at zero, is the default.
 */
namespace Rs2
{
	public enum BattlepowerType
	{
		Character = 0,
		Equip = 1,
		MythOption = 2,
		EquipOption = 3,
		Prefix = 4,
		Costume = 5
	}
}
