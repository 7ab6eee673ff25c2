/*
 * Quest shortcut targets; WorldMap is the only member, so it is also the default.
 */
namespace Rs2
{
	public enum QuestShortCut
	{
		WorldMap,
	}
}
