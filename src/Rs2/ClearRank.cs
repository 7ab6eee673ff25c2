/*
 * Byte-sized ranks from C at 1 to SSS at 6, then Boundary; zero names no rank.
 */
namespace Rs2
{
	public enum ClearRank : byte
	{
		C = 1,
		B,
		A,
		S,
		SS,
		SSS,
		Boundary
	}
}
