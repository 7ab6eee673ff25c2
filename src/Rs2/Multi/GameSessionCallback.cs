/*
 * Receives a session's error code or its login into a numbered game room.
 */
namespace Rs2.Multi
{
	public interface GameSessionCallback
	{
		void sessionError(ErrorCode.Value errorCode);
		void sessionLoggedIn(uint gameRoomId);
	}
}
