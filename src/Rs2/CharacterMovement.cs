/*
 * Moves a character each tick through its CharacterController, with the heading coming from
 * subclass input, the dash skill, a NavMeshAgent path, animator root motion or a skill speed
 * curve. When a SquareManager instance exists, tick only tracks agent movement. Otherwise
 * shouldUpdatePosition decides whether script-driven motion applies, and tick then smooths heading
 * and speed, applies gravity, moves and rotates. Reactions such as knockBack, knockDown and
 * beDraggedTo set _moveDirection, _moveSpeed and _verticalSpeed and fire a character trigger, and
 * public helpers decay or grow that speed on later frames. Awake caches the sibling components
 * that Start and every later call rely on.
 */
using UnityEngine;
using UnityEngine.AI;

using System.Runtime.CompilerServices;

namespace Rs2
{
    /* 캐릭터의 움직임을 제어하는 모듈입니다. */
    public abstract class CharacterMovement : MonoBehaviour, ITickable
    {
        /// <summary>
        /// Subtracted from _verticalSpeed per second while airborne and used by
        /// calculateJumpVerticalSpeed, whose square root needs it non-negative.
        /// </summary>
        public float gravity;
        /// <summary>
        /// Per-second factor for blending _moveSpeed toward its target. Mathf.Lerp clamps
        /// speedSmoothing * deltaTime at 1, so a large value reaches the target in one tick.
        /// </summary>
        public float speedSmoothing;
        /// <summary>
        /// Degrees per second the heading may turn once speed is at least 90% of runSpeed.
        /// </summary>
        public float rotateSpeed;

        /// <summary>
        /// When set, initNavMeshAgent copies the controller's radius and height to the agent so
        /// pathing uses the collision size.
        /// </summary>
        [SerializeField]
        private bool shouldSyncNavMeshAgentRadiusAndHeight;

        /// <summary>
        /// Heading multiplied by _moveSpeed in updatePosition; zero when stopped.
        /// </summary>
        private Vector3 _moveDirection;
        /// <summary>
        /// Facing that updateRotation applies; a zero vector falls back to transform.forward there.
        /// </summary>
        private Vector3 _lookDirection;
        /// <summary>
        /// Vertical velocity per second; held at -0.01 while grounded and reduced by gravity while
        /// airborne.
        /// </summary>
        private float _verticalSpeed;
        /// <summary>
        /// Horizontal speed, smoothed during normal movement and set directly by knock-back,
        /// knock-down and drag.
        /// </summary>
        private float _moveSpeed;
        /// <summary>
        /// Result of the last controller Move; isGrounded checks it for a Below contact first.
        /// </summary>
        private CollisionFlags _collisionFlags;
        /// <summary>
        /// Set by didJump and cleared by landed only after the apex, so a launch frame that still
        /// touches ground is not taken as a landing.
        /// </summary>
        private bool _jumping;
        private bool _jumpingReachedApex;
        /// <summary>
        /// Drag target, and the previous squared distance to it; the latter starts at
        /// float.MaxValue so the first check never reads as moving away.
        /// </summary>
        private Vector3 _draggedDestination;
        private float _draggedPrevDistanceSq;
        private bool _shouldApplyRootMotion;
        /// <summary>
        /// Set when smoothing picks a new facing; updateRotation applies it and clears it.
        /// </summary>
        private bool _shouldUpdateRotation;
        /// <summary>
        /// Set only when SetDestination succeeds and cleared by stop; isAgentMoving also needs the
        /// agent enabled.
        /// </summary>
        private bool _isAgentMoving;

        protected Transform _transform;
        protected Animator _animator;
        protected CharacterController _characterController;
        protected CharacterAnimation _animation;
        protected CharacterFx _fx;
        protected CharacterSkill _skill;
        protected BaseCharacter _character;
        protected NavMeshAgent _navMeshAgent;

        public float runSpeed { get; private set; }

        public float speedRate { get; private set; }

        public Vector3 moveDirection
        {
            get { return _moveDirection; }
        }

        /// <summary>
        /// Reports zero while attacking, counterattacking, knocked or dragged even if _moveSpeed is
        /// not zero, so a knock-back still moves the controller while this returns 0.
        /// </summary>
        public virtual float moveSpeed
        {
            get
            {
                CharacterState currentState = _character.currentState;
                if (currentState.isAttacking() || currentState.isCounterattacking() || currentState.isKnocking() || currentState.isDragging())
                {
                    return 0f;
                }
                return getCurrentSpeed();
            }
        }

