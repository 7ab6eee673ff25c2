/*
 * Builds a pooled non-player character from an NPC template or a supporter record, caches its
 * npc-specific skill, movement, animation and AI components in Awake, and forwards lifecycle
 * events such as spawn, damage, parry, death, revival and lifetime end to that AI. A public
 * initialize overload must run before use: it sets template, level, stats, layer and equipment and
 * leaves the game object inactive until a caller activates it. Deaths caused by a player can first
 * play a knockdown before the base death runs. Despawning runs a coroutine that may sink the body
 * into the ground and then returns the object to a pool keyed by npc code.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rs2
{
    public class Npc : BaseCharacter
    {
        public delegate void despawnDelegate(BaseEntity _target);
        /// <summary>
        /// Raised with this npc from the onDied closure built in died, after the base death
        /// handling finishes and just before the caller's callback.
        /// </summary>
        public event despawnDelegate sevDied;
        
        protected NpcAI _ai;
        /// <summary>
        /// Filled by the initialize overloads, either with the supporter's own equipment or with
        /// default weapons built from the template.
        /// </summary>
        protected List<EquipmentItem> _equipments;
        /// <summary>
        /// Mirrors the last value passed to showGrabAlaram and selects the longer despawn delay;
        /// reset to false by initialize and by recycle.
        /// </summary>
        private bool _isGrabbableTarget;

        /// <summary>
        /// Static npcs get no random keep-offset around their summoner in initialize.
        /// </summary>
        public override bool isStatic => !npcTemplate.moveSpeed.canMoveOrRotate();
        public override bool isBoss => npcTemplate.monsterGrade == MonsterGrade.Value.Boss;
        public override ElementType elementType => npcTemplate.elementType;

        public NpcTemplate npcTemplate { get; protected set; }

        public NpcAI cachedNpcAI => _ai;
        public NpcSkill cachedNpcSkill { get; private set; }
        public NpcMovement cachedNpcMovement { get; private set; }
        public NpcAnimation cachedNpcAnimation { get; private set; }
        public long currentExp { get; private set; }
        public int npcLevel { get; protected set; }

        public Supporter supporter { get; private set; }
        /// <summary>
        /// Compares enum values, so the result depends on the declared order of MonsterGrade.Value.
        /// </summary>
        public bool isEliteAbove => npcTemplate.monsterGrade >= MonsterGrade.Value.Elite;
        public float maxDashDistance { get; private set; }
        public float maxDashSpeed { get; private set; }
        public float maxDashRate { get; private set; }
        public RoleType.Value targetRoleType { get; private set; }
        public SubRoleType.Value targetSubRoleType { get; private set; }
        /// <summary>
        /// Copied from the template's targetBasedThreatPoint in initialize.
        /// </summary>
        public int targetBasedThroatPoint { get; private set; }

        /// <summary>
        /// The as casts yield null when a cached base component is not the npc-specific subtype.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            
            cachedNpcAnimation = cachedCharacterAnimation as NpcAnimation;
            _ai = GetComponent<NpcAI>();
            cachedNpcSkill = cachedCharacterSkill as NpcSkill;
            cachedNpcMovement = cachedCharacterMovement as NpcMovement;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            
            hideAllyMark();
        }

        public override void transformedBy(BaseCharacter from)
        {
            base.transformedBy(from);
            // After the base transformation, the npc is killed with recycle as its completion
            // callback, so a transformed npc ends up back in its pool.
            died(from, () => recycle());
        }

        public override void stoodBy(bool on)
        {
            // Triggers fire only when the requested state differs from the current one, so
            // repeated calls do not retrigger; dead npcs are ignored.
            if (isDead()) return;
            if (on && !currentState.isStandingBy()) trigger(CharacterTriggerId.standBy);
            else if (!on && currentState.isStandingBy()) trigger(CharacterTriggerId.stop);
        }

        public override bool shouldControl()
        {
            // Summoned npcs take control authority from their summoner, which in turn may defer to
            // its own summoner.
            if (summoner != null) return summoner.shouldControl();
            return base.shouldControl();
        }

        public override bool canMove()
        {
            return base.canMove();
        }

        public override bool canRotate()
        {
            if (!(base.canRotate())) return false;
            return npcTemplate.moveSpeed.canRotate();
        }

        /// <summary>
        /// Breakable entities are never hostile, and the base check must pass. After that, an npc
        /// with a summoner uses its summoner's view, and a target with a summoner is judged by that
        /// summoner toward this npc. Otherwise hostility means different entity types, for example
        /// Monster against Supporter.
        /// </summary>
        public override bool isHostileTo(BaseEntity entity)
        {
            if (entity.isBreakable) return false;
            if (!base.isHostileTo(entity)) return false;

            if (summoner != null) return summoner.isHostileTo(entity);
            if (entity.summoner != null) return entity.summoner.isHostileTo(this);

            return entity.entityType != entityType;
        }

        public override bool isInBattle()
        {
            return cachedNpcAI.currentState.isCombating();
        }

        public override int getLevel()
        {
            return npcLevel;
        }

        public override List<EquipmentItem> getEquipments()
        {
            return _equipments;
        }

        public override float getFinalMaxHpRate()
        {
            // In duals scenes while PlayManager is waiting, non-dummy npcs take the template's
            // pvpHpRate. updateStats reads this value, so it also sets max HP at initialization.
            if (SceneManager.hasInstance() && SceneManager.instance.isDuals && PlayManager.hasInstance() && PlayManager.instance.isWaiting && !isDummy) return npcTemplate.pvpHpRate;
            return base.getFinalMaxHpRate();
        }

        protected override bool canStiffen()
        {
            return base.canStiffen() && NpcSize.canStiffen(npcTemplate.npcSize);
        }

        protected override bool canShakeByHit()
        {
            return base.canShakeByHit() && NpcSize.canStiffen(npcTemplate.npcSize);
        }

        protected override void lifeTimeStarted(float duration)
        {
            _ai.sevLifeTimeStarted(duration);
        }

        protected override void lifeTimeFinished()
        {
            // The AI hears about the end of the lifetime even without control authority. Only the
            // controlling side continues: unsynchronized npcs use the base local handling, and
            // synchronized ones ask the network to despawn unless already dead.
            _ai.sevLifeTimeFinished();
            if (!shouldControl()) return;

            if (!shouldSynchronize())
            {
                base.lifeTimeFinished();
                return;
            }

            if (!isDead()) cachedCharacterNetwork.reqSyncDespawn();
        }

        public override void damaged(BaseEntity attacker, EffectResult effectResult, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate)
        {
            base.damaged(attacker, effectResult, skillTemplate, skillStepTemplate);

            // The base damage is applied whatever the AI state; only the AI reaction is skipped,
            // and it also needs a skill step.
            if (!_ai.enabled) return;

            if (skillStepTemplate != null) _ai.sevDamaged(attacker, skillTemplate, skillStepTemplate, effectResult);
        }

        public override void died(BaseEntity attacker, Action callback)
        {
            // The HP bar is hidden even on a repeated call, before the dead-state guard returns.
            if (headMessage != null)
            {
                headMessage.hideHpBar();
            }

            if (currentState.isDead()) return;

            var localPlayer = MonoSingleton<PlayManager>.instance.localPlayer;
            // The radar of a dummy local player is not notified.
            if (!localPlayer.isDummy) localPlayer.radar.targetDied(this);

            // Live supporters and summonees report their death to the summoner; cinema entities
            // skip this. A supporter of the local player also loses its ally mark and shows a
            // death message.
            if ((isSupporter || isSummonee) && !isCinemaEntity)
            {
                summoner.summoneeDied(this);

                if (isSupporter && summoner == localPlayer)
                {
                    hideAllyMark();
                    AlertMessage.showSupporterDeathMessage(this);
                }
            }

            _ai.sevDied();

            // onDied bundles the event and the callback, so both run after base.died, either at
            // once or after the knockdown coroutine.
            Action onDied = () =>
            {
                if (sevDied != null) sevDied(this);
                callback?.Invoke();
            };

            // The knockdown wait runs only for player kills of an npc that is not grabbed, not
            // transformed and active, because StartCoroutine needs an active, enabled behaviour.
            if (attacker != null && attacker.isPlayer && grabber == null && !isTransformedBy && isActiveAndEnabled)
            {
                StartCoroutine(doWaitKnockDownToDie(attacker, onDied));
            }
            else
            {
                base.died(attacker, onDied);
            }
        }

        /// <summary>
        /// After the base revival it plays the spawn effect, notifies the AI and tells the summoner
        /// if this is a supporter.
        /// </summary>
        public override void revived(float hpRate)
        {
            base.revived(hpRate);

            cachedCharacterFx.playSpawnEffect();

            _ai.sevRevived();

            if (isSupporter) summoner.supporterRevived(this);
        }

        public override void summonerRevived()
        {
            base.summonerRevived();

            cachedCharacterSkill.resetCooldownTime(DataCode.Value.Invalid);

            if (isSupporter) MonoSingleton<HudController>.instance.resetCooldownTime(this);
        }

        public override void parried(BaseEntity attacker)
        {
            base.parried(attacker);
            if (_ai.enabled) _ai.sevParried(attacker);
        }

        public override void startTaken(BaseCharacter grabber)
        {
            base.startTaken(grabber);
            hideGroundMark();
        }

        public override void pushBack(Transform source, int damage)
        {
            // Npc sizes that cannot be pushed back ignore the push entirely.
            if (NpcSize.canBePushedBack(npcTemplate.npcSize)) base.pushBack(source, damage);
        }

        public override bool beDragged(BaseEntity puller, float speed, float space)
        {
            // Bosses and sizes that cannot be dragged refuse and return false without calling the
            // base.
            if (isBoss || !NpcSize.canBeDragged(npcTemplate.npcSize)) return false;
            return base.beDragged(puller, speed, space);
        }

        /// <summary>
        /// Passive skills (skipped for cinema entities), texture, grade mark, smooth combo and
        /// supporter registration are set up first. The AI is notified last.
        /// </summary>
        public override void spawned()
        {
            base.spawned();

            if (!isCinemaEntity) cachedCharacterSkill.activatePassiveSkills(false);

            setTexture();

            showMonsterGradeMark();

            if (npcTemplate.shouldSmoothCombo) cachedNpcAnimation.setSmoothCombo(true);

            if (isSupporter && summoner != null) summoner.supporterSpawned(this);

            _ai.sevSpawned();
        }

        public override void despawned()
        {
            base.despawned();

            // Makes sure the AI gets a death event even when the npc is despawned while still
            // alive.
            if (!_ai.currentState.isDead()) _ai.sevDied();

            // The coroutine needs an active hierarchy; an inactive npc is recycled at once.
            if (gameObject.activeInHierarchy) StartCoroutine(doDespawnLater());
            else recycle();
        }

        /// <summary>
        /// Despawns every Npc summonee through PlayManager, or through SquareManager if no
        /// PlayManager exists, and does nothing if neither exists. It walks from the end, which
        /// keeps indices valid if despawning removes entries from the list. Summonees that are not
        /// Npc are skipped.
        /// </summary>
        public void despawnSummoness()
        {
            Npc npc;

            if (summonees != null)
            {
                for (var i = summonees.Count - 1; i >= 0; i--)
                {
                    npc = summonees[i] as Npc;
                    if (null == npc) continue;

                    if (PlayManager.hasInstance()) MonoSingleton<PlayManager>.instance.despawn(npc);
                    else if (SquareManager.hasInstance()) MonoSingleton<SquareManager>.instance.despawn(npc);
                }
            }
        }

        public override void showGrabAlaram(bool on)
        {
            base.showGrabAlaram(on);
            _isGrabbableTarget = on;
        }

        public override void materialChanged()
        {
            base.materialChanged();
            setTexture();
        }

        public override void aiReplaced(bool hasAuthority)
        {
            base.aiReplaced(hasAuthority);
            cachedNpcAI.activate();
        }

        /// <summary>
        /// Copies the supporter's stats, equipment, template and level, and always uses the
        /// Supporter entity type with isForGui false.
        /// </summary>
        public void initialize(Supporter supporter, BaseEntity summoner)
        {
            isForGui = false;
            setAvatarStats(supporter.avatarStats);
            this.supporter = supporter;
            _equipments = supporter.getEquipments();
            var npcTemplate = supporter.npcTemplate;
            var entityType = EntityType.Value.Supporter;
            var level = supporter.currentLevel;
            initialize(npcTemplate, entityType, level, summoner);
        }

        /// <summary>
        /// Looks up the template by code and equips the default weapons before the shared setup.
        /// </summary>
        public void initialize(DataCode.Value npcCode, EntityType.Value entityType, int level, BaseEntity summoner, int navMeshLayer = 0, bool isForGui = false)
        {
            var template = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate(npcCode);
            this.isForGui = isForGui;
            _equipments = getDefaultEquipments(template);
            initialize(template, entityType, level, summoner, navMeshLayer);
        }

        /// <summary>
        /// Presentation-only setup: it places the npc at a transform with lobby scale and the
        /// alternative material, and disables the behaviour, movement, skill and animation.
        /// SetActive(true) is needed because initialize leaves the object inactive.
        /// </summary>
        public void initializeForGui(DataCode.Value npcCode, Transform at, int level = 1)
        {
            initialize(npcCode, EntityType.Value.Monster, level, null, 0, true);

            cachedTransform.position = at.position;
            cachedTransform.rotation = at.rotation;
            setScale(npcTemplate.entry.lobby_scale);
            cachedCharacterFx.useAlternativeMaterial();
            setTexture();

            enabled = false;
            cachedCharacterMovement.enabled = false;
            cachedCharacterSkill.enabled = false;
            cachedCharacterAnimation.enabled = false;

            gameObject.SetActive(true);
            cachedCharacterAnimation.interrupt(false);
        }

        /// <summary>
        /// Minimal setup that marks the npc for GUI use, disables the behaviour and skills, and
        /// activates the object.
        /// </summary>
        public void initializeForBattlePower(DataCode.Value npcCode)
        {
            initialize(npcCode, EntityType.Value.Monster, 1, null, 0, true);
            enabled = false;
            cachedCharacterSkill.enabled = false;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Switches from the lobby scale to the in-play mesh scale.
        /// </summary>
        public void setPlayLook()
        {
            setScale(npcTemplate.entry.mesh_scale);
        }

        /// <summary>
        /// Order matters: the template and layer come before base.initialize, and npcLevel must be
        /// set before updateStats, which builds stats from it and then refills points to full (rate
        /// 1). Dummies stop after the stats are built.
        /// </summary>
        private void initialize(NpcTemplate npcTemplate, EntityType.Value entityType, int level, BaseEntity summoner, int navMeshLayer = 0)
        {
            entityCode = (int)npcTemplate.npcCode;
            this.npcTemplate = npcTemplate;

            if (avatarStats == null) setAvatarStats(new AvatarStats());
            else avatarStats.reset();

            setLayer(entityType, summoner);
            base.initialize(entityType, summoner);

            gameObject.SetActive(false);

            npcLevel = level;
            updateStats();
            refillPoints(1f, false);

            if (isDummy) return;

            cachedCharacterAnimation.setAnimator();
            cachedNpcMovement.initSpeed();
            cachedNpcMovement.setNavMeshLayer(navMeshLayer);

            if (null != summoner)
            {
                isCinemaEntity = summoner.isCinemaEntity;
                isPacifist = summoner.isPacifist;
                cachedNpcAI.ignoreAggro(isPacifist);

                // The onUnitSphere x and z parts have a length of at most 1, so the offset is at
                // most 3.5 units; for example (0.6, 0, 0.8) gives (2.1, 2.8).
                if (!isStatic)
                {
                    Vector3 randomVec = UnityEngine.Random.onUnitSphere;
                    keepOffsetToSummoner = new Vector2(randomVec.x, randomVec.z) * 3.5f;
                }
            }

            float dist, speed, rate;
            npcTemplate.queryMaxDashDistance(out dist, out speed, out rate);
            maxDashDistance = dist;
            maxDashSpeed = speed;
            maxDashRate = rate;

            roleType = npcTemplate.roleType;
            subRoleType = npcTemplate.subRoleType;
            targetRoleType = npcTemplate.targetRoleType;
            targetSubRoleType = npcTemplate.targetSubRoleType;
            targetBasedThroatPoint = npcTemplate.targetBasedThreatPoint;
            _isGrabbableTarget = false;
        }

        /// <summary>
        /// Sizes with a knockdown resist rate of at least 1 die at once. Otherwise the knockdown
        /// strength is a float in 0.7–1, while Random.Range(5, 7) uses the int overload and returns
        /// 5 or 6. After a successful knockdown it waits one frame, then waits while the npc is
        /// airborne and knocked down for at most 2 seconds before base.died.
        /// </summary>
        private IEnumerator doWaitKnockDownToDie(BaseEntity attacker, Action callback)
        {
            bool noWait = NpcSize.getKnockdownResistRate(npcTemplate.npcSize) >= 1f;

            if (!noWait)
            {
                float rand = UnityEngine.Random.Range(0.7f, 1f);
                float duration = UnityEngine.Random.Range(5, 7);

                if (knockedDown(attacker.cachedTransform.position, rand, duration)) yield return null;

                float elapsed = 0;
                while (currentState.isKnockingDown() && !cachedCharacterMovement.isGrounded())
                {
                    yield return null;
                    elapsed += Time.deltaTime;
                    if (elapsed >= 2f) break;
                }
            }

            base.died(attacker, callback);
        }

        /// <summary>
        /// Waits one frame and then until the npc is neither taken nor knocked down. An npc that is
        /// still alive is forced to die and recycled. Despawn methods other than Normal recycle at
        /// once. Otherwise it waits out grab reservations and the despawn delay, which is cut short
        /// if the npc is taken or knocked down.
        /// </summary>
        private IEnumerator doDespawnLater()
        {
            yield return null;

            while (currentState.isTaken() || currentState.isKnockingDown()) yield return null;

            if (!isDead())
            {
                takenDisabled();
                if (!currentState.isDead()) trigger(CharacterTriggerId.die);
                recycle();
                yield break;
            }

            if (npcTemplate.despawnMethod != DespawnMethod.Value.Normal)
            {
                recycle();
                yield break;
            }

            while (isGrabReserved) yield return null;

            float delay = getDespawnDelay();
            float elapsed = 0;
            while (elapsed < delay)
            {
                yield return null;
                if (currentState.isTaken() || currentState.isKnockingDown()) break;
                elapsed += Time.deltaTime;
            }

            takenDisabled();

            Vector3 pos = cachedTransform.position;
            // For example, a controller height of 2 puts lowerBound 0.5 below the start. The check
            // passes once pos.y is within 0.1 of the bound, that is, after sinking 0.4, while
            // pos.y eases toward the bound by 0.8 times deltaTime each frame.
            float lowerBound = pos.y - cachedCharacterController.height * 0.25f;

            while (!currentState.isTaken() && !currentState.isKnockingDown())
            {
                yield return null;

                if (lowerBound - pos.y >= -0.1f)
                {
                    recycle();
                    yield break;
                }

                pos.y = Mathf.Lerp(pos.y, lowerBound, Time.deltaTime * 0.8f);
                setPosition(pos);
            }
        }

        /// <summary>
        /// Supporters get 10 if the local player is hostile to their summoner, 9 if not, and 0 with
        /// no local player. Monsters get 13, summonees copy their summoner's layer (so a summoner
        /// is required), and any other type gets 0.
        /// </summary>
        protected void setLayer(EntityType.Value entityType, BaseEntity summoner)
        {
            int layer = 0;
            switch (entityType)
            {
                case EntityType.Value.Supporter:
                    var player = MonoSingleton<GameManager>.instance.getLocalPlayer();
                    if (player != null)
                    {
                        bool hostile = player.isHostileTo(summoner);
                        layer = hostile ? 10 : 9;
                    }
                    break;
                case EntityType.Value.Monster:
                    layer = 13;
                    break;
                case EntityType.Value.Summonee:
                    layer = summoner.gameObject.layer;
                    break;
            }

            setBaseLayer(layer);
        }

        /// <summary>
        /// Builds up to two level-1 items, main weapon first; invalid codes or missing templates
        /// are skipped, so the list may be empty.
        /// </summary>
        protected List<EquipmentItem> getDefaultEquipments(NpcTemplate npcTemplate)
        {
            var list = new List<EquipmentItem>(2);
            if (DataCode.isValid(npcTemplate.mainWeaponCode))
            {
                var equipTemplate = BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.getTemplate(npcTemplate.mainWeaponCode);
                if (equipTemplate != null) list.Add(new EquipmentItem(0, equipTemplate, 1, 0, (byte)equipTemplate.itemGrade, 0, false));
            }

            if (DataCode.isValid(npcTemplate.subWeaponCode))
            {
                var equipTemplate = BaseDataTable<EquipTable, EquipTemplate, DataCode.Value>.instance.getTemplate(npcTemplate.subWeaponCode);
                if (equipTemplate != null) list.Add(new EquipmentItem(0, equipTemplate, 1, 0, (byte)equipTemplate.itemGrade, 0, false));
            }

            return list;
        }

        /// <summary>
        /// Returns early for dummies, for objects without renderers and for templates without a
        /// texture. Renderers carrying a BlobShadow keep their material. Reading Renderer.material
        /// gives each renderer its own material instance.
        /// </summary>
        private void setTexture()
        {
            if (isDummy) return;

            var renderers = GetComponentsInChildren<Renderer>();
            if (renderers.Length <= 0) return;

            Texture tex;
            if (npcTemplate.hasTexture()) tex = MonoSingleton<ResourceManager>.instance.getTexture(npcTemplate.npcCode);
            else return;

            for (var i = 0; i < renderers.Length; i++)
            {
                var renderer = renderers[i];
                if (renderer.GetComponent<BlobShadow>()) continue;
                renderer.material.mainTexture = tex;
            }
        }

        /// <summary>
        /// Supporters take their stats from the supporter record, but only when a Square or Play
        /// manager exists; otherwise the stats are left as they are. Monsters in an unfinished play
        /// get the scene's difficulty rates before avatarStats.initialize.
        /// </summary>
        private void updateStats()
        {
            if (isSupporter)
            {
                if (SquareManager.hasInstance() || PlayManager.hasInstance()) supporter.updateStats(this, false, false);
                return;
            }

            var stats = npcTemplate.baseStats;
            var sceneTemplate = SceneManager.instance.currentSceneTemplate;

            if (sceneTemplate != null && isMonster && MonoSingleton<PlayManager>.hasInstance() && !MonoSingleton<PlayManager>.instance.isFinished)
            {
                avatarStats.setDifficultyHP(sceneTemplate.difficultyHPRate);
                avatarStats.setDifficultyAttack(sceneTemplate.difficultyAttackRate);
                avatarStats.setDifficultyDefence(sceneTemplate.difficultyDefenceRate);
            }

            avatarStats.initialize(npcLevel, stats, _equipments, getFinalMaxHpRate(), 0, null);
        }

        /// <summary>
        /// Only elite and boss grades get a ground mark, and cinema entities never do.
        /// </summary>
        private void showMonsterGradeMark()
        {
            string fx = null;
            if (npcTemplate.monsterGrade == MonsterGrade.Value.Elite) fx = "FX_monster_targeting_elite";
            else if (npcTemplate.monsterGrade == MonsterGrade.Value.Boss) fx = "FX_monster_targeting_boss";

            if (string.IsNullOrEmpty(fx)) return;
            if (isCinemaEntity) return;

            showGroundMark(fx);
        }

        /// <summary>
        /// Clears the grab alarm, which also resets the grabbable flag, then releases the object to
        /// the pool for its npc code. When there is no pool, it destroys this component.
        /// </summary>
        private void recycle()
        {
            showGrabAlaram(false);

            var pool = ObjectPoolManager.getPool(npcTemplate.npcCode);
            if (pool == null) Destroy(this);
            else pool.release(gameObject);
        }

        /// <summary>
        /// Grabbable targets stay 5 seconds before sinking; others stay 1.5 seconds.
        /// </summary>
        private float getDespawnDelay()
        {
            return _isGrabbableTarget ? 5f : 1.5f;
        }
    }
}
