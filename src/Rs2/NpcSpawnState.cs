/*
 * Spawn state for NPCs. It adds play-manager checks to spawned and initializes the NPC AI when the
 * spawn state is left.
 */
using UnityEngine;

namespace Rs2
{
    public class NpcSpawnState : CharacterSpawnState
    {
		#region public methods
		public NpcSpawnState() : base() {}

        #region CharacterState
		public override void onEnter()
        {
			base.onEnter();

			// Cached for later use by spawned and onExit, so onExit depends on onEnter having run
			// first.
			_npcOwner = owner as Npc;
        }

        public override void onExit()
        {
			base.onExit();

			_npcOwner.cachedNpcAI.initialize();
        }
		#endregion
		#endregion public methods

		#region protected methods
        protected override void spawned()
        {
            if(MonoSingleton<PlayManager>.hasInstance())
            {
                PlayManager playManager = MonoSingleton<PlayManager>.instance;

                // Once play is finished, a newly spawned ordinary NPC kills itself. Drones, cinema
                // entities and pets are exempt and go on to the boss check.
                if(playManager.isFinished && ! _npcOwner.isDrone && ! _npcOwner.isCinemaEntity && ! _npcOwner.isPet)
                {
                    _npcOwner.suicide(false);
                    return;
                }

                if(playManager.isBossEncountered)
                {
                    // Triggers standBy only when the owner is not already standing by.
                    if( ! owner.currentState.isStandingBy())
                    {
                        owner.trigger(CharacterTriggerId.standBy);
                    }
                    return;
                }
            }
            
            // Without a PlayManager instance, or when neither case applies, the base rules choose
            // standBy or stop.
            base.spawned();
        }
		#endregion protected methods

		#region private fields
        Npc _npcOwner;
		#endregion private fields
	}
}
