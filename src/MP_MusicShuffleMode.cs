/// <summary>
/// Four shuffle modes 0 to 3; Default, not Off, holds the zero value.
/// </summary>
public enum MP_MusicShuffleMode
{
	Default = 0,
	Off = 1,
	Songs = 2,
	Albums = 3
}
