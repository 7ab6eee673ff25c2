/*
 * Event handler signature that takes a sender and ShotEventArgs.
 */
namespace CinemaDirector
{
	public delegate void ShotBeginsEventHandler(object sender, ShotEventArgs e);
}
