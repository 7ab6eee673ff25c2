/*
 * Keeps the client-side list of the active avatar's quests in step with the server and with local
 * game progress. setList, refreshTownQuests and updateQuest pass each server entry to
 * addOrUpdateQuest, which keys entries by quest code. When a quest first appears in its default
 * state, addOrUpdateQuest also records it in one of three new-quest lists, and these lists drive
 * the hasNew flags until the setIdentified methods clear them. Job change quests are not taken
 * from the server but built locally from the avatar's job lock state, level and gold, and
 * checkLocalAddableQuest puts one back after each quest list request. Game events such as level
 * ups, tower clears, acceptance, retirement and rewards then adjust counts, flags and the avatar's
 * lock state in place, clamping progress to each target value, while event quest summaries are
 * fetched separately and reused for thirty minutes unless forced.
 */
using System.Collections.Generic;
using Rs2.Protocol;

namespace Rs2
{
    public class QuestManager
    {
        /// <summary>
        /// Master list of the avatar's quests; entries added through addOrUpdateQuest replace any
        /// entry with the same quest code instead of appending, so each code appears once.
        /// </summary>
        List<QuestInfo> _questList = new List<QuestInfo>();
        /// <summary>
        /// Returns the live list itself, so callers that change it change the manager's state
        /// directly.
        /// </summary>
        public List<QuestInfo> questList { get { return _questList; } }

        /// <summary>
        /// Quests seen for the first time in their default state, split by type; they grow only
        /// through updateNewQuest and shrink only when the matching setIdentified method clears
        /// them, not when the main list is reset.
        /// </summary>
        private List<QuestInfo> newTownQuests = new List<QuestInfo>();
        private List<QuestInfo> newChallengeQuests = new List<QuestInfo>();
        private List<QuestInfo> newEventQuests = new List<QuestInfo>();

        /// <summary>
        /// Last event quest response; stays null until the first successful reqEventQuest.
        /// </summary>
        private EventQuestList _eventQuestList;
        public EventQuestList eventQuest { get { return _eventQuestList; } }

        /// <summary>
        /// Filled from each successful event fetch: the number of active common entries, whether
        /// any personal entry has a reward, and the server time thirty minutes after the fetch,
        /// before which reqEventQuest reuses the cache unless forced.
        /// </summary>
        public int eventQuestCount;
        public bool isRewardEvent;
        public System.DateTime eventQuestNextUpdateTime;

        /// <summary>
        /// 다음에 갱신해야 하는 시간
        /// </summary>
        public System.DateTime nextUpdateTime { get; set; }

        /// <summary>
        /// 퀘스트 정보가 없으면 true
        /// </summary>
        public bool isBlank { get { return 0 >= _questList.Count; } }

        /// <summary>
        /// 신규 마을 퀘스트가 존재하면 true
        /// </summary>
        public bool hasNewTownQuest { get { return MonoSingleton<GameManager>.instance.getLimitedContentsFilteredCount( newTownQuests ) > 0; } }

        /// <summary>
        /// 신규 도전 퀘스트가 존재하면 true
        /// </summary>
        public bool hasNewChallengeQuest { get { return MonoSingleton<GameManager>.instance.getLimitedContentsFilteredCount( newChallengeQuests ) > 0; } }

        /// <summary>
        /// 이벤트 퀘스트가 존재하게 되면 true
        /// </summary>
        public bool hasEventQuest { get { return MonoSingleton<GameManager>.instance.getLimitedContentsFilteredCount( newEventQuests ) > 0; } }

        /// <summary>
        /// 전직퀘스트가 활성화 중일 때 true
        /// </summary>
        public bool hasJobChangeQuest
        {
            get
            {
                // Reads the job change flags from the active avatar rather than scanning
                // _questList.
                Avatar avatar = Singleton<Account>.instance.activeAvatar;
                return avatar.hasFirstJobChangeQuest || avatar.hasSecondJobChangeQuest || avatar.hasThirdJobChangeQuest;
            }
        }

        /// <summary>
        /// 전직퀘스트가 활성화 가능한 지 반환하는 함수
        /// </summary>
        public static bool enableJobQuest( QuestType questType )
        {
            // Any non-job quest type is rejected first, so the rest of the method handles only the
            // three job tiers.
            if ( questType != QuestType.JobQuest1 && questType != QuestType.JobQuest2 && questType != QuestType.JobQuest3 )
            {
                return false;
            }

            Account account = Singleton<Account>.instance;
            Avatar avatar = account.activeAvatar;
            // The checks below compare JobUnlockState values with >=, so they rely on its members
            // being declared in progression order, from not accepted through the accept and clear
            // stages of each tier.
            JobUnlockState jobLockState = avatar.getJobLockState();

            if ( questType == QuestType.JobQuest1 )
            {
                // Tier 1 is offered from level 20 until the first change is cleared; having
                // accepted it does not hide it, since only the clear stage is tested.
                if ( jobLockState >= JobUnlockState.ClearFirst )
                    return false;

                return avatar.currentLevel >= 20;
            }

            if ( questType == QuestType.JobQuest2 )
            {
                // Tier 2 checks only that the second change is not yet cleared and that the level
                // is at least 50; for example level 55 with state ClearFirst gives false for tier
                // 1 and true here.
                if ( jobLockState >= JobUnlockState.ClearSecond )
                    return false;

                return avatar.currentLevel >= 50;
            }

            // Anything reaching this point is JobQuest3, which needs level 200 and an uncleared
            // third change.
            if ( jobLockState >= JobUnlockState.ClearThird )
                return false;

            return avatar.currentLevel >= 200;
        }

