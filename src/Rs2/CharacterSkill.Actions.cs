/*
 * Drives this character's skill actions from three kinds of input: network sync calls that replay
 * a remote cast or apply a remote effect, animation timing callbacks for the grab, throw, drop and
 * transform steps, and local combat requests such as combos, counterattacks, dashes and active
 * skills. Sync methods mostly look up a template by code, then reuse the same target,
 * shoot-target, play and cooldown helpers as a local cast. Grab callbacks move through the grab
 * skill's step templates by step number and write the result into _currentStepTemplate. Shared
 * state includes the AOE position list, the puller, the dash target, the combo state and
 * reservation flag, and the coroutine handles for delayed AOE and added fire.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Rs2;

namespace Rs2
{
    public partial class CharacterSkill : EntitySkill, ITickable
    {
        // ------------------------------------------------------------------------
        // syncAoePositionsAndPuller
        //
        // arg positions: (maybe) an array of AOE skill's hit detection positions
        //                NULL if this is a grab skill
        // caller:        PlayCharacterSkill.SyncAoePositionsAndPuller
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void syncAoePositionsAndPuller(Vector3[] positions, DataCode.Value skillStepCode, EntityInfo pullerInfo)
        {
            // An unknown step code ends the call with nothing changed, so the puller and the
            // stored positions stay as they were.
            SkillStepTemplate skillStepTemplate = BaseDataTable<SkillStepTable, SkillStepTemplate, DataCode.Value>.instance.getTemplate(skillStepCode);

            if (null != skillStepTemplate)
            {
                // The puller is resolved from its EntityInfo before the positions are replaced, so
                // both are set when beginAoeEffect runs.
                this.puller = MonoSingleton<PlayManager>.instance.getEntity(pullerInfo);

                // The list is cleared on every valid call, so positions from an earlier skill
                // never carry over. A null array, as sent for grab skills, leaves the list empty.
                _aoePositions.Clear();

                if (null != positions)
                {
                    _aoePositions.AddRange(positions);
                }

                beginAoeEffect(skillStepTemplate);
            }
            else
            {
                return;
            }
        }

        // ------------------------------------------------------------------------
        // syncSkillTarget
        //
        // arg target: (maybe) target
        // caller:     PlayCharacterSkill.SyncSkillTarget
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void syncSkillTarget(BaseEntity target)
        {
            // The field is overwritten even with null, which clears any earlier ranged target. The
            // character only turns to face a non-null target.
            _currentRangedSkillTarget = target;

            if (null != _currentRangedSkillTarget)
            {
                _character.cachedCharacterMovement.lookAtNow(_currentRangedSkillTarget.cachedTransform.position);
            }
        }

        // ------------------------------------------------------------------------
        // syncComboSkill
        //
        // caller: PlayCharacterSkill.castComboSkill
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void syncComboSkill(BaseEntity target, DataCode.Value skillCode, int comboStep, bool isCounterattack)
        {
            // Replays a remote combo hit with the same steps as a local one: select the target,
            // set the shoot target, play the attack animation for comboStep, then start the
            // cooldown from zero.
            SkillTemplate skillTemplate = BaseDataTable<SkillTable, SkillTemplate, DataCode.Value>.instance.getTemplate(skillCode);

            if (null != skillTemplate)
            {
                selectTarget(target);
                setShootTarget(skillTemplate, target);
                playAttack(skillTemplate, comboStep, isCounterattack);
                cooldownTime.set(skillTemplate, 0);
                // The state moves to WaitStartCombo and a deadline is set for the attack to start.
                // For example, at timeSinceLevelLoad 12.0 with skillStartTimeout 0.5,
                // _attackStartExpiredAt becomes 12.5.
                transitComboState(ComboState.WaitStartCombo);
                _attackStartExpiredAt = Time.timeSinceLevelLoad + skillStartTimeout;
            }
            else
            {
                return;
            }
        }

        // ------------------------------------------------------------------------
        // syncActiveSkill
        //
        // caller: PlayCharacterSkill.castActiveSkill
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void syncActiveSkill(BaseEntity target, DataCode.Value skillCode, int skillNumber)
        {
            // Works like syncComboSkill but plays the active skill by slot number and sets no
            // combo state or start deadline. A code missing from the table is ignored.
            SkillTemplate skillTemplate = BaseDataTable<SkillTable, SkillTemplate, DataCode.Value>.instance.getTemplate(skillCode);

            if (null != skillTemplate)
            {
                selectTarget(target);
                setShootTarget(skillTemplate, target);
                playActiveSkill(skillTemplate, skillNumber);
                cooldownTime.set(skillTemplate, 0);
            }
            else
            {
                return;
            }
        }

        // ------------------------------------------------------------------------
        // syncSkillEffectResult
        //
        // caller: PlayCharacterSkill.ApplyBuffDeltaFromNetwork
        //         the caller has found the hit recipient
        // arg effectResult:
        //         an effect result to apply
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void syncSkillEffectResult (BaseEntity hittee, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate, EffectResult effectResult)
        {
            // The caller has already resolved the hittee and both templates. The arguments are
            // passed to applySkillEffectResult in a different order.
            applySkillEffectResult(effectResult, hittee, skillTemplate, skillStepTemplate);
        }

        // ------------------------------------------------------------------------
        // syncCasterBuff
        //
        // caller: EntityBuffController.CreateBuffToCaster
        // arg scrollSkillEffect:
        //         the description of this parameter
        //         is at buffController.applyBuff method
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void syncCasterBuff (DataCode.Value buffCode, int skillLevel, ScrollSkillEffect scrollSkillEffect)
        {
            // Applies the buff to this character's own controller and names this character as the
            // caster.
            buffController.applyRemoteBuff(_character, buffCode, skillLevel, scrollSkillEffect);
        }

        // ------------------------------------------------------------------------
        // syncCasteeBuff
        //
        // caller: EntityBuffController.syncCasteeBuff
        // arg scrollSkillEffect:
        //         the description of this parameter
        //         is at buffController.applyBuff method
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void syncCasteeBuff(BaseEntity castee, DataCode.Value buffCode, int skillLevel, ScrollSkillEffect scrollSkillEffect)
        {
            // The buff is applied on the castee's buff controller, while this character is still
            // passed as the caster.
            BaseCharacter character = castee as BaseCharacter;
            character.cachedCharacterSkill.buffController.applyRemoteBuff(_character, buffCode, skillLevel, scrollSkillEffect);
        }

        // ------------------------------------------------------------------------
        // syncBuffEffectResult
        //
        // caller: EntityBuffController.buffEffectWithMessageReceived
        // arg effectResult:
        //         an effect result to apply
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void syncBuffEffectResult (BaseEntity target, string messageDot, EffectResult effectResult)
        {
            // The effect is applied on the target with this character as its source. Both template
            // arguments are null, because a buff tick has no skill or step template.
            target.applyEffectResult(_character, effectResult, null, null, messageDot);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void syncBuffAct(BaseEntity target, int buffGroupCode, EffectResult effectResult)
        {
            // Forwards the remote buff action, with its group code and effect result, to the buff
            // controller reached through the character's cached skill component.
            _character.cachedCharacterSkill.buffController.actRemoteBuff(target, buffGroupCode, effectResult);
        }

        // ------------------------------------------------------------------------
        // syncHpCpDelta
        //
        // caller: NetworkManager.protocolBuffDelta
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void syncHpCpDelta (BaseEntity target, int hpDelta, int cpDelta, bool isByItem)
        {
            // Thin entry point for a network HP/CP delta. isByItem is passed through to
            // applyHpCpDelta unchanged.
            applyHpCpDelta (target, hpDelta, cpDelta, isByItem);
        }

        // ------------------------------------------------------------------------
        // castActiveSkill
        //
        // caller: PlayCharacterSkill.castActiveSkill
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool castActiveSkill (int skillNumber, bool shouldIgnoreCooldown = false, bool canCastWithoutTarget = false)
        {
            // Slot 20 is handled as the transform skill and looked up with getTransformSkill.
            // Every other number goes to getActiveSkill.
            bool isTransformSkill = skillNumber == 20;

            SkillTemplate activeSkillTemplate = (isTransformSkill) ? getTransformSkill() : getActiveSkill(skillNumber);

            if (null != activeSkillTemplate)
            {
                // Post-cast bookkeeping in activeSkillCasted runs only when doCastActiveSkill
                // reports success. A failed cast returns false and leaves state to that method.
                bool isCasted = doCastActiveSkill(activeSkillTemplate, skillNumber, shouldIgnoreCooldown, canCastWithoutTarget);

                if (isCasted)
                {
                    activeSkillCasted(activeSkillTemplate, skillNumber, shouldIgnoreCooldown, 0);

                    // The stopSkillState coroutine is started for every successful cast except the
                    // transform skill.
                    if (false == isTransformSkill)
                    {
                        StartCoroutine(stopSkillState(false));
                    }
                }

                return isCasted;
            }
            else
            {
                return false;
            }
        }

        // ------------------------------------------------------------------------
        // cancelSkill
        //
        // caller:  PlayCharacter.ignite()
        //          PlayCharacter.stopSkill()
        //          CharacterSkill.skillFinished()
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void cancelSkill()
        {
            // Weapons, animation and effects are torn down only while the state is casting a
            // skill. stopAttack runs in every case, so calling this outside a cast still ends a
            // plain attack.
            if (_character.currentState.isCastingSkill())
            {
                _equipment.deactivateWeapons();
                _character.cachedCharacterAnimation.interrupt(false);
                _character.cachedCharacterFx.stopSkillEffects();
                _character.cachedCharacterFx.stopAttachedEffect();
            }

            stopAttack();
        }
        
        // ------------------------------------------------------------------------
        // transformSkillCasted
        //
        // caller:  AnimationTimingNode callback
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void transformSkillCasted()
        {
            // The spell begin/end pair runs once for the current step, then the step is advanced
            // if the current skill is still active, then the pair runs again. Each of the two
            // steps gets its own begin and end calls.
            mevSpellBeginCallback();
            mevSpellEndCallback();
            advanceSkillStepIfSameSkill(_currentSkillTemplate);
            mevSpellBeginCallback();
            mevSpellEndCallback();
        }

        // ------------------------------------------------------------------------
        // grabStarted
        //
        // caller:  AnimationTimingNode callback
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void grabStarted (bool hideWhenGrab)
        {
            // When hideWhenGrab is true the weapons are hidden, and when it is false they stay
            // visible.
            _character.cachedCharacterEquipment.showOrHideWeapons(false == hideWhenGrab);

            _character.cachedCharacterAnimation.grab();

            SkillTemplate grabSkillTemplate = getGrabSkill();

            // The grab skill is prepared before the step is advanced, so the advance works on the
            // grab skill as the current skill.
            prepareSkill(grabSkillTemplate);
            advanceSkillStepIfSameSkill(grabSkillTemplate);
        }

        // ------------------------------------------------------------------------
        // grabStopped
        //
        // caller:  AnimationTimingNode callback
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void grabStopped()
        {
            // Undoes grabStarted in reverse: weapons are shown again, the throw animation stops,
            // and the skill is reported as finished.
            _character.cachedCharacterEquipment.showOrHideWeapons(true);
            _character.cachedCharacterAnimation.stopThrow();
            _character.cachedCharacterSkill.skillFinished();
        }

        // ------------------------------------------------------------------------
        // castThrowSkill
        //
        // caller:  AnimationTimingNode callback
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void castThrowSkill (SkillTemplate grabSkillTemplate, SkillStepTemplate grabStepTemplate, float throwSpeed)
        {
            // The throw uses the step after the grab's current step. For example, a grab at step 3
            // looks up the template for step 4.
            int skillStepCode = grabStepTemplate.step + 1;

            grabStepTemplate = grabSkillTemplate.getStepTemplate(skillStepCode);

            _character.cachedCharacterFx.playCastEffect (grabSkillTemplate, grabStepTemplate, _transform);

            string throwSound = grabStepTemplate.entry.cast_sound;

            // The throw sound's pitch follows the throw speed minus 0.2. For example, a speed of
            // 1.5 gives a pitch of 1.3.
            _character.cachedCharacterFx.changeSoundPitch(throwSound, throwSpeed - 0.2f);

            // Later reads of _currentStepTemplate see the throw step rather than the grab step.
            _currentStepTemplate = grabStepTemplate;
        }

        // ------------------------------------------------------------------------
        // castDropSkill
        //
        // caller:  AnimationTimingNode callback
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool castDropSkill(BaseEntity grabbee, SkillTemplate grabSkillTemplate, SkillStepTemplate grabStepTemplate)
        {
            // As in castThrowSkill, the drop uses the step after the grab's current step, and that
            // step's cast effect is played at the grabbee's transform.
            int skillStepCode = grabStepTemplate.step + 1;

            grabStepTemplate = grabSkillTemplate.getStepTemplate(skillStepCode);

            cooldownTime.set(grabSkillTemplate, 0);

            _fx.playCastEffect(grabSkillTemplate, grabStepTemplate, grabbee.cachedTransform);

            activeSkillCasted(grabSkillTemplate, 10);

            // The grabbee's position is read after kill, and the AOE hit detection is centred
            // there.
            _character.kill(grabbee);

            // 마무리 스킬은 히트 디덱션 간격때문에 데미지 들어가는게 불규칙할 수 있으니 한번에 처리한다.
            Vector3 grabbeePosition = grabbee.cachedTransform.position;

            aoeHitDetect(grabbeePosition, grabSkillTemplate, grabStepTemplate);

            // Every path through this method returns true.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void castTransformGrabbeeSkill (SkillTemplate grabSkillTemplate, SkillStepTemplate grabStepTemplate, float throwSpeed)
        {
            // Picks one of three steps past the current one by throw speed. For example, 0.5 gives
            // step+1, 1.5 gives step+2, and 2.0 or more gives step+3.
            int skillStepCode = grabStepTemplate.step;

            if (throwSpeed < 1f)
            {
                skillStepCode += 1;
            }
            else if (throwSpeed < 2f)
            {
                skillStepCode += 2;
            }
            else
            {
                skillStepCode += 3;
            }

            // Only _currentStepTemplate is updated here. No effect, sound or cooldown is
            // triggered.
            grabStepTemplate = grabSkillTemplate.getStepTemplate(skillStepCode);

            _currentStepTemplate = grabStepTemplate;
        }

        // ------------------------------------------------------------------------
        // counterattack
        //
        // caller:  EntityState.applyCounterattack
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void counterattack (BaseEntity target)
        {
            // Nothing happens unless canCounterattack allows it.
            if (canCounterattack())
            {
                bool isAttacked;

                // The current action is stopped before the target is stored and the character
                // turns, so the counterattack starts from a clean state.
                _character.stopAction();

                _counterattackTarget = target;
                _movement.lookAtNow(_counterattackTarget.cachedTransform.position);

                // The counterattack skill is started at combo step 0, with true passed for the
                // counterattack flag.
                isAttacked = doAttack(getCounterattackSkill(), 0, true);
                if(isAttacked)
                {
                    // The CP cost is 10% of max CP, truncated to an int. For example, max CP 250
                    // costs 25, while max CP 9 gives 0 and no CP is removed.
                    int cp = (int)((int)_character.avatarStats.maxCp * 0.1f);
                    if (cp > 0)
                    {
                        _character.decreaseCp(cp);
                    }
                    // CP is spent and the stop coroutine started only when doAttack reports that
                    // the attack happened.
                    StartCoroutine(stopCounterAttack(false));
                }
                
            }
            else
            {
                return;
            }
        }

        // ------------------------------------------------------------------------
        // explode (폭발. 캐릭터 자체에서 이펙트+AOE 데미지)
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void explode(Transform center, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate)
        {
            // Damage is centred on the given transform's position, and the caster hit effect is
            // played on that same transform.
            aoeHitDetect(center.position, skillTemplate, skillStepTemplate);
            _character.cachedCharacterFx.playCasterHitEffect(skillStepTemplate, center);
        }

        // ------------------------------------------------------------------------
        // dot (Damage over Time)
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void dot(SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate, Transform target, Vector3 targetPosition)
        {
            // The caster hit effect is played on this character itself, not on the target.
            _character.cachedCharacterFx.playCasterHitEffect(skillStepTemplate, _character.cachedTransform);

            if (skillStepTemplate.isAoeSkill())
            {
                // A non-zero dot_follow centres each AOE tick on the target's current position.
                // Otherwise the tick uses the fixed targetPosition passed in by the caller.
                bool dotFollow = (0 != skillStepTemplate.entry.dot_follow);
                Vector3 radiusCenterPosition = (dotFollow) ? target.position : targetPosition;
                aoeHitDetect(radiusCenterPosition, skillTemplate, skillStepTemplate);
            }
            else
            {
                // A non-AOE dot hits only the target's GameObject through single-target hit
                // detection.
                hitDetect(target.gameObject, skillTemplate, skillStepTemplate, true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void stopDot(DataCode.Value skillGroupCode)
        {
            // Dots are stopped by skill group code through the dot controller.
            _dotController.stopSkillDot(skillGroupCode);
        }

        // ------------------------------------------------------------------------
        // updateDash
        //
        // caller:  AnimationTimingNode callback
        //          EntityAnimation.updateStrikeDash
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateDash ()
        {
            // When checkDashTarget returns true the dash is left running and nothing else happens
            // on this update.
            if (checkDashTarget())
            {
                return;
            }

            if (null != _entityToDash)
            {
                // A combo dash tries a follow-up combo attack. Any other dash type tries to grab
                // the dash target as a BaseCharacter.
                if (_dashType == DashType.combo)
                {
                    if (comboAttackAfterDash())
                    {
                        return;
                    }
                }
                else
                {
                    _character.startGrab(_entityToDash as BaseCharacter);
                    return;
                }
            }

            // Reached when there is no dash target or the combo attack after the dash fails, and
            // the character's action is stopped.
            _character.stopAction();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void cancelDash()
        {
            // Clearing the dash target means a later updateDash falls through to stopAction,
            // unless checkDashTarget returns true first.
            _entityToDash = null;
        }

        // ------------------------------------------------------------------------
        // breakAtTargetFront
        //
        // caller: EntityState.applyDashState
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void breakAtTargetFront()
        {
            // Uses selectTargetBy with null, and the break coroutine starts only if a target is
            // found.
            BaseEntity target = selectTargetBy(null);
            
            if (null != target)
            {
                StartCoroutine(doBreakAtTargetFront(target));
            }
        }

        // ------------------------------------------------------------------------
        // stopDelaySkills
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void stopDelaySkills()
        {
            // Each pending delayed coroutine is stopped and its handle set to null, so the null
            // checks here and elsewhere can tell that nothing is queued. The AOE target effect is
            // removed only when the begin-effect coroutine was still pending.
            if (null != _delayAoeBeginEffectCoroutine)
            {
                StopCoroutine(_delayAoeBeginEffectCoroutine);
                _delayAoeBeginEffectCoroutine = null;
                _fx.stopAoeTargetEffect();
            }

            if (null != _delayAoeHitDetectCoroutine)
            {
                StopCoroutine(_delayAoeHitDetectCoroutine);
                _delayAoeHitDetectCoroutine = null;
            }

            if (null != _addedFireCoroutine)
            {
                StopCoroutine(_addedFireCoroutine);
                _addedFireCoroutine = null;
            }
        }

        // ------------------------------------------------------------------------
        // activatePassiveSkills
        // callers: PlayCharacterCreator.activateSoulEquipPassiveBuff()
        //          PlayCharacter.initialize()
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void activatePassiveSkills(bool byRevive = false)
        {
            // Buffs are applied only while a PlayManager exists. The activated flag is set in
            // every case, even when no buff was applied.
            if (MonoSingleton<PlayManager>.hasInstance())
            {
                activateCostumeBuffs();
                activatePassiveBuffs(byRevive);
                activateEquipBuffs();

                // Extra buffs are added only outside multiplayer play. Costume, passive and
                // equipment buffs are applied in both modes.
                if( false == MonoSingleton<PlayManager>.instance.isMultiPlaying)
                {
                    activateExtraBuffs();
                }
            }

            isPassiveSkillActivated = true;
        }


        // ------------------------------------------------------------------------
        // activatePassiveSkillsTo
        // callers: PlayCharacter.acceptCreateInfo
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void activatePassiveSkillsTo(BaseEntity entity)
        {
            if (MonoSingleton<PlayManager>.hasInstance())
            {
                // Applies this character's passive buffs to another entity, and only while a
                // PlayManager exists.
                activatePassiveBuffsTo(entity);
            }
        }

        // ------------------------------------------------------------------------
        // setGrabAoeRadiusRate
        // caller: GrabAoeSkill.applyGrabAoeOptionByPushDistance
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setGrabAoeRadiusRate(float rate)
        {
            // Stores the radius rate computed by the caller from the push distance.
            _grabAoeRadiusRate = rate;
        }

        // ------------------------------------------------------------------------
        // comboAttack
        //
        // caller:  EntityAnimation.updateAttack
        // ------------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool comboAttack()
        {
            // When comboing is not allowed, no combo starts and no reservation is made.
            if (false == canComboAttack())
            {
                return false;
            }

            // When the character is not attacking, the combo starts right away and doComboAttack's
            // result is returned.
            if (false == _character.currentState.isAttacking())
            {
                return doComboAttack();
            }

            // During an attack, the next combo is reserved only in WaitNextCombo, and only once.
            // Presses in any other combo state are dropped.
            if (false == _isNextComboReserved)
            {
                if (_comboState == ComboState.WaitNextCombo)
                {
                    _isNextComboReserved = true;
                }
            }

            // Returns true during an attack even when no reservation was made. For example, a
            // press in WaitStartCombo returns true but reserves nothing.
            return true;
        }
    }
}
