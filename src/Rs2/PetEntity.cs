/*
 * Controls a pet that trails its owner's stand by setting its position directly instead of using
 * the nav mesh. spawned turns off the collider and the agent, and attachTo starts a per-frame
 * coroutine that moves the pet according to its AI state code whenever shouldControl allows. In
 * idle, a floating pet eases toward the stand each frame, and a ground pet runs when far and
 * otherwise switches between random run and idle phases. In combat, projectile pets face their
 * target; in returnToHome, the pet eases back and sets isReturned when close, which the pet return
 * state watches. initialize must run first, because it sets petData, which the movement template
 * comes from.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
    public class PetEntity : Npc
    {
        /// <summary>
        /// Raised by spawnHeight in initialize, so the visible mesh can float above the entity's
        /// own position.
        /// </summary>
        [SerializeField] private Transform _rootMesh;

        public PetData petData { get; private set; }
        public PetMovementTemplate petMovementTemplate => petData.petMovementTemplate;
        public PetAI petAI => cachedNpcAI as PetAI;
        public PetStand targetPetStand { get; private set; }
        public bool isReturned { get; private set; }

        public Player owner => _owner;

        
        private Player             _owner;
        private Coroutine          _followStandCoroutine;
        private PetAnimation       _petAnimation;
        private PetSkill           _petSkill;
        private Transform          _targetTransform;
        /// <summary>
        /// Ground idle timer: each phase lasts a random 0–3 s, and _moveToggle flips between
        /// running and idling whenever a phase ends.
        /// </summary>
        private float              _waitTime;
        private float              _currentWaitTime;
        private bool               _moveToggle;
        private float              _chaseTime;
        private Vector3            _cahseStartPosition;

        protected override void Awake()
        {
            base.Awake();
            _petSkill      = cachedSkill as PetSkill;
            _petAnimation =  cachedCharacterAnimation as PetAnimation;
        }
        
        public override void spawned()
        {
            base.spawned();

            // Passive skills are only activated when a PlayManager exists.
            if (MonoSingleton<PlayManager>.hasInstance())
            {
                //skill setting
                _petSkill.activatePetPassiveSkills();
            }

            if (headMessage != null)
            {
                headMessage.hide();
            }

            // The collider and nav agent are off because follow moves the pet by setting its
            // position directly.
            enableCollider(false, false);
            cachedCharacterMovement.enableNavMeshAgent(false);
        }

        public override void despawned()
        {
            base.despawned();

            stopFollowStand();
        }

        /// <summary>
        /// Always false, so code asking the entity directly never sees a dead pet; petSkillFinished
        /// checks the AI state instead.
        /// </summary>
        public override bool isDead()
        {
            return false;
        }
        
        public override void summonerRevived()
        {
            base.summonerRevived();

            // Clears skill cooldowns when the summoner revives, and clears the HUD's cooldown
            // display too when isPet.
            cachedCharacterSkill.resetCooldownTime(DataCode.Value.Invalid);
            
            if (isPet)
            {
                MonoSingleton<HudController>.instance.resetCooldownTime(this);
            }
        }
        
        /// <summary>
        /// Order matters: petData and npcTemplate are set before base.initialize, while stats and
        /// level are applied after it. _owner is null if the summoner is not a Player.
        /// </summary>
        public void initialize(PetData petData, BaseEntity summoner)
        {
            this.petData = petData;

            //pet template
            entityCode = (int) petData.petTemplate.npcCode;
            npcTemplate = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate(petData.petTemplate.npcCode);

            _owner   = summoner as Player;

            setEntityType(EntityType.Value.Pet);

            setLayer(entityType, summoner);

            _equipments = getDefaultEquipments(npcTemplate);

            base.initialize(entityType, summoner);

            var avatarStats = new AvatarStats();
            // A new AvatarStats is filled from the summoner's stats at initialize time, so the
            // pet's stats are based on its owner's.
            avatarStats.copyFromAvatarStats((summoner as BaseCharacter).avatarStats);

            setAvatarStats(avatarStats);

            this.npcLevel = summoner.getLevel();

            _rootMesh.localPosition = new Vector3(0, petMovementTemplate.spawnHeight, 0);
        }

        /// <summary>
        /// Any earlier follow coroutine is stopped first, so only one runs per pet.
        /// </summary>
        public void attachTo(PetStand petStand)
        {
            stopFollowStand();

            targetPetStand    = petStand;

            _followStandCoroutine = StartCoroutine(follow());
        }

        public void stopFollowStand()
        {
            if (_followStandCoroutine != null)
            {
                StopCoroutine(_followStandCoroutine);

                _followStandCoroutine = null;
            }
        }

        /// <summary>
        /// Once a skill ends, sends the pet home unless it is dead or already returning.
        /// </summary>
        public void petSkillFinished()
        {
            if (_ai.currentState.isDead())                return;
            if (_ai.currentState.isReturningToHome()) return;
            
            _ai.trigger(NpcAiTriggerId.returnTo);
        }
        
        public float getChaseTime()
        {
            return _chaseTime;
        }

        public void resetChaseTime()
        {
            _chaseTime = 0f;
        }

        public void setChaseStartPosition()
        {
            _cahseStartPosition = cachedTransform.position;
        }

        /// <summary>
        /// Returns -1 without petData; callers subtract 1 from the slot to index 0-based arrays.
        /// </summary>
        public sbyte getSlot()
        {
            if (petData == null)
                return -1;
            return petData.slot;
        }
        
        /// <summary>
        /// Waits one frame before each step and loops until stopFollowStand ends it.
        /// </summary>
        private IEnumerator follow()
        {
            while (true)
            {
                yield return null;

                if (shouldControl())
                {
                    followAct();
                }
            }
        }

        /// <summary>
        /// AI states other than idle, combat and returnToHome leave the pet where it is.
        /// </summary>
        private void followAct()
        {
            var currentState = _ai.currentState.getCode();

            switch (currentState)
            {
                case NpcAiState.Code.idle:
                    followStand();
                    break;
                case NpcAiState.Code.combat:
                    if (petMovementTemplate.skillType == PetSkillType.Projectile)
                        lookAtTarget();
                    break;
                case NpcAiState.Code.returnToHome:
                    returnToStand();
                    break;
                default:
                    break;
            }
        }

        private void followStand()
        {
            float distance = 0;

            if (targetPetStand == null) return;

            // This is a squared distance, so the thresholds below square the template values; for
            // example, a spawnDistance of 4 becomes 16.
            distance = UnityEngine.Vector3.SqrMagnitude(targetPetStand.cachedTransform.position - cachedTransform.position);

            switch (petMovementTemplate.moveType)
            {
                case PetMoveType.Ground:
                    moveTypeGroundObject(distance);
                    break;

                case PetMoveType.Floating:
                    moveTypeFloatingObject(distance);
                    break;
            }
        }

        /// <summary>
        /// Beyond spawnDistance the position is set as given; within it, the position goes through
        /// navigatablePosition with 5f first.
        /// </summary>
        private void setNavigatablePosition( float distance, Vector3 position)
        {
            if (distance > petMovementTemplate.spawnDistance * petMovementTemplate.spawnDistance)
            {
                setPosition(position);
            }
            else
            {
                setPosition(Position.navigatablePosition(position, 5f));
            }
        }
        
        /// <summary>
        /// Each frame covers a connectionStrength share of the remaining gap; at 0.1, that is 10% a
        /// frame, so the pet slows near the stand and its speed depends on frame rate. Beyond
        /// floatingTypeRotationStartDistance it faces its travel direction and runs; nearer, it
        /// eases toward the owner's rotation and idles.
        /// </summary>
        private void moveTypeFloatingObject(float distance)
        {
            setPosition(Vector3.Lerp(cachedTransform.position, targetPetStand.cachedTransform.position,petMovementTemplate.connectionStrength));

            var           targetTriggerPosition = targetPetStand.cachedTransform.position - cachedTransform.position;

            // Zeroing y ignores height, so a pet hovering above its stand does not count as far
            // away.
            targetTriggerPosition.y = 0f;
            float triggerSqrDistance = UnityEngine.Vector3.SqrMagnitude(targetTriggerPosition);
            targetTriggerPosition   = targetTriggerPosition.normalized;

            float rotationStartDistance = petMovementTemplate.floatingTypeRotationStartDistance * petMovementTemplate.floatingTypeRotationStartDistance;
            
            if (triggerSqrDistance > rotationStartDistance)
            {
                setRotation(targetTriggerPosition);

                _petAnimation.setPetRunAnimation();
            }
            else
            {
                var rotation = Quaternion.Lerp(cachedTransform.rotation,
                    _owner.cachedTransform.rotation, petMovementTemplate.rotationStrength);

                setRotation(rotation);
                _petAnimation.setPetIdleAnimation();
            }
        }

        /// <summary>
        /// The far test doubles the squared threshold, which means about 1.41 times the distance: a
        /// groundTypePassedbyRotationStartDistance of 2 squares to 4, doubles to 8, and is passed
        /// beyond about 2.83 units.
        /// </summary>
        private void moveTypeGroundObject(float distance)
        {
            var targetTriggerPosition = targetPetStand.cachedTransform.position - cachedTransform.position;

            targetTriggerPosition.y = 0f;
            targetTriggerPosition   = targetTriggerPosition.normalized;
            
            Vector2 targetDir         = new Vector2(targetTriggerPosition.x, targetTriggerPosition.z);
            Vector2 currentDir        = new Vector2(cachedTransform.forward.x, cachedTransform.forward.z);

            // Positive when the pet already faces within 90° of the stand.
            float pupDir              = Vector2.Dot(currentDir,  targetDir);

            float rotationStartDistance = petMovementTemplate.groundTypePassedbyRotationStartDistance * petMovementTemplate.groundTypePassedbyRotationStartDistance;
            
            if (distance > rotationStartDistance * 2f)
            {
                setPosition(Vector3.Lerp(cachedTransform.position, targetPetStand.cachedTransform.position,
                    petMovementTemplate.connectionStrength));

                _petAnimation.setPetRunAnimation();
                _moveToggle = true;
            }
            else
            {
                _currentWaitTime += Time.deltaTime;

                if (_currentWaitTime >= _waitTime)
                {
                    _currentWaitTime = 0f;
                    // Each elapsed phase draws a new random length and flips between running and
                    // idling.
                    _waitTime        = Random.Range(0f, 3f);

                    _moveToggle = !_moveToggle;
                }

                if (_moveToggle)
                {
                    _petAnimation.setPetRunAnimation();

                    // Moves straight forward at groundTypeMoveSpeed plus the squared distance per
                    // second; for example, a speed of 1 at distance 2 gives 1 + 4 = 5 units per
                    // second.
                    setNavigatablePosition(distance,cachedTransform.position + cachedTransform.forward * (petMovementTemplate.groundTypeMoveSpeed + distance) * Time.deltaTime);
                }
                else
                {
                    _petAnimation.setPetIdleAnimation();
                }
            }

            // The pet steers only while running, when it faces the stand or is beyond the rotation
            // distance. Each frame it picks a random ±0.1 sideways offset, which makes it wobble,
            // and turns at twice rotationStrength.
            if (pupDir > 0f || distance > rotationStartDistance)
            {
                if (_moveToggle)
                {
                    float dirValue = Random.Range(0, 2) == 0 ? 0.1f : -0.1f;
                    var   rotation = Quaternion.Lerp(cachedTransform.rotation,
                        Quaternion.LookRotation(targetTriggerPosition + cachedTransform.right * dirValue)
                        , petMovementTemplate.rotationStrength * 2);
                    setRotation(rotation);
                }
            }
        }

        private void rotateToTarget()
        {
            var direction = _targetTransform.position - cachedTransform.position;
            direction.y = 0;
            var normalized = direction.normalized;
            
            setRotation(normalized);
        }

        /// <summary>
        /// Faces the AI's current target, or the stand when there is none; with no target,
        /// targetPetStand must be set.
        /// </summary>
        public void lookAtTarget()
        {
            if (_ai.currentTarget != null)
            {
                _targetTransform = _ai.currentTarget.cachedTransform;
                rotateToTarget();
            }
            else
            {
                _targetTransform = targetPetStand.cachedTransform;
                rotateToTarget();
            }
        }

        private void returnToStand()
        {
            if (targetPetStand == null)
            {
                return;
            }
            var targetTriggerPosition = targetPetStand.cachedTransform.position - cachedTransform.position;

            targetTriggerPosition.y = 0;

            var normalized = targetTriggerPosition.normalized;

            // Within about 0.316 units horizontally (the square root of 0.1), the pet snaps onto
            // the stand, flags isReturned and idles.
            if (UnityEngine.Vector3.SqrMagnitude(targetTriggerPosition) < 0.1f)
            {
                setPosition(targetPetStand.cachedTransform.position);

                isReturned = true;

                _petAnimation.setPetIdleAnimation();

                return;
            }

            // Returns at double connectionStrength, faster than it follows, and clears isReturned
            // on every frame it is still away.
            setPosition(Vector3.Lerp(cachedTransform.position, targetPetStand.cachedTransform.position,
                petMovementTemplate.connectionStrength * 2));

            setRotation(normalized);

            isReturned = false;

            _petAnimation.setPetRunAnimation();
        }
    }
}
