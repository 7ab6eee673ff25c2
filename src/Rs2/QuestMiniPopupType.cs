/*
 * Two display kinds for the quest mini popup; ButtonList is the 0 default.
 */
namespace Rs2
{
	public enum QuestMiniPopupType
	{
		ButtonList,
		EthirQuestList,
	}
}
