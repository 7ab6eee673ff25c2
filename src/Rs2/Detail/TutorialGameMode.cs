/*
 * Marks the stage as a tutorial and keeps all other base GameMode behavior.
 */
using UnityEngine;

namespace Rs2.Detail
{
	public class TutorialGameMode : GameMode
	{
		public override StageType.Value getType()
		{
			return StageType.Value.Tutorial;
		}
	}
}
