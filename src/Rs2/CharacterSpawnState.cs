/*
 * Plays the spawn animation and effect when a character enters this state, then calls spawned,
 * which triggers standBy or stop unless the owner is dead. Players finish at once. Other
 * characters wait in a coroutine until the spawn animation has started and then ended. The create
 * factory returns NpcSpawnState for NPCs, which extends onEnter, onExit and spawned.
 */
using UnityEngine;
using System.Collections;

namespace Rs2
{
    public class CharacterSpawnState : CharacterState
    {
		#region public methods
		public CharacterSpawnState() {}

		/// <summary>
		/// Owners flagged isNpc get the NpcSpawnState subclass, and all others get this base class.
		/// </summary>
		public static CharacterSpawnState create(BaseCharacter owner)
		{
            if(owner.isNpc)
			{
				return new NpcSpawnState();
			}

			return new CharacterSpawnState();
		}

        #region CharacterState
        public override CharacterState.Code getCode()
        {
            return CharacterState.Code.spawn;
        }

        public override void onEnter()
        {
            owner.cachedCharacterAnimation.spawn();

            owner.cachedCharacterFx.playSpawnEffect();

            if(owner.isPlayer)
            {
                spawned();
                return;
            }

            // Non-players do not finish here; doWaitSpawn calls spawned once the animation is
            // over.
            owner.StartCoroutine(doWaitSpawn());
        }

        public override void onExit()
        {
            owner.enableCollider(true, false);
        }
        #endregion methods
        #endregion public methods

        #region protected methods
        protected virtual void spawned()
        {
            if(owner.isDead()) return;

            if(PlayManager.shouldStandBy())
            {
                owner.trigger(CharacterTriggerId.standBy);
                return;
            }

            owner.trigger(CharacterTriggerId.stop);
        }
        #endregion protected methods

        #region private methods
        /// <summary>
        /// Waits first for isSpawning to become true and then for it to become false, so frames
        /// before the animation starts are not taken as a finished spawn.
        /// </summary>
        private IEnumerator doWaitSpawn()
        {
            while( ! owner.cachedCharacterAnimation.isSpawning())
            {
                yield return null;
            }

            while(owner.cachedCharacterAnimation.isSpawning())
            {
                yield return null;
            }

            // If the owner has already left the spawn state while waiting, spawned is skipped so
            // it does not override the newer state.
            if( ! owner.currentState.isSpawning()) yield break;

            spawned();
        }
        #endregion private methods
	}
}
