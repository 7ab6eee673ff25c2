/*
 * Handles animation-event callbacks raised while a skill plays, and holds the overridable hooks
 * for a character's skill component. The spell-end callback reads the shared current skill and
 * step templates, then routes hit detection by target type: a selected target, the caster, each
 * stored AOE position (delayed, DOT or immediate), or a gathered set of allies, party members,
 * summoner and summonees. The grab, target-selection, threat-marker and motion-end callbacks work
 * on the same shared fields. Most protected hooks are virtual with default results of null, zero,
 * false or an empty body. The interface overrides reset buffs, DOTs and skills, and manage the
 * no-skill coroutine.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Rs2 {
    public partial class CharacterSkill : EntitySkill, ITickable {
        #region Private Methods
        /// <summary>
        /// Runs when the spell animation ends and returns early with no current skill or for a grab
        /// skill; past that point _currentStepTemplate is used without a null check.
        /// </summary>
        void mevSpellEndCallback() {
            if (_currentSkillTemplate == null) return;
            if (_currentSkillTemplate.isGrabSkill()) return;

            // The camera shakes here only for steps whose shake condition is End.
            if (_currentStepTemplate.shakeCondition == CameraShakeCondition.Value.End) {
                _fx.shakeCamera(_currentStepTemplate, false);
            }

            SkillTargetType.Value skillTargetType = _currentStepTemplate.targetType;

            // The branch order matters: TargetOnly and CasterOnly return before the AOE check, so
            // a step of those types never reaches AOE handling. The base selectTargetBy returns
            // null, so no hit happens here unless a subclass overrides it.
            if (skillTargetType == SkillTargetType.Value.TargetOnly) {
                BaseEntity selectedTarget = selectTargetBy(_currentSkillTemplate);
                if (selectedTarget != null) {
                    hitDetect(selectedTarget.gameObject, _currentSkillTemplate, _currentStepTemplate, true);
                }
                return;
            }

            if (skillTargetType == SkillTargetType.Value.CasterOnly) {
                hitDetect(_character.gameObject, _currentSkillTemplate, _currentStepTemplate, true);
                return;
            }

            if (_currentStepTemplate.isAoeSkill()) {
                // A delayed AOE hands the int step code to a coroutine and keeps its handle in
                // _delayAoeHitDetectCoroutine; nothing else in this callback runs for it.
                if (EffectApplyType.isDelayedSkill(_currentStepTemplate.effectApplyType)) {
                    _delayAoeHitDetectCoroutine = StartCoroutine(delayAoeHitDetect((int)_currentStepTemplate.skillStepCode));
                    return;
                }

                if (SkillHitType.shouldShowTargetEffect(_currentStepTemplate.hitType)) {
                    _fx.stopAoeTargetEffect();
                }

                // One effect and one hit pass are made per stored position. For example, 3
                // positions give 3 effects and 3 aoeHitDetect calls, each with a radius rate of
                // 0f. An empty list does nothing.
                for (int i = 0; i < _aoePositions.Count; ++i) {
                    Vector3 hitPosition = _aoePositions[i];

                    Particle particle = _fx.playAoeEffect(_currentStepTemplate, hitPosition);
                    if (particle != null) {
                        // Only particles that are SkillParticle are started with the caster and
                        // templates; others play as returned.
                        SkillParticle skillParticle = particle as SkillParticle;
                        if (skillParticle != null) {
                            skillParticle.start(_character, _currentSkillTemplate, _currentStepTemplate);
                        }
                    }

                    // DOT steps start a ticking DOT at each position in place of immediate
                    // detection.
                    if (_currentStepTemplate.isDotSkill()) {
                        _dotController.startSkillDot(_currentSkillTemplate, _currentStepTemplate, _transform, hitPosition);
                    } else {
                        aoeHitDetect(hitPosition, _currentSkillTemplate, _currentStepTemplate, 0f);
                    }
                }
                return;
            }

            // The remaining target-gathering path runs only on the client that controls this
            // character.
            if (_character.shouldControl() == false) return;

            // _skillTargets is a HashSet reused across casts. It is cleared so earlier targets are
            // not hit again, and the set keeps an entity from being added twice.
            _skillTargets.Clear();

            // Ally types take only fillAllies. Enemy types skip this whole block, so for them only
            // the summonee step below can add targets.
            if (SkillTargetType.isToAlly(skillTargetType)) {
                _character.fillAllies(_skillTargets);
            } else if (SkillTargetType.isToEnemy(skillTargetType) == false) {
                if (SkillTargetType.shouldIncludeCaster(skillTargetType)) {
                    _skillTargets.Add((BaseEntity)_character);
                }
                if (SkillTargetType.shouldIncludePartyMembers(skillTargetType)) {
                    fillPartyMembers(_skillTargets);
                }

                if (_character.summoner != null) {
                    bool shouldAddSummoner = true;
                    // A dummy player summoner is never added as a target, but its summonees can
                    // still be gathered below.
                    if (_character.summoner.isPlayer) {
                        Player player = _character.summoner as Player;
                        if (player.isDummy) {
                            shouldAddSummoner = false;
                        }
                    }
                    if (shouldAddSummoner && SkillTargetType.shouldIncludeSummoner(skillTargetType)) {
                        if (_skillTargets.Contains(_character.summoner) == false) {
                            _skillTargets.Add(_character.summoner);
                        }
                    }
                    // A player with a summoner gathers the summoner's summonees; a player without
                    // one gathers its own.
                    if (_character.isPlayer && SkillTargetType.shouldIncludeSupporter(skillTargetType)) {
                        _character.summoner.fillSummonees(_skillTargets);
                    }
                } else if (_character.isPlayer && SkillTargetType.shouldIncludeSupporter(skillTargetType)) {
                    _character.fillSummonees(_skillTargets);
                }
            }

            // Summonee inclusion applies whatever branch ran above.
            if (SkillTargetType.shouldIncludeSummonee(skillTargetType)) {
                _character.fillSummonees(_skillTargets);
            }

            if (_skillTargets.Count > 0) {
                foreach (BaseEntity target in _skillTargets) {
                    // Null entries and destroyed game objects are skipped.
                    if (target != null && target.gameObject != null) {
                        hitDetect(target.gameObject, _currentSkillTemplate, _currentStepTemplate, true);
                    }
                }
            }
        }

        void mevSkillByGrabCallback() {
            if (_currentSkillTemplate == null) return;
            // Forwards the current templates to skillByGrab only while a skill is in progress.
            skillByGrab(_currentSkillTemplate, _currentStepTemplate);
        }

        void mevSelectTargetCallback() {
            if (_character.shouldControl()) {
                if (_currentSkillTemplate != null) {
                    // Only the controlling client picks a target. The previous target is passed as
                    // the one to exclude, though the base implementation ignores it. The character
                    // turns to face the target immediately, and the sync request is sent even when
                    // the result is null.
                    _currentRangedSkillTarget = queryRandomAttacktableTarget(_currentSkillTemplate, _currentRangedSkillTarget);
                    if (_currentRangedSkillTarget != null) {
                        // When character is not stop, the character will determine next direction at this callback.
                        _character.cachedCharacterMovement.lookAtNow(_currentRangedSkillTarget.cachedTransform.position);
                    }

                    if (_character.shouldSynchronize()) {
                        // Network broadcast
                        _character.cachedCharacterNetwork.reqSyncSkillTarget(_currentRangedSkillTarget);
                    }
                }
            }
        }

        void mevThreatMarkerCallback(string args) {
            ThreatMarkerInfo markerInfo = new ThreatMarkerInfo(args);

            // The offset is in the caster's local frame. For example, a caster facing world +Z
            // with offsetX 1 and offsetZ 2 gets position + (1, 0, 2).
            Vector3 position = _transform.position + (_transform.right * markerInfo.offsetX) + (_transform.forward * markerInfo.offsetZ);
            _character.cachedCharacterFx.playThreatMarker(markerInfo.effectName, position, markerInfo.duration, markerInfo.scale);
        }

        void mevCreateMotionEnd() {
            // Turns the character controller back on when the creation motion finishes.
            _characterController.enabled = true;
        }
        #endregion // Private Methods

        #region Public Methods
        /// <summary>
        /// 캐릭터가 사망할 때 캐릭터 객체에 통지합니다.
        /// </summary>
        public virtual void died(BaseEntity attacker) {
            // Die-triggered buffs act with the attacker before any AOE target marker is stopped.
            buffController.act(BuffActType.Value.Die, attacker);
            _fx.stopAoeTargetEffect();
        }

        /// <summary>
        /// 캐릭터가 부활했을 때 캐릭터 객체에 통지합니다.
        /// </summary>
        public virtual void revived() {
            // Passives are reactivated with byRevive true before active skills are enabled again.
            activatePassiveSkills(true);
            enableActiveSkill();
        }

        /// <summary>
        /// 잡기 스킬을 가져옵니다.
        /// </summary>
        public virtual SkillTemplate getGrabSkill() {
            return null;
        }
        #endregion // Public Methods

        #region Protected Methods
        /// <summary>
        /// 모든 패시브 스킬에 대한 버프를 활성화합니다. (자신이 피격자인 경우만 처리함)
        /// </summary>
        /// <param name="byRevive">부활에 의한 호출 여부</param>
        protected virtual void activatePassiveBuffs(bool byRevive) {
            // Returns quietly when the buff controller, passive list or character is missing.
            if (buffController == null) return;

            if (passiveSkills == null) return;

            if (_character == null) return;

            PassiveSkillTemplate skillTemplate;
            int count = passiveSkills.Count;
            for (int i = 0; i < count; ++i) {
                skillTemplate = passiveSkills[i];

                // Only passives whose target type includes the caster are applied to self, with
                // _character as the source.
                if (SkillTargetType.shouldIncludeCaster(skillTemplate.targetType) == false) continue;

                buffController.applyPassiveSkillBuffFrom(_character, skillTemplate);
            }
        }

        /// <summary>
        /// 특정 개체에 모든 패시브 스킬에 대한 버프를 활성화합니다. (자신이 피격자인 경우만 처리함)
        /// </summary>
        /// <param name="entity">버프를 적용할 개체</param>
        protected virtual void activatePassiveBuffsTo(BaseEntity entity) {
            if (entity == null) return;

            // Buffs go into the entity's own buff controller, and only for passives that target
            // drones when the entity is a drone. Unlike activatePassiveBuffs, passiveSkills must
            // be non-null here.
            BuffController entityBuffController = entity.cachedSkill.buffController;
            int count = passiveSkills.Count;
            for (int i = 0; i < count; ++i) {
                PassiveSkillTemplate passiveSkillTemplate = passiveSkills[i];

                if (SkillTargetType.shouldIncludeDrone(passiveSkillTemplate.targetType) == false) continue;
                if (entity.isDrone == false) continue;

                entityBuffController.applyPassiveSkillBuffFrom(_character, passiveSkillTemplate);
            }
        }

        protected virtual bool beforeAttack(SkillTemplate skillTemplate, bool canDash, bool canCastWithoutTarget) {
            // By default every attack is allowed to proceed.
            return true;
        }

        /// <summary>
        /// 캐릭터가 피격된 경우 캐릭터 객체에 통지합니다.
        /// </summary>
        protected virtual void attacked(BaseEntity entityHittee, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate, EffectResult effectResult) {
            if (skillTemplate.isMeleeSkill()) {
                // Melee skills briefly stiffen the caster's animation using the step's delay and
                // speed.
                _animation.stiffen(skillStepTemplate.casterStiffenDelay, skillStepTemplate.casterStiffenSpeed);
            }

            takeCpBySkill(skillTemplate);

            // A drone whose summoner is the local player feeds the combo counter, so a drone here
            // is expected to have a summoner.
            if (_character.isDrone && _character.summoner.isLocalPlayer()) {
                ComboCounter.instance.increase();
            }
        }

        protected virtual void activeSkillCasted(SkillTemplate skillTemplate, int skillNumber, bool shouldIgnoreCooldown = false, int fixedCooldownTime = 0) {
            // The cooldown is recorded unless ignored; fixedCooldownTime is passed through even at
            // its default of 0.
            if(shouldIgnoreCooldown == false) {
                cooldownTime.set(skillTemplate, fixedCooldownTime);
            }
        }

        /// <summary>
        /// 캐릭터가 잡기 발동할 때 캐릭터 객체에 통지합니다.
        /// </summary>
        protected virtual void skillByGrab(SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate) {
            // A non-AOE grab only signals the throw to the current state.
            if(skillStepTemplate.isAoeSkill() == false) {
                _character.currentState.sevGrabThrown();
                return;
            }

            // The AOE path needs a grabbee and centres on its current position.
            Transform transformGrabbed = _character.grabbee.cachedTransform;
            Vector3 centerPosition = transformGrabbed.position;
            _fx.playCastEffect(skillTemplate, skillStepTemplate, transformGrabbed);

            if(skillStepTemplate.isDotSkill()) {
                _dotController.startSkillDot(skillTemplate, skillStepTemplate, _transform, centerPosition);
                // The DOT path signals the throw, but the immediate path below does not.
                _character.currentState.sevGrabThrown();
            } else {
                aoeHitDetect(centerPosition, skillTemplate, skillStepTemplate, _grabAoeRadiusRate);
                // After one use the radius rate goes back to 0, so a later grab starts from zero.
                _grabAoeRadiusRate = 0f;
            }
        }

        protected virtual void selectTarget(BaseEntity target) {

        }

        protected virtual void fillPartyMembers(HashSet<BaseEntity> entities) {

        }

        /// <summary>
        /// 주어진 개체가 파티원인지 여부를 반환합니다.
        /// </summary>
        protected virtual bool isPartyMember(BaseEntity entity) {
            return false;
        }

        protected virtual float getMaxDashDistance() {
            return 0f;
        }

        protected virtual float getDashSpeed() {
            return 0f;
        }

        protected virtual float getGrabMaxDashDistance() {
            return 0f;
        }

        protected virtual float getGrabDashSpeed() {
            return 0f;
        }

        protected virtual BaseEntity selectAttacktableTarget(SkillTemplate skillTemplate) {
            return selectTargetBy(skillTemplate);
        }

        /// <summary>
        /// The base version ignores the exclusion and returns whatever selectTargetBy gives.
        /// </summary>
        protected virtual BaseEntity queryRandomAttacktableTarget(SkillTemplate skillTemplate, BaseEntity except) {
            return selectTargetBy(skillTemplate);
        }

        /// <summary>
        /// 캐릭터가 적을 선택합니다.
        /// </summary>
        protected virtual BaseEntity selectTargetBy(SkillTemplate skillTemplate = null) {
            return null;
        }

        protected virtual List<BaseEntity> getAoeTargets(float radius, SkillTargetType.Value targetType) {
            return null;
        }

        protected virtual SkillTemplate getSmoothComboSkill(int comboIndex) {
            return null;
        }

        protected virtual SkillTemplate getCounterattackSkill() {
            return null;
        }

        protected virtual SkillTemplate getTransformSkill() {
            return null;
        }
        #endregion // Protected Methods

        #region Interface Implementation
        /// <summary>
        /// Called when this object become to schedule ticker.
        /// </summary>
        public override void initialize() {
            // The flag is cleared before the PlayManager check, so it is reset even when the rest
            // is skipped.
            isPassiveSkillActivated = false;
            if (MonoSingleton<PlayManager>.hasInstance() == false) return;

            if (buffController != null) buffController.reset();
            if (_dotController != null) {
                _dotController.reset();
            }
            resetSkills();
        }

        /// <summary>
        /// Disables all active skills of mine. (or cease to do that called multi times within duration.)
        /// </summary>
        public override void disableActiveSkill(float duration) {
            // Dead characters are ignored.
            if (_character.isDead()) {
                return;
            }
            // Stopping the earlier coroutine makes a repeat call restart the duration instead of
            // stacking it.
            if (_noSkillCoroutine != null) {
                StopCoroutine(_noSkillCoroutine);
            }
            _noSkillCoroutine = StartCoroutine(skillProgress(null, duration));
        }

        /// <summary>
        /// Changes its state of mine.
        /// </summary>
        public override void skillFinished() {
            base.skillFinished();
            // The previous template is kept only while a multi-step skill is current, so
            // single-step or absent skills clear it.
            if(_currentSkillTemplate == null || _currentSkillTemplate.entry.skill_step_count <= 1) {
                _prevSkillTemplate = null;
            }
        }

        public override bool isCastingActiveSkill(DataCode.Value skillGroupCode) {
            // True only while a skill is being cast and its group code matches.
            return (currentSkillTemplate != null) && (currentSkillTemplate.skillGroupCode == skillGroupCode);
        }
        #endregion // Interface Implementation
    }
}
