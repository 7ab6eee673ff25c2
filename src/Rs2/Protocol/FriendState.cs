/*
 * Friend relation states as sbyte: Requested is 0, Deleted and Invalid are negative, Boundary is
 * 2.
 */
namespace Rs2.Protocol
{
	public enum FriendState : sbyte
	{
		Invalid = -2,
		Deleted = -1,
		Requested = 0,
		Friend = 1,
		Boundary = 2
	}
}
