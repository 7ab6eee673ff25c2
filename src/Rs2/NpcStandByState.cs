/*
 * Standby state for NPCs that keeps the base behaviour of stopping movement on entry.
 */
using UnityEngine;

namespace Rs2
{
    public class NpcStandByState : CharacterStandByState
    {
		#region public methods
		public NpcStandByState() : base() {}
		#endregion public methods
	}
}
