/*
 * Modes for picking from the prefix list, Sell or RankUp; Boundary (2) equals the mode count.
 */
namespace Rs2
{
	public enum PrefixListSelectMode
	{
		Sell,
		RankUp,
		Boundary
	}
}