        /// <summary>
        /// questType에 해당하는 전직퀘스트의 정보를 반환합니다.
        /// </summary>
        public static QuestInfo getJobQuestInfo( QuestType jobChangeQuestType )
        {
            if ( jobChangeQuestType != QuestType.JobQuest1 && jobChangeQuestType != QuestType.JobQuest2 && jobChangeQuestType != QuestType.JobQuest3 )
            {
                return null;
            }

            Account account = Singleton<Account>.instance;
            Avatar avatar = account.activeAvatar;
            JobUnlockState jobLockState = avatar.getJobLockState();

            // Returns null when the tier is not currently offered; addOrUpdateQuest treats null as
            // a no-op.
            if ( !enableJobQuest( jobChangeQuestType ) )
            {
                return null;
            }

            bool isAccepted = false;
            bool isCleared = false;
            uint currentCount = 0;

            // Acceptance and clearing are derived from how far the lock state has progressed for
            // this tier, not from any stored QuestInfo.
            if ( jobChangeQuestType == QuestType.JobQuest1 )
            {
                isAccepted = ( jobLockState >= JobUnlockState.AcceptFirst );
                isCleared = ( jobLockState >= JobUnlockState.ClearFirst );
            }
            else if ( jobChangeQuestType == QuestType.JobQuest2 )
            {
                isAccepted = ( jobLockState >= JobUnlockState.AcceptSecond );
                isCleared = ( jobLockState >= JobUnlockState.ClearSecond );
            }
            else if ( jobChangeQuestType == QuestType.JobQuest3 )
            {
                isAccepted = ( jobLockState >= JobUnlockState.AcceptThird );
                isCleared = ( jobLockState >= JobUnlockState.ClearThird );
            }

            // The template is looked up by job quest type rather than by code, so each tier maps
            // to one template; if none is found the method returns null.
            QuestTemplate template = BaseDataTable<QuestTable, QuestTemplate, DataCode.Value>.instance.getJobChangeQuest( jobChangeQuestType );
            if ( null == template )
            {
                return null;
            }

            //  ===========================================================
            //  전직 퀘스트
            //  =========================================================== 
            if ( isAccepted )
            {
                // Progress for a job quest is the account's current gold, counted only after the
                // quest is accepted; before that it stays 0.
                currentCount = account.gold;
            }
            // Clamps progress to the target, e.g. target_value 100000 with 250000 gold gives
            // currentCount 100000.
            if ( template.target_value < currentCount )
            {
                currentCount = template.target_value;
            }

            // DateTime.MaxValue as the end time gives the entry an end that server time cannot
            // pass.
            return new QuestInfo( template.entry, template.entry.quest_type, currentCount, isAccepted, isCleared, System.DateTime.MaxValue );
        }

        /// <summary>
        /// 퀘스트를 추가 or 갱신 합니다.
        /// </summary>
        private bool addOrUpdateQuest( QuestInfo qInfo )
        {
            // Null input is ignored, which lets callers pass getJobQuestInfo results without
            // checking them first.
            if ( qInfo == null )
                return false;

            // Progress is clamped to the target before storing, for both replaced and newly added
            // entries.
            if ( qInfo.target_value < qInfo.currentCount )
            {
                qInfo.currentCount = qInfo.target_value;
            }

            // A matching code is replaced in place and the method returns early, so a known quest
            // is never registered as new again even if its state is default.
            for ( int i = 0; i < _questList.Count; ++i )
            {
                if ( qInfo.questCode == _questList[i].questCode )
                {
                    _questList[i] = qInfo;
                    return true;
                }
            }

            // Only quests whose state equals the default value when first seen are flagged as new;
            // the quest type decides which new list receives them.
            if ( qInfo.questState == default( QuestState ) )
            {
                if ( qInfo.questType == (byte)Rs2.QuestType.TownQuest )
                {
                    updateNewQuest( newTownQuests, qInfo );
                }
                else if ( qInfo.questType == (byte)Rs2.QuestType.ChallengeQuest )
                {
                    updateNewQuest( newChallengeQuests, qInfo );
                    // New challenge quests are marked accepted here, so addCount and
                    // updatedQuestInfo track them without a separate accept step; the entry in the
                    // new list is the same object and sees this change.
                    qInfo.isAccepted = true;
                }
                else if ( qInfo.questType == (byte)Rs2.QuestType.EventQuest
                    && qInfo.endTime > TimeManager.serverTimeUTC )
                {
                    // Event quests count as new only while their end time is still ahead of server
                    // UTC; expired ones are still appended below.
                    updateNewQuest( newEventQuests, qInfo );
                }
            }

            // Appended even when no new list took it, for example a quest whose state is not the
            // default.
            _questList.Add( qInfo );
            return true;
        }

