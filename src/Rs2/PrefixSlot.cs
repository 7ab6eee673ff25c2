/*
 * Two prefix slot indices, 0 and 1, with invalid at -1 and Boundary (2) as the slot count.
 */
namespace Rs2
{
	public enum PrefixSlot : sbyte
	{
		invalid = -1,
		First,
		Second,
		Boundary
	}
}
