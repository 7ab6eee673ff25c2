/*
 * Character select states: none (0), then the slot purchase and creation states.
 */
namespace Rs2
{
	public enum charSelectState
	{
		none,
		beforePerchaseSlot,
		PerchaseSlot,
		CretedCharacter,
	}
}
