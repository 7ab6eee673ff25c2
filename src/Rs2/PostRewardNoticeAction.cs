/*
 * Post reward notice choices: Ok 0, GotoMenu 1, Close 2.
 */
namespace Rs2
{
	public enum PostRewardNoticeAction
	{
		Ok,
		GotoMenu,
		Close
	}
}
