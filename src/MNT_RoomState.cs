/// <summary>
/// Five room states 0 to 4; EMPTY, at zero, is the default.
/// </summary>
public enum MNT_RoomState
{
	EMPTY = 0,
	CREATED = 1,
	CONNECTED = 2,
	GAME_STARTED = 3,
	CLOSED = 4
}
