/*
 * Pet movement modes: Floating 0, Ground 1.
 */
namespace Rs2
{
	public enum PetMoveType
	{
		Floating,
		Ground
	}
}
