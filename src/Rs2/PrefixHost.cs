/*
 * Prefix holders: Equipment 0, Costume 1.
 */
namespace Rs2
{
	public enum PrefixHost
	{
		Equipment,
		Costume
	}
}
