/*
 * Wave defense stage mode allowing one to three players; everything else comes from the base
 * GameMode.
 */
using UnityEngine;

namespace Rs2.Detail
{
	public class WaveDefenseGameMode : GameMode
	{
		public override StageType.Value getType()
		{
			return StageType.Value.WaveDefense;
		}

		public override int getMaxPlayerCount()
		{
			return 3;
		}

		public override int getMinPlayerCount()
		{
			return 1;
		}
	}
}
