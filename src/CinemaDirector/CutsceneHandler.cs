/*
 * Event handler signature that takes a sender object and CutsceneEventArgs.
 */
namespace CinemaDirector
{
	public delegate void CutsceneHandler(object sender, CutsceneEventArgs e);
}
