/// <summary>
/// Three player states 0 to 2; Connecting, at zero, is the default.
/// </summary>
public enum MNT_PlayerState
{
	Connecting = 0,
	Connected = 1,
	Disconnected = 2
}
