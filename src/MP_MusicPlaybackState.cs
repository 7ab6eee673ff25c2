/// <summary>
/// Six playback states 0 to 5; Stopped, at zero, is the default.
/// </summary>
public enum MP_MusicPlaybackState
{
	Stopped = 0,
	Playing = 1,
	Paused = 2,
	MPMInterrupted = 3,
	SeekingForward = 4,
	SeekingBackward = 5
}