        /// <summary>
        /// While dashing, this replaces runSpeed as the multiplier of the clamped direction length.
        /// </summary>
        public float dashSpeed { get; set; }

        public float pauseDuration { get; private set; }

        public PauseType pauseType { get; private set; }

        public bool shouldEvadeBackward { get; private set; }

        /// <summary>
        /// Position in an evade chain, 1 or 2; evade refuses a third.
        /// </summary>
        public int evadeStep { get; private set; }

        public NavMeshAgent navMeshAgent
        {
            get { return _navMeshAgent; }
        }

        /// <summary>
        /// Caches components from the same GameObject; the area mask becomes 1, area 0 only.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Awake()
        {
            _transform = base.transform;
            _animator = GetComponent<Animator>();
            _characterController = GetComponent<CharacterController>();
            _animation = GetComponent<CharacterAnimation>();
            _fx = GetComponent<CharacterFx>();
            _skill = GetComponent<CharacterSkill>();
            _character = GetComponent<BaseCharacter>();
            _navMeshAgent = GetComponent<NavMeshAgent>();
            if (_navMeshAgent != null)
            {
                setNavMeshLayer(0);
            }
        }

        /// <summary>
        /// Start runs after every Awake, so initNavMeshAgent can read _character and the
        /// controller. Both directions begin as the current forward so the first rotation does not
        /// snap.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Start()
        {
            initNavMeshAgent();
            _lookDirection = (_moveDirection = _transform.forward);
        }

        /// <summary>
        /// Called each tick. Gravity runs even when position is not updated, because the animator
        /// curve motion and pushBack add _verticalSpeed to their own moves.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void tick()
        {
            // With a SquareManager instance, the controller is never moved here: a running
            // character either keeps notifying moved while its agent travels, or stops its action
            // once the agent arrives.
            if (MonoSingleton<SquareManager>.hasInstance())
            {
                if (_character.currentState.isRunning())
                {
                    if (isAgentMoving())
                    {
                        moved();
                    }
                    else
                    {
                        _character.stopAction();
                    }
                }
                return;
            }

            bool shouldUpdate = shouldUpdatePosition();
            // A false result means the agent is steering or there is no direction. Resetting the
            // facing to forward makes any pending rotation keep the current facing, and
            // _moveDirection and _moveSpeed are left untouched, so knock-back and drag motion
            // continue.
            if (shouldUpdate && !updateSmoothedMovementDirection())
            {
                _lookDirection = _transform.forward;
            }
            applyGravity();
            if (!shouldUpdate)
            {
                return;
            }
            updatePosition();
            if (_shouldUpdateRotation)
            {
                updateRotation();
            }
        }

        /// <summary>
        /// Negative or zero speeds become 0; setSpeed(-3, 1.5) gives runSpeed 0 and speedRate 1.5,
        /// and the rate is stored unclamped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void setSpeed(float speed, float rate)
        {
            runSpeed = ((speed > 0f) ? speed : 0f);
            speedRate = rate;
        }

        /// <summary>
        /// Agent speed is zeroed before the enabled check, so a disabled agent does not resume at
        /// its old speed when re-enabled. Stop and ResetPath only run on an enabled agent of an
        /// active object, which Unity requires for these calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void stop()
        {
            _moveSpeed = 0f;
            _verticalSpeed = 0f;
            _moveDirection = Vector.zero3;
            _isAgentMoving = false;
            _navMeshAgent.speed = 0f;
            if (!_navMeshAgent.enabled || !base.gameObject.activeSelf)
            {
                return;
            }
            _navMeshAgent.Stop();
            _navMeshAgent.ResetPath();
        }

