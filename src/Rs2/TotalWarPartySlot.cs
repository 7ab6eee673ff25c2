/*
 * Five party slot indices 0 to 4; Boundary (5) is the slot count.
 */
namespace Rs2
{
	public enum TotalWarPartySlot
	{
		_1st		= 0,
		_2nd		= 1,
		_3rd		= 2,
		_4th		= 3,
        _5th        = 4,

		Boundary,
	}
}
