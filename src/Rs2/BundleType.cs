/*
 * Two bundle kinds, 0 and 1; Max at 2 equals their count.
 */
namespace Rs2
{
	public enum BundleType
	{
		Display = 0,
		Personal = 1,
		Max = 2
	}
}
