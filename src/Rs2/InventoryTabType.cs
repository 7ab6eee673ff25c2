/*
 * Inventory tabs from MainWeapon 0 to Consumable 4; Boundary is 5, the count of tabs.
 */
namespace Rs2
{
	public enum InventoryTabType
	{
		MainWeapon,
		SubWeapon,
		DefenceGear,
		Accessory,
		Consumable,
		Boundary
	}
}