        /// <summary>
        /// The first evade needs canEvade and sets step 1. A second while already evading sets step
        /// 2, and a third returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool evade(Vector3 position)
        {
            if (_character.currentState.isEvading())
            {
                if (evadeStep >= 2)
                {
                    return false;
                }
                evadeStep++;
            }
            else
            {
                if (!_character.currentState.canEvade())
                {
                    return false;
                }
                evadeStep = 1;
            }

            // Flattened offset to the point. A negative dot with forward means it lies behind, so
            // the evade is backward and the character faces away from it. Facing +Z with the point
            // 3 behind gives dot -3, and the look direction stays +Z.
            Vector3 toPosition = position - _transform.position;
            toPosition.y = 0f;
            float dot = Vector3.Dot(_transform.forward, toPosition);
            shouldEvadeBackward = dot < 0f;

            Vector3 lookDirection = toPosition;
            if (shouldEvadeBackward)
            {
                lookDirection = _transform.position - position;
            }
            // force is false, so the turn ignores canRotate.
            lookTowardNow(lookDirection, false);
            _character.trigger(CharacterTriggerId.evade);

            if (_character.shouldSynchronize())
            {
                _character.cachedCharacterNetwork.reqSyncEvade(position);
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void hurt()
        {
            _animation.hurt();
        }

        /// <summary>
        /// Heading and speed are applied by updatePosition on later ticks. updateRotation does not
        /// change facing while knocked, and decreaseKnockBackSpeed decays the speed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void knockBack(Vector3 direction, float speed)
        {
            _character.trigger(CharacterTriggerId.knockBack);
            _verticalSpeed = 0.1f;
            _moveDirection = direction;
            _moveSpeed = speed;
        }

        /// <summary>
        /// Launch speed comes from the height, for example height 2 with gravity 20 gives sqrt(80),
        /// about 8.94. Clearing the flags drops the stale Below contact, and didJump lets
        /// applyGravity find the apex, where didJumpReachApex plays the knock-down animation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void knockDown(Vector3 direction, float height, float speed)
        {
            _character.trigger(CharacterTriggerId.knockDown);
            _verticalSpeed = calculateJumpVerticalSpeed(height);
            _collisionFlags = CollisionFlags.None;
            _moveDirection = direction;
            _moveSpeed = speed;
            didJump();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool recoil()
        {
            if (!_character.currentState.canRecoil())
            {
                return false;
            }
            _character.trigger(CharacterTriggerId.recoil);
            return true;
        }

        /// <summary>
        /// Values are stored before the trigger fires, so they are already set when it is handled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void pause(float duration, PauseType pauseType)
        {
            pauseDuration = duration;
            this.pauseType = pauseType;
            _character.trigger(CharacterTriggerId.pause);
        }

        /// <summary>
        /// Moves at once and is not scaled by deltaTime, so speed is a distance per call: direction
        /// (1,0,0), speed 0.5 and vertical speed -0.01 give Move((0.5, -0.01, 0)).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool pushBack(Vector3 direction, float speed)
        {
            if (!_character.currentState.canPushBack())
            {
                return false;
            }
            Vector3 motion = direction * speed;
            motion.y += _verticalSpeed;
            _collisionFlags = _characterController.Move(motion);
            return true;
        }

        /// <summary>
        /// A speed of zero or less teleports straight to the destination, keeping the rotation
        /// lookTowardNow just set. Otherwise the drag is seeded, and increaseDraggingSpeed grows
        /// the speed and ends the drag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void beDraggedTo(Vector3 direction, Vector3 destination, float speed, float distance)
        {
            lookTowardNow(direction, false);
            if (speed <= 0f)
            {
                teleportTo(destination, _transform.rotation);
                return;
            }
            _character.trigger(CharacterTriggerId.dragged);
            _verticalSpeed = 0.1f;
            _moveDirection = direction;
            _moveSpeed = speed;
            _draggedDestination = destination;
            _draggedPrevDistanceSq = float.MaxValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual Vector3 getPreviousWaypointPosition()
        {
            return _transform.position;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void moved()
        {
            _character.callSummonees();
        }

        /// <summary>
        /// Subclasses write the wanted heading and return true. The base never supplies one, so it
        /// only moves by reactions, dash or agent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool tryGetTargetDirection(ref Vector3 direction)
        {
            return false;
        }

        /// <summary>
        /// Script-driven movement needs the component enabled and either shouldControl or a
        /// knock-down state, with neither root motion nor a skill curve in charge.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual bool shouldUpdatePosition()
        {
            if (!base.enabled)
            {
                return false;
            }
            if (!_character.shouldControl() && !_character.currentState.isKnockingDown())
            {
                return false;
            }
            if (shouldMoveByAnimator())
            {
                return false;
            }
            return !shouldMoveByAnimatorCurve();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual float getCurrentSpeed()
        {
            return _moveSpeed;
        }

        /// <summary>
        /// Default agent avoidance priority; in Unity a lower value is more important.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual int getAvoidancePriority()
        {
            return 50;
        }

        /// <summary>
        /// Turns an area index into a one-bit mask, so 3 gives 8. C# keeps only five bits of the
        /// shift count, so 32 gives 1 again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setNavMeshLayer(int navMeshLayer)
        {
            _navMeshAgent.areaMask = 1 << navMeshLayer;
        }

        /// <summary>
        /// Faces the basis forward and plays the spawn effect only when the teleport succeeds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void teleportToward(BaseCharacter basis, float formationAngle, float keepDistance)
        {
            Vector3 destination = Position.getDestination(basis.cachedTransform, formationAngle, keepDistance);
            Quaternion rotation = basis.cachedTransform.rotation;
            if (!teleportTo(destination, rotation))
            {
                return;
            }
            lookTowardNow(basis.cachedTransform.forward, false);
            _character.cachedCharacterFx.playSpawnEffect();
        }

        /// <summary>
        /// Stops first so no leftover speed carries over. The agent is disabled while the transform
        /// is set so it cannot hold the character at its old position, and it is then restored to
        /// its prior state. A zero Move refreshes the collision flags at the new spot.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool teleportTo(Vector3 position, Quaternion rotation)
        {
            if (!_character.hasMovement())
            {
                return false;
            }
            stop();
            bool agentEnabled = _navMeshAgent.enabled;
            _navMeshAgent.enabled = false;
            _character.setPosition(position);
            _character.setRotation(rotation);
            _collisionFlags = _characterController.Move(Vector.zero3);
            _navMeshAgent.enabled = agentEnabled;
            moved();
            return true;
        }

        /// <summary>
        /// Root motion takes priority over the curve. Both skip deltas with sqrMagnitude of 0.001
        /// or less, a length up to about 0.0316.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void moveByAnimator()
        {
            if (shouldMoveByAnimator())
            {
                Vector3 deltaPosition = _animation.animatorDeltaPosition;
                if (deltaPosition.sqrMagnitude <= 0.001f)
                {
                    return;
                }
                // The animator position is clamped to a navigable point within 1 unit and reached
                // through Move, so collisions still apply.
                Vector3 destination = _character.navigatablePosition(_animation.animatorPosition, 1f);
                Vector3 motion = destination - _transform.position;
                _collisionFlags = _characterController.Move(motion);
                _character.setRotation(_animation.animatorRotation);
                moved();
            }
            else if (shouldMoveByAnimatorCurve())
            {
                Vector3 deltaPosition = _animation.animatorDeltaPosition;
                if (deltaPosition.sqrMagnitude <= 0.001f)
                {
                    return;
                }
                // Curve motion follows facing at speedByCurve per second, plus the current
                // vertical speed.
                Vector3 motion = _transform.forward * _animation.speedByCurve * Time.deltaTime;
                motion.y += _verticalSpeed * Time.deltaTime;
                _collisionFlags = _characterController.Move(motion);
                moved();
            }
        }

        /// <summary>
        /// Sets facing immediately, bypassing direction smoothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateAttackDirection()
        {
            Vector3 direction = Vector.zero3;
            if (!tryGetTargetDirection(ref direction))
            {
                return;
            }
            _lookDirection = direction;
            updateRotation();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void lookAtNow(Vector3 position)
        {
            if (!_character.canRotate())
            {
                return;
            }
            lookTowardNow(position - _transform.position, true);
        }

        /// <summary>
        /// With force true the turn obeys canRotate; with force false it always turns, unless
        /// updateRotation skips it for knock or drag. Flattening removes pitch, and a zero input
        /// normalizes to zero, which updateRotation replaces with forward.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void lookTowardNow(Vector3 direction, bool force = false)
        {
            if (force && !_character.canRotate())
            {
                return;
            }
            direction.y = 0f;
            _lookDirection = direction.normalized;
            updateRotation();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public float spinByGrab(Vector2 mountOffset, float elapsedTime)
        {
            // Spin speed in degrees per second grows in magnitude with time held: -720 at 0 s and
            // -1224 at 1 s. The return value is this tick's angle.
            float angularSpeed = -720f + -720f * elapsedTime * 0.7f;
            float angle = angularSpeed * Time.deltaTime;
            Vector3 angles = new Vector3(0f, angle, 0f);
            Vector3 pivot = _transform.position;
            Vector3 lookPoint = pivot + _transform.forward;
            lookPoint = Rotation.rotatePointAroundPivot(lookPoint, pivot, angles);
            lookAtNow(lookPoint);

            // The grabbee sits mountOffset.x ahead and mountOffset.y higher, turned to face back
            // toward this character.
            Vector3 grabbeePosition = _transform.position + _transform.forward * mountOffset.x;
            grabbeePosition.y += mountOffset.y;
            _character.grabbee.setPosition(grabbeePosition);

            Vector3 grabbeeDirection = _transform.position - grabbeePosition;
            grabbeeDirection.y = 0f;
            _character.grabbee.setRotation(grabbeeDirection);
            return angle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void positionToGround()
        {
            // Snaps to a navigable point searched within 10 units.
            Vector3 position = _character.navigatablePosition(_transform.position, 10f);
            _character.setPosition(position);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void escapeFromOtherCharacters(Vector3 direction)
        {
            // Only the first overlapping character other than this one is escaped from.
            int layerMask = _character.isPlayer ? Layers.playerHittableMask : Layers.entityMask;
            float radius = _characterController.radius;
            Collider[] colliders = null;
            int count = PhysicsUtil.overlapSphere(out colliders, _transform.position, radius, layerMask);
            if (count <= 0)
            {
                return;
            }

            BaseCharacter other = null;
            for (int i = 0; i < count; i++)
            {
                BaseCharacter found = colliders[i].GetComponent<BaseCharacter>();
                if (found != null && found != _character)
                {
                    other = found;
                    break;
                }
            }

            if (other != null)
            {
                escapeFrom(other, direction);
            }
        }

        /// <summary>
        /// Decays toward zero at rate 4 per second: 10 at dt 0.02 becomes 9.2. Returns true once
        /// the speed is below 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool decreaseKnockBackSpeed()
        {
            _moveSpeed = Mathf.Lerp(_moveSpeed, 0f, 4f * Time.deltaTime);
            return _moveSpeed < 2f;
        }

        /// <summary>
        /// The drag ends, with speed zeroed and true returned, when speed is under 0.1, the target
        /// is within 0.2 units (squared 0.04), or the distance grew since last tick, which means
        /// the character passed the target.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool increaseDraggingSpeed()
        {
            Vector3 toDestination = _transform.position - _draggedDestination;
            float distanceSq = toDestination.sqrMagnitude;
            if (_moveSpeed < 0.1f || distanceSq < 0.04f || distanceSq > _draggedPrevDistanceSq)
            {
                _moveSpeed = 0f;
                return true;
            }
            _draggedPrevDistanceSq = distanceSq;
            // Grows toward 1.2 times the speed at rate 4 per second; at dt 0.02 that multiplies it
            // by 1.016.
            _moveSpeed = Mathf.Lerp(_moveSpeed, _moveSpeed * 1.2f, 4f * Time.deltaTime);
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void enableRootMotion(bool on)
        {
            _shouldApplyRootMotion = on;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void evaded()
        {
            moved();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isJumping()
        {
            return _jumping && !_character.currentState.isKnockingDown();
        }

        /// <summary>
        /// A Below contact from the last Move is enough. Otherwise a probe of up to 10 times the
        /// controller height is used, with its tolerance tightened from 0.2 to 0.01 while rising so
        /// a fresh launch is not read as grounded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isGrounded()
        {
            if ((_collisionFlags & CollisionFlags.Below) != 0)
            {
                return true;
            }
            float tolerance = 0.2f;
            if (_jumping && !_jumpingReachedApex)
            {
                tolerance = 0.01f;
            }
            float maxDistance = _characterController.height * 10f;
            return Position.isGrounded(_transform.position, 2048, maxDistance, tolerance);
        }

        /// <summary>
        /// Characters that should not use an agent always have it off, static ones always have it
        /// on, and for the rest the request decides and turning off also zeroes the speed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void enableNavMeshAgent(bool on)
        {
            if (!_character.shouldUseNavMeshAgent())
            {
                _navMeshAgent.enabled = false;
                return;
            }
            if (_character.isStatic)
            {
                _navMeshAgent.enabled = true;
                return;
            }
            _navMeshAgent.enabled = on;
            if (!on)
            {
                _navMeshAgent.speed = 0f;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isMoving()
        {
            if (_moveSpeed > 0f)
            {
                return true;
            }
            return isAgentMoving();
        }

        /// <summary>
        /// A pending path counts as moving. With a path, remaining distance is compared to stopping
        /// distance. Without one, horizontal distance to the destination is used: 1 unit away with
        /// stopping distance 1.2 gives 1 &lt; 1.44, so not moving.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isAgentMoving()
        {
            if (!_navMeshAgent.enabled || !_isAgentMoving)
            {
                return false;
            }
            if (_navMeshAgent.pathPending)
            {
                return true;
            }
            if (_navMeshAgent.hasPath)
            {
                return _navMeshAgent.remainingDistance > _navMeshAgent.stoppingDistance;
            }
            float distanceSq = Vector.getSqrDistanceXZ(_navMeshAgent.destination, _transform.position);
            float stoppingDistanceSq = _navMeshAgent.stoppingDistance * _navMeshAgent.stoppingDistance;
            return distanceSq > stoppingDistanceSq;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void disableMovement()
        {
            _characterController.detectCollisions = false;
            _characterController.enabled = false;
            enableNavMeshAgent(false);
            base.enabled = false;
        }

        /// <summary>
        /// Enables the agent directly, without the rules in enableNavMeshAgent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool setNavMeshDestination(Vector3 position, float speed)
        {
            _navMeshAgent.enabled = true;
            _navMeshAgent.speed = speed;
            if (!_navMeshAgent.SetDestination(position))
            {
                return false;
            }
            _isAgentMoving = true;
            return true;
        }

        /// <summary>
        /// Autobraking is off. With a SquareManager instance avoidance is off; otherwise players
        /// get high-quality avoidance and others good quality. Stopping distance is 1.2 times the
        /// character radius, so radius 0.5 gives 0.6. The final call may still leave the agent on
        /// for static characters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void initNavMeshAgent()
        {
            _navMeshAgent.speed = 0f;
            if (shouldSyncNavMeshAgentRadiusAndHeight)
            {
                _navMeshAgent.radius = _characterController.radius;
                _navMeshAgent.height = _characterController.height;
            }
            _navMeshAgent.autoBraking = false;

            ObstacleAvoidanceType avoidanceType;
            if (MonoSingleton<SquareManager>.hasInstance())
            {
                avoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
            }
            else if (_character.isPlayer)
            {
                avoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
            }
            else
            {
                avoidanceType = ObstacleAvoidanceType.GoodQualityObstacleAvoidance;
            }
            _navMeshAgent.obstacleAvoidanceType = avoidanceType;
            _navMeshAgent.avoidancePriority = getAvoidancePriority();
            _navMeshAgent.stoppingDistance = _character.getRadius() * 1.2f;
            enableNavMeshAgent(false);
        }

        /// <summary>
        /// Returns false when the agent is steering or no direction is available, and then stops a
        /// running action.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool updateSmoothedMovementDirection()
        {
            if (isAgentMoving())
            {
                return false;
            }

            Vector3 direction = Vector.zero3;
            bool hasDirection = false;
            if (_character.canMove())
            {
                if (_character.currentState.isDashing())
                {
                    direction = _skill.getDashDirection();
                    hasDirection = true;
                }
                else
                {
                    hasDirection = tryGetTargetDirection(ref direction);
                }
            }

            if (!hasDirection)
            {
                if (_character.currentState.isRunning())
                {
                    _character.stopAction();
                }
                return false;
            }

            if (direction != Vector.zero3)
            {
                // Below 90% of runSpeed, or when dashing, the heading snaps to the input.
                // Otherwise it turns at rotateSpeed: 360 at dt 0.02 allows 7.2 degrees per tick.
                if (_moveSpeed < runSpeed * 0.9f || _character.currentState.isDashing())
                {
                    _moveDirection = direction;
                }
                else
                {
                    _moveDirection = Vector3.RotateTowards(_moveDirection, direction, rotateSpeed * Mathf.Deg2Rad * Time.deltaTime, 0f);
                }
                _lookDirection = _moveDirection;
                _shouldUpdateRotation = true;
            }
            else
            {
                CharacterState currentState = _character.currentState;
                // A zero input clears the heading except while knocked or dragged, which keep
                // their own motion.
                if (!currentState.isKnocking() && !currentState.isDragging())
                {
                    _moveDirection = Vector.zero3;
                    _lookDirection = _transform.forward;
                    _shouldUpdateRotation = true;
                }
            }

            float smoothing = speedSmoothing * Time.deltaTime;
            // Target speed is the input length capped at 1, times dashSpeed or runSpeed. Length
            // 0.5 with runSpeed 6 targets 3, and speedSmoothing 10 at dt 0.02 moves from 0 to 0.6.
            float targetSpeed = Mathf.Min(direction.magnitude, 1f);
            if (_character.currentState.isDashing())
            {
                targetSpeed *= dashSpeed;
            }
            else
            {
                targetSpeed *= runSpeed;
            }
            _moveSpeed = Mathf.Lerp(_moveSpeed, targetSpeed, smoothing);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void updatePosition()
        {
            Vector3 motion = _moveDirection * _moveSpeed;
            motion.y += _verticalSpeed;
            motion *= Time.deltaTime;
            float sqrMagnitude = motion.sqrMagnitude;
            // Moves when this tick's displacement exceeds 0.01 units or the character counts as
            // moving.
            if (sqrMagnitude > 0.0001f || isMoving())
            {
                _collisionFlags = _characterController.Move(motion);
                moved();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void updateRotation()
        {
            CharacterState currentState = _character.currentState;
            // Facing is left alone while knocked or dragged, but the pending flag is still
            // cleared.
            if (!currentState.isKnocking() && !currentState.isDragging())
            {
                if (_lookDirection == Vector.zero3)
                {
                    _lookDirection = _transform.forward;
                }
                _character.setRotation(_lookDirection);
            }
            _shouldUpdateRotation = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void landed()
        {
            if (_jumping)
            {
                _jumping = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void applyGravity()
        {
            bool grounded = isGrounded();
            if (_jumping)
            {
                if (!_jumpingReachedApex)
                {
                    // The apex is the first tick vertical speed is zero or below; landing is
                    // checked only after it.
                    if (_verticalSpeed <= 0f)
                    {
                        _jumpingReachedApex = true;
                        didJumpReachApex();
                    }
                }
                else if (grounded)
                {
                    landed();
                }
            }

            if (grounded)
            {
                _verticalSpeed = -0.01f;
            }
            else
            {
                _verticalSpeed -= gravity * Time.deltaTime;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private float calculateJumpVerticalSpeed(float targetJumpHeight)
        {
            // Launch speed reaching a height under constant gravity: sqrt(2 * height * gravity).
            return Mathf.Sqrt(2f * targetJumpHeight * gravity);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void escapeFrom(BaseCharacter character, Vector3 direction)
        {
            // Pushes this character by twice the other's radius in one step, not scaled by
            // deltaTime; radius 0.5 gives a 1 unit push.
            float distance = character.cachedCharacterController.radius * 2f;
            Vector3 motion = direction * distance + Vector.up3 * _verticalSpeed;
            _collisionFlags = _characterController.Move(motion);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void didJump()
        {
            _jumping = true;
            _jumpingReachedApex = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void didJumpReachApex()
        {
            if (_character.currentState.isKnockingDown())
            {
                _animation.knockDown(false);
            }
        }

        /// <summary>
        /// When root motion is enabled, evade, recoil and counterattack always use the animator,
        /// and attack or skill casting ask the skill.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool shouldMoveByAnimator()
        {
            if (!_shouldApplyRootMotion)
            {
                return false;
            }
            if (_character == null)
            {
                return false;
            }
            if (_character.fsm == null)
            {
                return false;
            }
            CharacterState currentState = _character.currentState;
            if (currentState.isEvading() || currentState.isRecoiling() || currentState.isCounterattacking())
            {
                return true;
            }
            if (!currentState.isAttacking() && !currentState.isCastingSkill())
            {
                return false;
            }
            return _skill.shouldMoveByAnimator();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool shouldMoveByAnimatorCurve()
        {
            if (!_character.currentState.isAttacking() && !_character.currentState.isCastingSkill())
            {
                return false;
            }
            return _skill.shouldMoveByAnimatorCurve();
        }
    }
}
