/*
 * Event dungeon mode: only the stage type differs from GameMode defaults.
 */
using UnityEngine;

namespace Rs2.Detail
{
	public class EventDungeonGameMode : GameMode
	{
		public override StageType.Value getType() 
		{ 
			return StageType.Value.EventDungeon; 
		}
	}
}
