/*
 * Ten square event kinds from DailyQuest 0 to EventShop 9; Boundary (10) is the count.
 */
namespace Rs2
{
	public enum SquareEventType
	{
		DailyQuest, 
		ChallengeQuest,
		JobChangeQuest, 
		EventQuest,
		Achievement,
		FishShop,
		NormalEquipmentShop,
		LedendaryEquipmentShop,
		Compose,
		EventShop,
                        
		Boundary
	}
}
