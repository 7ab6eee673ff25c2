/*
 * Drives one character through scripted actions: moving to or teleporting to waypoints, turning,
 * combos, skills, evades, stuns, knock-downs, corpse poses and death. Each public make method
 * triggers one action. On enable, a coroutine polls until it finds the character, either the play
 * manager's local player or the character built by the linked spawn agent, and the action methods
 * work on that stored character. Waypoints come from moveTargetList through the lazily filled
 * pointOption property. Move, teleport and look-at use the current waypoint, and
 * destinationArrived turns the character to its forward direction and clears the cache, so the
 * next read moves on to the following entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Rs2
{
    public class CharacterControlAgent : MonoBehaviour
    {
        #region variables optional
        /// <summary>
        /// When true, setCharacter takes the play manager's local player; when false it waits for
        /// targetSpawnAgent to expose its character.
        /// </summary>
        [SerializeField] private bool isLocalPlayer; 
        [SerializeField] private SpawnAgent targetSpawnAgent;
        /// <summary>
        /// Each waypoint object should carry a PointOption component. Because moveIndex starts at 0
        /// and is pre-incremented, reading begins at element 1, never element 0.
        /// </summary>
        [SerializeField] private List<GameObject> moveTargetList;
        [SerializeField] private List<Vector3> rotateTargetList;
        #endregion

        /// <summary>
        /// Index of the last waypoint handed out. Nothing resets it, so each waypoint is used at
        /// most once while this component exists.
        /// </summary>
        private int moveIndex = 0;
        private int rotateIndex = 0;

        private BaseCharacter _character;
        private PointOption _pointOption;
        /// <summary>
        /// Reading this can advance moveIndex: when the cache is null the getter fetches the next
        /// waypoint. Assigning null therefore makes the next read pick the following entry. Once
        /// the list is used up, every read returns null and the index stays put.
        /// </summary>
        private PointOption pointOption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if(null == _pointOption)
                {
                    _pointOption = getTargetPointOption();
                }

                return _pointOption;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { _pointOption = value; }
        }

        /// <summary>
        /// Kept so that a new stun can stop the running one before starting its own timer.
        /// </summary>
        private Coroutine stunCoroutine = null;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnEnable()
        {
            // Runs again on each enable, so the character is looked up afresh every time.
            StartCoroutine(setCharacter());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeDie()
        {
            _character.trigger(CharacterTriggerId.stop);
            // Lowering hp by int.MaxValue uses up whatever hp remains, whatever its size, before
            // death is reported with no attacker.
            _character.avatarStats.decreaseHp(int.MaxValue, false);
            _character.diedByAttack(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeCombo()
        {
            StartCoroutine(runCombo());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeSkill_Npc()
        {
            Npc npc = _character as Npc;
            if (null == npc)
            {
                return;
            }

            SkillTemplate skillTemplate = null;

            int index = 0;
            // Scans active-skill slots 1 to 6 and keeps the first non-null one. For example, if
            // slots 1 and 2 are empty and slot 3 holds a skill, index becomes 3. If every slot is
            // empty, nothing is cast.
            for (int i = 1; i <= 6; ++i)
            {
                skillTemplate = npc.cachedCharacterSkill.getActiveSkill(i);
                if (null == skillTemplate)
                {
                    continue;
                }

                index = i;
                break;
            }

            if (null == skillTemplate)
            {
                return;
            }

            npc.cachedCharacterSkill.castActiveSkill(index, true, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeSkill_1()
        {
            castActivekill(1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeSkill_2()
        {
            castActivekill(2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeSkill_3()
        {
            castActivekill(3);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeSkill_4()
        {
            castActivekill(4);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeSkill_5()
        {
            castActivekill(5);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeMove()
        {
            // This read of pointOption may itself advance to the next waypoint when the cache is
            // empty.
            if (null != _character && null != pointOption)
            {
                Vector3 position = pointOption.cachedTransform.position;
                Vector3 offset = position - _character.cachedTransform.position;
                float sqrDistance = offset.sqrMagnitude;

                // The squared distance avoids a square root, so the test means "farther than 1
                // unit". An offset of (0.6, 0, 0.6) gives 0.72, so the character only turns to
                // face the waypoint's forward instead of walking.
                if (Vector.zero3 != position && sqrDistance > 1f)
                {
                    _character.stopAction();

                    if (_character.isLocalPlayer())
                    {
                        Player player = _character as Player;
                        player.cachedPlayerMovement.moveByCinematic(position);

                        // The local player moves through its own cinematic movement, and
                        // checkArrive watches the same NavMeshAgent. Passing false means the agent
                        // is never disabled afterwards.
                        StartCoroutine(checkArrive(false));
                    }
                    else
                    {
                        CharacterMovement characterMovement = _character.cachedCharacterMovement;
                        UnityEngine.AI.NavMeshAgent navMeshAgent = characterMovement.navMeshAgent;

                        // Records whether the agent was enabled here, so checkArrive can return it
                        // to its earlier disabled state.
                        bool shouldDisableNavAgent = false;
                        if (false == navMeshAgent.enabled)
                        {
                            navMeshAgent.enabled = true;
                            shouldDisableNavAgent = true;
                        }

                        // The agent runs at the character's run speed, and checkArrive sets the
                        // speed to 0 once the character arrives.
                        navMeshAgent.speed = characterMovement.runSpeed;
                        navMeshAgent.SetDestination(position);

                        StartCoroutine(checkArrive(shouldDisableNavAgent));
                    }
                }
                else
                {
                    destinationArrived();
                }
            }
            else
            {
                noneTargetLog();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeTeleportation()
        {
            teleport();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeLookAt()
        {
            destinationArrived();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeKnockDown()
        {
            knockDown();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeCorpse()
        {
            if (_character != null)
            {
                _character.cachedCharacterAnimation.corpse();
            }
            else
            {
                MainThreadManager.Run(()=>
                {
                    _character.cachedCharacterAnimation.corpse();

                });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeHitted()
        {
            if (null != _character)
            {
                _character.cachedCharacterAnimation.hurt();
            }
            else
            {
                noneTargetLog();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeQuickDash_1()
        {
            evade(false, 1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeQuickDash_2()
        {
            evade(false, 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeBackStep_1()
        {
            evade(true, 1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeBackStep_2()
        {
            evade(true, 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void makeStun(float term)
        {
            if (null != _character)
            {
                if (null != stunCoroutine)
                {
                    _character.cachedCharacterAnimation.stun(false);
                    StopCoroutine(stunCoroutine);
                    stunCoroutine = null;
                }

                stunCoroutine = StartCoroutine(sturn(term));
            }
            else
            {
                noneTargetLog();
            }
        }

        #region private method
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator setCharacter()
        {
            // Polls every 0.1 s. count rises after each failed poll and the loop stops once it
            // exceeds 10, so the search gives up after 11 polls (about 1.1 s) and leaves
            // _character unchanged.
            const int waitCount = 10;
            int count = 0;
            while (true)
            {
                yield return new WaitForSeconds(0.1f);

                if (isLocalPlayer)
                {
                    if (MonoSingleton<PlayManager>.hasInstance())
                    {
                        if (null != MonoSingleton<PlayManager>.instance.localPlayer)
                        {
                            _character = MonoSingleton<PlayManager>.instance.localPlayer;
                            break;
                        }
                    }
                }
                else
                {
                    if (null != targetSpawnAgent)
                    {
                        if (null != targetSpawnAgent.baseCharacter)
                        {
                            _character = targetSpawnAgent.baseCharacter;
                            break;
                        }
                    }
                }

                if (++count > waitCount)
                {
                    break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator runCombo()
        {
            const float checkTerm = 0.15f;
            var delay = new WaitForSeconds(checkTerm);

            // Starts the combo at step 1, then after each 0.15 s wait asks resetComboState until
            // it reports true.
            _character.cachedCharacterAnimation.comboAttack(1);

            yield return delay;

            while (true)
            {
                if (_character.cachedCharacterAnimation.resetComboState())
                {
                    break;
                }

                yield return delay;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private PointOption getTargetPointOption()
        {
            // With three entries and moveIndex 0, the calls return the PointOption of elements 1
            // and 2 and then null.
            if (null == moveTargetList || moveIndex + 1 >= moveTargetList.Count)
            {
                return null;
            }

            return moveTargetList[++moveIndex].GetComponent<PointOption>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void rotateCharacter(Vector3 forward)
        {
            if (null != _character)
            {
                _character.cachedCharacterMovement.lookTowardNow(forward);
            }
            else
            {
                noneTargetLog();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void destinationArrived()
        {
            // When the cache is empty, this read fetches the next waypoint. So makeLookAt with no
            // current waypoint turns toward the next one and uses it up.
            if (null != pointOption)
            {
                rotateCharacter(pointOption.getForward());
            }

            pointOption = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void knockDown()
        {
            if (null != _character)
            {
                _character.knockedDown(_character.cachedTransform.position, 1f, 2f);
            }
            else
            {
                noneTargetLog();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator checkArrive(bool shouldDisableNavAgent = false)
        {
            const float checkTerm = 0.2f;

            GameObject go = _character.gameObject;
            UnityEngine.AI.NavMeshAgent navMeshAgent = _character.cachedCharacterMovement.navMeshAgent;

            // The current autoBraking value is saved and braking is forced on during the walk; the
            // saved value is put back after arrival.
            bool autoBraking = navMeshAgent.autoBraking;

            navMeshAgent.autoBraking = true;

            var delay = new WaitForSeconds(checkTerm);

            // The first check happens only after one 0.2 s wait.
            yield return delay;

            while (true)
            {
                if (go.activeSelf)
                {
                    if (navMeshAgent.enabled)
                    {
                        // Arrival means the remaining distance is within the stopping distance.
                        // The loop also ends when the agent is disabled or the character's object
                        // is inactive, so it cannot keep polling a character that is gone.
                        if (navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance)
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }

                yield return delay;
            }

            // Stop and ResetPath are called only while the agent can take them, that is, while it
            // is enabled on an active object.
            if (go.activeSelf && navMeshAgent.enabled)
            {
                navMeshAgent.Stop();
                navMeshAgent.ResetPath();
            }

            // Speed is zeroed in every case. The agent is disabled again only if makeMove enabled
            // it.
            navMeshAgent.speed = 0f;

            if (shouldDisableNavAgent)
            {
                navMeshAgent.enabled = false;
            }

            navMeshAgent.autoBraking = autoBraking;

            destinationArrived();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Quaternion getTargetRotation()
        {
            if (null == rotateTargetList || rotateIndex + 1 >= rotateTargetList.Count)
            {
                return Rotation.identity;
            }

            return Quaternion.Euler(rotateTargetList[++rotateIndex]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void teleport()
        {
            if (null != _character && null != pointOption)
            {
                CharacterMovement characterMovement = _character.cachedCharacterMovement;
                _character.stopAction();
                // The NavMeshAgent is turned off while the transform is moved and turned back on
                // afterwards.
                characterMovement.enableNavMeshAgent(false);
                // The waypoint position is first passed through navigatablePosition, and the
                // character is then placed at the result with identity rotation.
                // destinationArrived then turns it to the waypoint's forward.
                Vector3 position = _character.navigatablePosition(pointOption.cachedTransform.position);
                characterMovement.teleportTo(position, Rotation.identity);
                characterMovement.enableNavMeshAgent(true);

                destinationArrived();
            }
            else
            {
                noneTargetLog();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void castActivekill(int index)
        {
            if (null != _character)
            {
                _character.cachedCharacterSkill.castActiveSkill(index, true, true);
            }
            else
            {
                noneTargetLog();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void evade(bool backward, int step)
        {
            if (null != _character)
            {
                // Only characters whose isPlayer is true evade; for any other character the call
                // does nothing.
                if (_character.isPlayer)
                {
                    _character.cachedCharacterAnimation.evade(!backward, step);

                    // The step is 0.3 units along the current facing and is flipped for a back
                    // step. Facing (0,0,1) from (5,0,5), a back step targets (5,0,4.7) and a dash
                    // targets (5,0,5.3). The step argument goes only to the animation.
                    Vector3 local = _character.cachedTransform.forward * 1f * 0.3f;
                    Vector3 pos = _character.cachedTransform.position;
                    pos += local * (!backward ? 1 : -1);

                    _character.cachedCharacterMovement.evade(pos);
                }
            }
            else
            {
                noneTargetLog();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator sturn(float term)
        {
            _character.cachedCharacterAnimation.stun(true);

            // The stun pose lasts term seconds. When makeStun calls again, it ends this pose and
            // restarts the timer, so the latest call sets when the stun ends.
            yield return new WaitForSeconds(term);

            _character.cachedCharacterAnimation.stun(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void noneTargetLog()
        {
        }
        #endregion
    }
}
