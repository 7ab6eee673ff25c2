/*
 * Four modes 0 to 3; RuntimeAndEdit's 3 equals Runtime | EditMode numerically.
 */
namespace CinemaDirector
{
	public enum PlaybackMode
	{
		Disabled = 0,
		Runtime = 1,
		EditMode = 2,
		RuntimeAndEdit = 3
	}
}
