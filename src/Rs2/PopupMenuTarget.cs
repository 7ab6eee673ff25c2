/*
 * Popup menu targets: Default 0, ResultMenu 1, ExpeditionReward 2.
 */
namespace Rs2
{
	public enum PopupMenuTarget
	{
		Default,
		ResultMenu,
		ExpeditionReward
	}
}
