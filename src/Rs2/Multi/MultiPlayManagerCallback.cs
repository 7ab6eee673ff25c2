/*
 * Single callback reporting a multiplayer login for a given game room id.
 */
namespace Rs2.Multi
{
	public interface MultiPlayManagerCallback
	{
        void multiPlayLoggedIn(uint gameRoomId);
	}
}
