/*
 * Repeat cycle of a game event as a byte; Invalide is 0 and Boundary closes the list.
 */
namespace Rs2.Protocol
{
	public enum GameEventCycleType : byte
	{
		Invalide = 0,
		Once = 1,
		Daily = 2,
		Week = 3,
		Boundary
	}
}
