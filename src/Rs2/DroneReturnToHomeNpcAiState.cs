/*
 * Return-to-home state for drones that skips base entry work and, on each update, triggers rest
 * once the drone reports isReturned.
 */
using System.Runtime.CompilerServices;

namespace Rs2
{
	public class DroneReturnToHomeNpcAiState : ReturnToHomeNpcAiState
	{
		private Drone _drone;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DroneReturnToHomeNpcAiState()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void onEnter()
		{
			_drone = owner.npc as Drone;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        public override void onUpdate()
        {
            if (_drone.isReturned)
                owner.trigger(NpcAiTriggerId.rest);
        }
    }
}
