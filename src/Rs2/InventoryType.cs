/*
 * Inventory views valued 0 to 2; Boundary is 3, the count of views before it.
 */
namespace Rs2
{
	public enum InventoryType
	{
		Inventory,
		OtherUserInfo,
		SupporterInfo,
		Boundary
	}
}
