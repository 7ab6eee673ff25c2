/*
 * Runs a player character on top of BaseCharacter. Awake caches the player-specific movement,
 * skill and effect components. One of the initialize overloads then binds an Avatar's template,
 * stats, equipment and buffs. Depending on whether the instance is a dummy, the local player, a
 * lobby model or an in-play copy, it also builds the ability queue, radar, supporter and pet
 * formations and transform controller. Lifecycle overrides for spawn, damage, death, revive, aggro
 * and despawn forward each event to those helpers, the HUD and the main camera, and most input and
 * HUD work is limited to the local player. Two coroutines hold timed state: bonfire charging,
 * which fills over ten seconds and then requests a buff, and fighter-only weapon repositioning for
 * emotes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.UI;

namespace Rs2
{
    /// <summary>
    /// A Unity component for one player entity, bound to its Avatar through initialize before
    /// gameplay code uses avatar-dependent members.
    /// </summary>
    public class Player : BaseCharacter
    {
        //--------------------------//
        // Serialized Field         //
        //--------------------------//
        #region field serialized
        [SerializeField]
        private Transform fadeCameraTarget; 
        #endregion


        //--------------------------//
        // Private Field            //
        //--------------------------//
        #region field private
        private ObscuredInt _transformStockCount;
        /// <summary>
        /// Set by both initialize overloads and returned by isLocalPlayer(), which gates HUD,
        /// camera, radar and ability-queue work across this class.
        /// </summary>
        private bool _isMine;
        private Avatar _avatar;
        /// <summary>
        /// Backing field for the lazily looked-up movementSyncInSquare property.
        /// </summary>
        private PlayerMovementSyncInSquare _movementSyncInSquare;
        /// <summary>
        /// Taken from avatar.getEquipments() during initialize and returned unchanged by
        /// getEquipments.
        /// </summary>
        private List<EquipmentItem> _equipments;
        private List<BuffTemplate> _extraBuffs;
        /// <summary>
        /// Set true when chargeBonfire starts running and set false by the two stop methods; both
        /// start methods return early while it is true.
        /// </summary>
        private bool _isChargingBonfireNow;
        /// <summary>
        /// Seconds of bonfire charge, built up in 0.1 steps by chargeBonfire and reset to zero
        /// whenever charging starts or stops.
        /// </summary>
        private float _chargingBonfireTime;
        private Coroutine _chargeBonfireCoroutine;
        /// <summary>
        /// Held only while isFrontOfBonfire is true; extinguishBonfire invokes it at most once and
        /// then clears it.
        /// </summary>
        private Action _bonfireExtinguishedCallback;
        /// <summary>
        /// Handle to the pending emote repositioning coroutine, so a repeated emote, a revert or
        /// OnDestroy can stop it before it moves a weapon.
        /// </summary>
        private Coroutine _changeEquipmentPosForFighterCoroutine; 
        /// <summary>
        /// Parent the right-hand weapon had before it was moved onto rootBone;
        /// revertWeaponPositionFromEmotion reattaches the weapon here.
        /// </summary>
        private Transform _rightHandWeaponItemPosition;
        #endregion


        //--------------------------//
        // Public Field             //
        //--------------------------//
        #region field public
        public bool isInFishingArea;
        public bool isMoveToFishing;
        /// <summary>
        /// Cleared on every spawn at the end of spawned().
        /// </summary>
        public bool isCheckedInFishingArea; 
        #endregion


        //--------------------------//
        // Auto Property            //
        //--------------------------//
        #region property auto
        public override bool isStatic
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => false;
        }

        public Avatar avatar
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _avatar;
        }

        public PlayerTemplate playerTemplate
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public SupporterFormation supporterFormation
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public PetFormation petFormation
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public AbilityQueue abilityQueue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public PlayerRadar radar
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public int currentLevel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public PlayerMovement cachedPlayerMovement
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public PlayerSkill cachedPlayerSkill
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public PlayerFx cachedPlayerFx
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public FishingFxContoroller cachedFishingFXCtrl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public TransformController transformController
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// Reads through transformController, which Awake adds only to non-dummy players.
        /// </summary>
        public bool isTransformed
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => transformController.isActivated;
        }

        public bool isTransformDeactivating
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => transformController.isDeactivating;
        }

        /// <summary>
        /// Exposes the remaining transform uses as a plain int through ObscuredInt's implicit
        /// conversion; the value is set to 1 by setTransformStockCount and lowered by
        /// transformActivated.
        /// </summary>
        public int transformStockCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => _transformStockCount;
        }

        /// <summary>
        /// When non-null at deactivation, transformDeactivated removes this buff through the buff
        /// controller.
        /// </summary>
        public BuffTemplate activatedBuffAfterTransform
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set;
        }

        /// <summary>
        /// Fetches the component on first read and caches it, so later reads skip GetComponent
        /// while the cached reference is non-null.
        /// </summary>
        public PlayerMovementSyncInSquare movementSyncInSquare
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_movementSyncInSquare == null)
                {
                    _movementSyncInSquare = GetComponent<PlayerMovementSyncInSquare>();
                }

                return _movementSyncInSquare;
            }
        }

        /// <summary>
        /// Reads through _avatar, which only the Avatar overload of initialize sets.
        /// </summary>
        public bool isCostumeHide => _avatar.isCostumeHide;

        /// <summary>
        /// Set true by setCostume whenever the avatar has a non-zero costume group and set false
        /// when the group is zero. It reflects the last setCostume call, not the live avatar state
        /// that wornCostumeNow reads.
        /// </summary>
        public bool wornCostumeBefore
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// A costume group of 0 means no costume is equipped.
        /// </summary>
        public bool wornCostumeNow => _avatar.currentCostumeGroup != 0;

        public bool isRespawnedWhenSitState
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// The only writer of isRespawnedWhenSitState.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void respawnWhenSitState(bool isRespawned)
        {
            isRespawnedWhenSitState = isRespawned;
        }

        public bool isFrontOfBonfire
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public byte bonfireSlot
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// Stores the slot and flag, and keeps the callback only when value is true. Calling with
        /// false therefore drops any stored callback, and a later extinguishBonfire does nothing.
        /// Example: setFrontOfBonfire(2, true, cb) followed by extinguishBonfire() invokes cb once
        /// and clears it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setFrontOfBonfire(byte slot, bool value, Action callback = null)
        {
            bonfireSlot = slot;
            isFrontOfBonfire = value;
            if (isFrontOfBonfire)
            {
                _bonfireExtinguishedCallback = callback;
            }
            else
            {
                _bonfireExtinguishedCallback = null;
            }
        }

        /// <summary>
        /// Same callback rule as setFrontOfBonfire, but bonfireSlot keeps its previous value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setFrontOfGuildBonfire(bool value, Action callback = null)
        {
            isFrontOfBonfire = value;
            if (isFrontOfBonfire)
            {
                _bonfireExtinguishedCallback = callback;
            }
            else
            {
                _bonfireExtinguishedCallback = null;
            }
        }

        public CostumeController costumeController
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public bool respawnWhenExitFishing
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public bool refreshEquipmentWhenExitFishing
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }
        #endregion


        //--------------------------//
        // Override Method          //
        //--------------------------//
        #region method override
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Awake()
        {
            // The three casts below read the components cached by the base class; an as cast
            // leaves a field null when the cached component is not the player-specific subtype.
            base.Awake();
            cachedPlayerMovement = cachedCharacterMovement as PlayerMovement;
            cachedPlayerSkill = cachedCharacterSkill as PlayerSkill;
            cachedPlayerFx = cachedCharacterFx as PlayerFx;
            // Dummies return here, so costumeController and transformController stay null for
            // them.
            if (isDummy)
            {
                return;
            }

            costumeController = gameObject.GetComponent<CostumeController>();
            // Added rather than fetched, so each non-dummy Player gets its own
            // TransformController.
            transformController = gameObject.AddComponent<TransformController>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Start()
        {
            base.Start();
            // Dummies never take the camera; setMainCameraTarget also returns early unless this is
            // the local player.
            if (!isDummy)
            {
                setMainCameraTarget();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnDestroy()
        {
            // Stops the emote coroutine first so it cannot reparent a weapon during teardown;
            // costume effects are removed after base teardown.
            if (_changeEquipmentPosForFighterCoroutine != null)
            {
                StopCoroutine(_changeEquipmentPosForFighterCoroutine);
                _changeEquipmentPosForFighterCoroutine = null;
            }

            base.OnDestroy();
            if (costumeController != null)
            {
                costumeController.removeAllEquipmentEffect();
            }
        }

        /// <summary>
        /// Dead characters ignore the request. A trigger fires only when the requested state
        /// differs from the current one, so calling with on=true while already standing by sends
        /// nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void stoodBy(bool on)
        {
            if (isDead())
            {
                return;
            }

            if (on)
            {
                if (!currentState.isStandingBy())
                {
                    trigger(CharacterTriggerId.standBy);
                }
            }
            else if (currentState.isStandingBy())
            {
                trigger(CharacterTriggerId.stop);
            }
        }

        /// <summary>
        /// Dummies, scenes without a PlayManager and non-multiplayer play all give control locally.
        /// In multiplayer the network component's authority decides, and without a network
        /// component the answer is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool shouldControl()
        {
            if (isDummy)
            {
                return true;
            }

            if (!MonoSingleton<PlayManager>.hasInstance())
            {
                return true;
            }

            PlayManager instance = MonoSingleton<PlayManager>.instance;
            if (!instance.isMultiPlaying)
            {
                return true;
            }

            if (cachedCharacterNetwork != null)
            {
                return cachedCharacterNetwork.hasAuthority;
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool isLocalPlayer() => _isMine;

        /// <summary>
        /// The base check must pass first. Players are hostile only when their base layers differ:
        /// the bool initialize uses 9 for local and 10 for remote, and the Avatar overload uses the
        /// given layer. A summoned entity is judged by its summoner, recursively. Cinema entities
        /// are always hostile, and anything else only if it is a monster or breakable. Example: a
        /// supporter whose summoner sits on layer 10, checked from layer 9, is hostile.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool isHostileTo(BaseEntity entity)
        {
            if (!base.isHostileTo(entity))
            {
                return false;
            }

            if (entity.isPlayer)
            {
                return entity.baseLayer != baseLayer;
            }

            if (entity.summoner != null)
            {
                return isHostileTo(entity.summoner);
            }

            if (entity.isCinemaEntity)
            {
                return true;
            }

            return entity.isMonster || entity.isBreakable;
        }

        /// <summary>
        /// Beyond the base rule, every player is invincible while the scene is a job preview.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool isInvincible()
        {
            if (base.isInvincible())
            {
                return true;
            }

            if (MonoSingleton<SceneManager>.hasInstance() && MonoSingleton<SceneManager>.instance.isJobPreview)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The radar exists only after initialize on a non-dummy player with a PlayManager present.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool isInBattle() => radar.hasTarget;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int getLevel() => currentLevel;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override CostumeItem getCostume() => _avatar.currentCostumeItem;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<EquipmentItem> getEquipments() => _equipments;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<BuffTemplate> getExtraBuffs() => _extraBuffs;

        /// <summary>
        /// In a duels scene, while the PlayManager is waiting, non-dummy players use the template's
        /// PvP HP rate instead of the base rate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override float getFinalMaxHpRate()
        {
            if (MonoSingleton<SceneManager>.hasInstance()
                && MonoSingleton<SceneManager>.instance.isDuals
                && MonoSingleton<PlayManager>.hasInstance()
                && MonoSingleton<PlayManager>.instance.isWaiting
                && !isDummy)
            {
                return playerTemplate.pvpHpRate;
            }

            return base.getFinalMaxHpRate();
        }

        /// <summary>
        /// Right and left hands take their template scales, and every other part returns 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override float getWeaponScale(EquipPart.Value equipPart)
        {
            if (equipPart == EquipPart.Value.RightHand)
            {
                return playerTemplate.entry.right_weapon_scale;
            }

            return equipPart != EquipPart.Value.LeftHand ? 1f : playerTemplate.entry.left_weapon_scale;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void hpChanged()
        {
            base.hpChanged();
            // During a cinema, only the cinema's local player pushes HP to the HUD.
            if (MonoSingleton<CinemaManager>.hasInstance() && !MonoSingleton<CinemaManager>.instance.isLocalPlayer(this))
            {
                return;
            }

            // The HUD is refreshed only while a HudController exists and play is running.
            if (MonoSingleton<HudController>.hasInstance()
                && MonoSingleton<PlayManager>.hasInstance()
                && MonoSingleton<PlayManager>.instance.isPlaying)
            {
                MonoSingleton<HudController>.instance.updateHp(this);
            }
        }

        /// <summary>
        /// As in hpChanged, a cinema suppresses updates for anyone but its local player; the CP
        /// refresh then needs a HudController and a PlayManager that is playing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void cpChanged()
        {
            base.cpChanged();
            if (MonoSingleton<CinemaManager>.hasInstance() && !MonoSingleton<CinemaManager>.instance.isLocalPlayer(this))
            {
                return;
            }

            if (MonoSingleton<HudController>.hasInstance() && MonoSingleton<PlayManager>.instance.isPlaying)
            {
                MonoSingleton<HudController>.instance.updateCp(this);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void tick()
        {
            base.tick();
            // ReferenceEquals skips Unity's overloaded null check, so only a radar that was never
            // assigned is skipped here.
            if (isLocalPlayer() && !ReferenceEquals(radar, null))
            {
                radar.tick();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void damaged(BaseEntity attacker, EffectResult effectResult,
            SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate)
        {
            base.damaged(attacker, effectResult, skillTemplate, skillStepTemplate);
            // An uncontrollable effect on the local player discards queued abilities, so inputs
            // queued before it do not fire afterwards.
            if (effectResult.hasUncontrollable() && isLocalPlayer())
            {
                abilityQueue.reset();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void died(BaseEntity attacker, Action callback)
        {
            // Runs for every player, local or remote.
            cachedPlayerSkill.resetCooldownTime(DataCode.Value.Invalid);
            if (isLocalPlayer())
            {
                abilityQueue.reset();
                radar.resetGrabbleEntities();
                MonoSingleton<MainPlayCamera>.instance.stopBlackout();
            }
            else
            {
                // On a remote player's death, the local player's radar is told that this target
                // died.
                MonoSingleton<PlayManager>.instance.localPlayer.radar.targetDied(this);
            }

            // Once base death handling completes, the local player's camera returns to idle
            // distance before the caller's callback runs.
            base.died(attacker, () =>
            {
                if (isLocalPlayer())
                {
                    setCameraDistanceToIdle();
                }

                callback?.Invoke();
            });
        }

        /// <summary>
        /// Gives five seconds of invincibility and restores the transform stock to 1. Supporters
        /// are revived at the same HP rate, and pets are relinked. The local player's camera picks
        /// its distance from the current aggro and state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void revived(float hpRate)
        {
            base.revived(hpRate);
            startInvincibility(5f);
            setTransformStockCount();
            reviveSupporters(hpRate);
            petFormation.reLinkPets();
            if (isLocalPlayer())
            {
                setCameraDistanceToDefault();
            }
        }

        /// <summary>
        /// For the local player, queued abilities are cleared. If the grab button is still held,
        /// the HUD is told the grab succeeded; otherwise the grab is released at once through
        /// stopGrab.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void startGrab(BaseCharacter grabbee)
        {
            base.startGrab(grabbee);
            if (!isLocalPlayer())
            {
                return;
            }

            abilityQueue.reset();
            if (MonoSingleton<HudController>.instance.isGrabButtonPressing)
            {
                MonoSingleton<HudController>.instance.grabbed();
            }
            else
            {
                cachedPlayerSkill.stopGrab();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void startGrab()
        {
            base.startGrab();
            if (isLocalPlayer())
            {
                abilityQueue.reset();
            }
        }

        /// <summary>
        /// Passive skills are activated and local HUD, indicators and camera are set up before
        /// base.spawned runs; the fishing-area check flag is reset after it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void spawned()
        {
            cachedPlayerSkill.activatePassiveSkills(false);
            if (isLocalPlayer())
            {
                if (MonoSingleton<HudController>.hasInstance())
                {
                    MonoSingleton<HudController>.instance.transformStockChanged();
                }

                MonoSingleton<ForwardIndicator>.instance.activate(cachedTransform);
                if (MonoSingleton<TargetIndicator>.hasInstance())
                {
                    MonoSingleton<TargetIndicator>.instance.setLocalPlayer(this);
                }

                setCameraDistanceToIdle();
            }

            base.spawned();
            isCheckedInFishingArea = false;
        }

        /// <summary>
        /// Releases the fishing effect controller when initialize created one for the lobby, and
        /// dismisses both formations. The GameObject is then destroyed, so a despawned Player is
        /// not reused.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void despawned()
        {
            base.despawned();
            if (null != cachedFishingFXCtrl)
            {
                cachedFishingFXCtrl.release();
            }

            supporterFormation.dismiss();
            petFormation.dismiss();
            Destroy(gameObject);
        }

        /// <summary>
        /// Dummies use the player-hittable AoE mask; other players use the base mask.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override LayerMask getAoeLayerMask() => isDummy ? (LayerMask)Layers.aoePlayerHittableMask : base.getAoeLayerMask();

        /// <summary>
        /// The null checks let this run on an instance that has no player skill component or no
        /// supporter formation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void supporterSpawned(BaseEntity supporter)
        {
            base.supporterSpawned(supporter);
            if (cachedPlayerSkill != null)
            {
                cachedPlayerSkill.activatePassiveSkillsTo(supporter);
            }

            if (supporterFormation != null)
            {
                supporterFormation.applyPassiveSkillsEachOther(supporter);
            }
        }

        /// <summary>
        /// Unlike supporterSpawned, this calls both without null checks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void supporterRevived(BaseEntity supporter)
        {
            base.supporterRevived(supporter);
            cachedPlayerSkill.activatePassiveSkillsTo(supporter);
            supporterFormation.applyPassiveSkillsEachOther(supporter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void transformActivated()
        {
            // Only the controlling instance spends a transform, and never in a job preview, so
            // remote copies and previews keep their count.
            if (shouldControl() && !MonoSingleton<SceneManager>.instance.isJobPreview)
            {
                _transformStockCount--;
            }

            cachedPlayerSkill.transformActivated();
            cachedPlayerMovement.transformActivated();
            supporterFormation.leaderTransformActivated();
            // Every player's transform is reported to the HUD, while the stock display and queue
            // reset are for the local player only.
            MonoSingleton<HudController>.instance.transformActivated(this);
            if (isLocalPlayer())
            {
                MonoSingleton<HudController>.instance.transformStockChanged();
                abilityQueue.reset();
            }

            cachedPlayerFx.playTransformEffect();
            cachedPlayerFx.showTransformComboRangeEffect();
            // Equipment and costume effects are removed while transformed; transformDeactivated
            // rebuilds them through refreshEquipModel and costumeController.wear.
            cachedCharacterEquipment.removeAllEquipmentEffect();
            if (costumeController != null)
            {
                costumeController.removeAllEquipmentEffect();
            }

            cachedPlayerSkill.cooldownActiveSkill();
        }

        /// <summary>
        /// Undoes transformActivated. It notifies the HUD, skills, movement and supporters, clears
        /// the local ability queue and removes the post-transform buff if one was set. It then
        /// swaps effects, rebuilds the equipment model and re-wears a visible costume with
        /// non-lobby material.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void transformDeactivated()
        {
            MonoSingleton<HudController>.instance.transformDeactivated(this);
            cachedPlayerSkill.transformDeactivated();
            cachedPlayerMovement.transformDeactivated();
            supporterFormation.leaderTransformDeactivated();
            if (isLocalPlayer())
            {
                abilityQueue.reset();
            }

            if (activatedBuffAfterTransform != null)
            {
                cachedCharacterSkill.buffController.unapplyBuff(activatedBuffAfterTransform);
            }

            cachedPlayerFx.stopTransformEffect();
            cachedPlayerFx.playTransformReleaseEffect();
            cachedPlayerFx.showComboRangeEffect();
            refreshEquipModel();
            if (!isCostumeHide && null != costumeController && _avatar.currentCostumeItem != null)
            {
                costumeController.wear(false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool isTransformActivated() => isTransformed;

        /// <summary>
        /// Supporters are added to the set after the base summonees; a HashSet keeps any entity
        /// only once even if both sources add it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void fillSummonees(HashSet<BaseEntity> entities)
        {
            base.fillSummonees(entities: entities);
            if (supporterFormation != null)
            {
                supporterFormation.fillSupporters(entities: entities);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void summoneeDied(BaseEntity summonee)
        {
            // Dummies skip the base handling as well as the formation update.
            if (isDummy)
            {
                return;
            }

            base.summoneeDied(summonee);
            if (summonee.isSupporter)
            {
                supporterFormation.supporterDied(summonee);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Vector3 getSummoneePosition(EntityPart.Value entityPart, float formationAngle,
            float keepDistance)
        {
            // While grabbing, summonees are sent to the grabbee's position instead of their
            // formation slot.
            if (grabbee != null)
            {
                return grabbee.cachedTransform.position;
            }

            return base.getSummoneePosition(entityPart: entityPart, formationAngle: formationAngle,
                keepDistance: keepDistance);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void aggroGotFrom(BaseEntity entity)
        {
            base.aggroGotFrom(entity);
            // The camera zooms to combat distance only on the change from zero to one aggro
            // source; later sources do not re-zoom.
            if (aggroEntityCount == 1)
            {
                setCameraDistanceToCombat();
            }

            supporterFormation.leaderAggroGotFrom(entity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void aggroLost(BaseEntity entity)
        {
            base.aggroLost(entity);
            // When the last aggro source is lost, setCameraDistanceToDefault picks the move or
            // idle distance from the current state.
            if (aggroEntityCount == 0)
            {
                setCameraDistanceToDefault();
            }
        }

        /// <summary>
        /// Sets up a lightweight dummy without an Avatar, so _avatar, playerTemplate, formations
        /// and radar are left unset; the local player goes on layer 9 and others on layer 10.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void initialize(bool isLocalPlayer)
        {
            isForGui = false;
            isDummy = true;
            _isMine = isLocalPlayer;
            setBaseLayer(isLocalPlayer ? 9 : 10);
            base.initialize(EntityType.Value.Player, null);
        }

        /// <summary>
        /// Binds the avatar in order. Template and equipment are set before the stats update, stats
        /// are set before base.initialize, and refillPoints(1f) after it fills HP and CP. Non-dummy
        /// players then build their helpers and pick the lobby or play animator.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void initialize(Avatar avatar, int layer, bool isLocalPlayer, List<BuffTemplate> extraBuffs,
            bool isForLobby = false, bool useCostumeLobbyMaterial = false)
        {
            isForGui = isForLobby;
            entityCode = (int)avatar.playerTemplate.playerCode;
            _avatar = avatar;
            playerTemplate = avatar.playerTemplate;
            _equipments = avatar.getEquipments();
            _extraBuffs = extraBuffs;
            // Cached once because it decides several steps below: without a PlayManager, no stats
            // update runs, and no ability queue, radar or transform controller setup happens.
            bool hasInstance = MonoSingleton<PlayManager>.hasInstance();
            if (hasInstance)
            {
                avatar.updateStats(this, false, false);
            }

            setAvatarStats(avatar.avatarStats);
            _isMine = isLocalPlayer;
            currentLevel = avatar.currentLevel;
            if (!isDummy)
            {
                cachedPlayerMovement.initialize();
            }

            setBaseLayer(layer: layer);
            base.initialize(EntityType.Value.Player, null);
            // A rate of 1 refills points to full.
            refillPoints(1f, false);
            setTransformStockCount();
            if (!isDummy)
            {
                if (hasInstance)
                {
                    if (_isMine)
                    {
                        // Only the local player gets an ability queue; other code checks
                        // isLocalPlayer() before touching it.
                        abilityQueue = new AbilityQueue(player: this);
                    }

                    transformController.initialize(isForLobby: isForLobby);
                    radar = gameObject.AddComponent<PlayerRadar>();
                }

                supporterFormation = new SupporterFormation(leader: this);
                petFormation = new PetFormation(owner: this);
                if (isForLobby)
                {
                    cachedCharacterAnimation.setLobbyAnimator();
                    cachedCharacterAnimation.lobby();
                    // The fishing effect controller exists only on lobby instances; despawned
                    // checks for it before releasing it.
                    cachedFishingFXCtrl = gameObject.AddComponent<FishingFxContoroller>();
                }
                else
                {
                    cachedCharacterAnimation.setAnimator();
                }

                cachedCharacterEquipment.syncEffectLayerCharacter();
                // The useCostumeLobbyMaterial argument, not isForLobby, decides which costume
                // material is used.
                setCostume(isForLobby: useCostumeLobbyMaterial);
                costumeController.syncEffectLayerCharacter();
                roleType = playerTemplate.roleType;
                subRoleType = playerTemplate.subRoleType;
            }
        }

        /// <summary>
        /// Builds a display-only model. It initializes as a non-local lobby player on layer 0 with
        /// the account's extra buffs. It then places and scales the model for either the lobby or
        /// the show window, and disables this behaviour and the movement, skill and animation
        /// behaviours so the model does not act.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void initializeForGui(Avatar avatar, Transform at, bool isForShowWindow)
        {
            bool useCostumeLobbyMaterial = true;
            initialize(avatar: avatar, layer: 0, isLocalPlayer: false,
                extraBuffs: Singleton<Account>.instance.getExtraBuffs(), isForLobby: true,
                useCostumeLobbyMaterial: useCostumeLobbyMaterial);
            name = avatar.name;
            cachedTransform.position = at.position;
            cachedTransform.rotation = at.rotation;
            setScale(scale: !isForShowWindow ? playerTemplate.scaleForLobby : playerTemplate.scaleForShowWindow);
            cachedPlayerFx.useAlternativeMaterial();
            enabled = false;
            ((Behaviour)cachedCharacterMovement).enabled = false;
            ((Behaviour)cachedCharacterSkill).enabled = false;
            ((Behaviour)cachedCharacterAnimation).enabled = false;
            if (!isForShowWindow)
            {
                cachedPlayerFx.playSpawnEffect();
            }

            // Turning the object off and on fires OnDisable and OnEnable on its components after
            // the setup above.
            gameObject.SetActive(value: false);
            gameObject.SetActive(value: true);
            cachedCharacterAnimation.lobby();
            refreshEquipModel();
        }

        /// <summary>
        /// Initializes a non-local player on layer 0 with no extra buffs, then disables this
        /// behaviour and its skill component so the instance only holds stats.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void initializeForBattlePower(Avatar avatar)
        {
            initialize(avatar: avatar, layer: 0, isLocalPlayer: false, extraBuffs: null);
            if (cachedCharacterSkill != null)
            {
                ((Behaviour)cachedCharacterSkill).enabled = false;
            }

            enabled = false;
            gameObject.SetActive(value: true);
        }

        #region method public
        /// <summary>
        /// Fighters only. Any pending run is stopped first, so repeated emotes restart the wait
        /// instead of stacking coroutines.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void changeWeaponPositionForEmotion()
        {
            if (avatar.jobType != JobType.Value.Fighter)
            {
                return;
            }

            if (_changeEquipmentPosForFighterCoroutine != null)
            {
                StopCoroutine(_changeEquipmentPosForFighterCoroutine);
                _changeEquipmentPosForFighterCoroutine = null;
            }

            _changeEquipmentPosForFighterCoroutine = StartCoroutine(changeEquipmentPosForFighter());
        }

        /// <summary>
        /// Waits 0.1 s, then polls every 0.1 s until the animation is idling. It then hides the
        /// left-hand weapon and moves the right-hand one onto rootBone, saving its previous parent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator changeEquipmentPosForFighter()
        {
            WaitForSeconds waitTick = new WaitForSeconds(0.1f);
            yield return waitTick;
            while (!cachedCharacterAnimation.isIdling(true))
            {
                yield return waitTick;
            }

            if (cachedCharacterEquipment.leftHandWeaponItem != null)
            {
                cachedCharacterEquipment.leftHandWeaponItem.show(false);
            }

            if (cachedCharacterEquipment.rightHandWeaponItem != null)
            {
                _rightHandWeaponItemPosition = cachedCharacterEquipment.rightHandWeaponItem.gameObject.transform.parent;
                cachedCharacterEquipment.rightHandWeaponItem.gameObject.transform.parent = rootBone.transform;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void revertWeaponPositionFromEmotion()
        {
            // The pending coroutine is stopped before the job check, so a revert cancels
            // repositioning for any job.
            if (_changeEquipmentPosForFighterCoroutine != null)
            {
                StopCoroutine(_changeEquipmentPosForFighterCoroutine);
                _changeEquipmentPosForFighterCoroutine = null;
            }

            if (avatar.jobType != JobType.Value.Fighter)
            {
                return;
            }

            if (cachedCharacterEquipment.leftHandWeaponItem != null)
            {
                cachedCharacterEquipment.leftHandWeaponItem.show(true);
            }

            if (cachedCharacterEquipment.rightHandWeaponItem != null)
            {
                cachedCharacterEquipment.rightHandWeaponItem.attachTo(_rightHandWeaponItemPosition, false);
            }
        }

        /// <summary>
        /// Outside play (no PlayManager) the count is left as is; otherwise it is set to 1 whatever
        /// it was.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setTransformStockCount()
        {
            if (!MonoSingleton<PlayManager>.hasInstance())
            {
                return;
            }

            if (_transformStockCount != 1)
            {
                _transformStockCount = 1;
            }
        }

        /// <summary>
        /// Priority is combat first, then running, then idle. Example: a running player with one
        /// aggro source gets the combat distance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setCameraDistanceToDefault()
        {
            if (aggroEntityCount > 0)
            {
                setCameraDistanceToCombat();
            }
            else if (currentState.isRunning())
            {
                setCameraDistanceToMove();
            }
            else
            {
                setCameraDistanceToIdle();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void prepareCutScene(Action callback)
        {
            // The Unity null check skips destroyed players; an inactive player starts no
            // coroutine, so its callback is not invoked.
            if (this != null && isActiveAndEnabled)
            {
                StartCoroutine(doWaitAction(callback));
            }
        }

        /// <summary>
        /// Coin drops are reported to the PlayManager as gold; any drop is shown on the head
        /// message when one exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void dropItemTaken(DropItemInfo dropItemInfo, DropItemTemplate dropItemTemplate)
        {
            if (dropItemTemplate.isCoin)
            {
                MonoSingleton<PlayManager>.instance.playerGoldGained(this, dropItemInfo.count);
            }

            if (headMessage != null)
            {
                headMessage.dropItemTaken(dropItemTemplate, dropItemInfo.count);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void teleportSummonees(bool force = false)
        {
            // Only the controlling instance teleports, so remote copies do not move summonees.
            if (!shouldControl())
            {
                return;
            }

            // Supporters go through the formation; the loop below skips them and also skips dead
            // or non-moving summonees.
            supporterFormation.teleportSupporters(force, false);
            if (summonees == null)
            {
                return;
            }

            int count = summonees.Count;
            for (int i = 0; i < count; i++)
            {
                BaseEntity baseEntity = summonees[i];
                if (baseEntity.isSupporter || baseEntity.isDead() || !baseEntity.hasMovement())
                {
                    continue;
                }

                BaseCharacter baseCharacter = baseEntity as BaseCharacter;
                // A random angle between -80 and 80 degrees spreads teleported summonees around
                // the player rather than stacking them on one point.
                float theta = UnityEngine.Random.Range(-80f, 80f);
                baseCharacter.cachedCharacterMovement.teleportToward(this, theta, 0.7f);
            }
        }

        /// <summary>
        /// Outside guild total war the formation revives supporters. Inside it, each supporter
        /// summonee is handled directly: dead ones are revived at hpRate, and get an ally mark on
        /// the local player's side; living ones are told their summoner revived.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void reviveSupporters(float hpRate)
        {
            if (!MonoSingleton<SceneManager>.instance.isGuildTotalWar)
            {
                supporterFormation.reviveSupporters(hpRate);
                return;
            }

            if (summonees == null)
            {
                return;
            }

            int count = summonees.Count;
            for (int i = 0; i < count; i++)
            {
                BaseEntity baseEntity = summonees[i];
                if (!baseEntity.isSupporter)
                {
                    continue;
                }

                BaseCharacter baseCharacter = baseEntity as BaseCharacter;
                if (baseCharacter.isDead())
                {
                    baseCharacter.revive(hpRate);
                    if (isLocalPlayer())
                    {
                        baseCharacter.showAllyMark();
                    }
                }
                else
                {
                    baseCharacter.summonerRevived();
                }
            }
        }

        /// <summary>
        /// Outside guild total war the formation kills all supporters; inside it, each supporter
        /// summonee is told to suicide directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void killSupporters()
        {
            if (!MonoSingleton<SceneManager>.instance.isGuildTotalWar)
            {
                supporterFormation.suicideAll();
                return;
            }

            if (summonees == null)
            {
                return;
            }

            int count = summonees.Count;
            for (int i = 0; i < count; i++)
            {
                BaseEntity baseEntity = summonees[i];
                if (!baseEntity.isSupporter)
                {
                    continue;
                }

                BaseCharacter baseCharacter = baseEntity as BaseCharacter;
                baseCharacter.suicide(false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void playFinished()
        {
            supporterFormation.playFinished();
        }

        /// <summary>
        /// Only death blocks drinking a potion here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool canDrinkPotion(DataCode.Value potionCode)
        {
            if (isDead())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True only for a supporter whose summoner is this player.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool hasSupporter(BaseEntity entity)
        {
            if (!entity.isSupporter)
            {
                return false;
            }

            return entity.summoner == this;
        }

        /// <summary>
        /// With a costume group set, the avatar is marked as wearing a costume; a hidden costume
        /// returns before it is worn. With group 0 the mark is cleared and costume effects are
        /// removed. Example: group 0 after a costume was worn sets wornCostumeBefore to false and
        /// strips the effects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setCostume(bool isForLobby = true)
        {
            if (_avatar.currentCostumeGroup != 0)
            {
                wornCostumeBefore = true;
                if (isCostumeHide)
                {
                    return;
                }

                if (null != costumeController)
                {
                    costumeController.initialize(_avatar.currentCostumeItem.costumeTemplate);
                    costumeController.wear(isForLobby);
                }
            }
            else
            {
                if (wornCostumeBefore)
                {
                    wornCostumeBefore = false;
                }

                if (null != costumeController)
                {
                    costumeController.removeAllEquipmentEffect();
                }
            }
        }

        /// <summary>
        /// Acts only for the local player, only when the slot matches the current bonfire, and only
        /// while sitting.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void stopChargeBonfire(byte slot)
        {
            if (!isLocalPlayer())
            {
                return;
            }

            if (bonfireSlot != slot)
            {
                return;
            }

            if (currentState.isSitting())
            {
                stopChargeBonfire();
            }
        }

        /// <summary>
        /// Resets the timer and starts charging. setFrontOfBonfire(false) then drops the extinguish
        /// callback but keeps the current slot, which the buff request later uses.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void startChargeBonfire()
        {
            if (_isChargingBonfireNow)
            {
                return;
            }

            _chargingBonfireTime = 0f;
            _chargeBonfireCoroutine = StartCoroutine(chargeBonfire());
            setFrontOfBonfire(bonfireSlot, false);
        }

        /// <summary>
        /// A no-op when no charge coroutine handle is stored; otherwise it cancels the head-message
        /// progress and clears the charging flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void stopChargeBonfire()
        {
            if (_chargeBonfireCoroutine == null)
            {
                return;
            }

            _chargingBonfireTime = 0f;
            StopCoroutine(_chargeBonfireCoroutine);
            _chargeBonfireCoroutine = null;
            if (headMessage != null)
            {
                headMessage.cancelBonfire();
            }

            _isChargingBonfireNow = false;
            setFrontOfBonfire(bonfireSlot, false);
        }

        /// <summary>
        /// Same start sequence as startChargeBonfire, but clears the guild bonfire flag and leaves
        /// the slot untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void startChargeGuildBonfire()
        {
            if (_isChargingBonfireNow)
            {
                return;
            }

            _chargingBonfireTime = 0f;
            _chargeBonfireCoroutine = StartCoroutine(chargeBonfire());
            setFrontOfGuildBonfire(false);
        }

        /// <summary>
        /// Unlike the untargeted stopChargeBonfire, this also requires the local player to be
        /// sitting.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void stopChargeGuildBonfire()
        {
            if (!isLocalPlayer())
            {
                return;
            }

            if (!currentState.isSitting())
            {
                return;
            }

            if (_chargeBonfireCoroutine == null)
            {
                return;
            }

            _chargingBonfireTime = 0f;
            StopCoroutine(_chargeBonfireCoroutine);
            _chargeBonfireCoroutine = null;
            if (headMessage != null)
            {
                headMessage.cancelBonfire();
            }

            _isChargingBonfireNow = false;
            setFrontOfGuildBonfire(false);
        }

        /// <summary>
        /// One-shot: the callback is cleared after its call, so a second extinguish does nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void extinguishBonfire()
        {
            if (_bonfireExtinguishedCallback != null)
            {
                _bonfireExtinguishedCallback.Invoke();
                _bonfireExtinguishedCallback = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setRespawnWhenExitFishing(bool value)
        {
            respawnWhenExitFishing = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setRefreshEquipmentWhenExitFishing(bool value)
        {
            refreshEquipmentWhenExitFishing = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void showStall()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void hideStall()
        {
        }

        /// <summary>
        /// Slot 1 uses the configured rotation, and every other slot uses its mirror, 360 minus
        /// that rotation. Example: a rotation of 45 puts slot 1 at 45 degrees and slot 2 at 315,
        /// both at the template's spawn distance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Vector3 getPetSpawnPoint(sbyte slot, PetMovementTemplate petMovementTemplate)
        {
            float theta;
            if (slot == 1)
            {
                theta = PropertyTable.valuePetSpawnRotation;
            }
            else
            {
                theta = 360f - PropertyTable.valuePetSpawnRotation;
            }

            return Position.getDestinationWithoutNavigatablePosition(cachedTransform, theta,
                petMovementTemplate.spawnDistance, 0f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setMainCameraTarget()
        {
            // Only the local player takes the main camera and the obstacle-fading target.
            if (!isLocalPlayer())
            {
                return;
            }

            MainPlayCamera mainCamera = MonoSingleton<MainPlayCamera>.instance;
            mainCamera.setTarget(cachedTransform);
            FadeCameraObstacle fadeCameraObstacle = mainCamera.GetComponentInChildren<FadeCameraObstacle>();
            fadeCameraObstacle.setTargetPlayer(fadeCameraTarget, cachedCharacterController.radius);
        }

        /// <summary>
        /// Each camera distance helper reads its distance from playerTemplate.entry and zooms the
        /// main camera with a second argument of 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setCameraDistanceToIdle()
        {
            float dist = playerTemplate.entry.camera_idle_dist;
            MainPlayCamera mainCamera = MonoSingleton<MainPlayCamera>.instance;
            mainCamera.zoom(dist, 0f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setCameraDistanceToMove()
        {
            float dist = playerTemplate.entry.camera_move_dist;
            MainPlayCamera mainCamera = MonoSingleton<MainPlayCamera>.instance;
            mainCamera.zoom(dist, 0f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setCameraDistanceToCombat()
        {
            float dist = playerTemplate.entry.camera_combat_dist;
            MonoSingleton<MainPlayCamera>.instance.zoom(dist, 0f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void levelUp()
        {
            // The level-up effect plays for every player; the HUD is told only for the local
            // player.
            cachedCharacterFx.playEffectAt("FX_levelup", cachedTransform, 0f, 1f, true);
            if (isLocalPlayer())
            {
                MonoSingleton<HudController>.instance.leveledUp(this);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void doWeaponEquipped(EquipTemplate equipTemplate)
        {
            // Equipping a weapon clears the radar's current target.
            radar.resetTarget();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void refreshEquipModel()
        {
            cachedCharacterEquipment.equipAll();
            // Weapons are hidden while sitting.
            cachedCharacterEquipment.showOrHideWeapons(!currentState.isSitting());
            cachedCharacterEquipment.syncEffectLayerCharacter();
            // equipAll rebuilds the weapon models, so a selling state reapplies the fighter
            // repositioning.
            if (currentState.isSelling())
            {
                changeWeaponPositionForEmotion();
            }
        }

        /// <summary>
        /// Polls once per frame until the player is idling or dead, giving up after about five
        /// seconds. It then deactivates the transform and invokes the callback. Example: at 60 fps
        /// the timeout ends the wait after roughly 300 frames.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator doWaitAction(Action callback)
        {
            float elapsedTime = 0f;
            while (!currentState.isIdling() && !currentState.isDead())
            {
                yield return null;
                // Time is added after the yield, so the first check already has one frame's delta.
                elapsedTime += Time.deltaTime;
                if (elapsedTime > 5f)
                {
                    break;
                }
            }

            transformController.deactivate(false);
            callback.Invoke();
        }

        /// <summary>
        /// Adds 0.1 s per tick and reports progress as a fraction of 10 s to the head message. That
        /// takes roughly 100 ticks; the exact count depends on float rounding of the running sum.
        /// When full, it requests the guild campfire buff in a guild hall, or the campfire buff
        /// with the avatar id, current chat channel and bonfire slot elsewhere.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator chargeBonfire()
        {
            float tick = 0.1f;
            WaitForSeconds waitTick = new WaitForSeconds(tick);
            _isChargingBonfireNow = true;
            do
            {
                yield return waitTick;
                _chargingBonfireTime = _chargingBonfireTime + tick;
                if (headMessage != null)
                {
                    headMessage.chargeBonfire(_chargingBonfireTime / 10f);
                }
            }
            while (_chargingBonfireTime < 10f);

            // Without a SquareManager, charging ends with no buff request.
            if (!MonoSingleton<SquareManager>.hasInstance())
            {
                yield break;
            }

            if (MonoSingleton<SquareManager>.instance.isGuildHall)
            {
                MonoSingleton<ContentManager>.instance.reqRecvGuildCampfireBuff();
            }
            else
            {
                MonoSingleton<ContentManager>.instance.reqGetCampfireBuff(this, _avatar.id,
                    (uint)MonoSingleton<ChatManager>.instance.currentChannelId, bonfireSlot);
            }
        }
        #endregion
        #endregion
    }
}
