/*
 * Two rules, 0 and 1; Boundary at 2 equals the rule count.
 */
namespace Rs2
{
	public enum AutoEquipRules
	{
		LockEquipmentSlot = 0,
		LockInventoryItem = 1,
		Boundary = 2
	}
}
