/*
 * Quest kinds as bytes from 1 to 6; Start aliases TownQuest, None is 0, Boundary is 7.
 */
namespace Rs2
{
    public enum QuestType : byte
    {
        None = 0,

        Start = 1,

        TownQuest = 1,
        ChallengeQuest = 2,
        EventQuest = 3,
        JobQuest1 = 4,
        JobQuest2 = 5,
        JobQuest3 = 6,

        Boundary = 7,
    }
}
