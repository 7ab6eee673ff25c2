/*
 * Standby state for drones. Its entry does nothing, so unlike the base class it does not stop
 * movement.
 */
using UnityEngine;

namespace Rs2
{
    public class DroneStandByState : CharacterStandByState
    {
		#region public methods
		public DroneStandByState() {}
        #region CharacterState
        public override void onEnter() {}
        #endregion
		#endregion public methods
	}
}
