/*
 * Player standby state. Besides stopping movement, it marks each of the player's drones as
 * standing by on entry and clears that mark on exit.
 */
using UnityEngine;

namespace Rs2
{
    public class PlayerStandByState : CharacterStandByState
    {
		#region public methods
		public PlayerStandByState() : base() {}

        #region CharacterState
        public override void onEnter()
        {
            base.onEnter();

            if(owner.hasDrones)
            {
                // droneControllers is iterated as key-value pairs; each value's stoodBy gets true
                // here and false in onExit.
                foreach(var drone in owner.droneControllers)
                {
                    drone.Value.stoodBy(true);
                }
            }
        }

        public override void onExit()
        {
            base.onExit();

            if(owner.hasDrones)
            {
                foreach(var drone in owner.droneControllers)
                {
                    drone.Value.stoodBy(false);
                }
            }
        }
		#endregion

		#endregion public methods
	}
}