        /// <summary>
        /// 퀘스트를 추가합니다.
        /// </summary>
        private void addQuest( DataCode.Value questCode )
        {
            // A zero code means there is no quest, such as a reward result with no next quest.
            if ( questCode == (DataCode.Value)0 )
                return;

            QuestTemplate template = BaseDataTable<QuestTable, QuestTemplate, DataCode.Value>.instance.getTemplate( questCode );
            if ( null == template )
                return;

            Account account = Singleton<Account>.instance;
            Avatar avatar = account.activeAvatar;
            QuestType type = (QuestType)template.entry.quest_type;

            // Job quests ignore the template's progress data and are rebuilt from account state;
            // below the template's quest_level nothing is added.
            if ( type == QuestType.JobQuest1 || type == QuestType.JobQuest2 || type == QuestType.JobQuest3 )
            {
                if ( avatar.currentLevel < template.entry.quest_level )
                    return;

                addOrUpdateQuest( getJobQuestInfo( type ) );
                return;
            }

            // Town, event and other non-challenge quests start at zero progress and unaccepted.
            if ( type != QuestType.ChallengeQuest )
            {
                addOrUpdateQuest( new QuestInfo( template.entry, (byte)type, 0, false, false, System.DateTime.MaxValue ) );
                return;
            }

            // Challenge quests are seeded with progress the account already has, e.g. a
            // GoTowerFloor quest when the highest cleared floor is 12 starts at 12, and
            // addOrUpdateQuest then clamps it to the target.
            uint currentCount = 0;
            QuestTargetType targetType = (QuestTargetType)template.targetType;
            switch ( targetType )
            {
                case QuestTargetType.GoTowerFloor:
                    currentCount = (uint)account.clearedTowersManager.getMaxClearedFloor();
                    break;
                case QuestTargetType.CharacterReachLevel:
                    currentCount = (uint)avatar.currentLevel;
                    break;
                case QuestTargetType.CatalogSupporterCount:
                    currentCount = (uint)account.supporterCatalogs.Count;
                    break;
                case QuestTargetType.CatalogEquipCount:
                    currentCount = (uint)account.equipCatalogs.Count;
                    break;
                case QuestTargetType.PvPWinPointCount:
                    // PvP score is read only when rank info exists; otherwise the count stays 0.
                    if ( account.pvpRankInfo != null )
                        currentCount = account.pvpRankInfo.score;
                    break;
                default:
                    currentCount = 0;
                    break;
            }

            addOrUpdateQuest( new QuestInfo( template.entry, (byte)type, currentCount, false, false, System.DateTime.MaxValue ) );
        }

        /// <summary>
        /// 퀘스트를 보상 받았을 때 호출됩니다.
        /// 전직 퀘스트는 목록에서 삭제합니다.
        /// </summary>
        private void rewardedQuest( DataCode.Value questCode )
        {
            // Handles the first entry with the code; null entries are skipped.
            for ( int i = 0; i < _questList.Count; ++i )
            {
                QuestInfo qInfo = _questList[i];
                if ( null == qInfo || qInfo.questCode != questCode )
                    continue;

                // Set before the type check, so non-job quests stay in the list marked as cleared.
                qInfo.isCleared = true;

                if ( qInfo.isThisType( QuestType.JobQuest1 ) )
                {
                    // Each job tier passes its gold target to ContentManager and moves the
                    // avatar's lock state to that tier's clear stage, after which enableJobQuest
                    // rejects that tier.
                    MonoSingleton<ContentManager>.instance.pushGameConfigToUse( ConsumableItemType.Value.Gold, qInfo.target_value );
                    Singleton<Account>.instance.activeAvatar.setJobLockState( JobUnlockState.ClearFirst );
                }
                else if ( qInfo.isThisType( QuestType.JobQuest2 ) )
                {
                    MonoSingleton<ContentManager>.instance.pushGameConfigToUse( ConsumableItemType.Value.Gold, qInfo.target_value );
                    Singleton<Account>.instance.activeAvatar.setJobLockState( JobUnlockState.ClearSecond );
                }
                else if ( qInfo.isThisType( QuestType.JobQuest3 ) )
                {
                    MonoSingleton<ContentManager>.instance.pushGameConfigToUse( ConsumableItemType.Value.Gold, qInfo.target_value );
                    Singleton<Account>.instance.activeAvatar.setJobLockState( JobUnlockState.ClearThird );
                }
                else
                {
                    // Non-job quests stop here and are not removed from the list.
                    return;
                }

                // Only job quests reach this point; the entry is removed and the loop ends, so one
                // entry at most is removed.
                _questList.RemoveAt( i );
                return;
            }
        }

        /// <summary>
        /// 리스트에 타입이 포함되어 있는지 확인합니다.
        /// </summary>
        bool contains( QuestType questType )
        {
            // Scans the whole list and returns true on the first entry of the given type.
            for ( int i = 0; i < _questList.Count; ++i )
            {
                if ( _questList[i].questType == (byte)questType )
                    return true;
            }
            return false;
        }



