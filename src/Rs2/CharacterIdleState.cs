/*
 * Picks the idle state that fits a character's entity type. On entry it halts the character and
 * turns its nav mesh agent back on.
 */
using UnityEngine;

namespace Rs2 {
    public class CharacterIdleState : CharacterState {
        public CharacterIdleState() {
        }

        public static CharacterIdleState create(BaseCharacter owner) {
            // Player is tested before drone, so a type matching both gets the player state.
            if (EntityType.isPlayer(owner.entityType)) {
                return new PlayerIdleState();
            }

            if (EntityType.isDrone(owner.entityType)) {
                return new DroneIdleState();
            }

            return new NpcIdleState();
        }

        public override CharacterState.Code getCode() {
            return CharacterState.Code.idle;
        }

        public override void onEnter() {
            var ownerMovement = owner.cachedCharacterMovement;
            ownerMovement.stop();
            ownerMovement.enableNavMeshAgent(true);
        }
    }
}
