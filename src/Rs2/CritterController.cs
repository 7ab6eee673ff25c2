/*
 * Spawns a critter model under this object and makes it wander, animate and, for the Vigilance
 * type, flee from nearby characters, but only while the local player is within activateDistance of
 * this object. Awake polls every half second for the lobby or play manager singleton and keeps its
 * entity list. It then polls every second for the player and on first contact builds the critter
 * once. Activation starts self-renewing movement and animation timers, an optional one-second
 * sight check and a 0.02-second update loop. The update loop steers and moves the critter, and
 * hides it again when the player leaves, which restarts the player polling.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    public class CritterController : MonoBehaviour
    {
        #region Variables

        #region Inspector
        [Header("Info")]
        [SerializeField]
        private string prefabName;                              // 리소스 파일의 이름.

        // 크리터 타입
        [SerializeField]
        private CritterType critterType;                        // 크리터 타입 (Forest, Vigilance, Peaceful)

        // 크리터 크기
        [Range(0f, 5f)]
        [SerializeField]
        private float critterScale = 1f;                        // 크리터 크기

        // 크리터 텍스처
        [SerializeField]
        private int critterTextureIndex;                        // 현재 설정 중인 텍스처 인덱스
        /// <summary>
        /// critterTextureIndex must be a valid index into this array, because initialize reads it
        /// directly.
        /// </summary>
        [SerializeField]
        private Texture[] critterTextures;                      // 크리터 텍스처들

        // 활성화 거리
        [Range(0f, 100f)]
        [SerializeField]
        private float activateDistance;                         // 플레이어와의 거리가 이 값보다 가깝다면, 크리터를 활성화 시킨다.

        /// <summary>
        /// movableDistance and every other range here is measured on the horizontal XZ plane from
        /// this object's own position, not from the moving critter.
        /// </summary>
        [Header("Movement")]
        [Space(10)]
        // 움직일 최대 거리
        [Range(0f, 30f)]
        [SerializeField]
        private float movableDistance;                          // 크리터가 이 값만큼 멀리 움직일 수 있다.

        // 이동 속도
        [SerializeField]
        private float minMovSpeed;                              // 걸을 때 이동 속도의 최소값
        [SerializeField]
        private float maxMovSpeed;                              // 걸을 때 이동 속도의 최대값
        /// <summary>
        /// Replaces the random walk speed once fleeing starts; the walk speed is not restored
        /// afterwards.
        /// </summary>
        [SerializeField]
        private float runAwaySpeed;                             // 플레이어에게서 도망갈 때 이동 속도

        // 회전 속도
        [SerializeField]
        private float minRotSpeed;                              // 걸을 때 회전 속도의 최소값
        [SerializeField]
        private float maxRotSpeed;                              // 걸을 때 회전 속도의 최대값

        // 이동 변경 시간
        [SerializeField]
        private float minChangeTime;                            // 이동 옵션을 걸을 때 바꾸는 최소 시간
        [SerializeField]
        private float maxChangeTime;                            // 이동 옵션을 걸을 때 바꾸는 최대 시간

        // 회전에 필요한 기준 값 arctan(5/50)
        [SerializeField]
        private float rotateThreshold;                          // 크리터가 이 회전값에 도달하면 회전 방향을 변경한다.

        // 네비게이션 사용 옵션
        [SerializeField]
        private bool useNavMash;

        /// <summary>
        /// sightRange is only checked for the Vigilance type, and runAwayRange is the distance from
        /// this object beyond which a fleeing critter disables the whole object.
        /// </summary>
        [Header("Sight")]
        [Space(10)]
        // 적을 피하는 옵션
        [SerializeField]
        private bool runAwayFromEnemies;

        // 시각 범위
        [SerializeField]
        [Range(0f, 50f)]
        private float sightRange;                           // 크리터가 캐릭터를 인지하는 범위

        // 도망 범위
        [SerializeField]
        [Range(0f, 100f)]
        private float runAwayRange;                         // 크리터가 캐릭터에게서 도망갈 수 있는 범위

        /// <summary>
        /// animSpeed is written to each clip's speed every time a clip is cross-faded in.
        /// </summary>
        [Header("Animation")]
        [Space(10)]
        // 애니메이션 속도 배율
        [SerializeField]
        private float animSpeed;

        // 애니메이션 변경 시간
        [SerializeField]
        private float minAnimChangeTime;                        // 애니메이션을 걸을 때 바꾸는 최소 시간
        [SerializeField]
        private float maxAnimChangeTime;                        // 애니메이션을 걸을 때 바꾸는 최대 시간

        /// <summary>
        /// Selects which manager supplies entities and the local player: the SquareManager when
        /// set, otherwise the PlayManager.
        /// </summary>
        [Header("For Lobby")]
        [Space(10)]
        [SerializeField]
        // Lobby에서 사용을 위한 bool, Super에서만 체크로 해두면됨
        private bool useInLobby;
        #endregion // Inspector

        /// <summary>
        /// Rolled between minMovSpeed and maxMovSpeed by each changeMovement call, or set to
        /// runAwaySpeed when fleeing.
        /// </summary>
        private float                    _movSpeed;                          // 크리터의 이동 속도
        /// <summary>
        /// Rolled between minRotSpeed and maxRotSpeed; it scales both the sweep rate in
        /// setDirection and the actual turn in the update loop.
        /// </summary>
        private float                    _rotSpeed;                          // 크리터의 이동 방향을 바꾸는 속도
        /// <summary>
        /// Signed turn rate in degrees per unit time before scaling, kept between -rotateThreshold
        /// and rotateThreshold while wandering.
        /// </summary>
        private float                    _lendulet;                          // 린덜레 => 떼굴떼굴

        /// <summary>
        /// Parent of the spawned critter and its home point; every range check is measured from
        /// here.
        /// </summary>
        private Transform                _cachedTransform;                   // 크리터 컨트롤러의 트랜스폼 (크리터의 기준 위치)
        private Transform                _critterTransform;                  // 크리터 트랜스폼
        /// <summary>
        /// Character being watched by the sight check; once found it is kept until it goes
        /// inactive, so a nearer newcomer is not picked up meanwhile.
        /// </summary>
        private Transform                _characterTransform;                // 캐릭터 트랜스폼
        /// <summary>
        /// Looked up once from the manager's local player and then reused.
        /// </summary>
        private Transform                _playerTransform;                   // 플레이어 트랜스폼

        private Animation                _critterAnimation;                  // 크리터 애니메이션

        /// <summary>
        /// Flipped by every changeMovement call and also by setDirection when the turn rate hits
        /// either limit.
        /// </summary>
        private bool                     _isCurrentDirectionRight = false;   // 지금 이동 방향이 오른쪽인가? (false는 왼쪽) => 왼쪽으로 이동중이다.
        private bool                     _isRunAway = false;                 // 도망치고 있다.

        /// <summary>
        /// These handles point at the latest pending timer so stopUsedCoroutines can break the
        /// self-renewing chains.
        /// </summary>
        private Coroutine                _changeMovementNextTimeCoroutine  = null;
        private Coroutine                _changeAnimationNextTimeCoroutine = null;

        private Coroutine                _startCheckCharacterIsInsightCoroutine = null;

        // 애니메이션
        [SerializeField]
        private CritterAnimState        _animState;                          // 현재 상태

        /// <summary>
        /// True only when the model has both "idle" and "move" clips; otherwise no animation cycle
        /// runs and the serialized _animState alone decides whether the update loop moves the
        /// critter.
        /// </summary>
        private bool                     _canChangeClip;
        private bool                     _canMove2;

        /// <summary>
        /// Live collection from the manager, enumerated on each sight check.
        /// </summary>
        private IEnumerable<BaseEntity>  _entities = null;

        private PlayManager              _playManager;
        private SquareManager            _squareManager;
        #endregion

        #region Unity Functions
        /// <summary>
        /// Caching must happen before any coroutine runs, because every distance helper reads
        /// _cachedTransform.
        /// </summary>
        private void Awake()
        {
            _cachedTransform = transform;

            // Manager discovery runs as a coroutine since the singleton may not exist yet when
            // this object wakes.
            StartCoroutine(waitAndFindPlayManager());
        }
        #endregion // Unity Functions

        #region Functions
        // 크리터를 초기화 => 크리터가 활성화될 때 사용! Awake말고요!
        private void initialize()
        {
            // Runs only once, when _critterTransform is still null, so later activations reuse the
            // same instance.
            GameObject critterPrefab = MonoSingleton<ResourceManager>.instance.loadCritterPrefab(prefabName);
            // The critter is parented to this object, so this object's position is the center of
            // the wander and flee ranges.
            GameObject critter       = Unity.instantiate(critterPrefab, _cachedTransform);

            _critterTransform = critter.transform;

            // 크기
            _critterTransform.localScale = Vector.one3 * critterScale;

            // 비활성화
            _critterTransform.gameObject.SetActive(false);

            // 애니메이션 체크
            _critterAnimation = _critterTransform.GetComponent<Animation>();

            // The spawned model must have an Animation component and a Renderer in its children,
            // as both are used without null checks.
            _canChangeClip = _critterAnimation.GetClip("idle") != null && _critterAnimation.GetClip("move") != null;
            _canMove2      = _critterAnimation.GetClip("move2") != null;

            // 텍스처
            Renderer renderer = _critterTransform.GetComponentInChildren<Renderer>();

            renderer.material.mainTexture = critterTextures[critterTextureIndex];
        }

        // 크리터를 활성화시킨다.
        private void activateCritter()
        {
            if (_critterTransform == null)
            {
                initialize();
            }

            // Each call starts its own timer that calls it again, so a single call here keeps the
            // cycle going until stopUsedCoroutines runs.
            if (_canChangeClip) changeAnimation();
            changeMovement();

            // Only Vigilance critters watch for characters; other types never flee.
            if (critterType == CritterType.Vigilance)
            {
                _startCheckCharacterIsInsightCoroutine = StartCoroutine(startCheckCharacterIsInsight());
            }

            // The critter is shown only after its state is set up, so it does not appear for a
            // frame with old settings.
            _critterTransform.gameObject.SetActive(true);

            StartCoroutine(updateCoroutine());
        }

        // 크리터를 비활성화
        private void deactivateCritter()
        {
            // Stopping the timers first stops them from changing the critter while it is hidden.
            stopUsedCoroutines();

            _critterTransform.gameObject.SetActive(false);

            // Hands control back to the one-second player poll so the critter can be reactivated
            // later.
            StartCoroutine(startCheckPlayerIsInActivateDistance());
        }

        // 이동 변경
        private void changeMovement()
        {
            // Random.Range with float arguments includes both ends; equal minimum and maximum give
            // a fixed value.
            _movSpeed = Random.Range(minMovSpeed, maxMovSpeed);
            _rotSpeed = Random.Range(minRotSpeed, maxRotSpeed);

            float waitTime = Random.Range(minChangeTime, maxChangeTime);

            // Flipping the direction here reverses the sweep in setDirection each time the
            // movement changes.
            _isCurrentDirectionRight = !_isCurrentDirectionRight;

            // The timer calls changeMovement again, which rolls new values and schedules the next
            // timer, giving an endless chain.
            _changeMovementNextTimeCoroutine = StartCoroutine(changeMovementNextTime(waitTime));
        }

        // 애니메이션 변경
        private void changeAnimation()
        {
            // The integer Random.Range excludes its maximum, so var is between 0 and 99 inclusive.
            float waitTime = Random.Range(minAnimChangeTime, maxAnimChangeTime);
            int var = Random.Range(0, 100);

            CritterAnimState currentAnimState = _animState;

            switch (_animState)
            {
                // From a move state: 0 to 9 gives Idle, 10 to 19 Idle2, 20 to 59 Move, and 60 to
                // 99 gives Move2 for half a second when the model has it, otherwise the current
                // state stays.
                case CritterAnimState.Move:
                case CritterAnimState.Move2:
                    if      (var < 10) currentAnimState = CritterAnimState.Idle;
                    else if (var < 20) currentAnimState = CritterAnimState.Idle2;
                    else if (var < 60) currentAnimState = CritterAnimState.Move;
                    else if (_canMove2)
                    {
                        currentAnimState = CritterAnimState.Move2;
                        waitTime = 0.5f;
                    }
                    break;

                // From Idle: 0 to 49 gives Move, 50 to 75 keeps Idle, 76 to 99 gives Idle2.
                case CritterAnimState.Idle:
                    if      (var < 50) currentAnimState = CritterAnimState.Move;
                    else if (var > 75) currentAnimState = CritterAnimState.Idle2;
                    break;

                // Idle2 uses the same split as Idle with the two idle states swapped.
                case CritterAnimState.Idle2:
                    if      (var < 50) currentAnimState = CritterAnimState.Move;
                    else if (var > 75) currentAnimState = CritterAnimState.Idle;
                    break;
            }

            // Falls back to Idle for models without an "idle2" clip, so the clip lookup in
            // changeAnimationClip does not fail.
            if (currentAnimState == CritterAnimState.Idle2 && _critterAnimation.GetClip("idle2") == null)
                currentAnimState = CritterAnimState.Idle;

            changeAnimationClip(currentAnimState);

            _changeAnimationNextTimeCoroutine = StartCoroutine(changeAnimationNextTime(waitTime));
        }

        // 애니메이션 변경 (현재 크리터의 상태)
        private void changeAnimationClip(CritterAnimState animState)
        {
            // Each state maps to a clip name and a cross-fade length in seconds, which is the
            // second argument of CrossFade.
            string animName;
            float weight;

            switch (animState)
            {
                case CritterAnimState.Move:
                    animName = "move";
                    weight = 0.3f;
                    break;

                case CritterAnimState.Move2:
                    animName = "move2";
                    weight = 0.5f;
                    break;

                case CritterAnimState.Idle:
                    animName = "idle";
                    weight = 0.3f;
                    break;

                case CritterAnimState.Idle2:
                    animName = "idle2";
                    weight = 0.5f;
                    break;

                default:
                    animName = string.Empty;
                    weight = 0.5f;
                    break;
            }

            // The state is stored before the clip changes, because the update loop reads
            // _animState to decide whether the critter moves.
            _animState = animState;
            _critterAnimation[animName].speed = animSpeed;
            _critterAnimation.CrossFade(animName, weight);
        }

        // target transform과 cachedTransform 사이의 수평 거리의 제곱
        private float getDistance(Transform targetTransform)
        {
            // Only X and Z are used, so height differences never count; the result is squared,
            // which avoids a square root.
            Vector2 distance = new Vector2(targetTransform.position.x - _cachedTransform.position.x, targetTransform.position.z - _cachedTransform.position.z);

            return distance.sqrMagnitude;
        }

        // target transform이 cachedTransform으로부터 이 거리보다 멀리 있을 때 true를 반환
        private bool isOutOfRange(Transform targetTransform, float distance)
        {
            // Squares the threshold to match getDistance; for example a range of 10 gives 100, so
            // a squared distance of 144 is out of range.
            return getDistance(targetTransform) > distance * distance;
        }

        // target에서 크리터로 향하는 방향과 크리터의 정면 방향 사이의 각도를 구한다. 단위는 '도'
        private float getAngle(Transform target)
        {
            // A null target gives an angle of 0, which setDirectionAgainstPlayer then treats as
            // straight ahead and turns by 0.
            if (target == null) return 0f;

            Vector3 vectorFromTargetToCritter = _critterTransform.position - target.position;
            Vector3 localForward = _critterTransform.forward;

            // Both headings are measured on the XZ plane with Atan2(z, x); for example a
            // target-to-critter vector along +X gives 0 and a forward along +Z gives 90 degrees,
            // which results in -90.
            float targetAngle = Mathf.Atan2(vectorFromTargetToCritter.z, vectorFromTargetToCritter.x);
            float localAngle  = Mathf.Atan2(localForward.z, localForward.x);
            float finalAngle  = (targetAngle - localAngle) * Mathf.Rad2Deg;

            // Wraps the difference into -180 to 180; for example 170 minus -170 is 340 degrees,
            // which becomes -20.
            if (finalAngle > 180f)
            {
                finalAngle = finalAngle - 360f;
            }

            else if (finalAngle < -180f)
            {
                finalAngle = finalAngle + 360f;
            }

            return finalAngle;
        }

        // 회전 방향 설정
        private void setDirection()
        {
            // Once the critter passes movableDistance from home it turns at the full rate, and the
            // sign of its angle to the home point picks the direction.
            if (isOutOfRange(_critterTransform, movableDistance)) // 이동 가능한 한계 범위보다 멀어짐
            {
                if (getAngle(_cachedTransform) > 0f) _lendulet = rotateThreshold;
                else                                 _lendulet = -rotateThreshold;

                return;
            }

            // While inside the range the rate sweeps between the two limits; with _rotSpeed 2 and
            // a frame delta of 0.02 it changes by 0.4 per step.
            if (_isCurrentDirectionRight) _lendulet -= 10f * Time.deltaTime * _rotSpeed;
            else                          _lendulet += 10f * Time.deltaTime * _rotSpeed;

            // Reaching a limit clamps the rate and flips the direction flag, so the sweep turns
            // back.
            if (_lendulet > rotateThreshold)
            {
                _lendulet = rotateThreshold;
                _isCurrentDirectionRight = true;
            }
            else if (_lendulet < -rotateThreshold)
            {
                _lendulet = -rotateThreshold;
                _isCurrentDirectionRight = false;
            }
        }

        // 캐릭터를 등지도록 회전
        private void setDirectionAgainstPlayer()
        {
            // While fleeing, the rate is the negated angle to the fleeing target; an angle near
            // zero (within +/-10) gives a rate of 0.
            float angle = -getAngle(_characterTransform);

            // The dead zone keeps the critter from wobbling when it already points away from the
            // character.
            if (angle < 10f && angle > -10f)
            {
                _lendulet = 0f;
            }
            else
            {
                _lendulet = angle;
            }
        }

        // 가장 가까이 있는 캐릭터가 범위 안에 존재하는지 체크 
        private bool isClosestCharacterExist(float range)
        {       
            // Stays at float.MaxValue if no entity qualifies, so the range test below fails and
            // the method returns false.
            float distance = float.MaxValue;

            foreach (var entity in _entities)
            {
                // Null entries and non-characters are skipped, so an empty or character-less
                // collection returns false.
                if (entity == null || entity.isCharacter == false) continue;

                // Unless runAwayFromEnemies is set, only characters on the ally layer are considered.
                if (runAwayFromEnemies == false && 
                    entity.gameObject.layer != Layers.allyLayer) 
                    continue;

                // Distances are measured from this object's home position, not from the critter.
                float targetDistance = getDistance(entity.cachedTransform);

                if (targetDistance < distance)
                {
                    distance = targetDistance;
                    _characterTransform = entity.cachedTransform;
                }
            }

            // The closest candidate was already stored while searching, so it is cleared when it
            // is beyond range.
            if (distance > range * range)
            {
                _characterTransform = null;
                return false;
            }

            return true;
        }

        // 캐릭터가 크리터와 이 거리보다 가까이 있을 때 true를 반환
        private bool isCharacterInRange(float range)
        {
            // A missing or inactive tracked character sends the check back to a full search over
            // all entities.
            if (_characterTransform == null || _characterTransform.gameObject.activeInHierarchy == false)
            {
                _characterTransform = null;

                return isClosestCharacterExist(range);
            }

            return !isOutOfRange(_characterTransform, range);
        }

        // 현재 활성화된 플레이어와의 거리가 이 범위 안에 있을 때 True를 반환
        private bool isPlayerInRange(float range)
        {
            // Returns false until the manager has a local player, which keeps the critter inactive
            // until then.
            if (_playerTransform == null)
            {
                // The managers are set by waitAndFindPlayManager before any player poll starts, so
                // they are not null here.
                if (useInLobby)
                {
                    if (_squareManager.localPlayer == null)
                    {
                        return false;
                    }

                    _playerTransform = _squareManager.localPlayer.cachedTransform;
                }
                else
                {
                    if (_playManager.localPlayer == null)
                    {
                        return false;
                    }

                    _playerTransform = _playManager.localPlayer.cachedTransform;
                }
            }

            return !isOutOfRange(_playerTransform, range);
        }

        // 플레이어로부터 도망
        private void runAwayFromPlayer()
        {
            // 도망 설정
            _isRunAway  = true;
            _movSpeed   = runAwaySpeed;

            // 리지드바디 설정 변경
            Rigidbody rigidbody = _critterTransform.GetComponent<Rigidbody>();

            // Gravity and the collider are turned off, when present, so physics does not block the
            // escape.
            if (rigidbody != null)
            {
                rigidbody.useGravity = false;
            }

            // 콜라이더 끄기
            Collider collider = _critterTransform.GetComponent<Collider>();

            if (collider != null)
            {
                collider.enabled = false;
            }

            // Forcing the Move clip also sets _animState to Move, which the update loop needs in
            // order to move the critter at all.
            if (_canChangeClip)
            {
                changeAnimationClip(CritterAnimState.Move);
            }

            // Stopping the random timers keeps them from switching the critter back to idle or
            // wandering; it also ends the sight check that called this.
            stopUsedCoroutines();
        }

        // 활성화된 코루틴 종료
        private void stopUsedCoroutines()
        {
            if (_changeMovementNextTimeCoroutine != null)
            {
                StopCoroutine(_changeMovementNextTimeCoroutine);
                _changeMovementNextTimeCoroutine = null;
            }

            if (_changeAnimationNextTimeCoroutine != null)
            {
                StopCoroutine(_changeAnimationNextTimeCoroutine);
                _changeAnimationNextTimeCoroutine = null;
            }

            if (_startCheckCharacterIsInsightCoroutine != null)
            {
                StopCoroutine(_startCheckCharacterIsInsightCoroutine);
                _startCheckCharacterIsInsightCoroutine = null;
            }
        }

        // 크리터의 이동 변경 코루틴
        IEnumerator changeMovementNextTime(float waitTime)
        {
            // Each timer fires once, and the method it calls starts the next one.
            yield return new WaitForSeconds(waitTime);

            changeMovement();
        }

        // 애니메이션 변경 코루틴
        IEnumerator changeAnimationNextTime(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);

            changeAnimation();
        }

        // 일정 거리 내에 캐릭터가 들어오면 캐릭터로부터 도망
        IEnumerator startCheckCharacterIsInsight()
        {
            // One WaitForSeconds is reused across the loop instead of being created on every pass.
            WaitForSeconds wait = new WaitForSeconds(1f);

            while (true)
            {
                // Stops checking after the first sighting, since fleeing does not need further
                // checks.
                if (isCharacterInRange(sightRange))
                {
                    runAwayFromPlayer();
                    yield break;
                }

                yield return wait;
            }
        }

        // 일정 거리 내에 캐릭터가 들어오면 크리터 소환
        IEnumerator startCheckPlayerIsInActivateDistance()
        {
            WaitForSeconds wait = new WaitForSeconds(1f);

            while (true)
            {
                // Activation starts the update loop, and that loop restarts this poll when the
                // player leaves, so the two coroutines alternate.
                if (isPlayerInRange(activateDistance))
                {
                    activateCritter();
                    yield break;
                }

                yield return wait;
            }
        }

        // 크리터 업데이트 코루틴
        IEnumerator updateCoroutine()
        {
            // Steps roughly every 0.02 seconds, but motion is scaled by Time.deltaTime of the
            // frame in which the coroutine resumes.
            WaitForSeconds wait = new WaitForSeconds(0.02f);

            while (true)
            {
                // Exits if the spawned critter has been destroyed.
                if (_critterTransform == null)
                {
                    yield break;
                }

                if (isPlayerInRange(activateDistance) == false) // 플레이어가 멀어지면 크리터를 비활성화
                {
                    deactivateCritter();
                    yield break;
                }

                // Idle states skip both steering and translation, so the critter stands still.
                if (_animState == CritterAnimState.Move || _animState == CritterAnimState.Move2)
                {
                    if (_isRunAway) // 도망치는 중일 때 Update
                    {
                        // A fleeing critter that gets farther than runAwayRange from home disables
                        // the whole object, which also stops every coroutine on it.
                        if (isOutOfRange(_critterTransform, runAwayRange))  // 도망 가능한 범위보다 멀어짐
                        {
                            gameObject.SetActive(false);
                            yield break;
                        }

                        setDirectionAgainstPlayer();
                    }
                    else // 도망치는 중이 아닐 때 Update
                    {
                        setDirection();
                    }

                    // The turn in degrees this step is _lendulet times the frame delta times
                    // _rotSpeed; for example 30 times 0.02 times 2 is 1.2 degrees.
                    _critterTransform.Rotate(0f, _lendulet * Time.deltaTime * _rotSpeed, 0f); 

                    if (useNavMash)
                    {
                        // The forward step is computed first and then passed through
                        // Position.navigatablePosition, and the critter is placed at the returned
                        // point.
                        Vector3 pos = _critterTransform.position + _critterTransform.forward * Time.deltaTime * _movSpeed;

                        pos = Position.navigatablePosition(pos, 2f, -1);

                        _critterTransform.position = pos;
                    }
                    else
                    {
                        // Without navigation the critter moves along its own local forward axis,
                        // with no ground check.
                        _critterTransform.Translate(Vector.forward3 * Time.deltaTime * _movSpeed);
                    }
                }

                yield return wait;
            }
        }

        /// <summary>
        /// Polls every half second until the needed manager singleton exists, then starts the
        /// player poll once.
        /// </summary>
        IEnumerator waitAndFindPlayManager()
        {
            WaitForSeconds wait = new WaitForSeconds(0.5f);

            while (true)
            {
                if (useInLobby)
                {
                    if (MonoSingleton<SquareManager>.hasInstance())
                    {
                        _squareManager = MonoSingleton<SquareManager>.instance;
                        // The lobby manager's entities are used as they are, while the play
                        // manager's are read through the Values of its collection.
                        _entities = _squareManager.entities;
                        break;
                    }
                }
                else
                {
                    if (MonoSingleton<PlayManager>.hasInstance())
                    {
                        _playManager = MonoSingleton<PlayManager>.instance;
                        _entities = _playManager.entities.Values;
                        break;
                    }
                }

                yield return wait;
            }

            StartCoroutine(startCheckPlayerIsInActivateDistance());
        }
        #endregion
    }
}
