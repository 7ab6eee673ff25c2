/*
 * Standby state that stops the owner's movement on entry. create returns PlayerStandByState for
 * player types, DroneStandByState for drones, and NpcStandByState for every other entity type.
 */
using UnityEngine;

namespace Rs2
{
    public class CharacterStandByState : CharacterState
    {
		#region public methods
		public CharacterStandByState() : base() {}

		public static CharacterStandByState create(BaseCharacter owner)
		{
	        // Player is checked before drone, so a type matching both would get the player state.
	        if(EntityType.isPlayer(owner.entityType))
			{
				return new PlayerStandByState();
			}

	        if(EntityType.isDrone(owner.entityType))
			{
				return new DroneStandByState();
			}

			return new NpcStandByState();
		}

        #region CharacterState
        public override CharacterState.Code getCode()
        {
            return CharacterState.Code.standBy;
        }

        public override void onEnter()
        {
            CharacterMovement cachedCharacterMovement = owner.cachedCharacterMovement;
            cachedCharacterMovement.stop();
        }
        #endregion
        #endregion public methods
    }
}
