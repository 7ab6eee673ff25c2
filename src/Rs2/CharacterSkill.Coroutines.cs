/*
 * Unity coroutines handle the timed parts of a character's skill use. They fire projectiles after
 * an optional delay, send buff triggers a couple of frames after a hit, and end combo,
 * counterattack and skill-cast states once their animations finish. They share the partial class's
 * state, mainly _currentSkillTemplate, _currentStepTemplate and _animation. Some of them capture
 * the current template when they start, so they can tell if a different skill has replaced it
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
  public partial class CharacterSkill : EntitySkill, ITickable
  {
    private IEnumerator skillProjectileCoroutine(EntityPart.Value entityPart)
    {
      var firePosition = _equipment.getFireTransform(entityPart);

      if (firePosition == null)
      {
        yield break;
      }

      _equipment.hideWeaponIfThrowWeapon(entityPart);

      // The templates are captured before any wait, so a skill change during the delay does not
      // alter this shot.
      var template = _currentSkillTemplate;
      var stepTemplate = _currentStepTemplate;
      Vector3 targetPosition;

      // The target is fixed before the delay, but the fire position is read again when firing, so
      // the launch point follows the moving transform.
      targetPosition = getProjectileTargetPosition(template, stepTemplate, firePosition.position);

      if (stepTemplate.projectileDelay > 0)
      {
        yield return new WaitForSeconds(stepTemplate.projectileDelay);
      }

      fireProjectile(template, stepTemplate, firePosition.position, targetPosition);

      if (template.isSkillNeedScroll() &&
          template.scrollSkillEffectType == ScrollSkillEffectType.shootCount)
      {
        // Scroll skills with the shootCount effect queue an extra delayed shot, and its handle is
        // kept in _addedFireCoroutine.
        _addedFireCoroutine = StartCoroutine(delayFireProjectile(template, stepTemplate, firePosition.position, targetPosition));
      }
    }

    private IEnumerator progressEffectResult(BaseEntity entityHittee, SkillTemplate skillTemplate,
        EffectResult effectResult)
    {
      BuffController attackedBuff;

      if (entityHittee.cachedSkill == null)
      {
        yield break;
      }

      yield return null;

      yield return null;

      // The hittee is checked again after the two-frame wait because it may have died in between.
      if (entityHittee == null || entityHittee.isDead())
      {
        yield break;
      }

      // Combo skills raise both ComboHit and SkillHit, other active skills raise only SkillHit,
      // and passive kinds raise neither.
      if (skillTemplate.isComboSkill())
      {
        buffController.act(BuffActType.Value.ComboHit, entityHittee, effectResult);
        buffController.act(BuffActType.Value.SkillHit, entityHittee, effectResult);
      }
      else if (skillTemplate.isActiveSkill())
      {
        buffController.act(BuffActType.Value.SkillHit, entityHittee, effectResult);
      }

      if (effectResult.isCritical())
      {
        // 타겟에게 크리티컬 발동
        buffController.act(BuffActType.Value.Critical, entityHittee, effectResult);
      }

      if (effectResult.has(EffectResultState.Blow))
      {
        buffController.act(BuffActType.Value.Blow, entityHittee, effectResult);
      }

      // The attacker's buffs acted on the hittee above, and now the hittee's own buffs react with
      // this character as the source.
      attackedBuff = entityHittee.cachedSkill.buffController;

      attackedBuff.act(BuffActType.Value.Attacked, _character, effectResult);

      if (effectResult.has(EffectResultState.Blocked))
      {
        attackedBuff.act(BuffActType.Value.Block, _character, effectResult);
      }

      if (effectResult.has(EffectResultState.Dodged))
      {
        attackedBuff.act(BuffActType.Value.Dodge, _character, effectResult);
      }
    }

    IEnumerator stopComboSkillIfAnimationStopped()
    {
      var skillTemplate = _currentSkillTemplate;

      // Phase one waits for the combo animation to start. It gives up if the skill changed, and
      // stops the attack once _attackStartExpiredAt passes.
      while (!_animation.isComboAttacking())
      {
        yield return null;

        if (_currentSkillTemplate != skillTemplate)
        {
          yield break;
        }

        if (Time.timeSinceLevelLoad >= _attackStartExpiredAt)
        {
          stopAttack();

          yield break;
        }
      }

      while (_animation.isComboAttacking())
      {
        yield return null;
      }

      // The attack is stopped only if the same skill is still current, so a newer skill is not cut
      // off.
      if (_currentSkillTemplate == skillTemplate)
      {
        stopAttack();
      }
    }

    private IEnumerator stopCounterAttack(bool isImmediate)
    {
      // One frame is skipped before polling the animation, and isImmediate is not read.
      yield return null;

      while (_animation.isCounterattacking())
      {
        yield return null;
      }

      if (_character.currentState.isCounterattacking())
      {
        _character.stopAction();
      }
    }

    private IEnumerator stopSkillState(bool isImmediate)
    {
      while (!_animation.isCastingActiveSkill())
      {
        yield return null;
      }

      while (_animation.isCastingActiveSkill())
      {
        yield return null;
      }

      // The stop applies only while the state is still casting, so a state that was already
      // changed elsewhere stays as it is.
      if (_character.currentState.isCastingSkill())
      {
        _character.stopAction();
      }
    }

    private IEnumerator skillProgress(SkillTemplate skillTemplate, float duration)
    {
      yield return new WaitForSeconds(duration);

      // Clearing the handle after the duration marks the no-skill period as over.
      _noSkillCoroutine = null;
    }
  }
}
