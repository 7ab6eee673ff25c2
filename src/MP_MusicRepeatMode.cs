/// <summary>
/// Four repeat modes 0 to 3; Default, not None, holds the zero value.
/// </summary>
public enum MP_MusicRepeatMode
{
	Default = 0,
	None = 1,
	One = 2,
	All = 3
}
