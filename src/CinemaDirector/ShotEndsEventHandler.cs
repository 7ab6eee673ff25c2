/*
 * Event handler signature identical to ShotBeginsEventHandler's, declared as a separate type.
 */
namespace CinemaDirector
{
	public delegate void ShotEndsEventHandler(object sender, ShotEventArgs e);
}
