/*
 * Runs a character through a skill cast. The factory picks a player, drone, pet or plain skill
 * state from the owner's entity type. Entry passes the skill number to the animation, may turn off
 * navigation and collision, starts the casting particle and may break at the target's front. Exit
 * turns collider, root motion and nav agent back on, then reports the skill finished.
 */
using UnityEngine;

namespace Rs2
{
	/// <summary>
	/// 스킬 캐릭터 상태 FSM
	/// </summary>
	public class CharacterSkillState : CharacterState
	{
		/// <summary>
		/// 생성자
		/// </summary>
		public CharacterSkillState() : base() { }

		public static CharacterSkillState create(BaseCharacter owner)
		{
			// Players are matched first; drone and pet are tried only for non-players, and any
			// other type gets the base state.
			if(EntityType.isPlayer(owner.entityType))
			{
				return new PlayerSkillState();
			}
			if(EntityType.isDrone(owner.entityType))
			{
				return new DroneSkillState();
			}
			else if(EntityType.isPet(owner.entityType))
			{
				return new PetSkillState();
			}
			
			return new CharacterSkillState();
		}

		/// <summary>
		/// 코드 반환
		/// </summary>
		public override CharacterState.Code getCode()
		{
			return CharacterState.Code.skill;
		}

		/// <summary>
		/// 상태 진입
		/// </summary>
		public override void onEnter()
		{
			var characterSkill = owner.cachedCharacterSkill;
			var currentSkillTemplate = characterSkill.currentSkillTemplate;

			var currentSkillNumber = characterSkill.currentSkillNumber;
			owner.cachedCharacterAnimation.setSkillNumber(currentSkillNumber);

			// Collision-ignoring skills lose both nav agent and collider for the cast; onExit
			// turns them back on for every skill.
			if(currentSkillTemplate.shouldIgnoreCollision())
			{
				owner.cachedCharacterMovement.enableNavMeshAgent(false);
				owner.enableCollider(false, true);
			}

			var currentSkillStepTemplate = characterSkill.currentSkillStepTemplate;

			var particle = owner.cachedCharacterFx.playCastingEffect(currentSkillTemplate, string.Empty);
			if(particle != null)
			{
				// Only a SkillParticle is started with the caster and skill data; other particles
				// play as returned.
				var skillParticle = particle as SkillParticle;
				if(skillParticle != null)
				{
					skillParticle.start(owner, currentSkillTemplate, currentSkillStepTemplate);
				}
			}

			if(currentSkillTemplate.shouldBreakAtFront())
			{
				characterSkill.breakAtTargetFront();
			}
		}

		/// <summary>
		/// 상태 이탈
		/// </summary>
		public override void onExit()
		{
			owner.enableCollider(true, true);
			// Root motion is turned back on even though entry does not change it, resetting
			// whatever disabled it during the skill.
			owner.cachedCharacterMovement.enableRootMotion(true);
			owner.cachedCharacterMovement.enableNavMeshAgent(true);

			owner.cachedCharacterSkill.skillFinished();
		}
	}
}
