/*
 * Delays a skill's visual effects, area hits and projectile launch across frames by running
 * coroutines. Each coroutine first copies the current skill and step templates, and the AoE
 * routines also copy the AoE positions, so later changes to those fields do not alter a run in
 * progress. Both AoE routines split the step's delayed_duration evenly across the copied
 * positions. When they finish, they clear their own coroutine field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Rs2
{
    public partial class CharacterSkill : EntitySkill, ITickable
    {
        private enum ComboState
        {
            None = 0,
            WaitStartCombo = 1,
            WaitFinishCombo = 2,
            WaitNextCombo = 3,
            WaitReturn = 4,
        }

        /// <summary>
        /// Finishes when the character gets within reach of the target, or when the character stops
        /// attacking or casting. Reach is 1.2 times the sum of both radii, compared squared on the
        /// XZ plane to avoid a square root: radii 0.5 and 1.0 give 1.8, squared 3.24.
        /// </summary>
        IEnumerator waitForReachTarget(BaseEntity target)
        {
            float reachRadius = (_character.getRadius() + target.getRadius()) * 1.2f;
            float sqrReachRadius = reachRadius * reachRadius;

            while (_character != null && target != null)
            {
                float sqrDistance = Vector.getSqrDistanceXZ(_transform, target.cachedTransform);
                if (sqrDistance <= sqrReachRadius)
                {
                    // Root motion is turned off only on reaching the target; the other exits leave
                    // it as it is.
                    _character.cachedCharacterMovement.enableRootMotion(false);
                    yield break;
                }

                yield return null;

                // The state is checked after the frame wait, so the distance is always tested at
                // least once first.
                CharacterState state = _character.currentState;
                if (!state.isAttacking() && !state.isCastingSkill())
                {
                    yield break;
                }
            }
        }

        IEnumerator delayAoeBeginEffect()
        {
            SkillTemplate skillTemplate = _currentSkillTemplate;
            SkillStepTemplate skillStepTemplate = _currentStepTemplate;

            List<Vector3> aoes = new List<Vector3>(_aoePositions);

            // With a delayed_duration of 1.5 and three positions, the gap is 0.5 seconds. The gap
            // is constant, so one wait object is reused.
            float gap = skillStepTemplate.entry.delayed_duration / aoes.Count;
            WaitForSeconds wait = new WaitForSeconds(gap);

            // Play first aoe effect immediately.
            int idx = 0;
            for (; idx < aoes.Count; idx++)
            {
                // For every position after the first, the cast effect is replayed before its begin
                // effect.
                if (idx != 0)
                {
                    _fx.playCastEffect(skillTemplate, skillStepTemplate, _transform); // Cast-effect
                }

                _fx.playAoeBeginEffect(skillStepTemplate, aoes[idx]);
                yield return wait;
            }

            _delayAoeBeginEffectCoroutine = null;
        }

        IEnumerator delayAoeHitDetect(int skillStepCode)
        {
            SkillTemplate skillTemplate = _currentSkillTemplate;
            SkillStepTemplate skillStepTemplate = _currentStepTemplate;

            List<Vector3> aoes = new List<Vector3>(_aoePositions);

            Particle particle = null;
            SkillParticle skillParticle = particle as SkillParticle;

            int idx = 0;
            // Each position gets its effect and hit check before its wait, so the hits land at the
            // start of each gap. With three positions over 0.9 seconds, the hits come at 0, 0.3
            // and 0.6, and the closing effects come at 0.9.
            for (; idx < aoes.Count; idx++)
            {
                particle = _fx.playAoeEffect(skillStepTemplate, aoes[idx]);
                skillParticle = particle as SkillParticle;

                // Only particles that are SkillParticle instances are started with the caster and
                // the templates.
                if (skillParticle != null)
                {
                    skillParticle.start(_character, skillTemplate, skillStepTemplate);
                }

                aoeHitDetect(aoes[idx], skillTemplate, skillStepTemplate);

                float gap = skillStepTemplate.entry.delayed_duration / aoes.Count;
                yield return new WaitForSeconds(gap);
            }

            _fx.stopAoeTargetEffect();
            _fx.playCasterHitEffect(skillStepTemplate, _transform);

            _delayAoeHitDetectCoroutine = null;
        }

        IEnumerator delayFireProjectile(SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate, Vector3 firePosition, Vector3 targetPosition)
        {
            // play cast fx
            for (int i = 0; i < _usedScrollCount; ++i)
            {
                // Each scroll adds one wait before its cast effect.
                yield return new WaitForSeconds(skillTemplate.scrollSkillEffectRate);

                _fx.playCastEffect(skillTemplate, skillStepTemplate, _transform);
            }

            // Fires right after the last scroll's cast effect. With 2 scrolls at a rate of 0.3 the
            // projectile leaves after 0.6 seconds. With no scrolls it fires at once.
            fireProjectile(skillTemplate, skillStepTemplate, firePosition, targetPosition);
        }
    }
}
