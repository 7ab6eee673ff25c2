/// <summary>
/// Four states numbered 0 to 3; UNDEFINED, at zero, is the default.
/// </summary>
public enum UM_ConnectionState
{
	UNDEFINED = 0,
	CONNECTING = 1,
	CONNECTED = 2,
	DISCONNECTED = 3
}
