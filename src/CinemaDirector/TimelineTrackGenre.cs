/*
 * Five track kinds numbered 0 to 4; GlobalTrack, at zero, is the default.
 */
namespace CinemaDirector
{
	public enum TimelineTrackGenre
	{
		GlobalTrack = 0,
		ActorTrack = 1,
		MultiActorTrack = 2,
		CharacterTrack = 3,
		ShotTrack = 4
	}
}
