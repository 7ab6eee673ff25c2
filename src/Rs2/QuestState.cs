/*
 * Quest progress states in declared order, Default (0), Accepted, HasReward, Cleared.
 */
namespace Rs2
{
	public enum QuestState
	{
		Default,
		Accepted,
		HasReward,
		Cleared
	}
}
