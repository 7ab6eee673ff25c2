/*
 * Two modes; Revert, at zero, is what an unset field holds.
 */
namespace CinemaDirector
{
	public enum RevertMode
	{
		Revert = 0,
		Finalize = 1
	}
}
