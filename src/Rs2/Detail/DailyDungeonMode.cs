/*
 * Daily dungeon mode: keeps every GameMode default except its stage type.
 */
namespace Rs2.Detail
{
	public class DailyDungeonMode : GameMode
	{
		public override StageType.Value getType() 
		{ 
			return StageType.Value.DailyDungeon; 
		}
	}
}
