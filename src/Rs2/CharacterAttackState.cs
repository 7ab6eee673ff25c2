using UnityEngine;

namespace Rs2 {
	public class CharacterAttackState : CharacterState {
		// create attack state.
		static public CharacterAttackState create(BaseCharacter owner) {
            // Players, drones and pets each get their own attack state; any other entity gets this
            // base state.
            if (EntityType.isPlayer(owner.entityType))	return new PlayerAttackState();
			if (EntityType.isDrone( owner.entityType ))	return new DroneAttackState();
			if (EntityType.isPet( owner.entityType ))	return new PetAttackState();
			return new CharacterAttackState();
		}

		public override CharacterState.Code getCode() {
			return CharacterState.Code.attack;
		}

		// on entered to attack state.
		public override void onEnter() {
			// The animation's combo index is one-based, so a currentComboIndex of 0 plays combo
			// attack 1.
			int comboAttackIndex = owner.cachedCharacterSkill.currentComboIndex + 1;
			SkillTemplate skillTemplate = owner.cachedCharacterSkill.currentSkillTemplate;
			
			// play animation.
			owner.cachedCharacterAnimation.comboAttack(comboAttackIndex);
			
			// play casting effect.
			owner.cachedCharacterFx.playCastingEffect(skillTemplate, string.Empty);
			
			// if skill should ignore collision, stop navmesh agent and disable collider.
			if (skillTemplate.shouldIgnoreCollision()) {
				// The navmesh agent is turned off along with the collider, so the skill can move
				// the owner through other characters.
				owner.cachedCharacterMovement.enableNavMeshAgent( false );
				owner.enableCollider(false, false);
			}
			
			// break at front position.
			if (skillTemplate.shouldBreakAtFront())
				owner.cachedCharacterSkill.breakAtTargetFront();
		}

		// on exited from attack state.
		public override void onExit() {
			// Exit always restores the collider, root motion and navmesh agent, even when onEnter
			// did not turn them off.
			owner.enableCollider(true, false);
			owner.cachedCharacterMovement.enableRootMotion( true );
			owner.cachedCharacterMovement.enableNavMeshAgent( true );
			// skillFinished runs last, after movement and collision have been restored.
			owner.cachedCharacterSkill.skillFinished();
		}
	}
}
