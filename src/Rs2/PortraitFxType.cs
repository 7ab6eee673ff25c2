/*
 * Portrait effects from None 0 to Silence 13; Boundary is 14.
 */
namespace Rs2
{
	public enum PortraitFxType
	{
		None,
		AbilityUp,
		AbilityDown,
		Freezing,
		Petrifaction,
		Stun,
		Fetters,
		ElectricShock,
		Poison,
		Bleeding,
		Burn,
		Corrosion,
		Curse,
		Silence,
		Boundary
	}
}
