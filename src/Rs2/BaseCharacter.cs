/*
 * Runs a game character as a Unity component: it caches the movement, equipment, animation, skill,
 * network and effects components and drives them from a state machine that it ticks each frame.
 * Awake caches those components and disables most of them, and initialize turns them back on and
 * creates the state machine the first time or resets it after that. Incoming skill effects enter
 * through applyEffectResult, which lowers HP through decreaseHp. A killing hit goes on through
 * diedByAttack and died into the doDieLater coroutine, which waits for any skill cast or grab to
 * finish before firing the die trigger. Grab links live in grabber and grabbee, and enableCollider
 * saves the previous layer in _lastLayer so it can restore it later. Stats come from avatarStats,
 * which subclasses supply through setAvatarStats, and almost every stat query reads them with no
 * null check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Lanroto.Fsm;
using UnityEngine;
using UnityEngine.AI;

namespace Rs2
{
    /// <summary>
    /// Abstract base for all characters. Derived types supply avatarStats and may override the
    /// virtual hooks, which return empty defaults here.
    /// </summary>
    public abstract class BaseCharacter : BaseEntity, ILiveable, IUncontrollable, ISuperAmorable
    {
        public Transform head;
        public Transform mouse;
        public Transform spine1;
        /// <summary>
        /// When true, Awake and initialize leave movement, equipment and animation alone, and no
        /// state machine is created. The skill component is still turned on and initialized.
        /// </summary>
        public bool isDummy;

        /// <summary>
        /// Assigned only through setAvatarStats, which also registers this character as the stats'
        /// super armor callback. OnDestroy detaches the callback and clears the reference.
        /// </summary>
        public AvatarStats avatarStats { get; private set; }

        /// <summary>
        /// Created on the first non-dummy initialize and reset on each later one. It stays null for
        /// dummies.
        /// </summary>
        public CharacterFsm fsm { get; private set; }

        /// <summary>
        /// Null when there is no state machine or when its current state is not a CharacterState.
        /// Most callers in this class dereference it directly.
        /// </summary>
        public CharacterState currentState
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (fsm != null) ? fsm.currentState as CharacterState : null; }
        }

        public CharacterController cachedCharacterController { get; private set; }

        public CharacterFx cachedCharacterFx { get; private set; }

        public CharacterEquipment cachedCharacterEquipment { get; private set; }

        public CharacterSkill cachedCharacterSkill { get; private set; }

        public CharacterMovement cachedCharacterMovement { get; private set; }

        public CharacterAnimation cachedCharacterAnimation { get; private set; }

        public CharacterNetwork cachedCharacterNetwork { get; private set; }

        public HeadMessage headMessage { get; private set; }

        /// <summary>
        /// Maps each state code to a state instance. It is filled once by initializeCharacterStates
        /// and read by transitState.
        /// </summary>
        Dictionary<CharacterState.Code, CharacterState> _characterStates = null;

        /// <summary>
        /// The character that holds this one. startTaken sets it, and stopTaken and initialize
        /// clear it.
        /// </summary>
        public BaseCharacter grabber { get; private set; }

        /// <summary>
        /// The character this one holds. startGrab(BaseCharacter) sets it, and stopGrab and
        /// initialize clear it.
        /// </summary>
        public BaseCharacter grabbee { get; private set; }

        public bool isGrabReserved { get; private set; }

        public bool isDespawning { get; private set; }

        /// <summary>
        /// Created on first use by activateGrabWeapon. initialize and stopTaken deactivate it.
        /// </summary>
        WeaponItem _grabWeaponItem;
        /// <summary>
        /// Particle from showGroundMark. hideGroundMark releases it and clears the reference, and
        /// despawned calls hideGroundMark.
        /// </summary>
        Particle _groundMark;
        /// <summary>
        /// Manual invincibility flag. It is the last check in isInvincible and is toggled by
        /// setInvincible and doWaitInvincibility.
        /// </summary>
        bool _invincible;
        /// <summary>
        /// Layer saved by enableCollider(false) so enableCollider(true) can restore it. A value of
        /// 0 means nothing is saved, so the restore is skipped. initialize sets it back to 0.
        /// </summary>
        int _lastLayer;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected BaseCharacter()
        {
        }

        /// <summary>
        /// Caches sibling and child components once per object. Movement, equipment, animation and
        /// skill are switched off so they do not run before initialize configures them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Awake()
        {
            base.Awake();

            cachedCharacterController = GetComponent<CharacterController>();

            cachedCharacterMovement = GetComponent<CharacterMovement>();

            cachedCharacterEquipment = GetComponent<CharacterEquipment>();

            cachedCharacterAnimation = GetComponent<CharacterAnimation>();

            cachedCharacterNetwork = GetComponent<CharacterNetwork>();

            headMessage = GetComponentInChildren<HeadMessage>();

            // Prefers the skinned mesh and falls back to a plain MeshRenderer. costumeWorn can
            // later replace this renderer.
            cachedRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
            if (cachedRenderer == null)
            {
                cachedRenderer = GetComponentInChildren<MeshRenderer>();
            }

            if (isDummy == false)
            {
                if (cachedCharacterMovement != null)
                {
                    cachedCharacterMovement.enabled = false;
                }

                if (cachedCharacterEquipment != null)
                {
                    cachedCharacterEquipment.enabled = false;
                }

                if (cachedCharacterAnimation != null)
                {
                    cachedCharacterAnimation.enabled = false;
                }
            }

            // The effects and skill components come from the base class as general types and are
            // downcast here. If the object is not the expected character type, the cast gives
            // null.
            if (cachedFx != null)
            {
                cachedCharacterFx = cachedFx as CharacterFx;
            }

            if (cachedSkill != null)
            {
                cachedCharacterSkill = cachedSkill as CharacterSkill;
                // The skill component is disabled for dummies as well, and initialize turns it
                // back on unconditionally.
                cachedCharacterSkill.enabled = false;
            }
        }

        /// <summary>
        /// Clears buffs with shouldUnapply false before the base disable runs, so buff state does
        /// not carry into a pooled reuse.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnDisable()
        {
            resetBuff(false);

            base.OnDisable();
        }

        /// <summary>
        /// Detaches the super armor callback so the stats object stops calling back into this
        /// component once it is destroyed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnDestroy()
        {
            if (avatarStats == null)
            {
                return;
            }
            avatarStats.setSuperArmorCallback(null);
            avatarStats = null;
        }

        /// <summary>
        /// Unity overloads == so that a destroyed component compares equal to null, which makes
        /// calls on destroyed characters return false. The result says whether the state machine
        /// accepted the trigger.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool trigger(CharacterTriggerId triggerId)
        {
            if (this == null)
            {
                return false;
            }
            var isTransitted = fsm.trigger((int) triggerId);
            return isTransitted;
        }

        /// <summary>
        /// Default hooks for subclasses. This one returns no costume.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual CostumeItem getCostume()
        {
            return null;
        }

        /// <summary>
        /// Default: no equipment list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual List<EquipmentItem> getEquipments()
        {
            return null;
        }

        /// <summary>
        /// Default: no extra buffs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual List<BuffTemplate> getExtraBuffs()
        {
            return null;
        }

        /// <summary>
        /// Default bonus rate of 0 for maximum HP.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual float getFinalMaxHpRate()
        {
            return 0f;
        }

        /// <summary>
        /// Default weapon scale of 1, which leaves weapons unscaled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual float getWeaponScale(EquipPart.Value equipPart)
        {
            return 1f;
        }

        /// <summary>
        /// Called after each HP change made in this class: in increaseHp, decreaseHp and
        /// refillPoints.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void hpChanged()
        {
        }

        /// <summary>
        /// Called after each CP change made in increaseCp, decreaseCp and refillPoints.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void cpChanged()
        {
        }

        /// <summary>
        /// Asked by applyEffectResult before a stiffen animation. It defers to the current state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool canStiffen()
        {
            return currentState.canStiffen();
        }

        /// <summary>
        /// Asked by applyEffectResult before the hit shake. It defers to the current state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool canShakeByHit()
        {
            return currentState.canShakeByHit();
        }

        /// <summary>
        /// Prepares the character for a new life, and it may be called again on reuse. The steps
        /// run in this order: the base entity, component enabling, the state machine, then the
        /// skill, equipment and network initializers. Finally all grab state and the saved layer
        /// are cleared.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void initialize(EntityType.Value entityType, BaseEntity summoner)
        {
            base.initialize(entityType, summoner);

            if (isDummy == false)
            {
                if (cachedCharacterMovement != null)
                {
                    cachedCharacterMovement.enabled = true;
                }

                if (cachedCharacterEquipment != null)
                {
                    cachedCharacterEquipment.enabled = true;
                }

                if (cachedCharacterAnimation != null)
                {
                    cachedCharacterAnimation.enabled = true;
                }

                // The transition handler is subscribed only when the machine is created, so
                // repeated initialize calls never add it twice.
                if (fsm == null)
                {
                    fsm = CharacterFsm.create(this);
                    fsm.eventTransitted += stateTransitted;
                }
                else
                {
                    fsm.reset();
                }
            }

            // Skill initialization runs for dummies too, because only the block above checks
            // isDummy.
            if (cachedCharacterSkill != null)
            {
                cachedCharacterSkill.enabled = true;
                cachedCharacterSkill.initialize();
            }

            if (cachedCharacterEquipment != null)
            {
                cachedCharacterEquipment.initialize();
            }

            if (cachedCharacterNetwork != null)
            {
                cachedCharacterNetwork.initialize();
            }

            grabber = null;
            grabbee = null;
            isGrabReserved = false;

            // A grab weapon left active from a previous life is turned off, but it is not
            // destroyed.
            if (_grabWeaponItem != null)
            {
                _grabWeaponItem.activate(false, false);
            }

            if (blobShadow != null)
            {
                blobShadow.show(true);
            }

            // Drops any layer saved before despawn, so a later enableCollider(true) cannot restore
            // a stale layer.
            _lastLayer = 0;
        }

        /// <summary>
        /// Heals only a live character that has a state and stats. The floating text and hpChanged
        /// run only when avatarStats.increaseHp reports a change.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void increaseHp(int hp, BaseEntity healer)
        {
            var characterState = currentState;
            if (characterState == null)
            {
                return;
            }

            if (characterState.isDead())
            {
                return;
            }

            if (avatarStats == null)
            {
                return;
            }

            if (avatarStats.increaseHp(hp))
            {
                hpChanged();
                headMessage.hpChanged(hp, false, false, false, null);
            }
        }

        /// <summary>
        /// Applies damage and returns true only when this call kills the character. Immortal
        /// characters skip the actual HP loss, but they still show the damage number and report it
        /// to PlayManager.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool decreaseHp(int hp, BaseEntity attacker, bool isBlocked, bool isBlow, bool isCritical,
            bool shouldIgnoreInvincible, string messagePrefixTxtId, ElementType type = ElementType.neutral,
            ElementBonus bonus = ElementBonus.none)
        {
            if (headMessage == null)
            {
                return false;
            }

            // A character that has already died cannot be damaged again, so a death is processed
            // once.
            if (avatarStats.isDied())
            {
                return false;
            }

            if (shouldIgnoreInvincible == false)
            {
                if (isInvincible())
                {
                    return false;
                }
            }

            // The HP rate is taken before the damage so the overkill check below can compare
            // against the pre-hit value.
            var hpRate = getHpRate();

            if (isImmortal == false)
            {
                // In multiplayer, a character this client does not control is flagged as remote
                // when its HP is lowered.
                var isControlledRemotely = false;
                if (MonoSingleton<PlayManager>.instance.isMultiPlaying)
                {
                    if (shouldControl() == false)
                    {
                        isControlledRemotely = true;
                    }
                }

                avatarStats.decreaseHp(hp, isControlledRemotely);
            }

            hpChanged();

            headMessage.hpChanged(-hp, isBlocked, isBlow, isCritical, messagePrefixTxtId, type, bonus);

            MonoSingleton<PlayManager>.instance.characterDamaged(this, hp);

            // A non-lethal hit ends here with false.
            if (avatarStats.isDied() == false)
            {
                return false;
            }

            // The overkill counter counts kills of characters that were at half HP or more before
            // the hit. For example, with maxHp 1000 and currentHp 600 the rate is 0.6, so a
            // 700-damage kill by the local player counts.
            if (hpRate >= 0.5f)
            {
                if (attacker != null)
                {
                    if (attacker.isLocalPlayer())
                    {
                        OverkillCounter.instance.increase();
                    }
                }
            }

            // The death is sent to peers before the local death sequence starts.
            if (shouldSynchronize())
            {
                cachedCharacterNetwork.reqSyncCharacterDeath(attacker);
            }

            diedByAttack(attacker);

            return true;
        }

        /// <summary>
        /// Non-positive amounts and dead characters are ignored. Floating text appears only for
        /// gains that came from items and actually changed CP.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void increaseCp(int cp, BaseEntity healer, bool isByItem = false)
        {
            if (cp <= 0)
            {
                return;
            }

            if (avatarStats.isDied())
            {
                return;
            }

            if (avatarStats.increaseCp(cp))
            {
                cpChanged();

                if (isByItem)
                {
                    headMessage.cpChanged(cp);
                }
            }
        }

        /// <summary>
        /// Non-positive amounts and dead characters are ignored. Unlike increaseCp, cpChanged runs
        /// without checking whether stats reported a change.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void decreaseCp(int cp)
        {
            if (cp <= 0)
            {
                return;
            }

            if (avatarStats.isDied())
            {
                return;
            }

            avatarStats.decreaseCp(cp);
            cpChanged();
        }

        /// <summary>
        /// After the base class moves the renderers to the temporary layer, looping effects and
        /// equipment effects are re-layered to match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void setTemporaryLayers(int layer)
        {
            base.setTemporaryLayers(layer);

            cachedCharacterFx.changeLayersLoopEffects();
            cachedCharacterEquipment.syncEffectLayerCharacter();
        }

        /// <summary>
        /// Mirrors setTemporaryLayers: once the original layers are back, the effects are re-synced
        /// to them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void restoreLayers()
        {
            base.restoreLayers();

            cachedCharacterFx.changeLayersLoopEffects();
            cachedCharacterEquipment.syncEffectLayerCharacter();
        }

        /// <summary>
        /// Death wins over the state. Otherwise the current state decides.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool canMove()
        {
            if (isDead())
            {
                return false;
            }

            return currentState.canMove();
        }

        /// <summary>
        /// Same rule as canMove, applied to rotation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool canRotate()
        {
            if (isDead())
            {
                return false;
            }

            return currentState.canRotate();
        }

        /// <summary>
        /// False when there is no network component or when that component declines to synchronize.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool shouldSynchronize()
        {
            if (cachedCharacterNetwork == null)
            {
                return false;
            }

            if (cachedCharacterNetwork.shouldSynchronize() == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// While the network is connected, only the host decides. Offline, the base rule applies.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool shouldDecide()
        {
            if (cachedCharacterNetwork != null)
            {
                if (cachedCharacterNetwork.isConnected)
                {
                    return cachedCharacterNetwork.isHost;
                }
            }
            return base.shouldDecide();
        }

        /// <summary>
        /// Transform sync is suppressed while the character is being knocked down.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool shouldSyncTransform()
        {
            if (currentState.isKnockingDown())
            {
                return false;
            }

            return base.shouldSyncTransform();
        }

        /// <summary>
        /// Reports the network component's authority flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool isNetworkEntity()
        {
            return cachedCharacterNetwork.hasAuthority;
        }

        /// <summary>
        /// Dead by either the base entity's rule or the stats.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool isDead()
        {
            if (base.isDead())
            {
                return true;
            }

            return avatarStats.isDied();
        }

        /// <summary>
        /// True only once the state machine has also reached the dead state. Between a lethal hit
        /// and the die trigger in doDieLater, isDead is true but isCorpse is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool isCorpse()
        {
            return isDead() && currentState.isDead();
        }

        /// <summary>
        /// A hittable character is alive, not invincible and not being held by a grabber.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool isHittable()
        {
            if (isDead())
            {
                return false;
            }

            if (isInvincible())
            {
                return false;
            }

            if (currentState.isTaken())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checked in this order: death (never invincible), stat-applied invincibility, state-based
        /// invincibility (invincible skill, counterattack, transforming, standing by), players and
        /// supporters once play has finished, and finally the manual flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool isInvincible()
        {
            if (isDead())
            {
                return false;
            }

            if (avatarStats.invincibleApplyCount > 0)
            {
                return true;
            }

            if (currentState.isCastingInvincibleSkill())
            {
                return true;
            }

            if (currentState.isCounterattacking())
            {
                return true;
            }

            if (currentState.isTransforming())
            {
                return true;
            }

            if (currentState.isStandingBy())
            {
                return true;
            }

            if (isPlayer || isSupporter)
            {
                if (MonoSingleton<PlayManager>.hasInstance())
                {
                    if (MonoSingleton<PlayManager>.instance.isFinished)
                    {
                        return true;
                    }
                }
            }

            return _invincible;
        }

        /// <summary>
        /// Super armor comes only from the stats' apply count, and a dead character never has it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool isSuperArmor()
        {
            if (isDead())
            {
                return false;
            }

            if (avatarStats.superArmorApplyCount > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Scales the controller radius by the x scale only. For example, radius 0.5 at scale 2
        /// gives 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override float getRadius()
        {
            return cachedCharacterController.radius * cachedTransform.localScale.x;
        }

        /// <summary>
        /// Uses the equipment's effect anchor for the body part when one exists, and otherwise the
        /// base position.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Vector3 getSummonPosition(EntityPart.Value entityPart)
        {
            Transform location = cachedCharacterEquipment.getEffectTransform(entityPart);
            if (location != null)
            {
                return location.position;
            }
            return base.getSummonPosition(entityPart);
        }

        /// <summary>
        /// The state machine updates before the components, so they tick after any transition made
        /// this frame.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void tick()
        {
            base.tick();

            if (fsm != null)
            {
                fsm.update();
            }

            cachedCharacterMovement.tick();

            cachedCharacterAnimation.tick();

            cachedCharacterSkill.tick();

            cachedCharacterNetwork.tick();
        }

        /// <summary>
        /// A mask of -1 sets every bit, so with no NavMeshAgent the search allows all navmesh
        /// areas.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Vector3 navigatablePosition(Vector3 position, float maxDistance = 5f)
        {
            NavMeshAgent navMeshAgent = cachedCharacterMovement.navMeshAgent;
            var agentType = ((!(navMeshAgent != null)) ? -1 : navMeshAgent.areaMask);
            return Position.navigatablePosition(position, maxDistance, agentType);
        }

        /// <summary>
        /// Each body-part weapon present is initialized with no item, given the skill component,
        /// and moved onto this character's layer. The spawn trigger fires only from the
        /// initializing state, so a repeated spawned call does not re-enter spawn.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void spawned()
        {
            base.spawned();

            if (cachedCharacterEquipment.shoveWeaponItem != null)
            {
                cachedCharacterEquipment.shoveWeaponItem.initialize(null, cachedCharacterSkill, true);
                cachedCharacterEquipment.shoveWeaponItem.setLayer(this);
            }

            if (cachedCharacterEquipment.tailWeaponItem != null)
            {
                cachedCharacterEquipment.tailWeaponItem.initialize(null, cachedCharacterSkill, true);
                cachedCharacterEquipment.tailWeaponItem.setLayer(this);
            }

            if (cachedCharacterEquipment.headWeaponItem != null)
            {
                cachedCharacterEquipment.headWeaponItem.initialize(null, cachedCharacterSkill, true);
                cachedCharacterEquipment.headWeaponItem.setLayer(this);
            }

            if (cachedCharacterEquipment.leftFootWeaponItem != null)
            {
                cachedCharacterEquipment.leftFootWeaponItem.initialize(null, cachedCharacterSkill, true);
                cachedCharacterEquipment.leftFootWeaponItem.setLayer(this);
            }

            if (cachedCharacterEquipment.rightFootWeaponItem != null)
            {
                cachedCharacterEquipment.rightFootWeaponItem.initialize(null, cachedCharacterSkill, true);
                cachedCharacterEquipment.rightFootWeaponItem.setLayer(this);
            }

            if (headMessage != null)
            {
                headMessage.show();
            }

            isDespawning = false;

            if (currentState.isInitializing())
            {
                trigger(CharacterTriggerId.spawn);
            }
        }

        /// <summary>
        /// The network component is told first and damage-over-time is reset before the base
        /// despawn runs. Afterwards the ground mark and head message are hidden.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void despawned()
        {
            cachedCharacterNetwork.despawned();

            if (cachedCharacterSkill.dotController != null)
            {
                cachedCharacterSkill.dotController.reset();
            }

            base.despawned();

            hideGroundMark();

            if (headMessage != null)
            {
                headMessage.hide();
            }

            isDespawning = true;
        }

        /// <summary>
        /// Passive skills are applied to each drone as it spawns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void droneSpawned(BaseEntity drone)
        {
            base.droneSpawned(drone);
            cachedCharacterSkill.activatePassiveSkillsTo(drone);
        }

        /// <summary>
        /// The character counts as spawned only after its passive skills have been activated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool isSpawned()
        {
            if (cachedCharacterSkill.isPassiveSkillActivated == false)
            {
                return false;
            }

            return base.isSpawned();
        }

        /// <summary>
        /// Grab warnings appear only outside multiplayer and only when a head message exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void showGrabAlaram(bool on)
        {
            if (MonoSingleton<PlayManager>.hasInstance() == false)
            {
                return;
            }

            if (MonoSingleton<PlayManager>.instance.isMultiPlaying)
            {
                return;
            }

            if (headMessage == null)
            {
                return;
            }
            headMessage.showGrabAlaram(on);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void dodged()
        {
            headMessage.dodged();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void countered()
        {
            if (headMessage != null)
            {
                headMessage.countered();
            }
        }

        /// <summary>
        /// Runs only on the client that synchronizes this character's state and transform. Damage
        /// is applied first, and each damage part may kill the character and end processing. Then
        /// comes at most one reaction from parry or skill disable, at most one from knock back,
        /// knock down or pause, and finally push back and hurt.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void applyEffectResult(BaseEntity attacker, EffectResult effectResult,
            SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate, string messagePrefixTxtId)
        {
            if (shouldSynchronizeStateAndTransform() == false)
            {
                return;
            }

            base.applyEffectResult(attacker, effectResult, skillTemplate, skillStepTemplate, messagePrefixTxtId);

            // The flags stay false for effects that carry no damage, so the hurt call below never
            // sees stale values.
            var shouldBlocked = false;
            var shouldBlow = false;
            var shouldCritical = false;
            var shouldParried = false;
            if (effectResult.isDamaged())
            {
                shouldBlocked = effectResult.isBlocked();
                shouldBlow = effectResult.isBlow();
                shouldCritical = effectResult.isCritical();
                shouldParried = effectResult.has(EffectResultState.Parried);

                // The subclass hook runs before HP is lowered.
                damaged(attacker, effectResult, skillTemplate, skillStepTemplate);

                // Physical and magic damage are applied as separate hits, and only the magic hit
                // carries the element. If either one kills, the method returns at once, so a
                // corpse gets no further reactions.
                if (effectResult.hasPhysicalDamage(0))
                {
                    if (decreaseHp(effectResult.physicalDamage, attacker, shouldBlocked, shouldBlow, shouldCritical,
                        effectResult.shouldIgnoreInvincible, messagePrefixTxtId))
                    {
                        return;
                    }
                }

                if (effectResult.hasMagicDamage(0))
                {
                    if (decreaseHp(effectResult.magicDamage, attacker, shouldBlocked, shouldBlow, shouldCritical,
                        effectResult.shouldIgnoreInvincible, messagePrefixTxtId, effectResult.elementType,
                        effectResult.elementBonus))
                    {
                        return;
                    }
                }

                // The hit flash plays only when someone other than the local player is struck by
                // the local player or by something the local player summoned.
                if (isLocalPlayer() == false)
                {
                    if (attacker.isLocalPlayer() ||
                        (attacker.summoner != null && attacker.summoner.isLocalPlayer()))
                    {
                        cachedCharacterFx.playHitFlashEffect(shouldCritical);
                    }
                }

                // Stiffen and shake need a step template and happen only while the target is not
                // casting. The shake size is half the character's radius.
                if (currentState.isCastingSkill() == false && skillStepTemplate != null)
                {
                    if (canStiffen())
                    {
                        cachedCharacterAnimation.stiffen(skillStepTemplate.casteeStiffenDelay,
                            skillStepTemplate.casteeStiffenSpeed);
                    }

                    if (canShakeByHit())
                    {
                        cachedCharacterFx.shake(getRadius() * 0.5f, 0.05f);
                    }
                }
            }

            Transform sourceTransf = attacker.cachedTransform;

            // A parry takes precedence over a skill disable from the same result.
            if (shouldParried)
            {
                parried(attacker);
            }
            else if (effectResult.has(EffectResultState.SkillDisabled))
            {
                skillDisabled(effectResult.duration);
            }

            // Knock back, knock down and pause each end processing, and they are checked in that
            // order, so at most one of them applies.
            if (effectResult.has(EffectResultState.KnockedBack))
            {
                knockedBack(sourceTransf, effectResult.knockForce);
                return;
            }

            if (effectResult.has(EffectResultState.KnockedDown))
            {
                knockedDown(sourceTransf.position, effectResult.knockDownHeight, effectResult.knockForce);
                return;
            }

            if (effectResult.has(EffectResultState.Paused))
            {
                pause(effectResult.duration, effectResult.pauseType);
                return;
            }

            if (effectResult.isDamaged() == false)
            {
                return;
            }

            if (skillStepTemplate == null)
            {
                return;
            }

            // The stats decide from the step's hit motion rate whether a hit reaction plays.
            // Without one, neither push back nor hurt happens.
            if (avatarStats.shouldPlayHitMotion(skillStepTemplate.entry.hit_motion_rate) == false)
            {
                return;
            }

            if (skillStepTemplate.shouldPushBack())
            {
                pushBack(sourceTransf, effectResult.getMaxDamage());
            }

            hurt(shouldCritical);
        }

        /// <summary>
        /// Subclass hook, called from applyEffectResult before any HP is removed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void damaged(BaseEntity attacker, EffectResult effectResult, SkillTemplate skillTemplate,
            SkillStepTemplate skillStepTemplate)
        {
        }

        /// <summary>
        /// Starts the death sequence. The coroutine runs on GameManager rather than on this
        /// character, so disabling this object does not stop it. Buffs are reset with unapply and
        /// drones are despawned before the coroutine's first step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void died(BaseEntity attacker, Action callback)
        {
            cachedCharacterSkill.died(attacker);

            resetBuff();

            if (hasDrones)
            {
                despawnDrones();
            }

            MonoSingleton<GameManager>.instance.StartCoroutine(doDieLater(attacker, callback));

            if (blobShadow != null)
            {
                blobShadow.show(false);
            }
        }

        /// <summary>
        /// Does nothing without a skill component or a buff controller. OnDisable passes false and
        /// died uses the default true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void resetBuff(bool shouldUnapply = true)
        {
            if (cachedCharacterSkill == null)
            {
                return;
            }

            var buffController = cachedCharacterSkill.buffController;
            if (buffController == null)
            {
                return;
            }

            buffController.reset(shouldUnapply);
        }

        /// <summary>
        /// Undoes the death side effects: head message, skills, navmesh agent, shadow and looping
        /// effects. PlayManager is told last.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void revived(float hpRate)
        {
            if (headMessage != null)
            {
                headMessage.revived();
            }

            cachedCharacterSkill.revived();

            cachedCharacterMovement.enableNavMeshAgent(true);

            if (blobShadow != null)
            {
                blobShadow.show(true);
            }

            cachedCharacterFx.setLoopEffets();

            MonoSingleton<PlayManager>.instance.characterRevived(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void summonerRevived()
        {
        }

        /// <summary>
        /// Returns false when the current state refuses to be hurt. Otherwise it plays the wound
        /// sound and the movement hurt reaction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool hurt(bool isCritical)
        {
            if (currentState.canHurt() == false)
            {
                return false;
            }

            cachedCharacterFx.playWoundSound(isCritical);
            cachedCharacterMovement.hurt();

            return true;
        }

        /// <summary>
        /// The parry effect plays on the blocking weapon chosen by getBlockWeapon, and then the
        /// skill component counterattacks the attacker.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void parried(BaseEntity attacker)
        {
            cachedCharacterFx.playParryEffect(getBlockWeapon(), true);
            cachedCharacterSkill.counterattack(attacker);
        }

        /// <summary>
        /// If the target lies ahead of the attacker (the dot product with the unnormalized offset
        /// is above 0.2), it flies along the attacker's facing. Otherwise it flies straight away
        /// from the attacker. For example, with the attacker at the origin facing +z, a target at
        /// (0,0,1) goes +z and one at (1,0,0) goes +x.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool knockedBack(Transform source, float force)
        {
            if (currentState.canKnockBack() == false)
            {
                return false;
            }

            var forward = source.forward;
            var beatenPos = cachedTransform.position - source.position;
            var pass = Vector3.Dot(forward, beatenPos) > 0.2f;
            var direction = pass ? forward : beatenPos.normalized;

            // When both positions coincide, the normalized offset is zero, so the character is
            // pushed backward from its own facing.
            if (direction.sqrMagnitude <= 0f)
            {
                direction = -cachedTransform.forward;
            }

            cachedCharacterMovement.knockBack(direction, force);

            return true;
        }

        /// <summary>
        /// The direction points away from the source with the vertical part removed. A source
        /// directly above or below leaves a zero vector and falls back to the character's backward
        /// direction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool knockedDown(Vector3 source, float height, float force)
        {
            if (currentState.canKnockDown() == false)
            {
                return false;
            }

            var delta = cachedTransform.position - source;
            var direction = delta.normalized;
            direction.y = 0f;

            if (direction.sqrMagnitude <= 0f)
            {
                direction = -cachedTransform.forward;
            }

            cachedCharacterMovement.knockDown(direction, height, force);

            return true;
        }

        /// <summary>
        /// Refused when the current state cannot pause. Otherwise the head message shows the pause
        /// type and movement holds for the given duration.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool pause(float duration, PauseType pauseType)
        {
            if (currentState.canPause() == false)
            {
                return false;
            }

            if (headMessage != null)
            {
                headMessage.paused(pauseType);
            }

            cachedCharacterMovement.pause(duration, pauseType);

            return true;
        }

        /// <summary>
        /// Always returns true. It has no state check, unlike the other reactions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool skillDisabled(float duration)
        {
            if (headMessage != null)
            {
                headMessage.skillDisabled();
            }

            cachedSkill.disableActiveSkill(duration);

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void recoil()
        {
            cachedCharacterMovement.recoil();
        }

        /// <summary>
        /// Cinema entities never report that they can be grabbed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void takenEnabled()
        {
            if (isCinemaEntity)
            {
                return;
            }

            if (MonoSingleton<PlayManager>.hasInstance() == false)
            {
                return;
            }

            MonoSingleton<PlayManager>.instance.grabEnabled(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void takenDisabled()
        {
            if (MonoSingleton<PlayManager>.hasInstance() == false)
            {
                return;
            }

            MonoSingleton<PlayManager>.instance.grabDisabled(this);
        }

        /// <summary>
        /// Turns to face the target immediately before the grab trigger, so the grab starts facing
        /// it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void startGrab(BaseCharacter grabbee)
        {
            this.grabbee = grabbee;

            cachedCharacterMovement.lookAtNow(grabbee.cachedTransform.position);

            trigger(CharacterTriggerId.grab);
        }

        /// <summary>
        /// Fires the grab trigger without changing grabbee.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void startGrab()
        {
            trigger(CharacterTriggerId.grab);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void stopGrab()
        {
            grabbee = null;
        }

        /// <summary>
        /// The grab weapon rides on the held character, but its owner is set to the grabber.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void activateGrabWeapon()
        {
            if (_grabWeaponItem == null)
            {
                addGrabWeapon();
            }
            _grabWeaponItem.setWeaponOwner(grabber);
            _grabWeaponItem.activate(true, true);
        }

        /// <summary>
        /// The collider is switched off after the taken trigger. Because enableCollider(false) also
        /// disables the navmesh agent, the holder can move the held character freely.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void startTaken(BaseCharacter grabber)
        {
            this.grabber = grabber;

            cachedCharacterMovement.lookAtNow(grabber.cachedTransform.position);

            trigger(CharacterTriggerId.taken);

            enableCollider(false);
        }

        /// <summary>
        /// The collider is restored while grabber is still set, so enableCollider restores the
        /// layer but leaves the navmesh agent disabled. The grabber's drop skill is cast before the
        /// reference is cleared, because that call reads grabber.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void stopTaken(SkillTemplate grabSkillTemplate, SkillStepTemplate grabStepTemplate)
        {
            if (_grabWeaponItem != null)
            {
                _grabWeaponItem.activate(false, false);
            }

            enableCollider(true);

            grabber.cachedCharacterSkill.castDropSkill(this, grabSkillTemplate, grabStepTemplate);

            grabber = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void reserveGrab(bool on)
        {
            isGrabReserved = on;
        }

        /// <summary>
        /// The direction uses the same rule as knockedBack but with a looser 0.1 threshold. The
        /// distance grows with damage: with radius 0.5 and 2000 damage, the distance is 0.5 × (0.6
        /// + 2 × 0.1) = 0.4.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void pushBack(Transform source, int damage)
        {
            if (currentState.canPushBack() == false)
            {
                return;
            }

            var forward = source.forward;
            var beatenPos = cachedTransform.position - source.position;
            var pass = Vector3.Dot(forward, beatenPos) > 0.1f;
            var pushedDirection = pass ? forward : beatenPos.normalized;

            if (pushedDirection.sqrMagnitude <= 0f)
            {
                pushedDirection = -cachedTransform.forward;
            }

            var pushDistance = cachedCharacterController.radius * (0.6f + damage / 1000f * 0.1f);
            cachedCharacterMovement.pushBack(pushedDirection, pushDistance);
        }

        /// <summary>
        /// Pulls the character toward the puller until they are the given space apart. For example,
        /// with both radii 0.5 and space 1 the spacing is 2, so at distance 5 the goal is 3 units
        /// closer. A gap of 0.1 or less plays a hurt reaction and returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool beDragged(BaseEntity puller, float speed, float space)
        {
            if (puller == null)
            {
                return false;
            }

            if (currentState.canBeDragged() == false)
            {
                return false;
            }

            // The current action is stopped before the drag, even when the drag then turns out to
            // be too short to happen.
            stopAction();

            var spacing = puller.getRadius() + getRadius() + space;
            var forward = puller.cachedTransform.position - cachedTransform.position;
            var gap = forward.magnitude - spacing;
            if (gap <= 0.1f)
            {
                cachedCharacterMovement.hurt();

                return false;
            }

            forward.Normalize();
            var goal = cachedTransform.position + forward * gap;
            cachedCharacterMovement.beDraggedTo(forward, goal, speed, space);

            return true;
        }

        /// <summary>
        /// Adds PlayManager's ally set for this character to the caller's set without clearing the
        /// set first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void fillAllies(HashSet<BaseEntity> entities)
        {
            var alliesIncludingMe = MonoSingleton<PlayManager>.instance.getAllyEntities(this);
            entities.UnionWith(alliesIncludingMe);
        }

        /// <summary>
        /// Forwards buff events to the HUD. Only the removal path checks that the HUD exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void buffAdded(Buff buff)
        {
            MonoSingleton<HudController>.instance.buffAdded(this, buff);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void buffRemoved(Buff buff)
        {
            if (MonoSingleton<HudController>.hasInstance())
            {
                MonoSingleton<HudController>.instance.buffRemoved(this, buff);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void buffOverapped(Buff buff)
        {
            MonoSingleton<HudController>.instance.buffOverapped(this, buff);
        }

        /// <summary>
        /// Toggles between the super armor outline and the normal outline.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void superArmorSet(bool on)
        {
            if (on)
            {
                cachedCharacterFx.setSuperArmorOutline();
            }
            else
            {
                cachedCharacterFx.restoreNormalOutline();
            }
        }

        /// <summary>
        /// The network component's loopback follows the entity's.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void setLoopback(bool on)
        {
            base.setLoopback(on);

            cachedCharacterNetwork.setLoopback(on);
        }

        /// <summary>
        /// The network component is updated and, only when authority is gained, every drone
        /// controller too. Unless the character is standing by, its action is stopped once any
        /// active skill animation ends, provided it is still alive. Character summonees get the
        /// same call recursively.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void aiReplaced(bool hasAuthority)
        {
            base.aiReplaced(hasAuthority);

            cachedCharacterNetwork.aiReplaced(hasAuthority);

            if (hasDrones)
            {
                if (hasAuthority)
                {
                    foreach (DroneController controller in droneControllers.Values)
                    {
                        controller.aiReplaced();
                    }
                }
            }

            if (currentState.isStandingBy() == false)
            {
                StartCoroutine(waitToCastActiveSkill(() =>
                {
                    if (isDead() == false)
                    {
                        stopAction();
                    }
                }));
            }

            if (summonees != null)
            {
                var count = summonees.Count;
                for (var i = 0; i < count; i++)
                {
                    var entity = summonees[i];
                    if (entity != null)
                    {
                        if (entity.isCharacter)
                        {
                            entity.aiReplaced(hasAuthority);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Passes host migration to the network component and then to every character summonee.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void hostMigrated()
        {
            base.hostMigrated();

            cachedCharacterNetwork.hostMigrated();

            if (summonees != null)
            {
                var count = summonees.Count;
                for (var i = 0; i < count; i++)
                {
                    var entity = summonees[i];
                    if (entity != null)
                    {
                        if (entity.isCharacter)
                        {
                            var character = entity as BaseCharacter;
                            character.hostMigrated();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only for characters the network component marks as bots.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool isAiControlling()
        {
            if (cachedCharacterNetwork.isBot)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the code lookup once. It needs the state machine, so it must run after
        /// initialize. When several states share a code, the first one found is kept. The capacity
        /// guess is half the machine's representation count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void initializeCharacterStates()
        {
            if (_characterStates != null)
            {
                return;
            }

            _characterStates = new Dictionary<CharacterState.Code, CharacterState>(fsm.stateRepresentationCount / 2,
                new CharacterStateCodeComparer());
            foreach (var pair in fsm.stateRepresentations)
            {
                CharacterState state = pair.Key as CharacterState;
                if (_characterStates.ContainsKey(state.getCode()))
                {
                    continue;
                }

                _characterStates.Add(state.getCode(), state);
            }
        }

        /// <summary>
        /// Does nothing when the target code is already current or has no state in the lookup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void transitState(CharacterState.Code stateCode)
        {
            if (stateCode == currentState.getCode())
            {
                return;
            }

            CharacterState toState;
            if (_characterStates.TryGetValue(stateCode, out toState))
            {
                fsm.transitState(toState);
            }
        }

        /// <summary>
        /// A running state on a character this client does not control is left alone. Every other
        /// state gets the stop trigger.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void stopAction()
        {
            if (currentState.isRunning())
            {
                if (shouldControl() == false)
                {
                    return;
                }
            }
            trigger(CharacterTriggerId.stop);
        }

        /// <summary>
        /// Teleports to the previous waypoint position, moved 1.2 units toward the current waypoint
        /// if there is one and snapped to the navmesh within 5 units. The rotation is kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void escape()
        {
            WayPoint nextWaypoint = MonoSingleton<WayPointManager>.instance.currentWaypoint;

            stopAction();

            var space = 5f;
            var endPosition = cachedCharacterMovement.getPreviousWaypointPosition();

            if (nextWaypoint != null)
            {
                var direction = nextWaypoint.transform.position - endPosition;
                var moveSpace = direction.normalized;
                endPosition += moveSpace * 1.2f;
            }

            endPosition = navigatablePosition(endPosition, space);

            cachedCharacterMovement.teleportTo(endPosition, cachedTransform.rotation);
        }

        /// <summary>
        /// The timer runs on PlayManager. If calls overlap, the first one to expire clears the flag
        /// even while a later one is still waiting.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void startInvincibility(float duration)
        {
            MonoSingleton<PlayManager>.instance.StartCoroutine(doWaitInvincibility(duration));
        }

        /// <summary>
        /// Disabling saves the current layer and moves the object to the target layer. Enabling
        /// restores the saved layer. Each direction is skipped when already done: an object on the
        /// target layer is not saved again, and nothing is restored while _lastLayer is 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void enableCollider(bool on, bool isPierceOnly = false)
        {
            var targetLayer = isPierceOnly ? 25 : 31;

            if (on)
            {
                if (_lastLayer == 0)
                {
                    return;
                }
            }
            else
            {
                if (base.gameObject.layer == targetLayer)
                {
                    return;
                }
            }

            if (cachedCharacterMovement != null)
            {
                var navMeshAgent = cachedCharacterMovement.navMeshAgent;
                if (navMeshAgent != null)
                {
                    // The navmesh agent is always disabled with the collider, but it is re-enabled
                    // only when no grabber is holding this character.
                    if (on == false || grabber == null)
                    {
                        navMeshAgent.enabled = on;
                    }
                }
            }

            if (on)
            {
                base.gameObject.layer = _lastLayer;
            }
            else
            {
                _lastLayer = base.gameObject.layer;

                base.gameObject.layer = targetLayer;
            }
        }

        /// <summary>
        /// From the initializing state only the revived hooks run. Otherwise the revive trigger
        /// fires and points are refilled at hpRate, and then the collider and animation are
        /// restored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void revive(float hpRate)
        {
            if (currentState.isInitializing() == false)
            {
                trigger(CharacterTriggerId.revive);

                refillPoints(hpRate);
                enableCollider(true);

                cachedCharacterAnimation.revive();
            }

            revived(hpRate);
        }

        /// <summary>
        /// The amounts to refill are taken before the refill so the floating text can show them.
        /// For example, with maxHp 1000 and currentHp 300 the text shows 700.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void refillPoints(float hpRate = 1f, bool shouldShowHeadMessage = false)
        {
            var maxHp = (int) avatarStats.maxHp;
            var maxCp = (int) avatarStats.maxCp;
            var hpToRefill = (int) avatarStats.maxHp - (int) avatarStats.currentHp;
            var cpToRefill = (int) avatarStats.maxCp - (int) avatarStats.currentCp;

            avatarStats.refillPoints(maxHp, maxCp, hpRate);
            hpChanged();
            cpChanged();

            if (shouldShowHeadMessage)
            {
                if (headMessage != null)
                {
                    if (hpToRefill > 0)
                    {
                        headMessage.hpChanged(hpToRefill, false, false, false, null);
                    }

                    if (cpToRefill > 0)
                    {
                        headMessage.cpChanged(cpToRefill);
                    }
                }
            }
        }

        /// <summary>
        /// Deals current HP plus one with no attacker and ignores invincibility, so immortality
        /// aside, the hit is lethal. For example, 250 HP takes 251 damage. A disconnection despawns
        /// the network component first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void suicide(bool byDisconnection = false)
        {
            if (avatarStats == null)
            {
                return;
            }

            if (byDisconnection)
            {
                cachedCharacterNetwork.despawned();
            }

            var effectedHp = (int) avatarStats.currentHp + 1;
            var shouldIgnoreInvincible = true;

            decreaseHp(effectedHp, null, false, false, false, shouldIgnoreInvincible, string.Empty);
        }

        /// <summary>
        /// Builds a lethal effect: current HP plus one for characters, 1 for other entities, and
        /// invincibility is ignored. A held target is skipped by default. When synchronizing, the
        /// effect goes over the network with the current skill and step, and without both nothing
        /// happens. Otherwise it is applied locally.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void kill(BaseEntity hitee, bool shouldExceptTakenCharacter = true)
        {
            var effectResult = new EffectResult();
            var hp = 1;
            if (hitee.isCharacter)
            {
                var hiteeCharacter = hitee as BaseCharacter;
                if (shouldExceptTakenCharacter)
                {
                    if (hiteeCharacter.currentState.isTaken())
                    {
                        return;
                    }
                }

                hp = (int) hiteeCharacter.avatarStats.currentHp + 1;
            }

            effectResult.shouldIgnoreInvincible = true;
            effectResult.physicalDamage = hp;

            if (shouldSynchronize())
            {
                SkillTemplate skillTemplate = cachedCharacterSkill.currentSkillTemplate;
                SkillStepTemplate skillStepTemplate = cachedCharacterSkill.currentSkillStepTemplate;
                if (skillTemplate == null)
                {
                    return;
                }

                if (skillStepTemplate == null)
                {
                    return;
                }

                cachedCharacterNetwork.reqSyncSkillEffectResult(effectResult, hitee, skillTemplate, skillStepTemplate);
                return;
            }

            hitee.applyEffectResult(this, effectResult, null, null, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setInvincible(bool value)
        {
            _invincible = value;
        }

        /// <summary>
        /// Only the controlling client moves summonees. Each live, movable summonee farther than
        /// 3.5 units on the XZ plane (12.25 squared) is sent to this character's position plus its
        /// own offset, with the offset's y used as the z component. If any such summonee is in
        /// combat, the whole pass stops there.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void callSummonees()
        {
            if (summonees == null)
            {
                return;
            }
            if (summonees.Count <= 0)
            {
                return;
            }
            if (shouldControl() == false)
            {
                return;
            }

            var minSqrDistance = 12.25f;
            var followPosition = cachedTransform.position;
            var summoneeCount = summonees.Count;
            for (var i = 0; i < summoneeCount; i++)
            {
                var summonee = summonees[i];
                if (summonee == null)
                {
                    continue;
                }
                if (summonee.isDead())
                {
                    continue;
                }

                if (!summonee.hasMovement())
                {
                    continue;
                }

                var sqrDistance = Vector.getSqrDistanceXZ(cachedTransform, summonee.cachedTransform);
                if (sqrDistance < minSqrDistance)
                {
                    continue;
                }

                var npc = summonee as Npc;
                if (npc.cachedNpcAI.currentState.isCombating())
                {
                    return;
                }

                var destination = followPosition;
                var keepOffsetToSummoner = summonee.keepOffsetToSummoner;
                destination.x += keepOffsetToSummoner.x;
                destination.z += keepOffsetToSummoner.y;
                npc.cachedNpcMovement.moveAgentTo(destination);
            }
        }

        /// <summary>
        /// Shows the ground mark with the ally particle. hideAllyMark removes it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void showAllyMark()
        {
            showGroundMark("fx_id_user");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void hideAllyMark()
        {
            hideGroundMark();
        }

        /// <summary>
        /// If the state machine is already dead, HP and CP are only zeroed. Otherwise the die sound
        /// plays and the stats are zeroed if needed before the death sequence starts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void diedByAttack(BaseEntity attacker)
        {
            if (currentState.isDead())
            {
                avatarStats.setCurrentHpCp(0, 0);
                return;
            }

            cachedCharacterFx.playDieSound();

            if (avatarStats.isDied() == false)
            {
                avatarStats.setCurrentHpCp(0, 0);
            }

            died(attacker, null);
        }

        /// <summary>
        /// Replaces the renderer cached in Awake with the costume's renderer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void costumeWorn(SkinnedMeshRenderer renderer)
        {
            cachedRenderer = renderer;
        }

        /// <summary>
        /// Uses this character's stats and the target's state. The raw amount plus magicAp × hpRate
        /// gives the delta, and a positive delta is further scaled by 1 + healRate. For example,
        /// 100 plus toInteger(200 × 0.5), then scaled by 1.2 if healRate is 0.2. Healing a full
        /// target gives 0, a heal scaled below zero gives 0, and damage to an invincible target
        /// gives 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getHpDelta(BaseCharacter target, int effectedHp)
        {
            if (effectedHp == 0)
            {
                return 0;
            }

            var hpDelta = effectedHp + Stats.toInteger((int) avatarStats.magicAp * (float) avatarStats.hpRate);

            if (hpDelta > 0)
            {
                if ((float) avatarStats.healRate != 0f)
                {
                    hpDelta = Stats.toInteger(hpDelta * (1f + (float) avatarStats.healRate));
                    if (hpDelta < 0)
                    {
                        return 0;
                    }
                }
            }

            if (hpDelta > 0)
            {
                if (target.isHpFull())
                {
                    return 0;
                }

                return hpDelta;
            }

            if (hpDelta < 0)
            {
                if (target.isInvincible())
                {
                    return 0;
                }
            }

            return hpDelta;
        }

        /// <summary>
        /// Both stats are truncated to int before the division. Because the division is in floating
        /// point, a zero maxHp gives infinity or NaN rather than an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public float getHpRate()
        {
            return (float) (int) avatarStats.currentHp / (float) (int) avatarStats.maxHp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isHpFull()
        {
            return (int) avatarStats.currentHp >= (int) avatarStats.maxHp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isCpFull()
        {
            return (int) avatarStats.currentCp >= (int) avatarStats.maxCp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool hasEnoughCp(int cpCost)
        {
            return (int) avatarStats.currentCp >= cpCost;
        }

        /// <summary>
        /// Always false here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isParrySucceeded()
        {
            return false;
        }

        /// <summary>
        /// Sets the manual flag, waits the given number of scaled seconds, then clears the flag.
        /// </summary>
        [DebuggerHidden]
        private IEnumerator doWaitInvincibility(float duration)
        {
            setInvincible(true);

            yield return new WaitForSeconds(duration);

            setInvincible(false);
        }

        /// <summary>
        /// PlayManager is told at once, then the coroutine waits one frame and quits if the
        /// character was destroyed. A cast is cancelled unless its template sets ignore_death, in
        /// which case the coroutine waits for the cast to end. It also waits out any grab. Only
        /// then do the die trigger, characterDied and the callback run.
        /// </summary>
        [DebuggerHidden]
        private IEnumerator doDieLater(BaseEntity attacker, Action callback)
        {
            MonoSingleton<PlayManager>.instance.characterJustDied(this);

            yield return null;

            if (this == null)
            {
                yield break;
            }

            cachedCharacterSkill.stopDelaySkills();

            if (currentState.isCastingSkill())
            {
                var shouldCancel = false;
                SkillTemplate skillTemplate = cachedCharacterSkill.currentSkillTemplate;
                if (skillTemplate != null)
                {
                    shouldCancel = skillTemplate.entry.ignore_death == 0;
                }

                if (shouldCancel)
                {
                    cachedCharacterSkill.cancelSkill();
                }
                else
                {
                    while (currentState.isCastingSkill())
                    {
                        yield return null;
                    }
                }
            }

            while (currentState.isGrabbing())
            {
                yield return null;
            }

            if (currentState.isDead() == false)
            {
                trigger(CharacterTriggerId.die);
            }

            MonoSingleton<PlayManager>.instance.characterDied(this);

            if (callback != null)
            {
                callback.Invoke();
            }
        }

        /// <summary>
        /// Polls once per frame until the animation stops casting an active skill, then runs the
        /// callback.
        /// </summary>
        [DebuggerHidden]
        private IEnumerator waitToCastActiveSkill(Action callback)
        {
            while (cachedCharacterAnimation.isCastingActiveSkill())
            {
                yield return null;
            }

            callback.Invoke();
        }

        /// <summary>
        /// True in the window where the stats are dead but the base entity is not and the state
        /// machine has not yet reached its dead state. Entities that cannot update stats never
        /// qualify.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isZombie()
        {
            if (canUpdateStats() == false)
            {
                return false;
            }

            if (base.isDead())
            {
                return false;
            }

            if (avatarStats.isDied() == false)
            {
                return false;
            }

            return !currentState.isDead();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void setAvatarStats(AvatarStats stats)
        {
            avatarStats = stats;
            avatarStats.setSuperArmorCallback(this);
        }

        /// <summary>
        /// The mark's diameter is 1.2 times the larger horizontal side of the collider bounds. For
        /// example, bounds of 1 by 0.8 give 1.2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void showGroundMark(string particleName)
        {
            var bound = cachedCollider.bounds;
            var size = bound.size;
            var diameter = Mathf.Max(size.x, size.z) * 1.2f;

            _groundMark = cachedFx.playEffectAt(particleName, cachedTransform, 0f, diameter, false);

            _groundMark.lifeTime = 0f;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void hideGroundMark()
        {
            if (_groundMark != null)
            {
                _groundMark.release();
                _groundMark = null;
            }
        }

        /// <summary>
        /// Builds the grab hit volume under the effect anchor as a disabled trigger sphere of
        /// radius 1.2. A kinematic rigidbody without gravity lets it raise trigger events without
        /// being moved by physics.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void addGrabWeapon()
        {
            var grabWeaponObject = new GameObject("E_GrabWeapon");

            var grabWeaponTransform = grabWeaponObject.transform;
            grabWeaponTransform.parent = effectPosition;
            grabWeaponTransform.localPosition = Vector.zero3;
            grabWeaponTransform.localRotation = Rotation.identity;

            var sphereCollider = grabWeaponObject.AddComponent<SphereCollider>();
            sphereCollider.radius = 1.2f;
            sphereCollider.isTrigger = true;
            sphereCollider.enabled = false;

            var rigidbody = grabWeaponObject.AddComponent<Rigidbody>();
            rigidbody.useGravity = false;
            rigidbody.isKinematic = true;

            _grabWeaponItem = grabWeaponObject.AddComponent<WeaponItem>();
        }

        /// <summary>
        /// A shield in the left hand is preferred. Next comes any right-hand weapon, then the
        /// left-hand item even if it is not a shield, which may be null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private WeaponItem getBlockWeapon()
        {
            if (cachedCharacterEquipment.leftHandWeaponItem != null)
            {
                if (cachedCharacterEquipment.leftHandWeaponItem.equipType == EquipType.Value.Shield)
                {
                    return cachedCharacterEquipment.leftHandWeaponItem;
                }
            }

            if (cachedCharacterEquipment.rightHandWeaponItem != null)
            {
                return cachedCharacterEquipment.rightHandWeaponItem;
            }

            return cachedCharacterEquipment.leftHandWeaponItem;
        }

        /// <summary>
        /// Subscribed in initialize. Each state transition asks the network to sync the character's
        /// state while synchronizing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void stateTransitted(int triggerId)
        {
            if (shouldSynchronize() == false)
            {
                return;
            }

            cachedCharacterNetwork.reqSyncCharacterState();
        }
    }
}
