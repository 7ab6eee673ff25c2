/*
 * Defines the abstract base for every in-game entity: it caches its own components, keeps its type
 * and id, and tracks its summoner, summonees and drone controllers. Spawning registers it with the
 * entity ticker and the target indicator, and despawning undoes that, detaches it from its
 * summoner and releases its drones. An optional lifetime coroutine, hosted on PlayManager,
 * despawns it once enough game time has passed. Most interface members are empty or fixed defaults
 * for subclasses to override; the type-check helpers near the end combine the class checks with
 * the stored entity type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Rs2
{
    #region Components
    /// <summary>
    /// Abstract base that implements the spawn, effect, transform, summon, aggro, buff, render and
    /// tick interfaces. Most members are virtual with a neutral default, and subclasses such as
    /// characters override the ones that apply.
    /// </summary>
    public abstract class BaseEntity : MonoBehaviour,
    ISpawnable,
    IEffectable,
    ITransformable,
    ISummonable,
    IAggroable,
    IBuffable,
    IRenderable,
    ITickable
    {
        public bool isForGui { get; protected set; }
        /// <summary>
        /// Defaults to true, so canMove and hasMovement both return false unless a subclass
        /// overrides this.
        /// </summary>
        public virtual bool isStatic
        {
            get { return true; }
        }
        public virtual bool isBoss
        {
            get { return false; }
        }
        public virtual ElementType elementType
        {
            get { return ElementType.neutral; }
        }
        public bool isImmortal { get; private set; }
        /// <summary>
        /// Set only through setBaseLayer. isAllyEntity compares it with 9, for this entity and for
        /// its summoner.
        /// </summary>
        public int baseLayer { get; private set; }

        public UnityEngine.GameObject cachedGameObject { get; private set; }
        public Transform cachedTransform { get; private set; }
        public Collider cachedCollider { get; private set; }
        /// <summary>
        /// Unlike the other cached references, Awake does not fill this, so it stays null until a
        /// subclass assigns it.
        /// </summary>
        public Renderer cachedRenderer { get; protected set; }

        public EntitySkill cachedSkill { get; private set; }
        public EntityFx cachedFx { get; private set; }
        public BlobShadow blobShadow { get; private set; }

        public Transform effectPosition;
        public Transform rootBone;

        /// <summary>
        /// Kept as a raw enum value rather than an auto-property, so the isSupporter, isMonster and
        /// similar checks can compare it directly. initialize and setEntityType are the only
        /// writers.
        /// </summary>
        private EntityType.Value _entityType;
        public EntityType.Value entityType
        {
            get { return this._entityType; }
        }

        /// <summary>
        /// Stored as int and cast to EntityId on read; initialize resets it to 0 and setEntityId
        /// writes it.
        /// </summary>
        private int _entityId;
        public EntityId entityId
        {
            get { return (EntityId)_entityId; }
        }

        /// <summary>
        /// Builds a new EntityInfo on every read, so it is a snapshot of type and id at that
        /// moment, not a live link.
        /// </summary>
        public EntityInfo entityInfo
        {
            get { return new EntityInfo(this.entityType, this.entityId); }
        }

        public int entityCode { get; protected set; }

        public BaseEntity summoner { get; private set; }
        /// <summary>
        /// Created lazily by entitySummoned, so it is null until this entity first summons
        /// something; every reader checks for null.
        /// </summary>
        public List<BaseEntity> summonees { get; private set; }

        public Vector2 keepOffsetToSummoner { get; protected set; }
        /// <summary>
        /// Null until the first drone controller is created, and hasDrones tests only that. Once a
        /// controller exists, hasDrones stays true even after despawnDrones releases them all.
        /// </summary>
        public Dictionary<DataCode.Value, DroneController> droneControllers { get; private set; }

        /// <summary>
        /// Changed only by aggroGotFrom and aggroLost, with no floor and no ceiling, so the count
        /// is only right if each gain is matched by exactly one loss.
        /// </summary>
        public int aggroEntityCount { get; private set; }

        /// <summary>
        /// isCharacter, isPlayer and isNpc test the runtime class. The checks below test the stored
        /// entity type instead, so the two kinds of check can disagree.
        /// </summary>
        public bool isCharacter
        {
            get { return this is BaseCharacter; }
        }
        public bool isPlayer
        {
            get { return this is Player; }
        }
        public bool isNpc
        {
            get { return this is Npc; }
        }
        public bool isSupporter
        {
            get { return this._entityType == EntityType.Value.Supporter; }
        }
        public bool isMonster
        {
            get { return this._entityType == EntityType.Value.Monster; }
        }
        public bool isSummonee
        {
            get { return this._entityType == EntityType.Value.Summonee; }
        }
        public bool isDrone
        {
            get { return this._entityType == EntityType.Value.Drone; }
        }
        public bool isPet
        {
            get { return this._entityType == EntityType.Value.Pet; }
        }
        public bool isBreakable
        {
            get { return this._entityType == EntityType.Value.BreakableEntity; }
        }

        public bool hasDrones
        {
            get { return this.droneControllers != null; }
        }

        /// <summary>
        /// Players and supporters are kept after death; every other type is expected to be
        /// despawned.
        /// </summary>
        public bool shouldDespawnAfterDie
        {
            get { return !this.isPlayer && !this.isSupporter; }
        }

        public bool isTransformedBy { get; private set; }
        public RoleType.Value roleType { get; protected set; }
        public SubRoleType.Value subRoleType { get; protected set; }
        public bool isTankerType
        {
            get { return this.roleType == RoleType.Value.tanker; }
        }
        public bool isDealerType
        {
            get { return this.roleType == RoleType.Value.dealer; }
        }
        public bool isSupporterType
        {
            get { return this.roleType == RoleType.Value.supporter; }
        }

        /// <summary>
        /// The vertical distance, in world units, from the entity root to effectPosition, measured
        /// once in Start. For example, an effect point at y 3.5 above a root at y 2.0 gives 1.5.
        /// </summary>
        public float initialEffectPositionY { get; private set; }

        public bool isAllyInBattle { get; set; }
        public bool isCinemaEntity { get; set; }
        public bool isPacifist { get; set; }
        public bool isCinematicAlly { get; set; }

        /// <summary>
        /// Caches components once so later code avoids repeated lookups. EntityFx is added if it is
        /// missing, so cachedFx is never null after Awake; applyEffectResult and muteEntity rely on
        /// this without checking.
        /// </summary>
        protected virtual void Awake()
        {
            cachedGameObject = base.gameObject;
            cachedSkill = GetComponent<EntitySkill>();
            cachedTransform = transform;
            cachedFx = GetComponent<EntityFx>();
            if (cachedFx == null)
                cachedFx = cachedGameObject.AddComponent<EntityFx>();
            
            blobShadow = GetComponentInChildren<BlobShadow>();
            // The scale is captured here so setScale always multiplies this starting scale and
            // never the current one.
            _originalScale = cachedTransform.localScale;
            cachedCollider = GetComponent<Collider>();
        }

        protected virtual void Start()
        {
            // effectPosition is optional. Without it, initialEffectPositionY keeps its default of
            // 0.
            if (null != effectPosition)
            {
                initialEffectPositionY = effectPosition.position.y - cachedTransform.position.y;
            }
        }

        /// <summary>
        /// Pairs with the addEntity call in spawned, so a deactivated entity stops being held by
        /// the ticker, whether it was disabled directly or despawned.
        /// </summary>
        protected virtual void OnDisable()
        {
            GameManager.entityTicker.removeEntity(this);
        }

        public virtual void tick()
        {
        }

        /// <summary>
        /// The base version passes -1 as the third argument. getSummoneePosition passes 1 to the
        /// same helper.
        /// </summary>
        public virtual Vector3 navigatablePosition(Vector3 position, float maxDistance = 5.0f)
        {
            return Position.navigatablePosition(position, maxDistance, -1);
        }

        # region ISpawnable members

        /// <summary>
        /// Registers with the ticker before activating the GameObject. Activation runs OnEnable on
        /// its components, while OnDisable later removes the entity from the ticker again.
        /// </summary>
        public virtual void spawned()
        {
            GameManager.entityTicker.addEntity(this);
            this.cachedGameObject.SetActive(true);

            if (MonoSingleton<TargetIndicator>.hasInstance())
            {
                // Drones are never added to the target indicator, but despawned calls removeEntity
                // for every type, drones included.
                if (this._entityType != EntityType.Value.Drone)
                    MonoSingleton<TargetIndicator>.instance.addEntity(this);
            }
        }

        /// <summary>
        /// The summoner is told first so it drops this entity from its own list. This entity's
        /// summonees are only removed from the list, not despawned. Drones are released through
        /// despawnDrones, which does nothing when shouldControl is false.
        /// </summary>
        public virtual void despawned()
        {
            if (summoner != null)
                summoner.summoneeDespawned(this);

            // Stops any pending lifetime coroutine, so it cannot call despawn again for an entity
            // that is already despawned.
            cancelLifeTime();

            if (summonees != null)
                summonees.Clear();

            if (hasDrones)
                despawnDrones();

            if (MonoSingleton<TargetIndicator>.hasInstance())
                MonoSingleton<TargetIndicator>.instance.removeEntity(this);
        }

        public virtual void supporterSpawned(BaseEntity supporter)
        {
        }

        public virtual void supporterRevived(BaseEntity supporter)
        {
        }

        public virtual void droneSpawned(BaseEntity drone)
        {
        }
        public virtual void petSpawned(BaseEntity pet)
        {
        }

        /// <summary>
        /// The base class always reports spawned; subclasses may track this more precisely.
        /// </summary>
        public virtual bool isSpawned()
        {
            return true;
        }
        # endregion

        # region IEffectable members

        public virtual LayerMask getAoeLayerMask()
        {
            // With no EntitySkill, the mask is 0, which matches no layer, so nothing is hit by
            // area effects.
            if (this.cachedSkill != null)
                return this.cachedSkill.aoeLayerMask;

            return 0;
        }

        public virtual void showGrabAlaram(bool on)
        {
        }

        public virtual void dodged()
        {
        }

        public virtual void countered()
        {
        }

        public virtual void applyEffectResult(BaseEntity attacker, EffectResult effectResult, SkillTemplate skillTemplate, SkillStepTemplate skillStepTemplate, string messagePrefixTxtId = null)
        {
            // Only damaging results play a hit effect, and only when a step template is given.
            // Other results do nothing at this level.
            if (effectResult.isDamaged())
            {
                if (skillStepTemplate != null)
                    this.cachedFx.playCasteeHitEffect(skillStepTemplate, attacker, effectResult);
            }
        }
        # endregion

        # region ITransformable members

        public virtual void transformActivated()
        {
        }

        public virtual void transformDeactivated()
        {
        }

        public virtual bool isTransformActivated()
        {
            return false;
        }

        public virtual void transformedBy(BaseCharacter from)
        {
            // Once set, this stays true until initialize clears it. The argument is not stored.
            this.isTransformedBy = true;
        }
        # endregion

        # region ISummonable members
        public virtual void fillAllies(HashSet<BaseEntity> entities)
        {
        }

        /// <summary>
        /// Adds into the set the caller supplies, so results from several entities can be merged,
        /// and each summonee appears only once.
        /// </summary>
        public virtual void fillSummonees(HashSet<BaseEntity> entities)
        {
            if (summonees != null)
                entities.UnionWith(this.summonees);
        }

        public virtual void clearSummonees()
        {
            if (summonees != null)
                summonees.Clear();
        }

        /// <summary>
        /// Walks the summonees in order, counting those whose entityCode matches. When the count
        /// reaches maxEntityCount, it despawns the first match, the oldest in the list, and stops.
        /// For example, with max 2 and summonees [A(X), B(Y), C(X)], reaching C makes the count 2,
        /// so A is despawned. With fewer matches than the max, nothing happens.
        /// </summary>
        public virtual void despawnSummonee(DataCode.Value entityCode, byte maxEntityCount)
        {
            int numOfSummoned = 0;
            int index = 0;

            // maxEntityCount is a byte, so this returns early only when it is 0.
            if (maxEntityCount <= 0)
                return;

            if (this.summonees == null)
                return;

            int count = this.summonees.Count;
            BaseEntity targetEntity = null;

            while (index < count)
            {
                BaseEntity entity = this.summonees[index];
                if (entity.entityCode == (int)entityCode)
                {
                    if (targetEntity == null)
                        targetEntity = entity;

                    numOfSummoned++;

                    if (numOfSummoned >= maxEntityCount)
                    {
                        // Deactivated before the despawn. PlayManager is used when it exists;
                        // otherwise despawned is called directly.
                        targetEntity.gameObject.SetActive(false);
                        if (MonoSingleton<PlayManager>.hasInstance())
                            MonoSingleton<PlayManager>.instance.despawn(targetEntity);
                        else
                            targetEntity.despawned();

                        return;
                    }
                }
                index++;
            }
        }

        /// <summary>
        /// Adds without checking for duplicates. Adding the same entity twice gives two entries,
        /// and summoneeDespawned's Remove takes out only the first.
        /// </summary>
        public virtual void entitySummoned(BaseEntity summonee)
        {
            if (this.summonees == null)
                this.summonees = new List<BaseEntity>();

            this.summonees.Add(summonee);
        }

        public virtual void summoneeDied(BaseEntity summonee)
        {
        }

        public virtual void summoneeDespawned(BaseEntity summonee)
        {
            if (this.summonees != null)
                this.summonees.Remove(summonee);
        }

        /// <summary>
        /// Starts from the summon point, then moves keepDistance along the summoner's yaw plus
        /// formationAngle, using sin for x and cos for z. For example, yaw 0 and formationAngle 90
        /// give radian π/2, so x increases by keepDistance and z is unchanged. The result is then
        /// snapped with a 20-unit search distance.
        /// </summary>
        public virtual Vector3 getSummoneePosition(EntityPart.Value entityPart, float formationAngle, float keepDistance)
        {
            Vector3 position = getSummonPosition(entityPart);

            if (keepDistance > 0)
            {
                Quaternion rotation = cachedTransform.rotation;
                Vector3 eulerAngles = rotation.eulerAngles;
                float angle = eulerAngles.y;

                float radian = (formationAngle + angle) * Mathf.Deg2Rad;
                position.x += Mathf.Sin(radian) * keepDistance;
                position.z += Mathf.Cos(radian) * keepDistance;
            }

            return Position.navigatablePosition(position, 20.0f, 1);
        }

        /// <summary>
        /// Checks both directions of the link: the other entity's summoner field, then this
        /// entity's own list. A relationship recorded on only one side still counts.
        /// </summary>
        public virtual bool isSummonerOf(BaseEntity entity)
        {
            if (entity.summoner == this)
                return true;

            return (this.summonees != null && this.summonees.IndexOf(entity) >= 0);
        }

        /// <summary>
        /// The base version ignores entityPart and uses the root position; subclasses can return a
        /// bone or socket.
        /// </summary>
        protected virtual Vector3 getSummonPosition(EntityPart.Value entityPart)
        {
            return cachedTransform.position;
        }
        # endregion

        # region IAggroable members

        public virtual void aggroGotFrom(BaseEntity entity)
        {
            this.aggroEntityCount++;
        }

        public virtual void aggroLost(BaseEntity entity)
        {
            this.aggroEntityCount--;
        }
        # endregion

        # region IBuffable members

        public virtual void buffAdded(Buff buff)
        {
        }

        public virtual void buffRemoved(Buff buff)
        {
        }

        public virtual void buffOverapped(Buff buff)
        {
        }
        # endregion

        # region IRenderable members

        public virtual void materialChanged()
        {
        }

        public virtual void setLoopback(bool on)
        {
        }
        # endregion

        #region multiplay synchronization
        public virtual void aiReplaced(bool hasAuthority)
        {
        }

        public virtual void hostMigrated()
        {
        }

        public virtual bool isAiControlling()
        {
            return true;
        }
        # endregion

        /// <summary>
        /// Resets the per-spawn flags and id to defaults and sets the type and summoner. It is not
        /// called from Awake, so the caller must call it before the type checks and summoner-based
        /// checks give meaningful results.
        /// </summary>
        public virtual void initialize(EntityType.Value entityType, BaseEntity summoner)
        {
            this.isTransformedBy = false;
            this.isCinematicAlly = false;

            this._entityId = 0;
            this._entityType = entityType;

            this.isCinemaEntity = false;
            this.isPacifist = false;

            this.summoner = summoner;

            // The loop-effect setup goes through MainThreadManager.Run instead of being called
            // inline, and cachedFx is null-checked inside the callback.
            MainThreadManager.Run(() => 
            {
                if (this.cachedFx != null)
                {
                    this.cachedFx.setLoopEffets();
                }
            });
        }

        public virtual void increaseHp(int hp, BaseEntity healer)
        {
        }

        public virtual bool decreaseHp(int hp, BaseEntity attacker, bool isBlocked = false, bool isBlow = false, bool isCritical = false, bool shouldIgnoreInvincible = false, string messageDot = null, ElementType type = ElementType.neutral, ElementBonus bonus = ElementBonus.none)
        {
            return false;
        }

        /// <summary>
        /// Records every transform's current layer in originalLayers, then sets the whole hierarchy
        /// to the given layer. A second call before restoreLayers clears the record and saves the
        /// layers as they are at that moment.
        /// </summary>
        public virtual void setTemporaryLayers(int layer)
        {
            if(this.originalLayers == null)
            {
                this.originalLayers = new Dictionary<Transform, int>();
            }
            else
            { 
               this.originalLayers.Clear();
            }

            setTemporaryLayer(cachedGameObject, layer);
        }

        /// <summary>
        /// Does nothing unless setTemporaryLayers ran first. Each transform's layer is looked up by
        /// key, so the hierarchy must contain the same transforms as when the layers were recorded.
        /// The map is then set to null so another restore does nothing.
        /// </summary>
        public virtual void restoreLayers()
        {
            if (this.originalLayers == null)
                return;

            this.restroLayer(cachedGameObject);

            this.originalLayers.Clear();
            this.originalLayers = null;
        }

        public virtual void increaseCp(int cp, BaseEntity healer, bool isByItem = false)
        {
        }

        public virtual void decreaseCp(int cp)
        {
        }

        public virtual void stoodBy(bool on)
        {
        }
        public virtual bool canMove()
        {
            return !this.isStatic;
        }

        public virtual bool canRotate()
        {
            return false;
        }

        /// <summary>
        /// Controls the entity when there is no PlayManager, in single play, or when this client is
        /// the host in multiplay. Other clients return false.
        /// </summary>
        public virtual bool shouldControl()
        {
            if (!MonoSingleton<PlayManager>.hasInstance())
                return true;

            return (!MonoSingleton<PlayManager>.instance.isMultiPlaying || MonoSingleton<PlayManager>.instance.isHost);
        }

        public virtual bool shouldSynchronize()
        {
            return false;
        }

        public virtual bool shouldDecide()
        {
            return true;
        }

        public virtual bool shouldSyncTransform()
        {
            return true;
        }

        public virtual bool isLocalPlayer()
        {
            return false;
        }

        public virtual bool isNetworkEntity()
        {
            return false;
        }

        public virtual bool isDead()
        {
            // Unity overloads == so that a destroyed object compares equal to null. A destroyed
            // entity therefore counts as dead, as does one that is inactive or disabled.
            if (this == null)
                return true;

            return (!this.isActiveAndEnabled);
        }

        public virtual bool isCorpse()
        {
            return isDead();
        }

        public virtual bool isHittable()
        {
            return false;
        }

        public virtual bool isInvincible()
        {
            return false;
        }

        public virtual bool isSuperArmor()
        {
            return false;
        }

        /// <summary>
        /// The base rule treats every other entity as hostile. It is false for null and for an
        /// entity on the same GameObject.
        /// </summary>
        public virtual bool isHostileTo(BaseEntity entity)
        {
            if (entity == null)
                return false;

            if (entity.cachedGameObject == this.cachedGameObject)
                return false;

            return true;
        }

        public virtual bool isInBattle()
        {
            return false;
        }

        public virtual int getLevel()
        {
            return 1;
        }

        public virtual float getRadius()
        {
            // Uses the x component of the local scale as the radius, so the reported size follows
            // setScale.
            return this.cachedTransform.localScale.x;
        }

        protected virtual void lifeTimeStarted(float duration)
        {

        }

        /// <summary>
        /// Skips the despawn if the entity is already dead, meaning destroyed, inactive or
        /// disabled. Unlike cancelLifeTime, it assumes a PlayManager instance exists.
        /// </summary>
        protected virtual void lifeTimeFinished()
        {
            if (!isDead())
                MonoSingleton<PlayManager>.instance.despawn(this);
        }

        /// <summary>
        /// Looks up the drone template by code, then hands spawning to the single controller for
        /// that code, creating the controller on first use.
        /// </summary>
        public void spawnDrones(SummonDroneInfo info)
        {
            DroneTemplate template = BaseDataTable<DroneTable, DroneTemplate, DataCode.Value>.instance.getTemplate(
                info.droneCode);

            DroneController controller = getOrAddDroneController(template);
            controller.spawnDrones(info);
        }

        public void despawnDrones()
        {
            if (!this.shouldControl())
                return;

            if (this.droneControllers != null)
            {
                foreach (var kv in droneControllers)
                {
                    DroneController controller = kv.Value;
                    controller.release();
                }
            }
        }

        /// <summary>
        /// Uses the same one-controller-per-code lookup as spawnDrones, but registers a drone that
        /// was already spawned elsewhere.
        /// </summary>
        public void remoteDroneSpawned(Drone drone, DroneTemplate droneTemplate, int droneIndex, bool isDroneDirectionOrderCross, float summonTimeOffset)
        {
            DroneController controller = this.getOrAddDroneController(droneTemplate);
            controller.remoteDroneSpawned(drone, droneTemplate, droneIndex, isDroneDirectionOrderCross, this);
        }

        public Vector3 getDroneSpawnPoint(BaseEntity summoner, DroneTemplate template)
        {
            // Places the point relative to the summoner's transform using the template's rotation,
            // distance and height. Distance and height are chosen by whether the summoner is
            // transformed. The result is not snapped to a navigable spot.
            Vector3 position = Position.getDestinationWithoutNavigatablePosition(summoner.cachedTransform,
                template.spawnRotation,
                template.spawnDistance(summoner.isTransformActivated()),
                template.spawnHeight(summoner.isTransformActivated()));

            return position;
        }

        public DroneController getDroneController(DataCode.Value droneCode)
        {
            if (this.droneControllers == null)
                return null;

            DroneController controller = null;
            // TryGetValue leaves controller null when the code is absent, so a missing code
            // returns null.
            this.droneControllers.TryGetValue(droneCode, out controller);

            return controller;
        }

        /// <summary>
        /// Keeps exactly one controller per drone code. The dictionary is created on first use with
        /// DataCodeComparer as its key comparer.
        /// </summary>
        private DroneController getOrAddDroneController(DroneTemplate droneTemplate)
        {
            DroneController controller;
            if (this.droneControllers != null)
            {
                if (this.droneControllers.TryGetValue(droneTemplate.droneCode, out controller))
                    return controller;
            }
            else
                this.droneControllers = new Dictionary<DataCode.Value, DroneController>(new DataCodeComparer());

            controller = createDroneController(droneTemplate);
            this.droneControllers.Add(droneTemplate.droneCode, controller);

            return controller;
        }

        private DroneController createDroneController(DroneTemplate droneTemplate)
        {
            // Each controller is its own child GameObject, named after the template's drone code
            // so it can be told apart in the hierarchy.
            DroneController controller = NGUITools.AddChild<DroneController>(this.gameObject);
            controller.name = string.Format("DroneController_{0}", droneTemplate.entry.drone_code);
            controller.initialize(this, droneTemplate);

            return controller;
        }

        public void setPosition(Vector3 position)
        {
            cachedTransform.position = position;
        }

        public void addPosition(Vector3 position)
        {
            cachedTransform.position += position;
        }

        public void setRotation(Quaternion rotation)
        {
            cachedTransform.rotation = rotation;
        }

        public void setRotation(Vector3 direction)
        {
            setRotation(Quaternion.LookRotation(direction));
        }

        public void setLocalRotation(Quaternion rotation)
        {
            cachedTransform.localRotation = rotation;
        }

        /// <summary>
        /// Relative to the scale captured in Awake. For example, an original of (0.5, 0.5, 0.5)
        /// with scale 2 gives (1, 1, 1), and calling it again with 2 still gives (1, 1, 1).
        /// </summary>
        public void setScale(float scale)
        {
            cachedTransform.localScale = this._originalScale * scale;
        }

        public void setBaseLayer(int layer)
        {
            // NGUITools.SetLayer applies the layer to the whole hierarchy; baseLayer remembers it
            // for the ally checks.
            NGUITools.SetLayer(gameObject, layer);
            this.baseLayer = layer;
        }

        public void setEntityType(EntityType.Value _entityType)
        {
            this._entityType = _entityType;
        }

        /// <summary>
        /// The id is always stored, but only non-players are renamed. Anything from the first '('
        /// onward is removed before the new suffix is added, so repeated calls do not stack. For
        /// example, "Goblin(Monster/3)" with id 7 becomes "Goblin(Monster/7)".
        /// </summary>
        public void setEntityId(EntityId entityId)
        {
            this._entityId = (int)entityId;
            if (this.isPlayer)
                return;

            int index = base.name.IndexOf('(');
            if (index >= 0)
                base.name = base.name.Substring(0, index);

            base.name = string.Format("{0}({1}/{2})", base.name, this.entityType, this._entityId);
        }

        public void setImmortal(bool isImmortal)
        {
            this.isImmortal = isImmortal;
        }
        private Vector3 _originalScale;

        private Coroutine _lifeTimeCoroutine;
        /// <summary>
        /// Any earlier timer is cancelled first, so only one runs at a time. A time of 0 or less
        /// just cancels. The coroutine runs on PlayManager rather than on this entity.
        /// </summary>
        public void setLifeTime(float time)
        {
            cancelLifeTime();
            if (time > 0)
                _lifeTimeCoroutine = MonoSingleton<PlayManager>.instance.StartCoroutine(doWaitForLifeTime(time));
        }

        /// <summary>
        /// Ends the lifetime immediately, either from outside or when the timer completes. The
        /// handle is cleared before lifeTimeFinished so that the despawn, which calls
        /// cancelLifeTime, finds nothing left to stop.
        /// </summary>
        public void stopLifeTimeCoroutine()
        {
            if (_lifeTimeCoroutine != null)
            {
                MonoSingleton<PlayManager>.instance.StopCoroutine(_lifeTimeCoroutine);
                _lifeTimeCoroutine = null;
            }

            lifeTimeFinished();
        }

        private void cancelLifeTime()
        {
            if (_lifeTimeCoroutine != null && MonoSingleton<PlayManager>.hasInstance())
                MonoSingleton<PlayManager>.instance.StopCoroutine(_lifeTimeCoroutine);
            _lifeTimeCoroutine = null;
        }

        /// <summary>
        /// Adds TimeManager.gameDeltaTime once per frame after yielding, so the wait follows game
        /// time. For example, a duration of 1.0 with steps of 0.3 finishes after the fourth frame,
        /// at 1.2.
        /// </summary>
        private IEnumerator doWaitForLifeTime(float duration)
        {
            lifeTimeStarted(duration);
            float elapsed = 0.0f;
            while (elapsed < duration)
            {
                yield return null;
                elapsed += TimeManager.gameDeltaTime;
            }

            // Uses Unity's null check in case the entity was destroyed while the coroutine was
            // waiting.
            if (this != null)
                stopLifeTimeCoroutine();
        }

        public Dictionary<UnityEngine.Transform, int> originalLayers;

        /// <summary>
        /// Walks the hierarchy depth-first, recording each transform's layer before changing it.
        /// Dictionary.Add throws if a transform is already recorded, which is why
        /// setTemporaryLayers clears the map first.
        /// </summary>
        private void setTemporaryLayer(UnityEngine.GameObject go, int layer)
        {
            originalLayers.Add(go.transform, go.layer);
            go.layer = layer;

            int count = go.transform.childCount;
            for (int i = 0; i < count; ++i)
            {
                Transform child = go.transform.GetChild(i);
                setTemporaryLayer(child.gameObject, layer);
            }
        }

        /// <summary>
        /// Restores children before the parent. Every transform visited must already be in
        /// originalLayers.
        /// </summary>
        private void restroLayer(UnityEngine.GameObject go)
        {
            int count = go.transform.childCount;
            for (int i = 0; i < count; ++i)
            {
                Transform child = go.transform.GetChild(i);
                restroLayer(child.gameObject);
            }

            go.layer = originalLayers[go.transform];
        }

        public void muteEntity()
        {
            cachedFx.setLobbyCharacter();
        }

        # region checkings for entity type
        /// <summary>
        /// Pets, summonees and drones are the only types reported as summoned, judged from the
        /// stored entity type, not from whether summoner is set.
        /// </summary>
        public virtual bool hasSummoner()
        {
            if (isPet)
                return true;
            if (isSummonee)
                return true;
            if (isDrone)
                return true;
            return false;
        }

        /// <summary>
        /// Only characters that are neither drones nor pets take part in aggro.
        /// </summary>
        public bool hasAggro()
        {
            if (isCharacter == false)
                return false;

            return !isDrone && !isPet;
        }

        /// <summary>
        /// Requires a non-static character that is neither a drone nor a pet.
        /// </summary>
        public bool hasMovement()
        {
            if (isStatic)
                return false;

            if (isCharacter == false || isDrone)
                return false;

            return isPet == false;
        }

        /// <summary>
        /// Only drones are excluded, since they are handled through DroneController rather than
        /// directly.
        /// </summary>
        public bool isManaged()
        {
            return (isDrone == false);
        }

        public bool canUpdateStats()
        {
            if (isCharacter == false)
                return false;

            if (isDrone || isPet)
                return false;

            return true;
        }

        public bool shouldUseNavMeshAgent()
        {
            if (isCharacter == false)
                return false;

            if (isDrone || isPet)
                return false;

            return true;
        }

        /// <summary>
        /// Characters only, and not pets, cinema entities or drones.
        /// </summary>
        public bool shouldShowAllyGroundMark()
        {
            if (isCharacter == false)
                return false;

            if (isPet)
                return false;

            if (isCinemaEntity)
                return false;

            if (isDrone)
                return false;

            return true;
        }

        /// <summary>
        /// Any character except drones.
        /// </summary>
        public bool shouldSynchronizeStateAndTransform()
        {
            if (isCharacter == false)
                return false;

            if (isDrone)
                return false;

            return true;
        }

        #endregion

        /// <summary>
        /// Summoned types take their ally status from their summoner: a local player or a summoner
        /// with baseLayer 9. This assumes summoner was set in initialize. Other entities count as
        /// allies if their own baseLayer is 9 or they are the local player.
        /// </summary>
        public bool isAllyEntity()
        {
            if (hasSummoner())
                return (summoner.isLocalPlayer() || summoner.baseLayer == 9);

            if (baseLayer == 9)
                return true;
            return isLocalPlayer();
        }
    }
    #endregion
}