        /// <summary>
        /// 신규 퀘스트를 등록합니다.
        /// </summary>
        void updateNewQuest( List<QuestInfo> targetList, QuestInfo qInfo )
        {
            // Keyed by quest code: a repeat replaces the earlier entry, so each code appears once
            // in each new list.
            for ( int i = 0; i < targetList.Count; ++i )
            {
                if ( targetList[i].questCode == qInfo.questCode )
                {
                    targetList[i] = qInfo;
                    return;
                }
            }

            targetList.Add( qInfo );
        }


        /// <summary>
        /// isExpired true인 퀘스트가 있다면 true
        /// 개별시간처리는 하지 않으며, 시간이 지나면 무조건 리스트업.
        /// </summary>
        bool enableRefreshTime()
        {
            // One expired quest is enough for reqQuestList to request a full town quest reset.
            foreach ( var qInfo in _questList )
            {
                if ( qInfo.isExpired )
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// 퀘스트 리스트 갱신 시간을 현재 시간 기준 다음 정각으로 전환합니다.
        /// </summary>
        void refreshUpdateTime()
        {
            // Stores the next hour boundary on server time; e.g. 14:37:12 gives 15:00:00.
            nextUpdateTime = nextTheHour();
        }

        bool expiredTime( System.DateTime time )
        {
            // ToUniversalTime converts Local and Unspecified values as local time and leaves Utc
            // values unchanged before the comparison with server UTC.
            return TimeManager.serverTimeUTC >= time.ToUniversalTime();
        }

        System.DateTime nextTheHour()
        {
            var now = TimeManager.serverTime;
            // Truncates to the hour by rebuilding the value without minutes, seconds or
            // milliseconds; the constructor gives it Unspecified kind.
            var nowHour = new System.DateTime( now.Year, now.Month, now.Day, now.Hour, 0, 0 );
            return nowHour.AddHours( 1 );
        }


        /// <summary>
        /// 해당 타입의 첫 번째 퀘스트를 삭제합니다.
        /// </summary>
        void removeQuest( QuestType targetQuestType )
        {
            // Only the first match is removed, so checkLocalAddableQuest calls this once for each
            // job tier.
            var removeIdx = -1;
            for ( int i = 0; i < questList.Count; ++i )
            {
                if ( (byte)targetQuestType == questList[i].questType )
                {
                    removeIdx = i;
                    break;
                }
            }

            if ( removeIdx == -1 ) return;
            questList.RemoveAt( removeIdx );
        }


        /// <summary>
        /// 당장 필요한 퀘스트 정보를 갱신합니다.
        /// </summary>
        public void reqUpdateQuestInfo( DataCode.Value questCode )
        {
            Account account = Singleton<Account>.instance;
            // The server answer replaces the entry with the same code; if that code is not in the
            // list the answer is dropped, so the quest must already be present before calling.
            MonoSingleton<SessionManager>.instance.getQuest( account.id, account.activeAvatar.id, questCode, ( requestResultCode, value, retryCallback ) =>
            {
                if ( !SessionManager.isOK( requestResultCode ) )
                {
                    // On failure the session manager's error handling receives the retry callback
                    // and the list is left unchanged.
                    MonoSingleton<SessionManager>.instance.requestErrorAction( requestResultCode, retryCallback, null );
                    return;
                }

                QuestInfo nQuest = value.getInfo();
                for ( int i = 0 ; i < _questList.Count ; ++i )
                {
                    if ( _questList[i].questCode == questCode )
                    {
                        _questList[i] = nQuest;
                        return;
                    }
                }
            }, true );
        }

        public void reqQuestList( System.Action callback = null, bool forceRefresh = false )
        {
            Account account = Singleton<Account>.instance;

            // Three paths: an empty list triggers a full fetch, a forced or expired state triggers
            // a town quest reset, and otherwise only the local job quest check runs.
            if ( isBlank )
            {
                MonoSingleton<SessionManager>.instance.getQuests( account.id, account.activeAvatar.id, ( requestResultCode, value, retryCallback ) =>
                {
                    if ( !SessionManager.isOK( requestResultCode ) )
                    {
                        MonoSingleton<SessionManager>.instance.requestErrorAction( requestResultCode, retryCallback, null );
                    }
                    else
                    {
                        // setList clears the list, so the locally built job quest is added back
                        // right after.
                        setList( value.quest_list );
                        checkLocalAddableQuest( true );
                    }

                    // The hourly update time and the callback run after both success and failure
                    // of the full fetch; the callback also requires a live SquareManager.
                    refreshUpdateTime();

                    if ( MonoSingleton<SquareManager>.hasInstance() && null != callback )
                    {
                        callback();
                    }
                } );
                return;
            }

            //  마을 퀘스트 갱신
            if ( forceRefresh || enableRefreshTime() )
            {
                // This decision uses the force flag or the quests' isExpired values, not
                // nextUpdateTime.
                MonoSingleton<SessionManager>.instance.resetTownQuest( account.id, account.activeAvatar.id, ( requestResultCode, value, retryCallback ) =>
                {
                    if ( !SessionManager.isOK( requestResultCode ) )
                    {
                        MonoSingleton<SessionManager>.instance.requestErrorAction( requestResultCode, retryCallback, null );
                    }
                    else
                    {
                        // Unlike the full fetch, the callback runs only on success here, while
                        // refreshUpdateTime below runs either way.
                        refreshTownQuests( value );
                        checkLocalAddableQuest( true );

                        if ( MonoSingleton<SquareManager>.hasInstance() && null != callback )
                        {
                            callback();
                        }
                    }

                    refreshUpdateTime();
                } );
                return;
            }

            // No request is needed, but the job quest is rebuilt so level or gold changes since
            // the last call show up in its entry.
            checkLocalAddableQuest( true );

            // The callback is skipped when SquareManager has no instance.
            if ( !MonoSingleton<SquareManager>.hasInstance() )
                return;

            if ( null != callback )
            {
                callback();
            }
        }

        public void reqEventQuest( bool force = false, System.Action callback = null )
        {
            if ( !force )
            {
                // Within thirty minutes of the last successful fetch the cached data is reused and
                // the callback fires at once.
                if ( TimeManager.serverTime < eventQuestNextUpdateTime )
                {
                    if ( null != callback )
                    {
                        callback();
                    }
                    return;
                }
            }

            var account = Singleton<Account>.instance;

            MonoSingleton<SessionManager>.instance.getEventQuest( account.id, ( requestResultCode, value, retryCallback ) =>
            {
                if ( !SessionManager.isOK( requestResultCode ) )
                {
                    // On failure neither the cached data nor the callback is touched.
                    MonoSingleton<SessionManager>.instance.requestErrorAction( requestResultCode, retryCallback, null );
                    return;
                }

                _eventQuestList = value;
                eventQuestCount = 0;
                // The thirty minute window starts from the time this response arrives.
                eventQuestNextUpdateTime = TimeManager.serverTime.AddMinutes( 30 );

                int cnt = 0;
                // Counts only active common entries; e.g. three entries with two active give
                // eventQuestCount 2.
                for ( cnt = 0; cnt < _eventQuestList.common_list.Count; ++cnt )
                {
                    if ( !_eventQuestList.common_list[cnt].isActive ) continue;
                    ++eventQuestCount;
                }

                isRewardEvent = false;
                // isRewardEvent ends true if any personal entry has a reward; later entries never
                // reset it to false.
                for ( cnt = 0; cnt < _eventQuestList.personal_list.Count; ++cnt )
                {
                    if ( !_eventQuestList.personal_list[cnt].isReward ) continue;

                    isRewardEvent = true;
                }

                if ( null != callback )
                {
                    callback();
                }
            } );
        }

        /// <summary>
        /// 퀘스트를 등록합니다.
        /// </summary>
        public void setList( List<QuestData> quest_list )
        {
            // The list is cleared before the null check, so a null argument empties it; the new
            // quest lists are not cleared here.
            _questList.Clear();
            if ( null == quest_list )
                return;

            for ( int i = 0; i < quest_list.Count; ++i )
            {
                QuestData data = quest_list[i];
                if ( null == data )
                    continue;

                QuestInfo qInfo = data.getInfo();
                // Entries whose converted info is null or has code 0 are dropped; for duplicate
                // codes the later one replaces the earlier.
                if ( null == qInfo || qInfo.questCode == (DataCode.Value)0 )
                    continue;

                addOrUpdateQuest( qInfo );
            }
        }

        public void refreshCharacterReachLevel()
        {
            if ( null == _questList ) return;

            // Every entry with a level target is updated, accepted or not, and clamped to its
            // target.
            for ( int i = 0; i < _questList.Count; ++i )
            {
                if ( _questList[i].targetType == (int)QuestTargetType.CharacterReachLevel )
                {
                    var qInfo = _questList[i];
                    qInfo.currentCount = (uint)Singleton<Account>.instance.activeAvatar.currentLevel;
                    if ( qInfo.currentCount > qInfo.target_value ) qInfo.currentCount = qInfo.target_value;
                }
            }
        }

        public void refreshTownQuests( QuestDataList qDataList )
        {
            // A null response or list leaves the current quests untouched.
            if ( null == qDataList || null == qDataList.quest_list )
                return;

            List<Rs2.Protocol.QuestData> rtQuestDataList = qDataList.quest_list;

            // 진행중이거나 보상 대기중이 아닌 마을 퀘스트 삭제
            for ( int i = _questList.Count-1 ; i >= 0 ; --i )
            {
                // Walking backwards keeps indexes valid across RemoveAt; town quests that are
                // accepted or await a reward survive the reset, and other quest types are never
                // removed here.
                QuestInfo qInfo = _questList[i];

                if ( qInfo.questType != (byte)QuestType.TownQuest )
                    continue;

                if ( qInfo.questState == QuestState.Accepted )
                    continue;

                if ( qInfo.questState == QuestState.HasReward )
                    continue;

                _questList.RemoveAt( i );
            }

            // 서버에서 전송된 퀘스트 등록
            for ( int i = 0; i < rtQuestDataList.Count; ++i )
            {
                QuestData qData = rtQuestDataList[i];
                if ( null == qData )
                    continue;

                QuestInfo qInfo = qData.getInfo();
                if ( null == qInfo )
                    continue;

                if ( qInfo.questCode == (DataCode.Value)0 )
                    continue;

                // Surviving town quests with the same code are replaced by the server's copy.
                addOrUpdateQuest( qInfo );
            }
        }

        /// <summary>
        /// 진행즁인 퀘스트의 리스트를 반환합니다.
        /// </summary>
        public List<QuestInfo> getProcessingList()
        {
            // Returns a new list holding the same QuestInfo objects, so changes made to an entry
            // show in the manager too.
            List<QuestInfo> rtList = new List<QuestInfo>();
            for ( int i = 0; i < _questList.Count; ++i )
            {
                QuestInfo qInfo = _questList[i];
                if ( qInfo.questState != QuestState.Accepted )
                    continue;

                rtList.Add( qInfo );
            }

            return rtList;
        }

        /// <summary>
        /// 타입별로 정리된 리스트를 반환합니다.
        /// </summary>
        public List<QuestInfo> getListByType( QuestType type )
        {
            int avatarLevel = Singleton<Account>.instance.activeAvatar.currentLevel;
            List<QuestInfo> rtList = new List<QuestInfo>();
            for ( int i = 0; i < _questList.Count; ++i )
            {
                QuestInfo qInfo = _questList[i];

                if ( qInfo.questType != (byte)type )
                    continue;

                // Event quests whose end time has passed are left out here although they remain in
                // _questList.
                if ( ( qInfo.questType == (byte)QuestType.EventQuest )
                    && ( qInfo.endTime.ToUniversalTime() <= TimeManager.serverTimeUTC )
                )
                    continue;

                // Cleared quests are hidden only when the challenge type is requested.
                if ( type == QuestType.ChallengeQuest && qInfo.isCleared )
                    continue;

                // Quests whose target type GameManager reports as limited content are hidden.
                if ( MonoSingleton<GameManager>.instance.isLimitedContents( (QuestTargetType)qInfo.targetType ) )
                    continue;

                rtList.Add( qInfo );
            }

            string logMessage = string.Format( "<color=white>QuestManager : getListByType( {0} ) - - - - - - - - - - - - - - - [ avatarLevel : {1} ]</color>\n", type, avatarLevel );
            for ( int i = 0; i < _questList.Count; ++i )
            {
                QuestInfo qInfo = _questList[i];
                logMessage = string.Format( "{0}[ index : {1:D2} / questCode : {2} / currCount : {3} / questType : {4} / questLevel : {5} / {6} / {7} ]\n",
                    logMessage, i, qInfo.questCode, qInfo.currentCount, (QuestType)qInfo.questType, qInfo.entry.quest_level, qInfo.endTime.ToString( "yyyy-MM-dd HH:mm:ss,fff" ),
                    ( qInfo.questType != (byte)type || avatarLevel < qInfo.entry.quest_level ) ? "(( SKIP ))" : "(( ADD ))" );
            }
            logMessage = string.Format( "{0}", logMessage );


            return rtList;
        }

        /// <summary>
        /// 퀘스트 코드값으로 퀘스트 정보를 반환합니다.
        /// 리스트에 없으면 null을 반환합니다.
        /// </summary>
        public QuestInfo getQuestInfo( DataCode.Value questCode )
        {
            for ( int i = 0; i < _questList.Count; ++i )
            {
                if ( _questList[i].questCode != questCode )
                    continue;

                return _questList[i];
            }

            return null;
        }


        /// <summary>
        /// 진행중인 targetType에 해당하는 퀘스트의 수행 횟수를 추가합니다.
        /// 목표치를 넘었다면 완료로 처리됩니다.
        /// </summary>
        public void addCount( QuestTargetType targetType, uint count = 1 )
        {
            for ( int i = 0; i < _questList.Count; ++i )
            {
                QuestInfo qInfo = _questList[i];
                // Only accepted quests advance; completion is reached by clamping currentCount at
                // target_value, and no other flag is set here.
                if ( !qInfo.isAccepted )
                    continue;

                if ( qInfo.isThisTargetType( targetType ) )
                {
                    qInfo.currentCount += count;
                    // e.g. target 10 with count 9 plus 3 gives 10.
                    if ( qInfo.target_value <= qInfo.currentCount )
                    {
                        qInfo.currentCount = qInfo.target_value;
                    }
                }
            }
        }

        /// <summary>
        /// 해당 퀘스트 타입의 카운트를 갱신합니다.
        /// 목표치를 넘었다면 완료로 처리됩니다.
        /// </summary>
        public void updateCount( QuestTargetType targetType, uint count )
        {
            for ( int i = 0; i < _questList.Count; ++i )
            {
                QuestInfo qInfo = _questList[i];
                if ( !qInfo.isAccepted )
                    continue;

                if ( qInfo.isThisTargetType( targetType ) )
                {
                    // Overwrites rather than adds, so a lower count than before lowers the
                    // progress.
                    qInfo.currentCount = count;
                    if ( qInfo.target_value <= qInfo.currentCount ) qInfo.currentCount = qInfo.target_value;
                }
            }
        }

        /// <summary>
        /// 해당 퀘스트의 정보를 갱신합니다.
        /// </summary>
        public void updatedQuestInfo( QuestUpdateInfo uInfo )
        {
            Account account = Singleton<Account>.instance;
            Avatar avatar = account.activeAvatar;

            for ( int i = 0; i < _questList.Count; ++i )
            {
                QuestInfo qInfo = _questList[i];
                if ( !qInfo.isThisTargetType( uInfo.type ) )
                    continue;

                // Quests that are not accepted, already cleared or already rewardable are skipped,
                // so the alert below fires only on the update that makes a quest rewardable.
                if ( !qInfo.isAccepted || qInfo.isCleared || qInfo.isRewardable )
                    continue;

                switch ( (QuestTargetType)qInfo.targetType )
                {
                    // For level and tower floor targets the count comes from current account state
                    // and uInfo.count is ignored.
                    case QuestTargetType.CharacterReachLevel:
                        {
                            qInfo.currentCount = (uint)avatar.currentLevel;
                        }
                        break;
                    case QuestTargetType.GoTowerFloor:
                        {
                            qInfo.currentCount = (uint)account.clearedTowersManager.getMaxClearedFloor();
                        }
                        break;
                    default:
                        {
                            // Other targets either add the reported amount or keep the larger of
                            // stored and reported values, e.g. stored 4 and reported 3 keeps 4.
                            if ( uInfo.isAddType )
                            {
                                qInfo.currentCount += uInfo.count;
                            }
                            else
                            {
                                qInfo.currentCount = (uint)UnityEngine.Mathf.Max( (int)qInfo.currentCount, (int)uInfo.count );
                            }
                        }
                        break;
                }

                if ( qInfo.target_value <= qInfo.currentCount )
                {
                    qInfo.currentCount = qInfo.target_value;
                }

                // Shows the localized completion message for the quest that has just become
                // rewardable.
                if ( qInfo.isRewardable )
                {
                    AlertMessage.showQuestComplete( L10n.getDataCodeName( qInfo.questCode ) );
                }
            }
        }


        public void acceptedQuest( DataCode.Value questCode )
        {
            Account account = Singleton<Account>.instance;
            Avatar avatar = account.activeAvatar;

            // The loop does not stop at the first match, so every entry with this code is updated.
            for ( int i = 0; i < _questList.Count; ++i )
            {
                QuestInfo qInfo = _questList[i];

                if ( qInfo.questCode != questCode )
                    continue;

                // Starting progress depends on the quest: event quests start at 1, level, tower
                // floor and gold targets take the current account value, and any other target
                // starts at 0.
                if ( qInfo.questType == (byte)QuestType.EventQuest )
                {
                    qInfo.currentCount = 1;
                }
                else if ( (QuestTargetType)qInfo.targetType == QuestTargetType.CharacterReachLevel )
                {
                    qInfo.currentCount = (uint)avatar.currentLevel;
                }
                else if ( (QuestTargetType)qInfo.targetType == QuestTargetType.GoTowerFloor )
                {
                    qInfo.currentCount = (uint)account.clearedTowersManager.getMaxClearedFloor();
                }
                else if ( (QuestTargetType)qInfo.targetType == QuestTargetType.OwnGoldAmount
                    || (QuestTargetType)qInfo.targetType == QuestTargetType.JobChange_OwnGoldAmount )
                {
                    qInfo.currentCount = account.gold;
                }
                else
                {
                    qInfo.currentCount = 0;
                }

                // Job quests also move the avatar's lock state to the accept stage of their tier,
                // which getJobQuestInfo later reads as accepted.
                qInfo.isAccepted = true;

                switch ( (QuestType)qInfo.questType )
                {
                    case QuestType.JobQuest1:
                        {
                            Singleton<Account>.instance.activeAvatar.setJobLockState( JobUnlockState.AcceptFirst );
                            break;
                        }
                    case QuestType.JobQuest2:
                        {
                            Singleton<Account>.instance.activeAvatar.setJobLockState( JobUnlockState.AcceptSecond );
                            break;
                        }
                    case QuestType.JobQuest3:
                        {
                            Singleton<Account>.instance.activeAvatar.setJobLockState( JobUnlockState.AcceptThird );
                            break;
                        }
                }
            }
        }

        public void retiredQuest( DataCode.Value questCode )
        {
            for ( int i = 0; i < _questList.Count; ++i )
            {
                QuestInfo qInfo = _questList[i];
                if ( qInfo.questCode != questCode )
                    continue;

                // A retired town quest whose end time has passed gets a new end time at the next
                // hour; every other quest type gets DateTime.MinValue.
                if ( qInfo.questType == (byte)QuestType.TownQuest )
                {
                    if ( expiredTime( qInfo.endTime ) )
                    {
                        qInfo.endTime = nextTheHour();
                    }
                }
                else
                {
                    qInfo.endTime = System.DateTime.MinValue;
                }

                qInfo.currentCount = 0;
                qInfo.isAccepted = false;

                // Retiring a job quest rolls the lock state back to the stage before acceptance:
                // NotAccepted for tier 1, and the previous tier's clear stage for tiers 2 and 3.
                switch ( (QuestType)qInfo.questType )
                {
                    case QuestType.JobQuest1:
                        {
                            Singleton<Account>.instance.activeAvatar.setJobLockState( JobUnlockState.NotAccepted );
                            break;
                        }
                    case QuestType.JobQuest2:
                        {
                            Singleton<Account>.instance.activeAvatar.setJobLockState( JobUnlockState.ClearFirst );
                            break;
                        }
                    case QuestType.JobQuest3:
                        {
                            Singleton<Account>.instance.activeAvatar.setJobLockState( JobUnlockState.ClearSecond );
                            break;
                        }
                }
                return;
            }
        }

        public void rewardedQuest( QuestClearResult result )
        {
            // The quest is used without a null check, so the rewarded code must be in the list.
            QuestInfo qInfo = getQuestInfo( result.questDataCode );

            // A challenge quest with a next quest code takes a separate path.
            if ( qInfo.questType == (byte)QuestType.ChallengeQuest && result.nextQuestDataCode != (DataCode.Value)0 )
            {
                //  같은 도전 퀘스트가 이어지면 다시 진행
                if ( qInfo.questCode == result.nextQuestDataCode )
                {
                    // When the next code is the same quest, the entry is reset in place instead of
                    // being removed and added again.
                    qInfo.currentCount = 0;
                    qInfo.isAccepted = true;
                    qInfo.isCleared = false;
                    return;
                }

                // The private overload marks the old quest cleared, removing it only if it is a
                // job quest, then addQuest builds the next one from its template and current
                // progress.
                rewardedQuest( result.questDataCode );
                addQuest( result.nextQuestDataCode );

                //  보상 후, 후속 퀘스트가 있을 경우, 서버에 요청
                if ( qInfo.targetType == (int)QuestTargetType.GoTowerFloor )
                {
                    // Tower floor follow-ups are also requested from the server; the answer
                    // replaces the entry that addQuest just added.
                    reqUpdateQuestInfo( result.nextQuestDataCode );
                }
                return;
            }

            // Other quests, and challenge quests without a next code, are rewarded and then passed
            // to addQuest, which returns at once for a zero code.
            rewardedQuest( result.questDataCode );

            addQuest( result.nextQuestDataCode );
        }

        public void towerComplete( DataCode.Value towerCode )
        {
            // Each tower clear adds one to TowerClearCount progress.
            updatedQuestInfo( new QuestUpdateInfo( QuestTargetType.TowerClearCount, true, 1 ) );

            TowerTemplate towerTemplate = BaseDataTable<TowerTable, TowerTemplate, DataCode.Value>.instance.getTemplate( towerCode );
            if ( null != towerTemplate )
            {
                // GoTowerFloor progress goes through updatedQuestInfo, which takes the highest
                // cleared floor from clearedTowersManager for that target type rather than this
                // floor value.
                updatedQuestInfo( new QuestUpdateInfo( QuestTargetType.GoTowerFloor, false, (uint)towerTemplate.floor ) );
            }
        }

        public void setIdentifiedNewTowns()
        {
            // Clearing a new list makes the matching hasNew property false until another new quest
            // arrives.
            newTownQuests.Clear();
        }

        public void setIdentitiedNewChallenges()
        {
            newChallengeQuests.Clear();
        }

        public void setIdentitiedNewEvents()
        {
            newEventQuests.Clear();
        }

        public void updateQuest( QuestData data )
        {
            if ( data == null ) return;

            // Single-entry counterpart of setList: the same filtering, without clearing the list.
            QuestInfo info = data.getInfo();
            if ( info == null || info.questCode == (DataCode.Value)0 )
            {
                return;
            }
            addOrUpdateQuest( info );
        }

        public bool hasClearQuest( QuestType type )
        {
            for ( int i = 0; i < _questList.Count; ++i )
            {
                if ( _questList[i].questType != (byte)type ) continue;

                // Returns true as soon as any quest of the type reports isRewardable.
                if ( _questList[i].isRewardable ) return true;
            }
            return false;
        }

        /// <summary>
        /// add가 true이면 활성화 가능한 전직 퀘스트 하나를 추가하고,
        /// false이면 전직 퀘스트를 삭제합니다.
        /// </summary>
        public void checkLocalAddableQuest( bool add = true )
        {
            if ( !add )
            {
                // Removes the first entry of each job tier.
                removeQuest( QuestType.JobQuest1 );
                removeQuest( QuestType.JobQuest2 );
                removeQuest( QuestType.JobQuest3 );
                return;
            }

            // At most one job quest is added per call, the lowest tier that enableJobQuest allows;
            // e.g. level 60 with ClearFirst skips tier 1 and adds tier 2. An existing entry with
            // the same code is replaced, which refreshes its gold progress.
            if ( enableJobQuest( QuestType.JobQuest1 ) )
            {
                addOrUpdateQuest( getJobQuestInfo( QuestType.JobQuest1 ) );
            }
            else if ( enableJobQuest( QuestType.JobQuest2 ) )
            {
                addOrUpdateQuest( getJobQuestInfo( QuestType.JobQuest2 ) );
            }
            else if ( enableJobQuest( QuestType.JobQuest3 ) )
            {
                addOrUpdateQuest( getJobQuestInfo( QuestType.JobQuest3 ) );
            }
        }
    }
}
