/*
 * Tracks one player's current combat target and the NPC it could grab next. Something outside
 * calls tick, and each tick clears everything once the player is dead or play has finished.
 * Otherwise it rechecks the grab candidate and drops a non-fixed target that has moved out of
 * sight range. The query methods pick up the current target or search an overlap sphere on the
 * targeting layer mask. grabEnabled and grabDisabled fill the candidate list that
 * updateGrabbableTarget sorts and picks from, and the pick shows a grab alarm. For the local
 * player only, target changes are sent to TargetManager, and a once-per-second coroutine updates
 * the allies' in-battle flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Rs2
{
    public class PlayerRadar : MonoBehaviour, ITickable
    {
        /// <summary>
        /// Chosen in Start from the player's own layer, so ally players search the ally targeting
        /// mask and others the enemy one.
        /// </summary>
        private LayerMask   _targetLayerMask;
        private Player      _player;

        /// <summary>
        /// Candidates added by grabEnabled and removed by grabDisabled; created on first use, so
        /// null means no candidate was ever offered.
        /// </summary>
        private List<BaseCharacter>      _grabbableCharacters;
        /// <summary>
        /// The candidate currently showing a grab alarm; it is cleared in updateGrabbableTarget
        /// before a new one is picked.
        /// </summary>
        private BaseCharacter            _grabbableTarget;
        /// <summary>
        /// Squared grab dash distance, so checks compare squared XZ distances without a square
        /// root.
        /// </summary>
        private float                    _grabMaxGrabbleDistanceSq;
        private DataCode.Value           _grabSkillCode;
        private CharacterComparer        _grabbeeComparer;

        private NavMeshPath              _navMeshPath;
        /// <summary>
        /// Created at field init so Awake can give it the player's transform as its source before
        /// any query sorts with it.
        /// </summary>
        private TargetComparer           _targetComparer = new TargetComparer();

        /// <summary>
        /// True only for a non-null target that isn't dead; a dead target still held in
        /// currentTarget reads as no target.
        /// </summary>
        public bool hasTarget
        {
            get { return isAlive(currentTarget); }
        }

        public BaseEntity currentTarget { get; private set; }
        public bool       isTargetFixed { get; private set; }

        /// <summary>
        /// Read from the template on every use, so a change to max_seek_distance takes effect on
        /// the next check.
        /// </summary>
        private float sightDistance
        {
            get { return _player.playerTemplate.entry.max_seek_distance; }
        }

        /// <summary>
        /// Runs before Start, so the player reference and comparer source are ready before any tick
        /// or query.
        /// </summary>
        private void Awake()
        {
            _player = GetComponent<Player>();
            _targetComparer.setSource(_player.cachedTransform);

            resetTarget();
        }
        /// <summary>
        /// The layer mask and grab distance are set for every player, but the grab skill code, grab
        /// comparer and ally coroutine are set up only for the local player.
        /// </summary>
        private void Start()
        {
            if (gameObject.layer == Layers.allyLayer)
            {
                _targetLayerMask = Layers.allyTargetingMask;
            }
            else _targetLayerMask = Layers.enemyTargetingMask;

            float grabMaxDashDistance = _player.playerTemplate.grabMaxDashDistance;
            // Example: a dash distance of 4 stores 16, so a candidate 3 units away (9) is in
            // range.
            _grabMaxGrabbleDistanceSq = grabMaxDashDistance * grabMaxDashDistance;

            if (_player.isLocalPlayer() == false)
            {
                return;
            }

            _grabSkillCode            = _player.cachedCharacterSkill.getGrabSkill().skillCode;
            _grabbeeComparer          = new CharacterComparer(_player.cachedTransform);

            StartCoroutine(checkAllyOnBattle());
        }

        /// <summary>
        /// Death or a finished match clears both the target and all grab state; otherwise the grab
        /// candidate is refreshed before the sight check.
        /// </summary>
        public virtual void tick()
        {
            if (_player.isDead() || MonoSingleton<PlayManager>.instance.isFinished == true)
            {
                resetTarget();
                resetGrabbleEntities();
                goto Finish;
            }

            updateGrabbleEntities();

            if (canSeeCurrentTarget() == false)
            {
                resetTarget();
            }

            Finish:
            return;
        }

        /// <summary>
        /// Bypasses any existing fix; the new target is pinned only if setTarget accepts it, and a
        /// refused target leaves the radar with no target at all.
        /// </summary>
        public void setFixedTarget(BaseEntity target)
        {
            if (selectTarget(target, true) == true)
            {
                isTargetFixed = true;
                return;
            }

            resetTarget();
        }
        /// <summary>
        /// Unless told to ignore it, a live fixed target blocks the change: the player turns to it
        /// and false is returned. A dead fixed target loses its fix here first.
        /// </summary>
        public bool selectTarget(BaseEntity target, bool shouldIgnoreFixedTarget = false)
        {
            if (shouldIgnoreFixedTarget == false)
            {
                if (isTargetFixed == true && isAlive(currentTarget) == true)
                {
                    lookAt(currentTarget);
                    return false;
                }

                isTargetFixed = false;
            }

            bool result = setTarget(target);
            if (result == false) return false;

            // Turns toward the new target only when it is attackable within sight distance; the
            // selection stands either way.
            if (isAttackable(currentTarget, sightDistance))
            {
                lookAt(currentTarget);
            }

            return true;
        }

        public void resetTarget()
        {
            setTarget(null);
            isTargetFixed = false;
        }
        /// <summary>
        /// Hides the alarm on every stored candidate, skipping destroyed ones, then empties the
        /// list and releases the reserved target.
        /// </summary>
        public void resetGrabbleEntities()
        {
            if (_grabbableCharacters != null)
            {
                for (int i = 0, cachedCount = _grabbableCharacters.Count; i < cachedCount; ++i)
                {
                    BaseCharacter character = _grabbableCharacters[i];
                    if (character == null)
                    {
                        continue;
                    }

                    character.showGrabAlaram(false);
                }

                _grabbableCharacters.Clear();
            }

            if (_grabbableTarget != null)
            {
                _grabbableTarget.reserveGrab(false);
                _grabbableTarget = null;
            }
        }

        /// <summary>
        /// Does nothing when no grab target is picked, so callers need not check first.
        /// </summary>
        public void reserveGrab(bool on)
        {
            if (_grabbableTarget == null)
            {
                return;
            }

            _grabbableTarget.reserveGrab(on);
        }
        /// <summary>
        /// Called when an entity dies; clears the target only if it is the one being tracked,
        /// including a fixed one.
        /// </summary>
        public void targetDied(BaseEntity target)
        {
            if (currentTarget == target)
            {
                resetTarget();
            }
        }
        /// <summary>
        /// Adds the character once even when it is reported more than once, then picks again only
        /// if the current pick is no longer grabbable.
        /// </summary>
        public void grabEnabled(BaseCharacter character)
        {
            if (_grabbableCharacters == null)
            {
                _grabbableCharacters = new List<BaseCharacter>(3);
            }

            if (!_grabbableCharacters.Find((entity) => (entity == character)))
            {
                _grabbableCharacters.Add(character);
            }

            if (isGrabbable(_grabbableTarget) == false)
            {
                updateGrabbableTarget();
            }
        }
        /// <summary>
        /// Removing the current pick forces a new pick; removing any other candidate leaves the
        /// pick alone.
        /// </summary>
        public void grabDisabled(BaseCharacter character)
        {
            if (_grabbableCharacters == null)
            {
                return;
            }

            _grabbableCharacters.Remove(character);
            if (character == _grabbableTarget)
            {
                updateGrabbableTarget();
            }
        }

        #region Query
        /// <summary>
        /// Lazily drops a dead target, so callers see null instead of a dead entity.
        /// </summary>
        public BaseEntity queryCurrentTarget()
        {
            if (currentTarget != null && currentTarget.isDead())
            {
                resetTarget();
                return null;
            }

            return currentTarget;
        }
        /// <summary>
        /// Order of preference: a live fixed target at any distance, then the current target within
        /// the given distance, then the first hostile in an overlap search from the player. Zero or
        /// less means sight distance.
        /// </summary>
        public BaseEntity queryAttackableTarget(float effectDistance = 0f)
        {
            if (isTargetFixed == true && isAlive(currentTarget) == true)
            {
                return currentTarget;
            }

            if (effectDistance <= 0)
            {
                effectDistance = sightDistance;
            }

            if (isAttackable(currentTarget, effectDistance) == true)
            {
                return currentTarget;
            }

            return queryAttackableOtherTarget(_player.cachedTransform.position, null, effectDistance);
        }
        /// <summary>
        /// Returns the first collider, in the comparer's order, whose entity is alive, hostile, not
        /// the player's grabbee and not except. It returns null when there is no hit or every hit
        /// is skipped.
        /// </summary>
        public BaseEntity queryAttackableOtherTarget(Vector3 source, BaseEntity except, float effectDistance)
        {
            if (effectDistance <= 0)
            {
                effectDistance = sightDistance;
            }

            Collider[] colls;
            int cachedCount = PhysicsUtil.overlapSphere(out colls, source, effectDistance, _targetLayerMask);
            if (cachedCount <= 0)
            {
                goto NotFound;
            }

            if (cachedCount >= 2)
            {
                // Sorting happens only when there are at least two hits, so the first accepted
                // entity is the one the comparer ranks highest.
                System.Array.Sort(colls, _targetComparer);
            }

            for (int i = 0; i < cachedCount; ++i)
            {
                Collider coll = colls[i];
                Transform trans = coll.transform;
                // Colliders without a BaseEntity on their own transform, such as child colliders,
                // are skipped.
                BaseEntity entity = trans.GetComponent<BaseEntity>();
                if (entity == null)
                {
                    continue;
                }

                if (entity.isDead())
                {
                    continue;
                }

                if (entity == _player.grabbee || entity == except || _player.isHostileTo(entity) == false)
                {
                    continue;
                }

                return entity;
            }

            NotFound:
            return null;
        }
        /// <summary>
        /// Works like queryAttackableTarget but, when shouldOverlook is set, searches a fixed
        /// 30-unit radius instead of sight distance, and it excludes no entity besides the grabbee.
        /// </summary>
        public BaseEntity queryTargetToMove(bool shouldOverlook)
        {
            if (isTargetFixed == true && isAlive(currentTarget))
            {
                return currentTarget;
            }

            float effectDistance = (shouldOverlook == true) ? 30f : sightDistance;

            if (isAttackable(currentTarget, effectDistance) == true)
            {
                return currentTarget;
            }

            Collider[] colls;
            int cachedCount = PhysicsUtil.overlapSphere(out colls, _player.cachedTransform.position, effectDistance, _targetLayerMask);
            if (cachedCount <= 0)
            {
                goto NotFound;
            }

            if (cachedCount >= 2)
            {
                System.Array.Sort(colls, _targetComparer);
            }

            for (int i = 0, count = cachedCount; i < count; ++i)
            {
                Collider coll = colls[i];
                Transform trans = coll.transform;
                BaseEntity entity = trans.GetComponent<BaseEntity>();
                if (entity == null)
                {
                    continue;
                }

                if (entity.isDead())
                {
                    continue;
                }

                if (entity == _player.grabbee || _player.isHostileTo(entity) == false)
                {
                    continue;
                }

                return entity;
            }

            NotFound:
            return null;
        }

        /// <summary>
        /// Returns null before any candidate was ever offered; otherwise it repicks when the held
        /// pick stopped being grabbable, which may also return null.
        /// </summary>
        public BaseCharacter queryGrabbableTarget()
        {
            if (_grabbableCharacters == null)
            {
                return null;
            }

            if (isGrabbable(_grabbableTarget) == false)
            {
                updateGrabbableTarget();
            }

            return _grabbableTarget;
        }
        #endregion

        public bool isCurrentTargetAttackable(float maxDistance = 0f)
        {
            // Any value at or below 0.001 falls back to sight distance, so the default of 0 means
            // sight range.
            if (maxDistance <= 0.001f)
            {
                maxDistance = sightDistance;
            }
            return isAttackable(currentTarget, maxDistance);
        }

        /// <summary>
        /// Returns whether a target is held afterwards. A dead or null target clears the current
        /// one and notifies, but if nothing was held it returns false without notifying. The same
        /// target returns true at once, and the player itself or its grabbee is refused with the
        /// current target unchanged.
        /// </summary>
        private bool setTarget(BaseEntity target)
        {
            if (isAlive(target) == false)
            {
                if (currentTarget == null)
                {
                    return false;
                }

                currentTarget = null;
                goto Notify;
            }

            if (target == currentTarget)
            {
                return true;
            }

            if (target == _player)
            {
                return false;
            }

            if (target == _player.grabbee)
            {
                return false;
            }

            // A breakable target with no complete nav path is deactivated and replaced by null, so
            // the call ends with no target and returns false.
            if (target.isBreakable == true && isNavigatableTo(target) == false)
            {
                target.gameObject.SetActive(false);
                target = null;
            }

            currentTarget = target;

        // Reached both by clearing and by a real change, so only the local player's TargetManager
        // hears of it.
        Notify:
            if (_player.isLocalPlayer() == true)
            {
                MonoSingleton<TargetManager>.instance.setTarget(currentTarget);
            }

            return currentTarget != null;
        }
        private void updateGrabbleEntities()
        {
            if (_grabbableCharacters == null)
            {
                goto Finish;
            }

            if (isGrabbable(_grabbableTarget) == true)
            {
                goto Finish;
            }

            updateGrabbableTarget();

        Finish:
            return;
        }
        private void updateGrabbableTarget()
        {
            if (_grabbableTarget != null)
            {
                _grabbableTarget.reserveGrab(false);
                _grabbableTarget.showGrabAlaram(false);
                _grabbableTarget = null;
            }

            if (_grabbableCharacters == null)
            {
                return;
            }

            _grabbableCharacters.RemoveAll((entity) => (entity == null));
            if (_grabbableCharacters.Count <= 0)
            {
                return;
            }

            if (_player.currentState.canGrab() == false)
            {
                return;
            }
            if (_player.cachedCharacterSkill.isAvailableSkill(_grabSkillCode) == false)
            {
                return;
            }

            if (_grabbableCharacters.Count > 1)
            {
                _grabbableCharacters.Sort(_grabbeeComparer);
            }

            for (int i = 0, cachedCount = _grabbableCharacters.Count; i < cachedCount; ++i)
            {
                BaseCharacter character = _grabbableCharacters[i];
                if (isGrabbable(character) == false)
                {
                    continue;
                }

                _grabbableTarget = character;
                _grabbableTarget.showGrabAlaram(true);
                return;
            }
        }

        #region Move
        /// <summary>
        /// Faces the target instantly only while the nav agent is idle; during movement the facing
        /// is left to the movement code.
        /// </summary>
        private void lookAt(BaseEntity target)
        {
            if (_player.cachedCharacterMovement.isAgentMoving() == false)
            {
                _player.cachedCharacterMovement.lookAtNow(target.cachedTransform.position);
            }
        }

        /// <summary>
        /// <para>현재 ai가 공격가능한 대상을 볼 수 있는지 정보 반환</para>
        /// </summary>
        private bool canSeeCurrentTarget()
        {
            if (isAlive(currentTarget) == false)
            {
                return false;
            }

            // A fixed target is never lost through distance, only through death or reset.
            if (isTargetFixed == true)
            {
                return true;
            }

            float distanceSq = Vector.getSqrDistanceXZ(currentTarget.cachedTransform, _player.cachedTransform);
            // Squared XZ distance against squared sight, so height is ignored; exactly at the
            // sight distance counts as unseen.
            if (distanceSq >= sightDistance * sightDistance)
            {
                return false;
            }
            return true;
        }
        private bool isNavigatableTo(BaseEntity target)
        {
            // The path object is created once and reused by every reachability check.
            if (_navMeshPath == null)
            {
                _navMeshPath = new NavMeshPath();
            }

            NavMeshAgent agent = _player.cachedCharacterMovement.navMeshAgent;
            // If the agent's own current path is invalid, the target is treated as reachable
            // without calculating a path.
            if (agent.pathStatus == NavMeshPathStatus.PathInvalid)
            {
                return true;
            }

            if (agent.CalculatePath(target.cachedTransform.position, _navMeshPath) == false)
            {
                return false;
            }
            // A partial path counts as unreachable; only a complete path passes.
            return _navMeshPath.status == NavMeshPathStatus.PathComplete;
        }
        #endregion

        #region Is~
        private bool isAlive(BaseEntity target)
        {
            if (target == null)
            {
                goto NotAlive;
            }

            if (target.isDead())
            {
                goto NotAlive;
            }
            return true;

            NotAlive:
            return false;
        }
        private bool isAttackable(BaseEntity target, float maxDistance)
        {
            if (isAlive(target) == false)
            {
                goto NotAttackable;
            }

            if (target == _player)
            {
                goto NotAttackable;
            }

            // While the player is moving, any live target other than itself counts as attackable
            // regardless of distance.
            if (_player.currentState.isMoving() == true)
            {
                return true;
            }

            float distanceSq = Vector.getSqrDistanceXZ(target.cachedTransform, _player.cachedTransform);
            float radius = target.getRadius();
            // Subtracts the squared radius from the squared distance. Example: distance 5, radius
            // 1 gives 25 - 1 = 24, which with maxDistance 4.5 (20.25) is not attackable.
            distanceSq -= radius * radius;
            if (distanceSq >= maxDistance * maxDistance)
            {
                goto NotAttackable;
            }
            return true;

        NotAttackable:
            return false;
        }
        /// <summary>
        /// Fails if play is not running. Otherwise the target must be a hostile NPC other than the
        /// player, in a state that can be taken and of a grabbable size. It must also be within the
        /// squared grab distance, where exactly at the limit still passes.
        /// </summary>
        private bool isGrabbable(BaseCharacter target)
        {
            if (MonoSingleton<PlayManager>.instance.isPlaying == false)
            {
                goto NotGrabbable;
            }

            if (target == null)
            {
                goto NotGrabbable;
            }

            if (target == _player)
            {
                goto NotGrabbable;
            }

            if (target.isNpc == false)
            {
                goto NotGrabbable;
            }

            if (_player.isHostileTo(target) == false)
            {
                goto NotGrabbable;
            }

            Npc npc = target as Npc;
            if (npc.currentState.canBeTaken() == false)
            {
                goto NotGrabbable;
            }

            if (NpcSize.canGrab(npc.npcTemplate.npcSize) == false)
            {
                goto NotGrabbable;
            }

            float distanceSq = Vector.getSqrDistanceXZ(target.cachedTransform, _player.cachedTransform);
            if (distanceSq > _grabMaxGrabbleDistanceSq)
            {
                goto NotGrabbable;
            }

            return true;

        NotGrabbable:
            return false;
        }
        /// <summary>
        /// Stops at the first ally reported in battle.
        /// </summary>
        private bool isAnyAllyEntityInBattle(List<BaseEntity> allyEntities)
        {
            for (int i = 0, cachedCount = allyEntities.Count; i < cachedCount; ++i)
            {
                if (allyEntities[i].isInBattle())
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Gives every ally the same flag value, so one ally in battle marks them all.
        /// </summary>
        private void setAllyEntitiesInBattle(List<BaseEntity> allyEntities, bool isAllyInBattle)
        {
            for (int i = 0, cachedCount = allyEntities.Count; i < cachedCount; ++i)
            {
                allyEntities[i].isAllyInBattle = isAllyInBattle;
            }
        }

        /// <summary>
        /// Runs forever while the component's coroutines live, fetching the ally list again each
        /// second so allies that join or leave are picked up.
        /// </summary>
        private IEnumerator checkAllyOnBattle()
        {
            // One WaitForSeconds is built and reused so each loop allocates no new wait object.
            WaitForSeconds second = new WaitForSeconds(1f);
            List<BaseEntity> allyEntities;

            while (true)
            {
                {
                    allyEntities = MonoSingleton<PlayManager>.instance.getAllyEntities(_player);

                    bool isAllyInBattle = isAnyAllyEntityInBattle(allyEntities);
                    setAllyEntitiesInBattle(allyEntities, isAllyInBattle);
                }
                yield return second;
            }
        }
        #endregion
    }
}
