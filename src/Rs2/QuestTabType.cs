/*
 * Quest list tabs for town, challenge, event and job quests; TownQuest is 0.
 */
namespace Rs2
{
	public enum QuestTabType
	{
		TownQuest,
		ChallengeQuest,
		EventQuest,
        JobQuest,
    }
}
