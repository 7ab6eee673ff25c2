/*
 * Drives an NPC's behaviour through a finite state machine of idle, threatened, combat, retreat,
 * return-home and dead states, fed by game events (the sev methods) and by coroutines that pick a
 * target and tick the machine. Targets come from an aggro list of accumulated threat; when it
 * yields nothing, the first hostile, living, in-sight entity under DauntingTargetComparer ordering
 * is taken. Awake builds the comparer, aggro list and machine, and initialize then records the
 * home position and retreat info and activates NPCs this side controls. Activation starts the
 * loops, and deactivation or death clears _isActivated so each loop ends at its next wake-up.
 * Limited skills from setLimitedSkills are split into HP-gated and in-battle lists whose
 * isAvailable flags gate castLimitedSkill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    public class NpcAI : MonoBehaviour
    {
        public delegate void RunDelegate();

        /// <summary>
        /// Skills gated on own or party HP; null until setLimitedSkills registers one, so every
        /// reader null-checks it.
        /// </summary>
        public List<LimitedSkill> limitedSkillsBasedHp { get; private set; }
        /// <summary>
        /// Skills usable only while the NPC (or a pet's summoner) is in battle; null until one is
        /// registered.
        /// </summary>
        public List<LimitedSkill> limitedSkillsBasedNpcIsInBattle { get; private set; }

        /// <summary> AI가 달려있는 NPC </summary>
        public Npc npc { get; private set; }
        
        /// <summary> 현재 NPC가 가지고 있는 상태 </summary>
        public NpcAiState currentState
        {
            // The `as` cast yields null for any state that is not an NpcAiState, and callers
            // dereference the result directly.
            get { return _fsm.currentState as NpcAiState; }
        }

        /// <summary> NPC 탐지 거리 </summary>
        private float sightDistance
        {
            get
            {
                // A zero distance makes isInSightDistance treat range as unlimited.
                if (npc == null)
                    return 0f;
                
                return npc.npcTemplate.entry.max_seek_distance;
            }
        }
        
        /// <summary> 현재 NPC가 타겟으로 삼고 있는 캐릭터 </summary>
        public BaseEntity currentTarget { get { return _currentTarget; } }

        /// <summary> NPC가 처음 위치했던 곳 </summary>
        public Vector3 homePosition { get { return _homePosition; } }
        
        /// <summary> 후퇴 정보 </summary>
        public RetreatInfo retreatInfo { get; private set; }

        /// <summary> 순찰할 반지름 </summary>
        public float patrolRadius;

        /// <summary> 순찰 간 휴식 시간 </summary>
        public MinMax patrolWaitTime;

        /// <summary> 도발당했다는 마크 </summary>
        public GameObject threatenedMark;

        protected Transform _transform;

        /// <summary> 타겟으로 삼고 있는 캐릭터 </summary>
        protected BaseEntity _currentTarget;

        /// <summary> NPC가 볼 수 있는 거리 내에 있는 적들 (visitor pattern으로 안하면 계속 allocation 발생) </summary>
        protected List<BaseEntity> _enemies = new List<BaseEntity>();
        
        /// <summary>
        /// Built once in Awake; every trigger and the periodic doThink tick go through it.
        /// </summary>
        private NpcAiStateMachine _fsm;
        private Vector3 _homePosition;
        /// <summary>
        /// Threat per entity; getMostHated decides the target whenever aggro is re-evaluated.
        /// </summary>
        private AggroList _aggroList;
        /// <summary>
        /// Orders _enemies so findDauntingEnemy can take index 0.
        /// </summary>
        private DauntingTargetComparer _targetComparer;
        /// <summary>
        /// Set when a target is acquired while none was held and consumed by dashToTarget, so the
        /// dash roll happens at most once per acquisition.
        /// </summary>
        private bool _isNewTargetFound;
        /// <summary>
        /// Full table from setLimitedSkills; checkAllyEntitiesCondition writes availability back
        /// into it by skillIndex.
        /// </summary>
        private Dictionary<int, LimitedSkill> _limitedSkills;
        /// <summary>
        /// Scratch list shared by getAoeTargets and queryRandomAttackableTarget, so a list returned
        /// by one is overwritten by the next call of either.
        /// </summary>
        private List<BaseEntity> _tempTargets;
        /// <summary>
        /// Keeps activate from starting a second set of coroutines and is checked by every loop to
        /// stop itself.
        /// </summary>
        private bool _isActivated;
        
        protected virtual void Awake()
        {
            _transform = transform;
            
            npc = GetComponent<Npc>();
            
            // Both helpers take the Npc, so GetComponent must run first.
            _targetComparer = new DauntingTargetComparer(npc);
            _aggroList = new AggroList(npc);

            // The mark stays hidden until showThreatenedMark fades it in.
            if (threatenedMark != null)
                threatenedMark.SetActive(false);
            
            // Built in Awake so currentState and trigger work before initialize runs.
            initFsm();
        }

        protected virtual void OnEnable()
        {
            
        }

        /// <summary>
        /// NPC가 소환 되었다.
        /// 소환되었다는 것은 대기 상태가 아니라 배틀 상태라는 의미
        /// </summary>
        public virtual void sevSpawned()
        {
            // Clearing the flag lets a later activate start fresh loops; the running ones exit at
            // their next wake-up.
            _isActivated = false;
            
            // An idling NPC stays as it is; otherwise the revive trigger is sent, which only the
            // return-home and dead states have a transition for.
            if (currentState.isIdling())
                return;
            
            trigger(NpcAiTriggerId.revive);
        }

        /// <summary>
        /// Order matters: threat is added, the target re-picked, the state handles the hit, then
        /// the NPC escalates to combat only if still alive and not already fighting.
        /// </summary>
        public virtual void sevDamaged(BaseEntity attacker, SkillTemplate skillTemplate,
            SkillStepTemplate skillStepTemplate, EffectResult effectResult)
        {
            if (npc.isDead())
                return;
            
            _aggroList.addThreat(attacker, skillTemplate, skillStepTemplate);
            changeTargetByAggro();
            currentState.sevDamaged(attacker, skillTemplate, skillStepTemplate, effectResult);

            // Checked again because the state's handling of the hit comes between the two checks.
            if (npc.isDead())
                return;

            if (currentState.isCombating())
                return;
            
            trigger(NpcAiTriggerId.angried);
        }

        public virtual void sevParried(BaseEntity attacker)
        {
            currentState.sevParried(attacker);
        }

        public virtual void sevLifeTimeStarted(float duration)
        {
            
        }

        public virtual void sevLifeTimeFinished()
        {
            
        }

        public virtual void sevDied()
        {
            // Loops are stopped before entering the dead state so no further think ticks reach it.
            deactivate();
            trigger(NpcAiTriggerId.die);
        }

        public virtual void sevRevived()
        {
            // The state returns to idle first; activate then restarts the loops, or returns early
            // if they are still flagged as running.
            trigger(NpcAiTriggerId.revive);
            activate();
        }

        public virtual void sevPhaseChanged(int phase)
        {
            currentState.sevPhaseChanged(phase);
        }

        /// <summary>
        /// Each factory is called once by initFsm, so a subclass can swap in its own state type for
        /// any slot.
        /// </summary>
        protected virtual NpcAiState createIdleNpcAiState()
        {
            return new IdleNpcAiState();
        }
        
        protected virtual NpcAiState createThreatenedNpcAiState()
        {
            return new ThreatenedNpcAiState();
        }
        
        protected virtual NpcAiState createCombatNpcAiState()
        {
            return new CombatNpcAiState();
        }
        
        protected virtual NpcAiState createReturnToHomeNpcAiState()
        {
            return new ReturnToHomeNpcAiState();
        }

        protected virtual NpcAiState createDeadNpcAiState()
        {
            return new DeadNpcAiState();
        }

        protected virtual NpcAiState createRetreatNpcAiState()
        {
            return new RetreatNpcAiState();
        }

        /// <summary>
        /// A subclass returning false keeps activate from ever starting the loops, leaving the
        /// machine in idle.
        /// </summary>
        protected virtual bool hasBrain()
        {
            return true;
        }

        public void initialize()
        {
            // Snapshot of where the NPC stands when this runs, exposed as homePosition.
            _homePosition = _transform.position;
            retreatInfo = npc.npcTemplate.retreatInfo;

            // NPCs not controlled here get no loops and stay in their current state.
            if (npc.shouldControl())
            {
                activate();
            }
        }

        /// <summary>
        /// Starts target detection and a 0.2 second think tick, a periodic threat wipe when
        /// aggroResetDuration is positive, and the HP watcher only when HP-gated skills exist, so
        /// setLimitedSkills must run before this for the watcher to start.
        /// </summary>
        public void activate()
        {
            if (hasBrain() == false)
                return;
            
            if (MonoSingleton<PlayManager>.hasInstance() == false)
                return;
            
            if (_isActivated)
                return;

            enabled = true;
            _isActivated = true;
            _isNewTargetFound = false;

            StartCoroutine(doDetectEnemy());
            StartCoroutine(doThink());

            if (npc.npcTemplate.aggroResetDuration > 0f)
                StartCoroutine(clearThreatByTime(npc.npcTemplate.aggroResetDuration));
            
            if (shouldCheckHpRate() == false)
                return;

            StartCoroutine(checkAllyEntitiesCondition());
        }

        public void deactivate()
        {
            enabled = false;
            _isActivated = false;
        }

        public bool trigger(NpcAiTriggerId triggerId)
        {
            // Returns whatever the state machine reports for the trigger.
            return _fsm.trigger((int)triggerId);
        }

        public void showThreatenedMark()
        {
            // The mark stays fully opaque for 0.1 seconds before fading.
            StartCoroutine(doShowThreatenedMark(0.1f));
        }

        public void setCurrentTarget(BaseEntity target)
        {
            // The flag is only touched when no target was held: null to A sets it true, A to B
            // leaves it unchanged, and A to null leaves it unchanged.
            if (null == _currentTarget)
            {
                _isNewTargetFound = target != null;
            }
            
            _currentTarget = target;
        }

        /// <summary>
        /// Adds threat, re-picks the target, and shows the taunt text only when the target actually
        /// changed; while the NPC is attacking or casting, changeTargetByAggro keeps the old
        /// target, so no text appears.
        /// </summary>
        public void setAoeAggroTo(BaseEntity target, int threat)
        {
            var oldTarget = _currentTarget;
            _aggroList.addThreat(target, threat);

            changeTargetByAggro();

            if (_currentTarget != oldTarget)
            {
                npc.headMessage.addLocalizedText("txt_ui_taunt");    
            }
        }

        public void addThreatWhenLeaderGotAggro(BaseEntity target, int threat)
        {
            // Threat is only recorded for targets within sight; no retarget happens here, so it
            // takes effect at the next damage or detection pass.
            if (!isInSightDistance(target)) 
                return;
            
            _aggroList.addThreat(target, threat);
        }

        public void ignoreAggro(bool on)
        {
            if (on)
            {
                // Turning it on first wipes all threat and the target, so the NPC starts from
                // nothing.
                clearThreats();
            }
            
            _aggroList.ignoreAggro(on);
        }
        
        public void clearThreats()
        {
            _aggroList.clear();
            setCurrentTarget(null);
        }

        public virtual bool checkTarget()
        {
            // A target counts only if present, alive, and the NPC's character state allows
            // attacking.
            if (_currentTarget == null)
                return false;

            if (_currentTarget.isDead())
                return false;

            if (npc.currentState.canAttack() == false)
                return false;

            return true;
        }

        public void reserveActiveSkill(BaseEntity target, int skillNumber)
        {
            // With a null target the existing aggro and target are kept; only the state change and
            // the reservation below happen.
            if (target != null)
            {
                // 예약 스킬 타겟을 맨 상단으로 끌어올려서 무조건 타겟팅 될 수 있게 한다.
                clearThreats();
                // After the wipe, int.MaxValue makes this target the most hated for later aggro
                // lookups.
                _aggroList.addThreatIfNotExit(target, int.MaxValue);
                setCurrentTarget(target);
            }

            if (checkTarget() && currentState.isCombating() == false)
            {
                trigger(NpcAiTriggerId.angried);
            }

            // The state is told of the reservation regardless of whether combat started.
            currentState.sevReserveActiveSkill(skillNumber);
        }

        public List<BaseEntity> getAoeTargets(float radius, SkillTargetType.Value targetType)
        {
            var position = _transform.position;
            var aoeLayerMask = (int) npc.cachedCharacterSkill.aoeLayerMask;
            
            Collider[] colliders;
            var count = PhysicsUtil.overlapSphere(out colliders, position, radius, aoeLayerMask);

            // Null when the sphere finds nothing; otherwise the shared list, which can be empty if
            // no collider carries a BaseEntity.
            if (count <= 0)
                return null;

            if (_tempTargets != null)
                _tempTargets.Clear();
            else
                _tempTargets = new List<BaseEntity>(count);

            for (var index = 0; index < count; ++index)
            {
                var collider = colliders[index];
                var target = collider.GetComponent<BaseEntity>();
                
                if (target != null)
                {
                    // Enemy targeting drops non-hostile entities; other target types keep every
                    // entity found.
                    if (targetType == SkillTargetType.Value.Enemy && npc.isHostileTo(target) == false)
                        continue;

                    _tempTargets.Add(target);
                }
            }

            return _tempTargets;
        }

        /// <summary>
        /// Picks a random hostile, living entity near source other than except, or null if none;
        /// for example hits A (except), B and C, all hostile and alive, leave {B, C} to choose
        /// from.
        /// </summary>
        public BaseEntity queryRandomAttackableTarget(Vector3 source, BaseEntity except, float effectDistance)
        {
            Collider[] colliders;
            var count = PhysicsUtil.overlapSphere(out colliders, source, effectDistance, (int) npc.cachedCharacterSkill.aoeLayerMask);
            
            if (count <= 0)
                return null;

            if (_tempTargets != null)
                _tempTargets.Clear();
            else
                _tempTargets = new List<BaseEntity>(count);

            var releaseCount = count;
            
            for (var index = 0; index < releaseCount; ++index)
            {
                var collider = colliders[index];
                var target = collider.GetComponent<BaseEntity>();

                if (target != null)
                {
                    if (!npc.isHostileTo(target))
                    {
                        continue;
                    }
                    
                    if (target.isDead())
                    {
                        continue;
                    }
                    
                    // When the sphere reports a single collider, a hostile living entity there is
                    // returned at once, before the except check.
                    if (releaseCount == 1)
                        return target;
                    
                    if (target == except)
                        continue;
                    
                    _tempTargets.Add(target);
                }
            }
            
            if (_tempTargets.Count <= 0)
                return null;

            return RandomUtil.selectRandomly<BaseEntity>(_tempTargets);
        }

        public void retreat()
        {
            // Retreat is only sent with a living target, and only the combat state has a
            // transition for it.
            if (hasAliveTarget() == false)
                return;
            
            trigger(NpcAiTriggerId.retreat);
        }

        public void dashToTarget()
        {
            if (_isNewTargetFound == false) 
                return;
            
            // maxDashRate is the chance of a speed burst; the flag is cleared either way so the
            // roll is not repeated for the same target.
            if (RandomUtil.isHit(npc.maxDashRate))
            {
                npc.cachedNpcMovement.accelerateSpeed(npc.maxDashSpeed);
            }
            
            _isNewTargetFound = false;
        }

        public void setLimitedSkills(Dictionary<int, LimitedSkill> skills)
        {
            if (skills == null)
                return;
            
            // The table is replaced, but the lists below are only appended to, with Contains
            // keeping a skill from being listed twice across calls.
            _limitedSkills = skills;

            foreach (var pair in skills)
            {
                var limitedSkill = pair.Value;
                // Limit types other than the three handled stay only in the full table.
                switch (limitedSkill.limitType)
                {
                    case SkillLimitType.ownHP:
                    case SkillLimitType.partyHP:
                        if (limitedSkillsBasedHp == null)
                            limitedSkillsBasedHp = new List<LimitedSkill>();
                        
                        if (!limitedSkillsBasedHp.Contains(limitedSkill))
                            limitedSkillsBasedHp.Add(limitedSkill);
                        break;
                    
                    case SkillLimitType.useOnlyInBattle:
                        if (limitedSkillsBasedNpcIsInBattle == null)
                            limitedSkillsBasedNpcIsInBattle = new List<LimitedSkill>();
                        
                        if (!limitedSkillsBasedNpcIsInBattle.Contains(limitedSkill))
                            limitedSkillsBasedNpcIsInBattle.Add(limitedSkill);
                        break;
                }
            }
        }

        public bool castLimitedSkill()
        {
            // HP-gated skills are tried before in-battle ones, and the first successful cast ends
            // the call.
            if (hasLimitedSkillsBasedHpRate() && castAvailableLimitedBuffSkill(limitedSkillsBasedHp))
                return true;
            
            if (checkLimitedSkillsBasedNpcIsInBattle() && castAvailableLimitedBuffSkill(limitedSkillsBasedNpcIsInBattle))
                return true;

            return false;
        }

        public bool castLimitedSkillBasedHPRate()
        {
            if (hasLimitedSkillsBasedHpRate() && castAvailableLimitedBuffSkill(limitedSkillsBasedHp)) 
                return true;

            return false;
        }

        /// <summary>
        /// Searches by each skill's skillIndex, not by the dictionary key.
        /// </summary>
        public bool isLimitedSkill(int index)
        {
            if (_limitedSkills == null)
                return false;

            foreach (var data in _limitedSkills)
            {
                if (data.Value.skillIndex == index)
                    return true;
            }

            return false;
        }

        public bool hasAliveTarget()
        {
            return _currentTarget != null && !_currentTarget.isDead();
        }

        /// <summary>
        /// Every state except dead moves to dead on die; combat is the only state that can retreat;
        /// revive leads to idle only from return-home and dead.
        /// </summary>
        private void initFsm()
        {
            var idle         = createIdleNpcAiState();
            var threatened   = createThreatenedNpcAiState();
            var combat       = createCombatNpcAiState();
            var returnToHome = createReturnToHomeNpcAiState();
            var dead         = createDeadNpcAiState();
            var retreat      = createRetreatNpcAiState();
            
            // Idle is the starting state.
            _fsm = new NpcAiStateMachine(this, idle);
            
            _fsm.configure(idle)
                .transit((int)NpcAiTriggerId.threatened, threatened)
                .transit((int)NpcAiTriggerId.angried, combat)
                .transit((int)NpcAiTriggerId.returnTo, returnToHome)
                .transit((int)NpcAiTriggerId.die, dead);
            
            _fsm.configure(threatened)
                .transit((int)NpcAiTriggerId.angried, combat)
                .transit((int)NpcAiTriggerId.returnTo, returnToHome)
                .transit((int)NpcAiTriggerId.die, dead)
                .transit((int)NpcAiTriggerId.rest, idle);
            
            _fsm.configure(combat)
                .transit((int)NpcAiTriggerId.rest, idle)
                .transit((int)NpcAiTriggerId.returnTo, returnToHome)
                .transit((int)NpcAiTriggerId.retreat, retreat)
                .transit((int)NpcAiTriggerId.die, dead);
            
            _fsm.configure(retreat)
                .transit((int)NpcAiTriggerId.angried, combat)
                .transit((int)NpcAiTriggerId.rest, idle)
                .transit((int)NpcAiTriggerId.returnTo, returnToHome)
                .transit((int)NpcAiTriggerId.die, dead);
            
            _fsm.configure(returnToHome)
                .transit((int)NpcAiTriggerId.threatened, threatened)
                .transit((int)NpcAiTriggerId.angried, combat)
                .transit((int)NpcAiTriggerId.rest, idle)
                .transit((int)NpcAiTriggerId.die, dead)
                .transit((int)NpcAiTriggerId.revive, idle);
            
            // Die re-enters dead, and revive is the only way out.
            _fsm.configure(dead)
                .transit((int)NpcAiTriggerId.die, dead)
                .transit((int)NpcAiTriggerId.revive, idle);
        }

        /// <summary>
        /// Limit된 skill이 있는지.
        /// </summary>
        protected bool shouldCheckHpRate()
        {
            if (limitedSkillsBasedHp == null)
                return false;

            return limitedSkillsBasedHp.Count > 0;
        }

        /// <summary>
        /// Recomputes HP-gated availability once a second; for example with limitValue 0.3 and own
        /// HP rate 0.25 an ownHP skill becomes available, and it turns unavailable again once the
        /// rate reaches 0.3.
        /// </summary>
        protected IEnumerator checkAllyEntitiesCondition()
        {
            var wait = new WaitForSeconds(1f);

            while (true)
            {
                yield return wait;

                if (!_isActivated)
                    yield break;

                // This runs only after a non-empty HP list was registered, so _limitedSkills has
                // been set by the same setLimitedSkills call.
                for (var index = 0; index < limitedSkillsBasedHp.Count; ++index)
                {
                    var isConditionSatisfied = false;
                    var skill = limitedSkillsBasedHp[index];

                    switch (skill.limitType)
                    {
                        case SkillLimitType.ownHP:
                            isConditionSatisfied = npc.getHpRate() < skill.limitValue;
                            break;

                        case SkillLimitType.partyHP:
                            isConditionSatisfied = checkPartyHp(index);
                            break;
                    }

                    skill.isAvailable = isConditionSatisfied;
                    _limitedSkills[skill.skillIndex].isAvailable = skill.isAvailable;
                }
            }
        }

        /// <summary>
        /// Every interval seconds wipes all threat and the target, so detection has to pick a
        /// target afresh.
        /// </summary>
        private IEnumerator clearThreatByTime(float interval)
        {
            var wait = new WaitForSeconds(interval);

            while (true)
            {
                yield return wait;

                if (!_isActivated)
                    yield break;
                
                clearThreats();
            }
        }

        /// <summary>
        /// True as soon as any living ally's HP rate is below the skill's limit; false without a
        /// PlayManager.
        /// </summary>
        private bool checkPartyHp(int index)
        {
            if (MonoSingleton<PlayManager>.hasInstance() == false)
                return false;
            
            var skill = limitedSkillsBasedHp[index];
            var members = MonoSingleton<PlayManager>.instance.getAllyEntities(npc);
            var releaseCount = members.Count;
            for (var releaseIndex = 0; releaseIndex < releaseCount; releaseIndex++)
            {
                var member = members[releaseIndex];
                if (member.isDead())
                    continue;
                
                if ((member as BaseCharacter).getHpRate() < skill.limitValue) return true;
            }

            return false;
        }

        /// <summary>
        /// Advances the state machine every 0.2 seconds while activated.
        /// </summary>
        private IEnumerator doThink()
        {
            var wait = new WaitForSeconds(0.2f);
            
            while (true)
            {
                yield return wait;

                if (!_isActivated)
                    yield break;
                
                _fsm.update();
            }
        }

        /// <summary>
        /// Keeps a held target alive-checked every 0.5 seconds; without one it tries the most hated
        /// entity, then the best visible enemy, and polls every 0.2 seconds while nothing valid is
        /// found. Pacifist NPCs hold no target and no threat.
        /// </summary>
        protected virtual IEnumerator doDetectEnemy()
        {
            _enemies.Clear();

            var waitTime = 0.001f;
            // The tiny first wait defers the first pass past the frame that called activate.
            yield return new WaitForSeconds(waitTime);

            while (true)
            {
                if (!_isActivated)
                    yield break;

                // 공격 가능 상태가 아니라면 넘어감.
                if (npc != null && npc.isPacifist)
                {
                    setCurrentTarget(null);
                    _aggroList.clear();
                }
                else
                {
                    if (_currentTarget != null && _currentTarget.isDead())
                    {
                        // A dead target's threat is dropped so getMostHated cannot hand it back.
                        _aggroList.removeThreat(_currentTarget);
                        setCurrentTarget(null);
                    }

                    if (_currentTarget != null)
                    {
                        waitTime = 0.5f;
                    }
                    else
                    {
                        setCurrentTarget(_aggroList.getMostHated());

                        if (_currentTarget == null)
                        {
                            var target = findDauntingEnemy();
                            if (target != null)
                            {
                                setCurrentTarget(target);

                                var threat = NpcAiUtil.getEncounterThreat(target, npc);
                                // Records an encounter threat so the aggro list tracks the newly
                                // spotted enemy.
                                _aggroList.addThreatIfNotExit(_currentTarget, threat);
                            }
                        }

                        if (checkTarget())
                        {
                            waitTime = 0.5f;
                        }
                        else
                        {
                            // Only dead targets lose their threat; a target rejected for other
                            // reasons, such as the NPC being unable to attack, keeps it.
                            if (_currentTarget != null && _currentTarget.isDead())
                                _aggroList.removeThreat(_currentTarget);

                            setCurrentTarget(null);
                            waitTime = 0.2f;
                        }
                    }
                }

                yield return new WaitForSeconds(waitTime);
            }
        }

        /// <summary>
        /// Returns null when no candidate exists; otherwise the whole list is sorted to find the
        /// first.
        /// </summary>
        private BaseEntity findDauntingEnemy()
        {
            findEnemies();

            if (_enemies.Count <= 0)
                return null;
            
            _enemies.Sort(_targetComparer);

            return _enemies[0];
        }

        private void findEnemies()
        {
            // 현재 activated 된 캐릭터들을 죄다 확인해서 도발 대상들을 찾아낸다.
            _enemies.Clear();
            // A candidate must be non-null, alive, carry aggro, be within sight and be hostile to
            // this NPC.
            foreach (var pair in MonoSingleton<PlayManager>.instance.entities)
            {
                var entity = pair.Value;
                if (entity == null)
                    continue;

                if (entity.isDead())
                {
                    continue;
                }

                if (entity.hasAggro())
                {
                    if (isInSightDistance(entity))
                    {
                        if (isThreatenedTo(entity))
                        {
                            _enemies.Add(entity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the HP watcher has flagged at least one HP-gated skill available.
        /// </summary>
        private bool hasLimitedSkillsBasedHpRate()
        {
            if (limitedSkillsBasedHp == null)
                return false;
            
            var releaseCount = limitedSkillsBasedHp.Count;
            for (var index = 0; index < releaseCount; ++index)
            {
                if (limitedSkillsBasedHp[index].isAvailable)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Also sets every in-battle skill's availability as a side effect; a pet follows its
        /// summoner's battle status.
        /// </summary>
        private bool checkLimitedSkillsBasedNpcIsInBattle()
        {
            if (limitedSkillsBasedNpcIsInBattle == null)
                return false;
            
            bool isInBattle;

            if (MonoSingleton<PlayManager>.hasInstance() == false)
                return false;

            // 펫이면 주인이 배틀 중인지 아닌지 확인한다.
            if (npc.isPet)
                isInBattle = npc.summoner.isAllyInBattle;
            else
                isInBattle = npc.isAllyInBattle;

            for (int i = 0, max = limitedSkillsBasedNpcIsInBattle.Count; i < max; ++i)
            {
                limitedSkillsBasedNpcIsInBattle[i].isAvailable = isInBattle;
            }

            return isInBattle;
        }

        /// <summary>
        /// 스킬 캐스팅
        /// </summary>
        private bool castAvailableLimitedBuffSkill(List<LimitedSkill> limitedActiveBuffSkills)
        {
            if (limitedActiveBuffSkills == null)
                return false;

            for (int i = 0, max = limitedActiveBuffSkills.Count; i < max; ++i)
            {
                if (limitedActiveBuffSkills[i].isAvailable)
                {
                    if (castActiveBuffSkill(limitedActiveBuffSkills[i].skillIndex))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// NPC 스킬 실행
        /// </summary>
        /// <param name="skillIndex">스킬 인덱스</param>
        private bool castActiveBuffSkill(int skillIndex)
        {
            // Movement is stopped before the cast attempt, even when the cast then fails; the
            // skill system receives skillIndex + 1.
            if (npc.currentState.canCastActiveSkill() == false)
                return false;

            npc.cachedNpcMovement.stop();
            if (npc.cachedCharacterSkill.castActiveSkill(skillIndex + 1, false, false))
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Target swaps wait while the NPC is attacking or casting; the threat already recorded
        /// lets a later call switch.
        /// </summary>
        private void changeTargetByAggro()
        {
            CharacterState currentState = npc.currentState;
            if (currentState.isAttacking() ||
                currentState.isCastingSkill())
            {
                return;
            }
            
            setCurrentTarget(_aggroList.getMostHated());
        }

        private bool isThreatenedTo(BaseEntity entity)
        {
            return npc.isHostileTo(entity);
        }

        /// <summary>
        /// Compares squared XZ distances, ignoring height; with a sight distance of 10, an entity
        /// offset by 6 and 8 gives 100, which is not above 100, so it is in sight.
        /// </summary>
        private bool isInSightDistance(BaseEntity entity)
        {
            if (sightDistance > 0f)
            {
                var ctrl = entity.cachedTransform;
                var sqrDistance = Vector.getSqrDistanceXZ(ctrl.position, _transform.position);
                if (sqrDistance > sightDistance * sightDistance)
                {
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Shows the mark at full alpha, waits for timeout, lowers alpha toward zero until it is at
        /// most 0.3, then hides the mark.
        /// </summary>
        private IEnumerator doShowThreatenedMark(float timeout)
        {
            if (threatenedMark == null)
                yield break;
            
            threatenedMark.SetActive(true);
            var renderer = threatenedMark.GetComponent<Renderer>();
            var color = renderer.material.color;
            color.a = 1f;
            renderer.material.color = color;

            var wait = new WaitForSeconds(timeout);
            yield return wait;

            while (color.a > 0.3f)
            {
                color.a = Mathf.Lerp(color.a, 0f, Time.deltaTime);
                renderer.material.color = color;
            }

            threatenedMark.SetActive(false);
        }
    }
}
