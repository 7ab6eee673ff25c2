/*
 * Keeps an entity's position and Y rotation in step across the network. An instance with authority
 * sends its pose from tick through the RPC controller, at most once per send interval and only
 * after it has moved. An instance without authority receives poses through handleTransform. In
 * Transform mode it sets them at once; in CharacterController mode it stores a target and a
 * per-second velocity that tick plays out through updateTransform. initialize must run before tick
 * or handleTransform, because it caches the entity, controller and agent that both paths use.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.AI;

namespace Rs2.Multi
{
    [DisallowMultipleComponent]
    public class TransformSynchronizer : MonoBehaviour
    {
        /// <summary>
        /// Chooses how a received pose is applied. None neither sends nor applies, Transform sets
        /// the pose directly, and CharacterController moves toward it over several frames.
        /// </summary>
        public enum TransformSyncMode
        {
            None = 0,
            Transform = 1,
            CharacterController = 2
        }

        /// <summary>
        /// Set in the inspector; validate replaces any value outside the declared range with
        /// Transform.
        /// </summary>
        [SerializeField]
        private TransformSyncMode _transformSyncMode;

        private float _sendInterval;
        /// <summary>
        /// Distance above which a received position is applied at once rather than interpolated.
        /// </summary>
        private float _snapThreshold;
        /// <summary>
        /// Multiplier on Time.deltaTime that gives the per-frame slerp fraction toward the target
        /// rotation.
        /// </summary>
        private float _interpolateRotation;
        private float _interpolateMovement;

        private Transform _transform;
        private BaseEntity _entity;
        private CharacterController _characterController;
        private NavMeshAgent _navMeshAgent;
        private GameSyncRpcController _gameSyncRpcController;

        /// <summary>
        /// Target pose written by unserializeCharacterController and approached a step at a time in
        /// interpolateTransformModeCharacterController.
        /// </summary>
        private Vector3 _targetSyncPosition;
        private Quaternion _targetSyncRotation3D;

        /// <summary>
        /// Time of the last received pose; zero means none has arrived yet, which keeps
        /// updateTransform idle.
        /// </summary>
        private float _lastClientSyncTime;
        private float _lastClientSendTime;
        /// <summary>
        /// Pose at the last actual send; hasMoved compares the current pose against it.
        /// </summary>
        private Vector3 _prevPosition;
        private Quaternion _prevRotation;

        private bool _isLoopback;
        private bool _hasAuthority;

        /// <summary>
        /// The sender uses the base interval, stretched under overload. The receiver uses the
        /// interval carried by the last update, which sets both interpolation speed and the arrival
        /// timeout.
        /// </summary>
        private float _currentSendInterval;

        /// <summary>
        /// Velocity in units per second toward the target, scaled by Time.deltaTime when applied.
        /// </summary>
        private Vector3 _movement;
        private bool _shouldInterpolate;

        /// <summary>
        /// Based on time since level load, so stored timestamps are only comparable within one
        /// loaded level.
        /// </summary>
        private float currentTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Time.timeSinceLevelLoad;
            }
        }

        /// <summary>
        /// validate runs after _sendInterval is assigned, so a zero or negative interval passed in
        /// becomes 0.1 before it is copied to _currentSendInterval.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void initialize(float sendInterval, bool hasAuthority, bool isLoopback
                               , GameSyncRpcController gameSyncRpcController)
        {
            _transform = transform;
            _entity = GetComponent<BaseEntity>();

            // Only characters get a controller and agent; CharacterController mode uses the
            // controller without a null check.
            if (_entity.isCharacter)
            {
                var character = _entity as BaseCharacter;
                _characterController = character.cachedCharacterController;
                _navMeshAgent = character.cachedCharacterMovement.navMeshAgent;
            }

            _isLoopback = isLoopback;
            _hasAuthority = hasAuthority;
            _lastClientSyncTime = 0f;
            _sendInterval = sendInterval;
            _gameSyncRpcController = gameSyncRpcController;

            validate();

            _currentSendInterval = _sendInterval;

            _shouldInterpolate = false;
        }

        /// <summary>
        /// With a 0.1 s interval under network overload, the interval becomes 0.15 s and a send is
        /// attempted once more than 0.15 s has passed. The send time is stamped even when
        /// sendTransform skips, so the next attempt waits a full interval.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void tick()
        {
            if (_hasAuthority)
            {
                _currentSendInterval = _sendInterval;
                if (MonoSingleton<MultiPlayManager>.instance.isNetworkOverloaded)
                {
                    _currentSendInterval *= 1.5f;
                }

                if (currentTime - _lastClientSendTime > _currentSendInterval)
                {
                    sendTransform();
                    _lastClientSendTime = currentTime;
                }
            }
            else
            {
                updateTransform();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void activate(bool on)
        {
            _isLoopback = !on;
        }

        /// <summary>
        /// From the next tick this instance sends its pose instead of applying received ones.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void aiReplaced()
        {
            _hasAuthority = true;
        }

        /// <summary>
        /// Only the Y euler angle goes out with the position. _prevPosition and _prevRotation
        /// change only on a real send, so small drifts add up until hasMoved passes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void sendTransform()
        {
            if (_transformSyncMode == TransformSyncMode.None)
            {
                return;
            }

            if (_entity.shouldSyncTransform() == false)
            {
                return;
            }

            if (hasMoved() == false)
            {
                return;
            }

            var syncPosition = _transform.position;
            var syncRotationY = _transform.eulerAngles.y;
            _prevPosition = _transform.position;
            _prevRotation = _transform.rotation;

            _gameSyncRpcController.c2g_syncTransform2(_entity.entityInfo, syncPosition, syncRotationY, _currentSendInterval);
        }

        /// <summary>
        /// Ignored while the component is inactive or the entity opts out of sync. The timestamp is
        /// set for every sync mode, and a positive sendInterval from the sender replaces the local
        /// one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void handleTransform(Vector3 position, float eulerAngleY, float sendInterval = 0f)
        {
            if (isActiveAndEnabled == false || _entity.shouldSyncTransform() == false)
                return;

            if (sendInterval > 0f)
            {
                _currentSendInterval = sendInterval;
            }

            var syncMode = _transformSyncMode;

            if (syncMode == TransformSyncMode.Transform)
            {
                unserializeTransform(position, eulerAngleY);
            }
            else if (syncMode == TransformSyncMode.CharacterController)
            {
                unserializeCharacterController(position, eulerAngleY);
            }

            _lastClientSyncTime = currentTime;
        }

        /// <summary>
        /// Once the first pose has arrived, the NavMeshAgent is disabled on every tick so it does
        /// not steer the body against the received movement.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void updateTransform()
        {
            if (_hasAuthority)
                return;

            if (_lastClientSyncTime == 0f)
                return;

            if (_navMeshAgent != null)
                _navMeshAgent.enabled = false;

            if (_transformSyncMode == TransformSyncMode.CharacterController)
            {
                interpolateTransformModeCharacterController();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void unserializeTransform(Vector3 position, float eulerAngleY)
        {
            _entity.setPosition(position);
            _entity.setRotation(unserializeRotation3d(eulerAngleY));
        }

        /// <summary>
        /// If the target is 0.5 units away and the interval is 0.1 s, speed is 5 units/s along the
        /// delta. A distance above _snapThreshold teleports instead and stops interpolation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void unserializeCharacterController(Vector3 position, float eulerAngleY)
        {
            _targetSyncPosition = position;

            var delta = _targetSyncPosition - _transform.position;
            var magnitude = delta.magnitude;
            if (magnitude > _snapThreshold)
            {
                _entity.setPosition(_targetSyncPosition);
                _movement = Vector.zero3;
                _shouldInterpolate = false;
            }
            else
            {
                var speed = magnitude / _currentSendInterval;
                _movement = delta.normalized * speed;
                // Speeds under 0.001 units/s count as standing still, so no movement is played.
                _shouldInterpolate = speed >= 0.001f;
            }

            _targetSyncRotation3D = unserializeRotation3d(eulerAngleY);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Quaternion unserializeRotation3d(float eulerAngleY)
        {
            var euler = new Vector3(0, eulerAngleY, 0);
            return Quaternion.Euler(euler);
        }

        /// <summary>
        /// There are three cases. When the interval has passed since the last update, the remaining
        /// delta is moved in one step. When the target is more than 0.2 units away (0.04 squared),
        /// one velocity step is moved. Otherwise the entity counts as arrived. Rotation is eased
        /// whether or not position is still interpolating.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void interpolateTransformModeCharacterController()
        {
            if (_shouldInterpolate)
            {
                var isArrived = false;
                var delta = _targetSyncPosition - _transform.position;

                if (currentTime - _lastClientSyncTime > _currentSendInterval)
                {
                    isArrived = true;
                    _characterController.Move(delta);
                }
                else if (delta.sqrMagnitude > 0.040000003f)
                {
                    _characterController.Move(_movement * Time.deltaTime);
                }
                else
                {
                    isArrived = true;
                }

                if (isArrived)
                {
                    _movement = Vector.zero3;
                    _shouldInterpolate = false;
                }
            }

            if (_targetSyncRotation3D != _transform.rotation)
            {
                // At 60 fps with _interpolateRotation of 10, each frame closes about 16% of the
                // remaining angle, so the rotation approaches the target rather than landing on it
                // exactly.
                _transform.rotation = Quaternion.Slerp(_transform.rotation, _targetSyncRotation3D,
                                                       Time.deltaTime * _interpolateRotation);
            }
        }

        /// <summary>
        /// Counts as moved when position changed by more than 0.02 units (0.0004 squared) or
        /// rotation by more than 1 degree since the last send.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool hasMoved()
        {
            var delta = (_transform.position - _prevPosition).sqrMagnitude;
            if (delta > 0.0004f)
            {
                return true;
            }

            delta = Quaternion.Angle(_transform.rotation, _prevRotation);
            if (delta > 1f)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces invalid settings with defaults: an out-of-range mode, a non-positive send
        /// interval, and negative threshold or interpolation factors.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void validate()
        {
            if (_transformSyncMode < TransformSyncMode.None || _transformSyncMode > TransformSyncMode.CharacterController)
            {
                _transformSyncMode = TransformSyncMode.Transform;
            }

            if (_sendInterval <= .0f)
            {
                _sendInterval = 0.1f;
            }

            if (_snapThreshold < .0f)
            {
                _snapThreshold = 0.01f;
            }

            if (_interpolateRotation < .0f)
            {
                _interpolateRotation = 0.01f;
            }

            if (_interpolateMovement < .0f)
            {
                _interpolateMovement = 0.01f;
            }
        }
    }
}
