/*
 * Applies the buffs that come from equipment prefixes, equipment options and the character's extra
 * buffs, and runs the attack side of the skill component: dash target checks, combo and
 * active-skill casts, and projectile firing. Both combo entry points go through doAttack, which
 * checks death, state and beforeAttack, then calls playAttack, may sync over the network, resets
 * cooldown and sets a start deadline. The methods share state on the instance, such as
 * _currentComboIndex, _comboState, _entityToDash and _currentRangedSkillTarget. fireProjectile
 * works out a spread of aim points and hands each one to doFireProjectile, which sets up a pooled
 * projectile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Rs2;
using UnityEngine;
using UniExtensions;

namespace Rs2 {

    public partial class CharacterSkill : EntitySkill, ITickable {

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void applyPrefixBuffs(ItemPrefixSlot prefixSlot) {
            // Null entries and entries with an invalid data code are skipped. Every other prefix
            // applies its buff, and _prefixTemplates is created only on first use, so it stays
            // null when no prefix has extra buffs.
            for(int i = 0, imax = prefixSlot.prefix.Length; i < imax; i++) {
                var prefix = prefixSlot.prefix[i];
                if(prefix == null || !DataCode.isValid(prefix.asDataCode)) {
                    continue;
                }

                var prefixTemplate = PrefixTable.instance.getTemplate(prefix.asDataCode);
                buffController.applyPrefixBuffFrom(_character, prefixTemplate, prefix.blessedType);
                if(prefixTemplate.exBuffs.Count <= 0) {
                    continue;
                }
                if(_prefixTemplates == null) {
                    _prefixTemplates = new List<PrefixTemplate>();
                }
                _prefixTemplates.Add(prefixTemplate);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void applyEquipOptionBuffs(EquipmentItem item) {
            // Each valid option code both applies its buff and is recorded through
            // addEquipOptionTemplate. Invalid codes are skipped.
            for(var i = 0; i < item.options.Length; i++) {
                var optionCode = item.options[i];
                if(DataCode.isValid(optionCode)) {
                    var equipOptionTemplate = EquipOptionTable.instance.getTemplate(optionCode);
                    buffController.applyEquipOptionBuffFrom(_character, equipOptionTemplate);
                    addEquipOptionTemplate(equipOptionTemplate);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void activateExtraBuffs() {
            var buffTemplates = _character.getExtraBuffs();
            // getExtraBuffs may return null, and then nothing is applied.
            if(buffTemplates != null) {
                buffController.applyExtraBuffs(buffTemplates);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool checkDashTarget() {
            // Returns true only when a target exists, the character is not taken, a combo target
            // is still alive, a running dash is under one second old, and the distance falls in
            // (_minDashDistance, maxDistance].
            if(_entityToDash == null) {
                return false;
            }
            if(_character.currentState.isTaken()) {
                return false;
            }
            // For combo dashes a dead target is also cleared, so later calls fail at the first
            // check.
            if(_dashType == DashType.combo && _entityToDash.isDead()) {
                _entityToDash = null;
                return false;
            }
            if(_character.currentState.isDashing()) {
                // A dash that has lasted one second or more since _dashStartTime is not continued.
                if(UnityEngine.Time.timeSinceLevelLoad - _dashStartTime >= 1.0f) {
                    return false;
                }
            }

            var distance = _entityToDash.cachedTransform.DistanceTo(_transform.position);
            // The distance is measured to the target's edge. A target 5 units away with radius 1
            // counts as 4.
            distance -= _entityToDash.getRadius();
            // Grab dashes use their own limit and every other dash type uses the normal one. With
            // min 1 and max 6, a distance of 4 passes and 0.5 fails.
            var maxDistance = _dashType != DashType.grab ? getMaxDashDistance() : getGrabMaxDashDistance();
            if(distance > maxDistance) {
                return false;
            }
            if(distance <= _minDashDistance) {
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool doComboAttack() {
            // A new combo starts only when no combo state is in progress.
            if(_comboState != ComboState.None) {
                return false;
            }

            bool canDash = false;
            int comboStep = getAndSetComboIndex();
            // Only the first step of a combo may dash towards the target.
            if(comboStep == 0) {
                canDash = true;
            }

            var skillTemplate = getSmoothComboSkill(comboStep);
            // doAttack takes a 1-based step, and playAttack turns it back into the 0-based
            // _currentComboIndex.
            var isAttackDone = doAttack(skillTemplate, comboStep + 1, false, canDash);
            if(isAttackDone) {
                transitComboState(ComboState.WaitStartCombo);
            } else {
                // On failure the attack is stopped, so the combo state is not left waiting.
                stopAttack();
            }
            return isAttackDone;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool comboAttackAfterDash() {
            // Restarts the combo at step 0 with dashing turned off. A missing template returns
            // false without calling stopAttack.
            _currentComboIndex = 0;
            var skillTemplate = getSmoothComboSkill(_currentComboIndex);
            if(skillTemplate == null) {
                return false;
            }
            var isAttackDone = doAttack(skillTemplate, _currentComboIndex + 1, false, false);
            if(!isAttackDone) {
                return false;
            }
            transitComboState(ComboState.WaitStartCombo);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool doAttack(SkillTemplate skillTemplate, int comboStep, bool isCounterattack, bool canDash = false) {
            if(_character.isDead()) {
                return false;
            }
            if(!_character.currentState.canAttack()) {
                return false;
            }
            if(!beforeAttack(skillTemplate, canDash, false)) {
                return false;
            }

            playAttack(skillTemplate, comboStep, isCounterattack);

            if(_character.shouldSynchronize()) {
                _character.cachedCharacterNetwork.reqSyncComboSkill(selectTargetBy(null), skillTemplate.skillCode, comboStep, isCounterattack);
            }

            // Counterattacks leave the skill's cooldown untouched.
            if(!isCounterattack) {
                cooldownTime.set(skillTemplate, 0);
            }

            _movement.stop();
            // Sets a deadline skillStartTimeout seconds from now for the attack to start.
            _attackStartExpiredAt = UnityEngine.Time.timeSinceLevelLoad + skillStartTimeout;

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool doCastActiveSkill(SkillTemplate skillTemplate, int skillNumber, bool shouldIgnoreCooldown, bool canCastWithoutTarget) {
            // Cinema entities skip the cooldown and beforeAttack checks, but the evasion check
            // below still applies to them.
            if(!_character.isCinemaEntity) {
                if(!canCastActiveSkill(skillTemplate, skillNumber, shouldIgnoreCooldown)) {
                    return false;
                }
                if(!beforeAttack(skillTemplate, false, canCastWithoutTarget)) {    // castActiveSkill
                    return false;
                }
            }
            if(_character.currentState.isEvading()) {
                return false;
            }

            playActiveSkill(skillTemplate, skillNumber);

            if(_character.shouldSynchronize()) {
                _character.cachedCharacterNetwork.reqSyncActiveSkill(selectTargetBy(null), skillTemplate.skillCode, skillNumber);
            }
            _movement.stop();
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setShootTarget(SkillTemplate skillTemplate, BaseEntity target = null) {
            // Only ranged skills whose projectile target type allows selection get a target.
            if(!skillTemplate.isRangedSkill()) {
                return;
            }
            ProjectileTargetType.Value targetType = skillTemplate.projectileTargetType;
            if(!ProjectileTargetType.canSelectTarget(targetType)) {
                return;
            }

            _currentRangedSkillTarget = target;
            // A target passed in wins. Otherwise Fix picks an attackable target, Random queries a
            // random one with null as the current target, and any other type leaves the field
            // null.
            if(_currentRangedSkillTarget == null) {
                if(targetType == ProjectileTargetType.Value.Fix) {
                    _currentRangedSkillTarget = selectAttacktableTarget(skillTemplate);
                } else if(targetType == ProjectileTargetType.Value.Random) {
                    _currentRangedSkillTarget = queryRandomAttacktableTarget(skillTemplate, _currentRangedSkillTarget);
                }
            }
            // The character turns to face the chosen target at once.
            if(_currentRangedSkillTarget != null) {
                _character.cachedCharacterMovement.lookAtNow(_currentRangedSkillTarget.cachedTransform.position);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void fireProjectile(SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate, Vector3 firePosition, Vector3 targetPosition) {
            var objectPool = ObjectPoolManager.getProjectilePool(skillStepTemplate.entry.projectile_name);
            // Without a pool for the projectile name, nothing is fired.
            if(objectPool == null) {
                return;
            }

            var projectileAngle = skillStepTemplate.projectileBaseAngle;
            // When the base angle is not positive, projectiles are spread evenly on both sides of
            // the aim line. Each point is targetPosition rotated about the Y axis around
            // firePosition.
            if(skillStepTemplate.projectileBaseAngle <= 0) {
                var count = skillStepTemplate.entry.projectile_count;

                var isOverTwo = (count % 2 == 0);
                // Despite its name, this flag is true for even counts. Count 4 with delta 10 fires
                // pairs at ±5 and ±15, and count 0 fires none.
                if(isOverTwo) {
                    projectileAngle = skillStepTemplate.projectileAngleDelta / 2;
                    for(var i = 0; i < count / 2; i++) {
                        var tempPosition = Rotation.rotatePointAroundPivot(targetPosition, firePosition, new Vector3(0, projectileAngle, 0));
                        var angle = projectileAngle;

                        doFireProjectile(objectPool, skillTemplate, skillStepTemplate, firePosition, tempPosition);

                        tempPosition = Rotation.rotatePointAroundPivot(targetPosition, firePosition, new Vector3(0, -angle, 0));
                        doFireProjectile(objectPool, skillTemplate, skillStepTemplate, firePosition, tempPosition);

                        projectileAngle += skillStepTemplate.projectileAngleDelta;
                    }
                } else {
                    // With an odd count, one projectile flies straight first and pairs follow at
                    // ±delta, ±2·delta. Count 3 with delta 10 gives 0, +10 and -10.
                    doFireProjectile(objectPool, skillTemplate, skillStepTemplate, firePosition, targetPosition);

                    projectileAngle = 0;
                    for(var i = 0; i < count / 2; i++) {
                        projectileAngle += skillStepTemplate.projectileAngleDelta;

                        var tempPosition = Rotation.rotatePointAroundPivot(targetPosition, firePosition, new Vector3(0, projectileAngle, 0));
                        var angle = projectileAngle;

                        doFireProjectile(objectPool, skillTemplate, skillStepTemplate, firePosition, tempPosition);

                        tempPosition = Rotation.rotatePointAroundPivot(targetPosition, firePosition, new Vector3(0, -angle, 0));
                        doFireProjectile(objectPool, skillTemplate, skillStepTemplate, firePosition, tempPosition);
                    }
                }

                return;
            } else {
                // With a positive base angle the projectiles fan to one side only. Base 20, delta
                // 10 and count 3 give 20, 30 and 40.
                for(var i = 0; i < skillStepTemplate.entry.projectile_count; i++) {
                    var tempPosition = Rotation.rotatePointAroundPivot(targetPosition, firePosition, new Vector3(0, projectileAngle, 0));

                    doFireProjectile(objectPool, skillTemplate, skillStepTemplate, firePosition, tempPosition);

                    projectileAngle += skillStepTemplate.projectileAngleDelta;
                }

                return;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void doFireProjectile(ObjectPool objectPool, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate, Vector3 firePosition, Vector3 targetPosition) {
            BaseEntity target = null;
            // If the pool gives back no projectile, this shot is dropped.
            var projectile = objectPool.acquire<Projectile>();
            if(projectile == null) {
                return;
            }

            projectile.owner = _character;
            // Registers this component as the projectile's callback.
            projectile.callback = this;
            projectile.skillTemplate = skillTemplate;
            projectile.skillStepTemplate = skillStepTemplate;
            projectile.startPosition = firePosition;
            projectile.endPosition = targetPosition;
            projectile.speed = skillStepTemplate.projectileSpeed;
            projectile.target = null;

            // Projectile types that are neither straight nor lob leave flyMode as it was on the
            // pooled object.
            if(SkillProjectileType.isStrait(skillStepTemplate.projectileType)) {
                projectile.flyMode = Projectile.FireMode.straight;
            } else if(SkillProjectileType.isLob(skillStepTemplate.projectileType)) {
                projectile.flyMode = Projectile.FireMode.lob;
            }

            projectile.followTarget = SkillProjectileType.shouldFollowTarget(skillStepTemplate.projectileType);
            // A homing projectile targets selectTargetBy's result. When that is null, target stays
            // null as set above.
            if(projectile.followTarget) {
                target = selectTargetBy(skillTemplate);
                if(target != null) {
                    projectile.target = target;
                }
            }

            projectile.shouldBounce = SkillProjectileType.shouldBounce(skillStepTemplate.projectileType);

            // A duration overrides timeToLast only when it is positive.
            if(skillStepTemplate.projectileDuration > 0) {
                projectile.timeToLast = skillStepTemplate.projectileDuration;
            }

            projectile.piercing = skillStepTemplate.isPiercingSkill();
            // The dot tick is nonzero only for the ProjectileDot hit type.
            projectile.dotTick = (skillStepTemplate.hitType != SkillHitType.Value.ProjectileDot ? 0.0f : skillStepTemplate.entry.dot_tick);
            projectile.start(Layers.getWeaponLayer(_character));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void playAttack(SkillTemplate skillTemplate, int comboStep, bool isCounterattack) {
            prepareSkill(skillTemplate);
            // comboStep is 1-based, so step 1 is stored as index 0.
            _currentComboIndex = comboStep - 1;
            consumeCpBySkill(skillTemplate);
            // Counterattacks fire their own trigger and play the counterattack animation. Normal
            // attacks only fire the attack trigger.
            if(isCounterattack) {
                _character.trigger(CharacterTriggerId.counterattack);
                _animation.counterattack();
            } else {
                _character.trigger(CharacterTriggerId.attack);
            }
        }
    }
}
