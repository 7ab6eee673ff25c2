/*
 * Holds one player character's client-side state: job, level, skill slots and skill points,
 * fatigue, costume, stage clear records and world reward records. It can be built from server
 * replies, from a bare player code, or as a copy of another avatar. Job-dependent data such as
 * weapons, portraits, base stats and the skill group of each slot is read fresh from the player
 * table by dataCode on every access, so changing dataCode, as jobChanged does, changes all of it
 * at once. Constructors allocate the three skill arrays and set dataCode before anything reads the
 * template; renewSkills then lays out the slots, and for server data updateInfo overwrites them
 * through setSkillList. Skill points are spent by updateSkill, granted by addSkillPoints and
 * recomputed from level by resetSkillPoints. Fatigue is raised to the level's limit when an
 * experience change moves the level of the account's active avatar, and stage queries go to lazily
 * created managers.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
    [Serializable]
    public class Avatar : AvatarBase
    {
        // 스킬포인트
        public int skillPoint {
            // Spent by updateSkill for active and passive entries, raised by addSkillPoints,
            // loaded by updateInfo(AvatarInfo), copied by the copy constructor and recomputed from
            // level by resetSkillPoints.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set;
        }

        // 변신 스킬 포인트
        public int transSkillPoint
        {
            // A pool kept apart from skillPoint. updateSkill spends it only for transform active
            // entries, and only remainTransSkillPoint reads it.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// True when either pool can buy a level. The thresholds are in the two properties below.
        /// </summary>
        public bool remainSkillPoint
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return remainNormalSkillPoint || remainTransSkillPoint;
            }
        }

        /// <summary>
        /// The passive branch needs at least 1 point and the active branch at least 2. With
        /// skillPoint 1 this is true only if a passive is learnable. With skillPoint 1 and only
        /// actives learnable it is false; with 2 it is true. When a passive is learnable but
        /// skillPoint is 0, control falls to the active branch and still returns false.
        /// </summary>
        public bool remainNormalSkillPoint
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // 스킬 포인트를 사용해서 높일 수 있는 스킬이 있는지 체크한다
                // 없으면 false를 리턴한다
                
                if( isPassiveSkillLearnable() && skillPoint >= 1 )
                {
                    return true;
                }
                else if( isActiveSkillLearnable() )
                {
                    return skillPoint >= 2 ? true : false;
                }
                
                return false;
            }
        }

        /// <summary>
        /// Looks only at transSkillPoint and needs at least 2 of it. For example, transSkillPoint 1
        /// gives false even when a transform active skill is learnable.
        /// </summary>
        public bool remainTransSkillPoint
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // 변신 스킬을 보유하고 있지 않으면 false를 리턴
                // 변신 스킬을 올릴수 있는 단계가 아니라면 false를 리턴
                if( !isTransformActiveSkillLearnable() )
                {
                    return false;
                }

                return transSkillPoint >= 2 ? true : false;
            }
        }
        
        // 플레이어 직업
        public JobType.Value        jobType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set;
        }
        
        // 플레이어 직업 단계
        public JobStepType.Value    jobStep
        {
            // Set from dataCode by renewSkills and updateInfo. Between a change of dataCode and
            // one of those calls it can still show the old step.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set;
        }
        
        /// <summary>
        /// Looked up in the player table by dataCode on every read and never cached, so it follows
        /// a job change at once. The weapon, portrait and base-stat members below all read through
        /// it.
        /// </summary>
        public PlayerTemplate       playerTemplate
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                var playerTemplate = BaseDataTable<PlayerTable, PlayerTemplate, DataCode.Value>.instance.getTemplate( dataCode );
                return playerTemplate;
            }
        }
        
        /// <summary>
        /// Comes from the current job's template entry, so it changes whenever dataCode changes;
        /// the table's integer is cast straight to the enum.
        /// </summary>
        public override EquipType.Value mainWeaponEquipType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (EquipType.Value)playerTemplate.entry.weapon_type;
            }
        }

        public override EquipType.Value subWeaponEquipType
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return (EquipType.Value)playerTemplate.entry.subweapon_type;
            }
        }

        public override string portaitName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return playerTemplate.portraitName;
            }
        }

        public List<DataCode.Value> missions = new List<DataCode.Value>();

        /// <summary>
        /// Loaded from lastPlaySceneCode in updateInfo(AvatarInfo). The player-code and copy
        /// constructors don't set it, so it keeps its default there.
        /// </summary>
        public DataCode.Value lastPlayScene;

        /// <summary>
        /// The avatar's select-screen record (its sort priority). No reply of this version carries
        /// one, so it stays null and the select screen sorts by level and name.
        /// </summary>
        public AvatarDatabase database;

        /// <summary>
        /// The fatigue check runs after base.setExp, so it sees the level and prevLevel that call
        /// leaves behind.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void setExp(ulong exp)
        {
            base.setExp( exp );
            
            updateFatigueWhenLevelUp();
        }

        /// <summary>
        /// Same order as setExp: experience is applied first, then fatigue is raised only if the
        /// level moved.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void gainExp(ulong expAmount)
        {
            base.gainExp( expAmount );
            
            updateFatigueWhenLevelUp();
        }
        
        public string dialogPortraitName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return playerTemplate.entry.dialog_portrait_name;
            }
        }
        
        private sbyte               _eventNumber;
        
        // 이벤트 번호
        public sbyte eventNumber
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _eventNumber;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _eventNumber = value;
            }
        }
        
        private int                 _expeditionKey;
        
        // 원정대 목록
        public int expeditionKey
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _expeditionKey;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                _expeditionKey = value;
            }
        }
        
        /// <summary>
        /// The quest properties compare it with &gt; against the Clear members, so their numeric
        /// order decides those results. isJobChangable compares it only for equality.
        /// </summary>
        private Rs2.Protocol.JobUnlockState _jobUnlockState;
        
        public Rs2.Protocol.JobUnlockState jobUnlockState
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _jobUnlockState;
            }
        }
        
        /// <summary>
        /// Writes the same field that jobUnlockState and getJobLockState return.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setJobLockState( Rs2.Protocol.JobUnlockState state )
        {
            _jobUnlockState = state;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Rs2.Protocol.JobUnlockState getJobLockState()
        {
            return _jobUnlockState;
        }

        /// <summary>
        /// Example: level 25 with a state ordered below ClearFirst gives true. Level 19 gives false
        /// whatever the state. Once the state reaches ClearFirst or any member ordered above it,
        /// the result is false.
        /// </summary>
        public bool hasFirstJobChangeQuest
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // 20 레벨 이상이고 1차 전직 완료가 아직 아닐 경우 true
                if( 20 <= currentLevel && Rs2.Protocol.JobUnlockState.ClearFirst > _jobUnlockState ) {
                    
                    return true;
                }
                
                return false;
            }
        }
        
        /// <summary>
        /// Same pattern with level 50 and ClearSecond. At level 60 with a state below ClearFirst,
        /// both this property and hasFirstJobChangeQuest are true.
        /// </summary>
        public bool hasSecondJobChangeQuest
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // 50 레벨 이상이고 2차 전직 완료가 아직 아닐 경우 true
                if( 50 <= currentLevel && Rs2.Protocol.JobUnlockState.ClearSecond > _jobUnlockState ) {
                    
                    return true;
                }
                
                return false;
            }
        }
        
        /// <summary>
        /// Same pattern with level 200 and ClearThird.
        /// </summary>
        public bool hasThirdJobChangeQuest
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // 200 레벨 이상이고 3차 전직 완료가 아직 아닐 경우 true
                if( 200 <= currentLevel && Rs2.Protocol.JobUnlockState.ClearThird > _jobUnlockState ) {
                    
                    return true;
                }
                
                return false;
            }
        }
        
        /// <summary>
        /// The step comes from the player code, not from the jobStep property, so it follows
        /// dataCode even before renewSkills refreshes jobStep. Each step needs exactly one unlock
        /// state: None needs ClearFirst, First needs ClearSecond, and any step that is not None,
        /// First or Third needs ClearThird. Because the test is equality, a base-job avatar whose
        /// state is already ClearSecond gets false.
        /// </summary>
        public bool isJobChangable
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                var stepType = PlayerCode.getJobStepType( dataCode );
                
                // 처음직업 일 경우
                if( JobStepType.isNone( stepType ) ) {
                    if( Rs2.Protocol.JobUnlockState.ClearFirst == _jobUnlockState ) {
                        return true;
                    }
                }
                // 1차 전직
                else if( JobStepType.isFirst( stepType ) ) {
                    if( Rs2.Protocol.JobUnlockState.ClearSecond == _jobUnlockState ) {
                        return true;
                    }
                }
                // 3차 전직
                else if( JobStepType.isThird( stepType ) ) {
                    // Third job is the last step.
                    return false;
                }
                // 2차 전직
                else {
                    if( Rs2.Protocol.JobUnlockState.ClearThird == _jobUnlockState ) {
                        return true;
                    }
                }
                
                return false;
            }
        }

        /// <summary>
        /// Created on the first read of the property and kept afterwards. Every stage-clear member
        /// below goes through the property, so none of them sees null. The copy constructor does
        /// not copy this field, so a copy gets its own manager.
        /// </summary>
        private ClearedStagesManager _clearedStagesManager;
        public ClearedStagesManager clearedStagesManager
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if(_clearedStagesManager == null)
                {
                    _clearedStagesManager = new ClearedStagesManager();
                }

                return _clearedStagesManager;
            }
        }

        /// <summary>
        /// Created lazily in the same way. Every hidden-stage member below reads through the
        /// property, so the first such call creates it.
        /// </summary>
        private HiddenStageManager _hiddenStageManager;
        public HiddenStageManager   hiddenStageManager
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                if (_hiddenStageManager == null)
                {
                    _hiddenStageManager = new HiddenStageManager();
                }
                return _hiddenStageManager;
            }
        }
        

        public List<ClearedStageInfo> stageClearList
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return clearedStagesManager.stageClearList;
            }
        }
        public Dictionary<DataCode.Value, HiddenStageInfo> hiddenStages
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return hiddenStageManager.hiddenStages;
            }
        }

        public List<DataCode.Value> newHiddenList
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return hiddenStageManager.newHiddenList;
            }
        }

        public bool hasActiveHiddenStage
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return hiddenStageManager.hasActiveHiddenStage();
            }
        }
        
        // 코스튬 그룹 
        public int                  costumeGroup {
            // Loaded in updateInfo(AvatarInfo) and passed straight to setCurrentCostumeByGroupID
            // there.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set;
        }
        
        // 오토 스킬 저장 변수
        public string               autoSkillData {
            // Cache for getAutoSkillData. It stays null until setAutoSkillData runs, because
            // values read back from PlayerPrefs are not stored here.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set;
        }
        
        // 연속 전투 횟수
        public int                  continuousBattleCount {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set;
        }
        
        
        /// <summary>
        /// add defaults to 1, so a plain call counts one battle. resetContinuousBattleCount is the
        /// only member that sets it back to 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void addContinuousBattleCount( int add = 1 )
        {
            continuousBattleCount += add;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void resetContinuousBattleCount()
        {
            continuousBattleCount = 0;
        }
        
        // 피로도 정보
        public ushort               fatigue
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// Kept in local time, and fatigueUpdateTimeUTC converts on read. updateInfo stores the
        /// server's value without conversion, while updateFatigueWhenLevelUp converts server UTC to
        /// local before storing.
        /// </summary>
        public System.DateTime      fatigueUpdateTime
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set;
        }

        /// <summary>
        /// DateTime.ToUniversalTime treats a value of Unspecified kind as local time. The private
        /// setter converts back with ToLocalTime.
        /// </summary>
        public System.DateTime      fatigueUpdateTimeUTC
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return fatigueUpdateTime.ToUniversalTime();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set
            {
                fatigueUpdateTime = value.ToLocalTime();
            }
        }

        /// <summary>
        /// The limit is checked after the addition, so the timer reset fires whenever the result
        /// reaches or passes the limit. With a limit of 120, fatigue 110 plus 10 gives 120 and
        /// resets the timer, while plus 5 gives 115 and does not. When getMaxFatigueLimit finds no
        /// experience row it returns 0, and then every call resets the timer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void increaseFatigue( uint amount )
        {
            this.fatigue += (ushort)amount;
            
            // 피로도 충전이 가득 차있는 상태에서 피로도가 충전된다면
            if( ( ( this.getMaxFatigueLimit() ) <= this.fatigue ) )
            {
                // 시간 갱신
                MonoSingleton<GameManager>.instance.resetFatigueRefreshRemainTime();
            }
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void decreaseFatigue( uint amount )
        {
            fatigue -= (ushort)amount;
        }
        
        /// <summary>
        /// Narrows the uint to ushort. updateFatigueWhenLevelUp passes the uint limit through here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setFatigue( uint value )
        {
            fatigue = (ushort)value;
        }
        
        /// <summary>
        /// Read from the single Account instance, so every avatar of the account gets the same
        /// expansion.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public uint getExpandFatigue()
        {
            // 칭호 등으로 획득한 확장 피로도
            var expandFatigue = Account.instance.expandFatigueAmount;

            return expandFatigue;
        }
        
        /// <summary>
        /// The limit is the max_fatigue of the experience row for currentExperience plus the
        /// account's expansion. For example, a row value of 100 and an expansion of 20 give 120.
        /// Returns 0 when no row matches the experience.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public uint getMaxFatigueLimit()
        {
            // 캐릭터 경험치에 해당되는 정보를 가져온다
            var expTemplate = BaseDataTable<ExpTable, ExpTemplate, int>.instance.getTemplateByExp( currentExperience );
            if( null != expTemplate )
            {
                // 칭호 등으로 획득한 확장 피로도
                var expandFatigue = getExpandFatigue();

                return expTemplate.entry.max_fatigue + expandFatigue;
            }

            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setFatigueUpdateTime( System.DateTime at )
        {
            fatigueUpdateTime = at;
        }
        
        /// <summary>
        /// Runs after every setExp and gainExp, but only the avatar whose avatarId matches the
        /// account's activeAvatar is changed, and nothing happens when no avatar is active. Fatigue
        /// is raised to the new limit but never lowered: fatigue 30 with a limit of 120 becomes
        /// 120, while fatigue 150 stays 150. The update time moves to the current server time, in
        /// local form, whenever the level changed, even if fatigue was already at or above the
        /// limit.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void updateFatigueWhenLevelUp()
        {
            // 만약 캐릭터의 레벨업이 확인되지 않은 경우라면
            if( prevLevel == currentLevel ) {
                
                return;
            }
            
            // 현재 캐릭터와 로비에 선택된 캐릭터가 동일한 아바타일 경우만 업데이트를 한다
            Avatar activeAvatar = Singleton<Account>.instance.activeAvatar;
            if( null != activeAvatar && avatarId == activeAvatar.avatarId )
            {
                var maxFatigueAmount = getMaxFatigueLimit();
                
                // 갱신된 최대 피로도보다 작을 경우 최대 치로 변경한다
                if( fatigue < maxFatigueAmount ) {
                    
                    setFatigue( maxFatigueAmount );
                }
                    
                // 남은 시간 계산을 현재 기준으로 변경한다
                var dt = TimeManager.serverTimeUTC;
                setFatigueUpdateTime( dt.ToLocalTime() );
            }
        }
        
        /// <summary>
        /// May be null. getAchievementBonusStats then returns null instead of a stats object.
        /// </summary>
        public AccountAchievementRecord    achievementRecord
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private set;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setName(string name)
        {
            this.name = name;
        }


        /// <summary>
        /// A code of 0 means no supporter and gives a bonus of 0. The level below feeds
        /// getRepresentativeSupporterBonus in steps of 25.
        /// </summary>
        private DataCode.Value _representativeSupporterCode;
        private short _representativeSupporterLevel;
        // Active and transform active skills use slots 0 to 5, passive skills slots 0 to 15.
        private const int ActiveSkillSlotCount = 6;
        private const int PassiveSkillSlotCount = 16;

        /// <summary>
        /// A level 1 avatar of playerCode with every skill of its template at level 1, for
        /// character creation and job previews.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Avatar( DataCode.Value playerCode )
        {
            // The slot arrays must exist before renewSkills writes into them, and dataCode must be
            // set before anything reads playerTemplate. jobStep is not set here; renewSkills sets
            // it from dataCode.
            createSkillSlots();
            dataCode = playerCode;
            jobType = PlayerCode.getJobType( dataCode );
            name = L10n.getDataCodeName( playerCode );
            setLevel( 1 );
            // A reset fills each slot the template defines with a level 1 skill and forces the
            // transform skill to level 1.
            renewSkills( true );
        }

        /// <summary>
        /// An avatar of the account as the server describes it; achievementRecord gives the
        /// achievement bonus stats and may be null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Avatar( AvatarInfo avatarInfo, AccountAchievementRecord achievementRecord )
        {
            // Order matters here: renewSkills(true) lays out every template slot at level 1.
            // updateInfo then overwrites slots with the server's levels through setSkillList,
            // which clears the job-step index lists and rebuilds them from the server list only.
            createSkillSlots();
            dataCode = avatarInfo.playerDataCode;
            this.achievementRecord = achievementRecord;
            renewSkills( true );
            updateInfo( avatarInfo );
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Avatar( AvatarInfo avatarInfo )
            : this( avatarInfo, null )
        {
        }

        /// <summary>
        /// The avatar of another player in a multiplayer room, with the costume the room reports.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Avatar( MultiPlayUserInfo userInfo )
        {
            // Built like the AvatarInfo constructor, then the room's costume data overrides the
            // hide flag and costume that updateInfo derived from the avatar info.
            createSkillSlots();
            dataCode = userInfo.avatarInfo.playerDataCode;
            achievementRecord = userInfo.achievementRecord;
            renewSkills( true );
            updateInfo( userInfo.avatarInfo );
            // isCostumeVisible is inverted into the hide flag, replacing the value updateInfo took
            // from costume_view.
            setCostumeHide( !userInfo.isCostumeVisible );

            if( userInfo.hasCostume() )
            {
                ItemInfo costumeInfo = userInfo.costumeInfo;
                CostumeTemplate costumeTemplate = CostumeTable.instance.getTemplate( costumeInfo.itemDataCode );
                // An unknown costume code leaves the costume chosen by updateInfo in place.
                if( null != costumeTemplate )
                {
                    CostumeItem costumeItem = new CostumeItem( costumeTemplate );
                    // A prefix code of 0 means that prefix is empty. The codes go to prefix slots
                    // 0 and 1 in order, each with its own blessed flag.
                    if( 0 != costumeInfo.prefixCode1 )
                    {
                        costumeItem.prefixSlot.attachPrefix( 0, new Prefix( costumeInfo.prefixCode1, costumeInfo.blessed1 ) );
                    }
                    if( 0 != costumeInfo.prefixCode2 )
                    {
                        costumeItem.prefixSlot.attachPrefix( 1, new Prefix( costumeInfo.prefixCode2, costumeInfo.blessed2 ) );
                    }
                    setCurrentCostume( costumeItem );
                }
            }
        }

        /// <summary>
        /// Another user's avatar as the user info popup shows it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Avatar( OtherUserInfo userInfo )
            : this( userInfo.avatarInfo, userInfo.achievementRecord )
        {
            // Replaces the costume that updateInfo picked by group with the item this user info
            // carries.
            setCurrentCostumeByItemInfo( userInfo.costumeInfo );
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Avatar( OtherUserInfo userInfo, DataCode.Value representativeSupporterCode, short representativeSupporterLevel )
            : this( userInfo )
        {
            // A later checkRepresentativesSupporter call replaces these with the local account's
            // supporter.
            setRepresentativeSupporter( representativeSupporterCode, representativeSupporterLevel );
        }

        /// <summary>
        /// A copy of avatar for battle power reckoning: the same job, level, experience, skills,
        /// equipment, costume and bonuses. Skills and items are shared, not copied.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Avatar( Avatar avatar )
        {
            // The job-step index lists, fatigue, unlock state, lastPlayScene, costumeGroup and the
            // stage managers are not copied here.
            createSkillSlots();
            dataCode = avatar.dataCode;
            jobType = avatar.jobType;
            jobStep = avatar.jobStep;
            id = avatar.id;
            name = avatar.name;
            achievementRecord = avatar.achievementRecord;
            // Experience is loaded and synced before setLevel, the same order updateInfo uses, so
            // the copy starts from the source's experience and level.
            initExp( avatar.currentExperience );
            syncPrevExp();
            setLevel( avatar.currentLevel );
            skillPoint = avatar.skillPoint;
            transSkillPoint = avatar.transSkillPoint;

            // Array.Copy copies references, so an upgradeTo on a skill of either avatar shows in
            // both. The lengths always match because every constructor sizes its arrays through
            // createSkillSlots.
            System.Array.Copy( avatar.activeSkills, activeSkills, ActiveSkillSlotCount );
            System.Array.Copy( avatar.passiveSkills, passiveSkills, PassiveSkillSlotCount );
            System.Array.Copy( avatar.transformActiveSkills, transformActiveSkills, ActiveSkillSlotCount );
            transformSkill = avatar.transformSkill;

            // The loop bound comes from this avatar's own array, and each index is cast to
            // EquipSlot to read the source's item in that slot.
            for( int i = 0; i < _equippedItems.Length; ++i )
            {
                _equippedItems[ i ] = avatar.getEquippedItem( (EquipSlot.Value)i );
            }

            setCostumeHide( avatar.isCostumeHide );
            setCurrentCostume( avatar.currentCostumeItem );
            setRepresentativeSupporter( avatar._representativeSupporterCode, avatar._representativeSupporterLevel );
        }

        /// <summary>
        /// Allocates fresh empty arrays, so calling it on a live avatar would drop every skill.
        /// Only the constructors call it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void createSkillSlots()
        {
            activeSkills = new Skill[ ActiveSkillSlotCount ];
            passiveSkills = new Skill[ PassiveSkillSlotCount ];
            transformActiveSkills = new Skill[ ActiveSkillSlotCount ];
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setRepresentativeSupporter(DataCode.Value supporterCode, short supporterLevel)
        {
            _representativeSupporterCode = supporterCode;
            _representativeSupporterLevel = supporterLevel;
        }

        /// <summary>
        /// Takes the supporter from the local account, not from this avatar's data. The supporter's
        /// currentLevel is narrowed to short.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void checkRepresentativesSupporter()
        {
            Account account = Singleton<Account>.instance;
            setRepresentativeSupporter( account.representativeSupporterCode, (short)account.representativeSupporter.currentLevel );
        }

        /// <summary>
        /// jobType and jobStep come from the current dataCode, not from avatarInfo, so dataCode
        /// must be set before this runs. Experience is loaded and synced before setLevel. A null
        /// skill list makes setSkillList return at once and keep the current slots.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void updateInfo( BaseAvatarInfo avatarInfo )
        {
            id   = avatarInfo.asAvatarId;
            name = avatarInfo.name;
            
            jobType = PlayerCode.getJobType( dataCode );
            
            jobStep = PlayerCode.getJobStepType( dataCode );
            
            initExp( avatarInfo.experience );
            syncPrevExp();
            
            setLevel( avatarInfo.level );
            
            setEquipmentList( avatarInfo.equipments );
            setSkillList( avatarInfo.skills );
        }
        
        /// <summary>
        /// The cast to BaseAvatarInfo selects the other overload. Without it, the call would bind
        /// to this method and recurse forever.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void updateInfo( AvatarInfo avatarInfo )
        {
            updateInfo( avatarInfo as BaseAvatarInfo );
            
            // 스킬 포인트
            skillPoint = avatarInfo.skillPoint;
            
            // 변신 전용 스킬 포인트
            transSkillPoint = avatarInfo.transSkillPoint;

            lastPlayScene = avatarInfo.lastPlaySceneCode;
            
            setFatigue( avatarInfo.fatigue );
            // Stored as received, without the local conversion that updateFatigueWhenLevelUp
            // applies.
            fatigueUpdateTime = avatarInfo.fatigueUpdateTime;
            
            setState( avatarInfo.state );
            
            // 전직 완료 상태
            setJobLockState( avatarInfo.jobUnlock );
            
            costumeGroup = avatarInfo.costumeGroup;
            
            // costume_view 1 hides the costume; any other value shows it.
            setCostumeHide( 1 == avatarInfo.costume_view );
            
            // 코스튬 갱신 후 착용상태 갱신 (코스튬 갱신 전 착용/미착용 처리를 적용할 만한 코스튬,무기가 없음.
            setCurrentCostumeByGroupID(costumeGroup, id == Account.instance.selectedAvatarId);
        }
        
        /// <summary>
        /// Both pools grow by the same amount. For example, an amount of 3 with skillPoint 2 and
        /// transSkillPoint 0 gives 5 and 3.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void addSkillPoints( int levelUpAmount )
        {
            // 스킬 포인트 추가
            skillPoint      += levelUpAmount;
            //변신 스킬 포인트 추가
            transSkillPoint += levelUpAmount;
        }

        /// <summary>
        /// Skips entries with level 0 or below, negative slots, and slots past the array end: 6 for
        /// active and transform active, 16 for passive. The group is looked up from the template by
        /// category and slot rather than taken from the entry, so a slot's group follows the
        /// current job. The index lists are cleared first and rebuilt only from these entries, so
        /// template slots absent from the list keep their Skill objects but lose their index
        /// entries. A null list changes nothing, not even the index lists.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setSkillList( List<SkillInfo> skills )
        {
            if( null == skills )
            {
                return;
            }
            
            clearActiveSkillIndices();
            clearPassiveSkillIndices();
            
            int skillsCount = skills.Count;
            for( int i = 0; i < skillsCount; ++i )
            {
                SkillInfo skillInfo = skills[ i ];
                var level = (int)skillInfo.level;
                if( 0 >= level ) {
                    
                    continue;
                }

                var category = skillInfo.category;
                var slotIndex = skillInfo.slotIndex;
                
                if( 0 > slotIndex )
                {
                    continue;
                }
                
                var skillGroupCode = SkillGroupCode.getSkillGroupCode( category, slotIndex, playerTemplate );
                
                Skill skill = new Skill( category, skillGroupCode, level );
                
                if( category == SkillCategory.Value.Active )
                {
                    if( 6 <= slotIndex )
                    {
                        continue;
                    }
                    
                    activeSkills[ slotIndex ] = skill;

                    var skillGroupEntry = skill.skillGroupTemplate.entry;
                    var jobType = skillGroupEntry.skill_jobstep;
                    // skill_jobstep files the slot under the basic, first, second or third index
                    // list. Any other value adds it to none; the passive branch below does the
                    // same with the passive lists.
                    switch( jobType )
                    {
                        default:
                            break;
                        
                        case (int)SkillJobType.Value.Basic:
                            
                            baseJobActiveSkillsIndices.Add( slotIndex );
                            break;
                        
                        case (int)SkillJobType.Value.First:
                            
                            firstJobActiveSkillsIndices.Add( slotIndex );
                            break;
                        
                        case (int)SkillJobType.Value.Second:

                            secondJobActiveSkillsIndices.Add( slotIndex );
                            break;
                        
                        case (int)SkillJobType.Value.Third:

                            thirdJobActiveSkillsIndices.Add( slotIndex );
                            break;
                    }
                }
                else if( category == SkillCategory.Value.Passive )
                {
                    if( 16 <= slotIndex )
                    {
                        continue;
                    }
                    
                    passiveSkills[ slotIndex ] = skill;
                    
                    var skillGroupEntry = skill.skillGroupTemplate.entry;
                    var jobType = skillGroupEntry.skill_jobstep;
                    switch( jobType )
                    {
                        default:
                            break;
                        
                        case (int)SkillJobType.Value.Basic:
                            
                            baseJobPassiveSkillsIndices.Add( slotIndex );
                            break;
                        
                        case (int)SkillJobType.Value.First:

                            firstJobPassiveSkillsIndices.Add( slotIndex );
                            break;
                        
                        case (int)SkillJobType.Value.Second:

                            secondJobPassiveSkillsIndices.Add( slotIndex );
                            break;
                        
                        case (int)SkillJobType.Value.Third:

                            thirdJobPassiveSkillsIndices.Add( slotIndex );
                            break;
                    }
                }
                else if( category == SkillCategory.Value.Transform )
                {
                    // The transform skill has no slot array: any non-negative slotIndex replaces
                    // the single transformSkill, and no index list records it.
                    transformSkill = skill;
                }
                else if( category == SkillCategory.Value.TransformActive )
                {
                    if( 6 <= slotIndex )
                    {
                        continue;
                    }
                    
                    transformActiveSkills[ slotIndex ] = skill;
                }
            }
        }

        /// <summary>
        /// Entries come out in this order: active, passive, transform active, then one transform
        /// entry at slot 0. Empty slots are left out. Each slot number is the array index, the form
        /// setSkillList reads back, and each level is narrowed to byte.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<Rs2.Protocol.SkillInfo> makeSkillInfoList()
        {
            List<Rs2.Protocol.SkillInfo> skillInfoList = new List<SkillInfo>();
            
            // active
            {
                int i = 0;
                int count = activeSkills.Length;
                for( ; i < count; ++i  )
                {
                    if( activeSkills[i] != null)
                    {
                        SkillInfo skillInfo = new SkillInfo(activeSkills[i].category,(short)i,(byte)activeSkills[i].level);
                        skillInfoList.Add(skillInfo);
                    }
                }
            }
            
            // passive
            {
                int i = 0;
                int count = passiveSkills.Length;
                for( ; i < count; ++i  )
                {
                    if( passiveSkills[i] != null)
                    {
                        SkillInfo skillInfo = new SkillInfo(passiveSkills[i].category,(short)i,(byte)passiveSkills[i].level);
                        skillInfoList.Add(skillInfo);
                    }
                }
            }
            
            // transformActiveSKill
            {
                int i = 0;
                int count = transformActiveSkills.Length;
                for( ; i < count; ++i  )
                {
                    if( transformActiveSkills[i] != null)
                    {
                        SkillInfo skillInfo = new SkillInfo(transformActiveSkills[i].category,(short)i,(byte)transformActiveSkills[i].level);
                        skillInfoList.Add(skillInfo);
                    }
                }
            }
            
            // transform
            SkillInfo transSkillInfo = new SkillInfo(transformSkill.category,0,(byte)transformSkill.level);
            skillInfoList.Add(transSkillInfo);
            
            return skillInfoList;
        }

        /// <summary>
        /// Returns true as soon as one passive slot holds a skill above level 0; a null slot counts
        /// as empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool hasPassiveSkills( ulong avatarId )
        {
            // 보유중 스킬이 있는지 확인한다 (슬롯이 비어있는 스킬에 대한 데이터는 null이다)
            for( int i = 0; i < passiveSkills.Length; ++i ) {
                
                if( null != passiveSkills[ i ] ) {
                    
                    if( 0 < passiveSkills[ i ].level ) {
                        
                        return true;
                    }
                }
            }
            
            return false;
        }
        
        /// <summary>
        /// dataCode is set first because renewSkills and playerTemplate read it. Without a reset,
        /// renewSkills carries each slot's level into the new job's skill group and the points stay
        /// as they are. With a reset, slots restart at level 1, slots the new template lacks are
        /// emptied, and resetSkillPoints recomputes both pools. Stats are updated last on both
        /// paths, so they see the new template and skills.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void jobChanged( BaseCharacter character, DataCode.Value playerCode, bool isReset )
        {
            // 데이터 코드 최신화
            dataCode = playerCode;
            //스킬 리뉴얼 (스킬 리스트 재정비)
            renewSkills(isReset);
            
            if(false == isReset)
            {
                // 능력치 갱신
                updateStats( character );
                return;
            }

            resetSkillPoints();

            // 능력치 갱신
            updateStats( character );
        }

        /// <summary>
        /// Both pools get the same value. Level 50 gives 49 each, and level 1 gives 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void resetSkillPoints()
        {
            // 스킬 포인트는 사용한 포인트와 남은 포인트로 산정되기 때문에 
            // 레벨 상한에서 스킬 초기화를 할 경우 결과가 맞지 않게 되는 상황이 발생할 수 있어서 수치 초기화를 해줌.
            skillPoint = currentLevel - 1;
            transSkillPoint = currentLevel - 1;
        }

        // 스킬 갱신 (스킬 학습으로 변경된 스킬 반영)
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void updateSkill( List<SkillInfo> skillInfoList )
        {
            // Each entry's level is applied with upgradeTo to the skill already in that slot, and
            // its usePoint is subtracted. Transform active entries spend transSkillPoint; active
            // and passive entries spend skillPoint. For example, skillPoint 5 and an active entry
            // with usePoint 2 leave 3. Entries for empty or invalid slots, and transform-category
            // entries, change nothing and cost nothing.
            if( null == skillInfoList ) {
                return;
            }  
            if( 0 >= skillInfoList.Count ) {
                return;
            }
            
            for( int i = 0; i < skillInfoList.Count; ++i )
            {
                var skillInfo = skillInfoList[ i ];
                if( skillInfo.category == SkillCategory.Value.TransformActive )
                {
                    var skill = transformActiveSkills[ skillInfo.slotIndex ];
                    
                    if( null != skill
                        && skill.isValid() )
                    {
                        skill.upgradeTo( skillInfo.level );
                        transSkillPoint -= skillInfo.usePoint;
                    }
                }
                else if( skillInfo.category == SkillCategory.Value.Active)
                {
                    var skill = activeSkills[ skillInfo.slotIndex ];

                    if( null != skill 
                        && skill.isValid() )
                    {
                        skill.upgradeTo( skillInfo.level );
                        skillPoint -= skillInfo.usePoint;
                    }
                }
                else if( skillInfo.category == SkillCategory.Value.Passive )
                {
                    var skill = passiveSkills[ skillInfo.slotIndex ];

                    if( null != skill
                        && skill.isValid() )
                    {
                        skill.upgradeTo( skillInfo.level );
                        skillPoint -= skillInfo.usePoint;
                    }
                }
            }
        }
        
        // 스킬 재구성
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void renewSkills(bool isReset)
        {
            // Rebuilds the slots of all four categories from the current template, and addSkills
            // rebuilds the active and passive index lists as it goes. On reset, the transform
            // skill is forced to level 1 after addTransformSkill has built it. jobStep is
            // refreshed last, from dataCode.
            addSkills( SkillCategory.Value.Active, activeSkills, isReset );
            
            addSkills( SkillCategory.Value.Passive, passiveSkills, isReset );
            
            addTransformSkill( SkillCategory.Value.Transform, isReset );
            
            addSkills( SkillCategory.Value.TransformActive, transformActiveSkills, isReset );
            
            if( isReset ) {
                //변신 기본 스킬 설정
                transformSkill.level = 1;
            }
            
            // 스킬 직
            jobStep = PlayerCode.getJobStepType( dataCode );
        }

        /// <summary>
        /// A slot whose group code is invalid under the current template is emptied on reset and
        /// otherwise left as it was. A valid slot gets a new Skill of the template's group, at
        /// level 1 on reset or when the slot was empty, else at the old level. For example, a
        /// non-reset job change turns slot 2's level 7 skill into the new job's slot 2 group at
        /// level 7. The index lists are cleared only for Active and Passive and refilled only from
        /// slots rebuilt here, so a slot kept because its code was invalid is in no list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void addSkills( SkillCategory.Value category, Skill[] skills, bool isReset )
        {
            bool isCategoryActive  = SkillCategory.Value.Active  == category;
            bool isCategoryPassive = SkillCategory.Value.Passive == category;

            if(isCategoryActive)
            {
                clearActiveSkillIndices();
            }

            if(isCategoryPassive)
            {
                clearPassiveSkillIndices();
            }

            for( int i = 0, i_max = skills.Length; i < i_max; ++i )
            {
                DataCode.Value skillGroupCode = DataCode.Value.Invalid;
                
                skillGroupCode = SkillGroupCode.getSkillGroupCode( category, i, playerTemplate );

                // 스킬 그룹코드가 존재하지 않으면 다음 루프
                if( false == DataCode.isValid( skillGroupCode ) ) {

                    // 리셋이라면 스킬 슬롯 풀기
                    if( isReset )
                    {
                        skills[ i ] = null;
                    }

                    continue;
                }

                var level = 1;
                // 리셋이 아니고 비어있는 스킬이 아니라면 기존 레벨 유지
                if( false == isReset && null != skills[ i ] )
                {
                    level = skills[ i ].level;
                }

                // 해당 그룹코드의 스킬 생성
                var skill = new Skill( category, skillGroupCode, level );
                
                // 스킬 슬롯은 최대치 만큼 있으므로 슬롯 빈 공간 다음으로 추가
                skills[ i ] = skill;

                if(isCategoryActive)
                {

                    var jobType = skill.skillGroupTemplate.entry.skill_jobstep;
                    switch( jobType )
                    {
                        default:
                            break;

                        case (int)SkillJobType.Value.Basic:

                            baseJobActiveSkillsIndices.Add( i );
                            break;

                        case (int)SkillJobType.Value.First:

                            firstJobActiveSkillsIndices.Add( i );
                            break;

                        case (int)SkillJobType.Value.Second:

                            secondJobActiveSkillsIndices.Add( i );
                            break;

                        case (int)SkillJobType.Value.Third:

                            thirdJobActiveSkillsIndices.Add( i );
                            break;
                    }
                }
                else if(isCategoryPassive)
                {
                    var jobType = skill.skillGroupTemplate.entry.skill_jobstep;
                    switch( jobType )
                    {
                        default:
                            break;

                        case (int)SkillJobType.Value.Basic:

                            baseJobPassiveSkillsIndices.Add( i );
                            break;

                        case (int)SkillJobType.Value.First:

                            firstJobPassiveSkillsIndices.Add( i );
                            break;

                        case (int)SkillJobType.Value.Second:

                            secondJobPassiveSkillsIndices.Add( i );
                            break;

                        case (int)SkillJobType.Value.Third:

                            thirdJobPassiveSkillsIndices.Add( i );
                            break;
                    }
                }
            }
        }
        
        /// <summary>
        /// Reads template slot 0. With no valid group code it returns before touching
        /// transformSkill, so an earlier skill survives even on reset. Otherwise the level carries
        /// over unless this is a reset or there was no skill before.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void addTransformSkill( SkillCategory.Value category, bool isReset )
        {
            var skillGroupCode = DataCode.Value.Invalid;
            var level = 1;

            skillGroupCode = SkillGroupCode.getSkillGroupCode( category, 0, playerTemplate );

            // 스킬 그룹코드가 존재하지 않으면 종료
            if( false == DataCode.isValid( skillGroupCode ) )
            {
                return;
            }

            // 리셋이 아니고 비어있는 스킬이 아니라면
            if( false == isReset && null != transformSkill )
            {
                level = transformSkill.level;
            }
            
            // 해당 그룹코드의 스킬 생성
            var skill = new Skill( category, skillGroupCode, level );
            transformSkill = skill;
        }
        
        /// <summary>
        /// The cached autoSkillData wins whatever key is passed. Only while nothing is cached does
        /// this read PlayerPrefs under key followed by avatarId: key "auto" with avatarId 42 gives
        /// "auto42". A value read from PlayerPrefs is not cached, and a missing key gives an empty
        /// string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string getAutoSkillData( string key )
        {
            if( null != autoSkillData )
            {
                return autoSkillData;
            }
            
            var ruleKey = key + avatarId;
            if( UnityEngine.PlayerPrefs.HasKey( ruleKey ) )
            {
                return UnityEngine.PlayerPrefs.GetString( ruleKey );
            }
            
            return string.Empty;
        }
        
        /// <summary>
        /// Writes PlayerPrefs under the same key form getAutoSkillData reads, then caches the data.
        /// Later getAutoSkillData calls return this cache whatever key they pass.
        /// PlayerPrefs.SetString does not flush to disk by itself; PlayerPrefs.Save or a normal
        /// application exit does that.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setAutoSkillData( string key, string data )
        {
            var ruleKey = key + avatarId;
            UnityEngine.PlayerPrefs.SetString( ruleKey, data );
            
            autoSkillData = data;
        }

        /// <summary>
        /// These overrides feed the base class from the current job's template, so base stats,
        /// default weapons and attack point type all change with dataCode.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override BaseStats getBaseStats()
        {
            return playerTemplate.baseStats;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override DataCode.Value getDefaultMainWeaponCode()
        {
            return playerTemplate.mainWeaponCode;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override DataCode.Value getDefaultSubWeaponCode()
        {
            return playerTemplate.subWeaponCode;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override AttackPointType getAttackPointType()
        {
            return playerTemplate.attackPointType;
        }

        /// <summary>
        /// Thin wrappers over the stage-clear manager. Each goes through the property, so the first
        /// call creates the manager.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setClearedStageList(List<ClearedStageInfo> clearList)
        {
            clearedStagesManager.setClearedStageList(clearList);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool isClearedStageBySceneCode(DataCode.Value value)
        {
            return clearedStagesManager.isClearedStageBySceneCode(value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool isAnyDifficultyCleared(DataCode.Value sceneCode)
        {
            return clearedStagesManager.isAnyDifficultyCleared(sceneCode);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void addClearedStage(DataCode.Value sceneCode, ClearRank clearRank)
        {
            clearedStagesManager.addClearedStage(sceneCode, clearRank);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void reqClearStateList()
        {
            clearedStagesManager.reqClearStateList();
        }

        /// <summary>
        /// callback is passed through to the manager unchanged; null is the default.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void reqHiddenStageList(Action callback = null)
        {
            hiddenStageManager.reqHiddenStageList(callback);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool checkAndAddHiddenStage(StageClearResult result, DataCode.Value sceneCode)
        {
            return hiddenStageManager.checkAndAddHiddenStage(result, sceneCode);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void updateHiddenStageList()
        {
            hiddenStageManager.updateHiddenStageList();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public HiddenStageInfo getHiddenStageInfo(DataCode.Value hStageCode)
        {
            return hiddenStageManager.getHiddenStageInfo(hStageCode);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void removeWonHiddenStage(DataCode.Value hStageCode)
        {
            hiddenStageManager.removeWonHiddenStage(hStageCode);
        }


        #region world clear reward functions

        /// <summary>
        /// Null until the first successful reply or the first addWorldClearRewarded call.
        /// getWorldClearRewardedIndex treats null and empty the same way.
        /// </summary>
        private List<DataCode.Value> _worldClearRewardedList;
        //월드보상을 받은 목록 리스트를 서버에 요청
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void reqWorldClearRewardedList()
        {
            // Asynchronous: the list changes only when the reply arrives, so queries made earlier
            // see the old list or get -1. On success the list is replaced with the reply's codes,
            // not merged with them. On failure the list is left alone, and SessionManager's error
            // handling gets the retry callback.
            MonoSingleton<SessionManager>.instance.getWorldClearReward(Account.instance.id, id, ( result, value, retryCallback ) =>
            {
                if( SessionManager.isOK( result ) )
                {
                    if(_worldClearRewardedList == null)
                    {
                        _worldClearRewardedList = new List<DataCode.Value>();
                    }

                    _worldClearRewardedList.Clear();

                    for(int i=0; i<value.list.Count; ++i)
                    {
                        _worldClearRewardedList.Add((DataCode.Value)value.list[i].worldRewardCode);
                    }
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction( result, retryCallback );
                }
            } );
        }

        //챕터보상 획득여부를 WorldRewardTable.Entry.index 기준으로 체크
        //nation-WorldRewardTable.Entry.nation, index-WorldRewardTable.Entry.index
        //return -1 -> not obtainde, other index -> obtained
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int getWorldClearRewardedIndex(WorldRewardTable.RewardType rewardType, StageNation nation)
        {
            // Keeps only rewarded codes whose table entry matches both rewardType and nation, and
            // takes the largest such code. For example, with matching codes 5 and 9, code 9 goes
            // to getRewardedIndex, which maps it to the table's index for that type and nation.
            if(_worldClearRewardedList == null)
            {
                return -1;
            }

            if(0 >= _worldClearRewardedList.Count)
            {
                return -1;
            }

            DataCode.Value lastRewardCode = DataCode.Value.Invalid;
            for(int i = 0; i < _worldClearRewardedList.Count; ++i)
            {
                var entry = BaseDataTable<WorldRewardTable,WorldRewardTemplate,DataCode.Value>.instance.getTemplate( _worldClearRewardedList[i] );
                if(entry.rewardType != rewardType)
                {
                    continue;
                }
                if(entry.nation != nation)
                {
                    continue;
                }
                if(lastRewardCode < entry.worldRewardCode)
                {
                    lastRewardCode = entry.worldRewardCode;
                }
            }

            if(0 == lastRewardCode)
            {
                return -1;
            }

            return BaseDataTable<WorldRewardTable, WorldRewardTemplate, DataCode.Value>.instance.getRewardedIndex(rewardType, nation, lastRewardCode);
        }
        
        /// <summary>
        /// Appends without a duplicate check. A duplicate doesn't change
        /// getWorldClearRewardedIndex, which takes the largest matching code. A later
        /// reqWorldClearRewardedList reply replaces anything added here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void addWorldClearRewarded(DataCode.Value dataCode)
        {
            if(_worldClearRewardedList == null)
            {
                _worldClearRewardedList = new List<DataCode.Value>();
            }
            _worldClearRewardedList.Add(dataCode);
        }
        #endregion

        /// <summary>
        /// A null record gives null, not a zero stats object. Each record field goes to its
        /// ability, with constitution stored under Ability.condition, plus maxHp and maxCp.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override BaseStats getAchievementBonusStats()
        {
            if( null == achievementRecord )
            {
                return null;
            }
            
            var stats = new BaseStats();
            
            stats[ Ability.strength ]     = achievementRecord.strength;
            stats[ Ability.dexterity ]    = achievementRecord.dexterity;
            stats[ Ability.condition ]    = achievementRecord.constitution;
            stats[ Ability.lucky ]        = achievementRecord.lucky;
            stats[ Ability.intelligence ] = achievementRecord.intelligence;
            stats[ Ability.wisdom ]       = achievementRecord.wisdom;
            stats[ Ability.charisma ]     = achievementRecord.charisma;

            stats.maxHp = achievementRecord.maxHp;
            stats.maxCp = achievementRecord.maxCp;
            
            return stats;
        }

        /// <summary>
        /// The bonus is ceil(level / 25) times the supporter's NPC grade. A level 30 supporter of
        /// grade 3 gives ceil(1.2) = 2, times 3, which is 6. Level 25 gives one step and level 26
        /// gives two.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override int getRepresentativeSupporterBonus()
        {
            if(_representativeSupporterCode == 0)
            {
                return 0;
            }

            int supporterGrade = (int)NpcCode.getNpcGrade(_representativeSupporterCode);
            // The division is done in float (25f) so that CeilToInt can round up; integer division
            // would drop the remainder.
            int result = Mathf.CeilToInt(_representativeSupporterLevel / 25f) * supporterGrade;

            return result;
        }
    }
}
