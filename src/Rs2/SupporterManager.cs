/*
 * Keeps the player's supporter parties in four families (normal, raid, total war and guild total
 * war), each held as a working dictionary keyed by PartyType plus a saved twin that mirrors the
 * last state synced with the server. Comparing the two with equars is how every isChanged check
 * tells whether there are unsaved edits. The constructor fills each dictionary over its PartyType
 * range and selects the first party of each family. Server party lists arrive through
 * getPartyAllCompleted and setParties, which rebuild working parties and refresh their saved
 * twins. Selecting another normal or raid party first asks ContentManager to save the old one,
 * while the total war and guild total war teams use their own SessionManager requests that retry
 * on timeout and sync the saved twins on success.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Rs2.Protocol;

namespace Rs2
{
    /// <summary>
    /// Reached elsewhere as SupporterManager.instance or
    /// Singleton&lt;SupporterManager&gt;.instance, so the constructor's setup runs once for the
    /// shared instance.
    /// </summary>
    public class SupporterManager : Singleton<SupporterManager> 
    {
        /// <summary>
        /// The four init calls must run before any other member is used, because every getter and
        /// setter indexes the dictionaries they fill and throws on a missing key.
        /// </summary>
        public SupporterManager()
        {
            initNormalParties();
            initRaidParties();
            initTotalWarParties();
            initGuildTotalWarParties();
        }

        #region SupporterParty NormalParty 관련
        /// <summary>
        /// Changed only through selectNormalParty. It decides which party mainSupporter,
        /// subSupporter, getCurrentNormalParty and updateNormalParty act on.
        /// </summary>
        public PartyType selectedNormalPartyType 
        {
            get;
            private set;
        }

        public Dictionary<PartyType, NormalParty> normalParties
        {
            get
            {
                return _normalParties;
            }
        }

        /// <summary>
        /// The main supporter is slot 0 of the selected normal party. subSupporter below reads slot
        /// 1 of the same party.
        /// </summary>
        public Supporter mainSupporter
        {
            get
            {
                return getNormalParty(selectedNormalPartyType).getMember(0);
            }
        }

        public Supporter subSupporter
        {
            get
            {
                return getNormalParty(selectedNormalPartyType).getMember(1);
            }
        }

        /// <summary>
        /// The working copies are edited by the UI and by server loads. _savedNormalParties holds
        /// the last synced state and is only overwritten through updateNormalParties.
        /// </summary>
        private Dictionary<PartyType, NormalParty> _normalParties = new Dictionary<PartyType, NormalParty>();
        private Dictionary<PartyType, NormalParty> _savedNormalParties = new Dictionary<PartyType, NormalParty>();

        /// <summary>
        /// The reply is handled by getPartyAllCompleted, which loads the normal, raid and guild
        /// total war parties through setParties.
        /// </summary>
        public void reqGetPartyAll()
        {
            SessionManager.instance.getPartyAll(Account.instance.id, false, getPartyAllCompleted);
        }

        /// <summary>
        /// Before switching, it checks the party that is still selected. If that party has unsaved
        /// edits, its save is requested with resetParty and from passed along. The selection then
        /// changes at once, without waiting for the reply. Example: with NormalParty1 edited,
        /// selecting NormalParty2 sends NormalParty1's save and leaves NormalParty2 selected.
        /// </summary>
        public void selectNormalParty(PartyType partyType, Action resetParty, string from)
        {
            if (isNormalPartyChanged(selectedNormalPartyType))
            {

                ContentManager.instance.reqSetParty(selectedNormalPartyType, resetParty, from);
            }
            selectedNormalPartyType = partyType;
        }

        /// <summary>
        /// Only the working copy is edited, so isNormalPartyChanged reports true until the saved
        /// twin is synced by updateNormalParties or setNormalParty.
        /// </summary>
        public void updateNormalParty(int slot, DataCode.Value supporterId)
        {
            _normalParties[selectedNormalPartyType].setMember(slot, supporterId);
        }

        /// <summary>
        /// The party is cleared first so that slots missing from the server list end up empty
        /// instead of keeping old members.
        /// </summary>
        public void setNormalParty(PartyInfo partyInfo)
        {
            _normalParties[partyInfo.partyType].clearParty();
            var memberInfo = partyInfo.supporters;

            for(int i = 0, count = memberInfo.Count;  i < count; ++i)
            {
                // Server slot numbers are 1-based and party slots 0-based. Server slot 3 goes into
                // index 2.
                _normalParties[partyInfo.partyType].setMember(memberInfo[i].slot - 1, memberInfo[i].npcDataCode);
            }

            // Syncing the saved twin afterwards makes a freshly loaded party count as unchanged.
            updateNormalParties(partyInfo.partyType);
        }

        public NormalParty getCurrentNormalParty()
        {
            return _normalParties[selectedNormalPartyType];
        }

        public NormalParty getNormalParty(PartyType partyType)
        {
            return _normalParties[partyType];
        }

        /// <summary>
        /// Searches every normal party, not only the selected one, so a supporter in any normal
        /// party counts.
        /// </summary>
        public bool isNormalPartyMember(DataCode.Value value)
        {
            foreach (PartyType type in _normalParties.Keys)
            {
                if(isNormalPartyGroupMember(type, value))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A type outside the normal range returns false, which keeps the dictionary lookup from
        /// throwing.
        /// </summary>
        public bool isNormalPartyChanged(PartyType partyType)
        {
            if(!PartyDef.isNormalParty(partyType))
            {
                return false;
            }
            else if(!_normalParties[partyType].equars(_savedNormalParties[partyType]))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True as soon as any normal party differs from its saved twin.
        /// </summary>
        public bool isNormalPartyChanged()
        {
            foreach (var pair in _normalParties)
            {
                if (!pair.Value.equars(_savedNormalParties[pair.Key]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies one party's working state into its saved twin. When logData is set, it first
        /// compares every normal party with its saved twin slot by slot, by NPC group code. Each
        /// party with differences is logged and reported through sendError with an empty callback.
        /// The comparison has to come before the copy, because afterwards the synced party would
        /// show no differences.
        /// </summary>
        public void updateNormalParties(PartyType partyType, bool logData = false, string from = "")
        {
            if( logData)
            {
                string log = string.Empty;

                foreach (var pair in _normalParties)
                {
                    log = string.Empty;

                    bool chanaged = false;

                    PartyType type = pair.Key;
                    NormalParty npcGroups = pair.Value;

                    // Labels use the raw enum value. For party type 2 with slot 1 changing from
                    // group 100 to 200, the line reads "[2] 1 : 100->200, ".
                    log = string.Format("[{0}]", ((int)type).ToString());

                    var supporters_saved = _savedNormalParties[type];
                    for (int i =0; i < npcGroups.getMemberCodes().Length; ++i)
                    {
                        var code = npcGroups.getMemberCode(i);
                        int befroe = NpcCode.getNpcGroupCode(supporters_saved.getMemberCode(i));
                        int after = NpcCode.getNpcGroupCode(code);

                        if(befroe != after)
                        {
                            chanaged = true;
                            log = string.Format("{0} {1} : {2}->{3}, ", log, (i+1).ToString(), befroe, after);
                        }
                    }

                    if(chanaged)
                    {
                        Debug.logger.Log(string.Concat("<color=#00ffff>", Account.instance.id, " ", from,  " ", log, "</color>"));

                        SessionManager.instance.sendError(Account.instance.id, from, "일반 파티", (requestResultCode, value, retryCallback)=> { });
                    }
                }
            }

            
            // Runs whether or not logData is set, and only for the given party. Other changed
            // parties stay unsynced.
            _savedNormalParties[partyType].copyFrom(_normalParties[partyType]);
        }

        void initNormalParties()
        {
            // The range is NormalParty1 up to but excluding NormalBoundary, so the normal party
            // values must be contiguous in PartyType.
            for (PartyType index = PartyType.NormalParty1; (int)index < (int)PartyType.NormalBoundary; ++index)
            {
                _normalParties.Add(index, new NormalParty());
                _savedNormalParties.Add(index, new NormalParty());
            }

            // Both dictionaries are already filled at this point, so the isNormalPartyChanged
            // lookup inside selectNormalParty finds its keys.
            selectNormalParty(PartyType.NormalParty1, null, "init");
        }

        bool isNormalPartyGroupMember(PartyType group, DataCode.Value value)
        {
            return _normalParties[group].isMember(value);
        }
        #endregion SupporterParty NormalParty 관련


        #region SupporterParty RaidParty 관련


        /// <summary>
        /// Changed only through selectRaidParty. It decides the party used by updateRaidParty and
        /// getCurrentRaidParty.
        /// </summary>
        public PartyType selectedRaidPartyType
        {
            get;
            private set;
        }

        public Dictionary<PartyType, RaidParty> raidParties
        {
            get
            {
                return _raidParties;
            }
        }

        /// <summary>
        /// Working and saved raid copies, kept in step the same way as the normal party
        /// dictionaries.
        /// </summary>
        private Dictionary<PartyType, RaidParty> _raidParties = new Dictionary<PartyType, RaidParty>();
        private Dictionary<PartyType, RaidParty> _savedRaidParties = new Dictionary<PartyType, RaidParty>();

        /// <summary>
        /// Same save-then-switch order as selectNormalParty. A changed previous raid party is sent
        /// to ContentManager before the selection moves.
        /// </summary>
        public void selectRaidParty(PartyType partyType, Action resetParty, string from)
        {
            if (isRaidPartyChanged(selectedRaidPartyType))
            {
                ContentManager.instance.reqSetParty(selectedRaidPartyType, resetParty, from);
            }

            selectedRaidPartyType = partyType;
        }

        public void updateRaidParty(int slot, DataCode.Value supporterId)
        {
            _raidParties[selectedRaidPartyType].setMember(slot, supporterId);
        }

        /// <summary>
        /// Same rebuild as setNormalParty: clear, map 1-based server slots to 0-based, then sync
        /// only this party's saved twin.
        /// </summary>
        public void setRaidParty(PartyInfo partyInfo)
        {
            _raidParties[partyInfo.partyType].clearParty();
            var memberInfo = partyInfo.supporters;

            for (int i = 0, count = memberInfo.Count; i < count; ++i)
            {
                _raidParties[partyInfo.partyType].setMember(memberInfo[i].slot - 1, memberInfo[i].npcDataCode);
            }

            updateRaidParties(partyInfo.partyType);
        }

        public bool isRaidPartyMember(DataCode.Value value)
        {
            foreach (PartyType type in _raidParties.Keys)
            {
                if (isRaidPartyGroupMember(type, value))
                {
                    return true;
                }
            }

            return false;
        }

        public RaidParty getCurrentRaidParty()
        {
            return _raidParties[selectedRaidPartyType];
        }

        public RaidParty getRaidParty(PartyType partyType)
        {
            return _raidParties[partyType];
        }

        /// <summary>
        /// Uses ContainsKey instead of a PartyDef range check. An unknown type returns false
        /// instead of throwing.
        /// </summary>
        public bool isRaidPartyChanged(PartyType partyType)
        {
            if (!_raidParties.ContainsKey(partyType))
            {
                return false;
            }
            else if (!_raidParties[partyType].equars(_savedRaidParties[partyType]))
            {
                return true;
            }
            return false;
        }

        public bool isRaidPartyChanged()
        {
            foreach (var pair in _raidParties)
            {
                if (!pair.Value.equars(_savedRaidParties[pair.Key]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirrors updateNormalParties, including the rule that only the given party is copied to
        /// its saved twin.
        /// </summary>
        public void updateRaidParties(PartyType partyType, bool logData = false, string from = "")
        {
            if (logData)
            {
                string log = string.Empty;

                foreach (var pair in _raidParties)
                {
                    log = string.Empty;

                    bool chanaged = false;

                    PartyType type = pair.Key;
                    RaidParty npcGroups = pair.Value;

                    // The label is the 1-based position inside the raid range, so RaidParty1 logs
                    // as "[1]" and the next raid type as "[2]".
                    log = string.Format("[{0}]", ((int)type - (int)PartyType.RaidParty1 + 1).ToString());

                    var supporters_saved = _savedRaidParties[type];
                    for (int i = 0; i < npcGroups.getMemberCodes().Length; ++i)
                    {
                        var code = npcGroups.getMemberCode(i);
                        int befroe = NpcCode.getNpcGroupCode(supporters_saved.getMemberCode(i));
                        int after = NpcCode.getNpcGroupCode(code);

                        if (befroe != after)
                        {
                            chanaged = true;
                            log = string.Format("{0} {1} : {2}->{3}, ", log, (i + 1).ToString(), befroe, after);
                        }
                    }

                    if (chanaged)
                    {
                        Debug.logger.Log(string.Concat("<color=#00ffff>", Account.instance.id, " ", from, " ", log, "</color>"));

                        SessionManager.instance.sendError(Account.instance.id, from, "레이드 파티", (requestResultCode, value, retryCallback) => { });
                    }
                }
            }

            _savedRaidParties[partyType].copyFrom(_raidParties[partyType]);
        }

        void initRaidParties()
        {
            // Raid types from RaidParty1 up to but excluding RaidBoundary get one working and one
            // saved RaidParty each.
            for (PartyType index = PartyType.RaidParty1; (int)index < (int)PartyType.RaidBoundary; ++index)
            {
                _raidParties.Add(index, new RaidParty());
                _savedRaidParties.Add(index, new RaidParty());
            }

            selectRaidParty(PartyType.RaidParty1, null, "init");
        }

        bool isRaidPartyGroupMember(PartyType group, DataCode.Value value)
        {
            return _raidParties[group].isMember(value);
        }
        #endregion SupporterParty RaidParty 관련


        #region SupporterParty TotalWarParty 관련
        /// <summary>
        /// Total war teams have no save-on-select. All teams are saved together by
        /// reqSaveTotalWarParty, so selecting only moves this pointer.
        /// </summary>
        public PartyType selectedTotalWarPartyType
        {
            get;
            private set;
        }

        /// <summary>
        /// Built from the working teams by setLocalTotalWarGroupToFight and cleared by
        /// releaseTotalWarGroup.
        /// </summary>
        public TotalWarUserInfo localTotalWarInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// Filled by reqGetEnemyTeamTotalwar with either a bot setup or another player's teams. Its
        /// asAccountId lets repeated requests for the same opponent skip the server.
        /// </summary>
        public TotalWarUserInfo targetTotalWarInfo
        {
            get;
            private set;
        }

        public List<TotalwarAccountInfo> totalWarTargetList
        {
            get
            {
                return _totalWarTargetList;
            }
        }

        /// <summary>
        /// Stays null until setTargetList is called. reqGetEnemyTeamTotalwar treats null as "use a
        /// bot".
        /// </summary>
        private List<TotalwarAccountInfo> _totalWarTargetList;
        private Dictionary<PartyType, RaidParty> _totalWarParties = new Dictionary<PartyType, RaidParty>();
        private Dictionary<PartyType, RaidParty> _savedTotalWarParties = new Dictionary<PartyType, RaidParty>();
        /// <summary>
        /// Set after the first successful load. From then on reqGetTotalWarParty answers from local
        /// state and only runs the callback.
        /// </summary>
        private bool isTotalWarPartyRequested;

        public void selectTotalWarParty(PartyType partyType)
        {
            selectedTotalWarPartyType = partyType;
        }

        /// <summary>
        /// Searches all total war teams.
        /// </summary>
        public bool isTotalWarPartyMember(DataCode.Value value)
        {
            foreach (PartyType type in _totalWarParties.Keys)
            {
                if (isTotalWarPartyGroupMember(type, value))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Skips the given team, so it tells whether the supporter already sits in a different
        /// team.
        /// </summary>
        public bool isAnotherTotalWarPartyMember(PartyType partyType, DataCode.Value value)
        {
            foreach (KeyValuePair<PartyType, RaidParty> parties in _totalWarParties)
            {
                if(parties.Key == partyType)
                {
                    continue;
                }

                if (isTotalWarPartyGroupMember(parties.Key, value))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when any team differs from its saved twin. Edits from updateTotalWarParty,
        /// removeTotalWarPartyMember and swapTotalWarParty all show up here until a save or load
        /// syncs.
        /// </summary>
        public bool isTotalWarPartyChanged()
        {
            foreach (var pair in _totalWarParties)
            {
                if (!pair.Value.equars(_savedTotalWarParties[pair.Key]))
                {
                    return true;
                }
            }
            return false;
        }

        public RaidParty getCurrentTotalWarParty()
        {
            return _totalWarParties[selectedTotalWarPartyType];
        }

        public RaidParty getTotalWarParty(PartyType groupIndex)
        {
            return _totalWarParties[groupIndex];
        }


        /// <summary>
        /// Removes the supporter from every team it appears in.
        /// </summary>
        public void removeTotalWarPartyMember(DataCode.Value supporterCode)
        {
            foreach (var pair in _totalWarParties)
            {
                pair.Value.removeMember(supporterCode);
            }
        }

        /// <summary>
        /// TotalWarBoundary is returned as the "not in any team" value, since it lies outside the
        /// team range.
        /// </summary>
        public PartyType getTotalWarPartyType(DataCode.Value supporterCode)
        {
            foreach (var pair in _totalWarParties)
            {
                if (pair.Value.isMember(supporterCode))
                {
                    return pair.Key;
                }
            }

            return PartyType.TotalWarBoundary;
        }

        /// <summary>
        /// Swaps the party objects between the two keys rather than moving members one by one. The
        /// saved dictionary keeps its old mapping, so the swap is judged against the saved teams.
        /// </summary>
        public void swapTotalWarParty(PartyType party1, PartyType party2)
        {
            var raidParty = _totalWarParties[party1];
            _totalWarParties[party1] = _totalWarParties[party2];
            _totalWarParties[party2] = raidParty;
        }

        /// <summary>
        /// Full means every slot of every team holds a member. The slot count per team comes from
        /// the length of the getMembers array.
        /// </summary>
        public bool isTotalWarPartyFull()
        {
            foreach (var pair in _totalWarParties)
            {
                var supporter = pair.Value.getMembers();

                int count = supporter.Length;

                for (int i = 0; i < count; ++i)
                {
                    if (supporter[i] == null)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the first team with an empty slot. When every team is full it also returns
        /// TotalWarParty1, the same result as when TotalWarParty1 itself has a gap.
        /// </summary>
        public PartyType getTotalWarPartyIsNotFull()
        {
            foreach (var pair in _totalWarParties)
            {
                var supporter = pair.Value.getMembers();

                int count = supporter.Length;

                for (int i = 0; i < count; ++i)
                {
                    if (supporter[i] == null)
                    {
                        return pair.Key;
                    }
                }
            }

            return PartyType.TotalWarParty1;
        }

        /// <summary>
        /// Nothing is sent, and the callback is not run, unless every team is full.
        /// getTotalWarTeamInfo reads fields off every slot, so this check keeps it from meeting
        /// empty slots.
        /// </summary>
        public void reqSaveTotalWarParty(Action callback = null)
        {
            if (!isTotalWarPartyFull())
            {
                return;
            }
            
            SessionManager.instance.saveTeamTotalwar(Account.instance.id, getTotalWarTeamInfo(PartyType.TotalWarParty1), getTotalWarTeamInfo(PartyType.TotalWarParty2),
                getTotalWarTeamInfo(PartyType.TotalWarParty3), (requestResultCode, value, retryCallback) =>
                {
                    // On timeout the whole request is issued again with the same callback, and the
                    // team info is rebuilt from the current working teams.
                    if (SessionManager.instance.isTimedOut(requestResultCode.state))
                    {
                        reqSaveTotalWarParty(callback);

                        return;
                    }

                    if (SessionManager.isOK(requestResultCode))
                    {
                        // The saved twins are synced before the callback, so the callback already
                        // sees isTotalWarPartyChanged as false.
                        updateTotalWarParties();

                        if (callback != null)
                        {
                            callback();
                        }
                    }
                    else
                    {
                        SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                    }
                });
        }

        /// <summary>
        /// Builds one entry per slot in slot order from the live Supporter objects. Every slot of
        /// the team must be filled, otherwise reading supporterId throws.
        /// </summary>
        public TotalwarTeamInfo getTotalWarTeamInfo(PartyType partyType)
        {
            var total = new TotalwarTeamInfo();

            total.teamInfo = new List<TotalwarSupporterInfo>();

            var supporter = _totalWarParties[partyType].getMembers();

            int count = supporter.Length;

            for (int i = 0; i < count; ++i)
            {
                var teamInfo = new TotalwarSupporterInfo();

                teamInfo.supporterId = supporter[i].supporterId;
                teamInfo.grade = supporter[i].groupIndex;
                teamInfo.lv = supporter[i].currentLevel;
                // The activeSkill level is cast to short to fit the protocol field.
                teamInfo.skillLevel = (short)supporter[i].activeSkill.level;

                total.teamInfo.Add(teamInfo);
            }

            return total;
        }

        /// <summary>
        /// After one successful load, the callback runs immediately with no server call.
        /// </summary>
        public void reqGetTotalWarParty(Action callback)
        {
            if (isTotalWarPartyRequested)
            {
                if(callback != null)
                {
                    callback();
                }

                return;
            }

            SessionManager.instance.getTeamTotalwar(Account.instance.id, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.instance.isTimedOut(requestResultCode.state))
                {
                    reqGetTotalWarParty(callback);

                    return;
                }

                if (SessionManager.isOK(requestResultCode))
                {
                    if (value != null)
                    {
                        
                        // Teams are loaded only when the result code is SUCCESS. Any other result
                        // leaves the current teams in place but still runs the callback.
                        if (value.result == (int)TotalWarDef.TeamInfoGetResult.SUCCESS)
                        {
                            setTotalWarParty(value.info);
                        }

                        // The callback runs only when a reply body arrived. A null value still
                        // marks the load as done, but the callback is not run.
                        if (callback != null)
                        {
                            callback();
                        }
                    }
                    
                    isTotalWarPartyRequested = true;
                    // setTotalWarParty already syncs the saved twins when it loads teams. This
                    // call covers the paths where no teams were loaded.
                    updateTotalWarParties();
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        /// <summary>
        /// index is both the position in the target list and the difficulty byte handed to the bot
        /// or opponent setup.
        /// </summary>
        public void reqGetEnemyTeamTotalwar(int index, System.Action callback)
        {
            ulong targetId = 0;

            TotalwarAccountInfo accountInfo = null;

            // A missing list or an empty entry skips the server and builds a bot group. Example:
            // index 2 with a null entry leads to setBotInfo(2) followed by the callback.
            if(_totalWarTargetList == null || _totalWarTargetList[index] == null)
            {
                setTotalWarBotGroup((byte)index);

                if(callback != null)
                {
                    callback();
                }

                return;
            }

            accountInfo = _totalWarTargetList[index];
            targetId = (ulong)accountInfo.accountId;

            // If the opponent already in targetTotalWarInfo is this account, its teams are reused
            // and the callback runs without a request.
            if(targetTotalWarInfo != null)
            {
                if(targetTotalWarInfo.asAccountId == targetId)
                {
                    if(callback != null)
                    {
                        callback();
                    }

                    return;
                }
            }

            SessionManager.instance.getEnemyTeamTotalwar(Account.instance.id, targetId, (requestResultCode, value, retryCallback) =>
            {
                if (SessionManager.instance.isTimedOut(requestResultCode.state))
                {
                    reqGetEnemyTeamTotalwar(index, callback);

                    return;
                }

                if (SessionManager.isOK(requestResultCode))
                {
                    // A successful reply with no body also falls back to a bot group at the same
                    // difficulty.
                    if (value == null)
                    {
                        setTotalWarBotGroup((byte)index);
                    }
                    else
                    {
                        setTotalWarOtherUserGroup((byte)index, accountInfo, value);
                    }

                    if (callback != null)
                    {
                        callback();
                    }
                }
                else
                {
                    SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
                }
            });
        }

        public void setTargetList(List<TotalwarAccountInfo> targetList)
        {
            _totalWarTargetList = targetList;
        }

        /// <summary>
        /// Reuses the existing object if there is one. It is filled from the working teams, not the
        /// saved ones, so unsaved edits take part in the fight.
        /// </summary>
        public void setLocalTotalWarGroupToFight()
        {
            if (localTotalWarInfo == null)
            {
                localTotalWarInfo = new TotalWarUserInfo();
            }

            localTotalWarInfo.setTotalWarLocalUserInfo(_totalWarParties);
        }

        /// <summary>
        /// Clears and drops both the local and target fight data. The next fight setup builds new
        /// objects, and the next enemy request cannot match the old asAccountId.
        /// </summary>
        public void releaseTotalWarGroup()
        {
            if (localTotalWarInfo != null)
            {
                localTotalWarInfo.clearTeams();
                localTotalWarInfo = null;
            }

            if (targetTotalWarInfo != null)
            {
                targetTotalWarInfo.clearTeams();
                targetTotalWarInfo = null;
            }
        }

        /// <summary>
        /// Takes an explicit team type instead of the selected one and edits only the working copy.
        /// </summary>
        public void updateTotalWarParty(PartyType partyType, int slot, DataCode.Value supporterId)
        {
            _totalWarParties[partyType].setMember(slot, supporterId);
        }

        /// <summary>
        /// Copies every team into its saved twin. A successful save or load calls it so that
        /// isTotalWarPartyChanged reads false afterwards.
        /// </summary>
        void updateTotalWarParties()
        {
            foreach (var pair in _totalWarParties)
            {
                _savedTotalWarParties[pair.Key].copyFrom(pair.Value);
            }
        }

        /// <summary>
        /// Keeps one target object and overwrites it on each fetch, so only the most recent
        /// opponent is held.
        /// </summary>
        void setTotalWarOtherUserGroup(byte difficulty, TotalwarAccountInfo accountInfo, TotalwarInfo totalWarInfo)
        {
            if (targetTotalWarInfo == null)
            {
                targetTotalWarInfo = new TotalWarUserInfo();
            }
            
            targetTotalWarInfo.setTotalWarOtherUserInfo(difficulty, accountInfo, totalWarInfo);
        }

        /// <summary>
        /// Shares the target object with the other-user path. A bot setup replaces whatever
        /// opponent was loaded before.
        /// </summary>
        void setTotalWarBotGroup(byte difficulty)
        {
            if (targetTotalWarInfo == null)
            {
                targetTotalWarInfo = new TotalWarUserInfo();
            }

            targetTotalWarInfo.setBotInfo(difficulty);
        }

        /// <summary>
        /// With no supporter list, nothing is loaded and the saved twins are not touched here.
        /// </summary>
        void setTotalWarParty(TotalwarInfo totalWarInfo)
        {
            if (totalWarInfo.supporters == null)
            {
                return;
            }
            setTotalWarSupporters(totalWarInfo.supporters);
        }

        void setTotalWarSupporters(List<TotalwarTeamInfo> supporters)
        {
            for (int i = 0, count = supporters.Count; i < count; ++i)
            {
                // List position i maps to TotalWarParty1 + i, so the third team in the reply fills
                // TotalWarParty3.
                PartyType index = (PartyType)(i + PartyType.TotalWarParty1);
                setTotalWarSupporter(index, supporters[i].teamInfo);
            }

            updateTotalWarParties();
        }

        /// <summary>
        /// Fills slots by list position without clearing first. Slots past teamInfo.Count keep
        /// their earlier members.
        /// </summary>
        void setTotalWarSupporter(PartyType index, List<TotalwarSupporterInfo> teamInfo)
        {
            for (int i = 0, count = teamInfo.Count; i < count; ++i)
            {
                _totalWarParties[index].setMember(i, searchSupporterCode(teamInfo[i]));
            }
        }

        /// <summary>
        /// The server stores the supporterId that getTotalWarTeamInfo sends. It is turned back into
        /// the account's own NPC code through findNpcCodeByGroupCode.
        /// </summary>
        DataCode.Value searchSupporterCode(TotalwarSupporterInfo totalWarSupporterInfo)
        {
            var foundSupporterCode = Account.instance.findNpcCodeByGroupCode(totalWarSupporterInfo.supporterId);

            return foundSupporterCode;
        }

        bool isTotalWarPartyGroupMember(PartyType partyType, DataCode.Value value)
        {
            return _totalWarParties[partyType].isMember(value);
        }

        void initTotalWarParties()
        {
            // Team types from TotalWarParty1 up to but excluding TotalWarBoundary get one working
            // and one saved RaidParty each.
            for (PartyType index = PartyType.TotalWarParty1; (int)index < (int)PartyType.TotalWarBoundary; ++index)
            {
                _totalWarParties.Add(index, new RaidParty());
                _savedTotalWarParties.Add(index, new RaidParty());
            }

            selectTotalWarParty(PartyType.TotalWarParty1);
        }
        #endregion SupporterGroup TotalWarParty 관련


        #region SupporterParty GuildTotalWarParty 관련
        /// <summary>
        /// Built from the working guild teams by setGuildTotalWarGroupToFight and cleared by
        /// releaseGuildTotalWarGroup.
        /// </summary>
        public GuildTotalWarUserInfo guildTotalWarUserInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// Like the total war selection, this only moves a pointer. Guild teams are saved together
        /// by reqSaveGuildTotalWarParty.
        /// </summary>
        public PartyType selectedGuildTotalWarPartyType
        {
            get;
            private set;
        }

        private Dictionary<PartyType, RaidParty> _guildTotalWarParties = new Dictionary<PartyType, RaidParty>();
        private Dictionary<PartyType, RaidParty> _savedGuildTotalWarParties = new Dictionary<PartyType, RaidParty>();

        public void selectGuildTotalWarParty(PartyType partyType)
        {
            selectedGuildTotalWarPartyType = partyType;
        }

        /// <summary>
        /// Searches every guild total war team.
        /// </summary>
        public bool isGuildTotarWarPartyMember(DataCode.Value value)
        {
            foreach (PartyType type in _guildTotalWarParties.Keys)
            {
                if (isGuildTotalWarPartyGroupMember(type, value))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Skips the given team, so it reports whether the supporter already sits in another guild
        /// team.
        /// </summary>
        public bool isAnotherGuildTotalWarPartyMember(PartyType partyType, DataCode.Value value)
        {
            foreach (var pair in _guildTotalWarParties)
            {
                if(pair.Key == partyType)
                {
                    continue;
                }

                if (isGuildTotalWarPartyGroupMember(pair.Key, value))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when any guild team differs from its saved twin.
        /// </summary>
        public bool isGuildTotalWarPartyChanged()
        {
            foreach (var pair in _guildTotalWarParties)
            {
                if (!pair.Value.equars(_savedGuildTotalWarParties[pair.Key]))
                {
                    return true;
                }
            }
            return false;

        }

        public RaidParty getCurrentGuildTotalWarParty()
        {
            return _guildTotalWarParties[selectedGuildTotalWarPartyType];
        }

        public RaidParty getGuildTotalWarParty(PartyType partyType)
        {
            return _guildTotalWarParties[partyType];
        }

        /// <summary>
        /// Removes the supporter from every guild team.
        /// </summary>
        public void removeGuildTotalWarPartyMember(DataCode.Value supporterCode)
        {
            foreach (var pair in _guildTotalWarParties)
            {
                pair.Value.removeMember(supporterCode);
            }
        }

        /// <summary>
        /// GuildTotalWarBoundary stands for "not in any guild team", since it lies outside the team
        /// range.
        /// </summary>
        public PartyType getGuildTotalWarPartyType(DataCode.Value supporterCode)
        {
            foreach (var pair in _guildTotalWarParties)
            {
                if (pair.Value.isMember(supporterCode))
                {
                    return pair.Key;
                }
            }

            return PartyType.GuildTotalWarBoundary;
        }

        /// <summary>
        /// Exchanges the party objects under the two keys. The saved twins keep the old mapping, so
        /// the swap shows as a change until the next sync.
        /// </summary>
        public void swapGuildTotalWarParty(PartyType party1, PartyType party2)
        {
            var raidParty = _guildTotalWarParties[party1];
            _guildTotalWarParties[party1] = _guildTotalWarParties[party2];
            _guildTotalWarParties[party2] = raidParty;
        }

        /// <summary>
        /// Reuses an existing info object and fills it from the working guild teams, including
        /// unsaved edits.
        /// </summary>
        public void setGuildTotalWarGroupToFight()
        {
            if (guildTotalWarUserInfo == null)
            {
                guildTotalWarUserInfo = new GuildTotalWarUserInfo();
            }

            guildTotalWarUserInfo.setGuildTotalWarUserInfo(_guildTotalWarParties);
        }

        public void releaseGuildTotalWarGroup()
        {
            if (guildTotalWarUserInfo != null)
            {
                guildTotalWarUserInfo.clearTeams();
                guildTotalWarUserInfo = null;
            }
        }

        /// <summary>
        /// True only when every slot of every guild team is null. A single member anywhere makes it
        /// false.
        /// </summary>
        public bool isGuildTotalWarPartyEmpty()
        {
            foreach (var pair in _guildTotalWarParties)
            {
                var supporter = pair.Value.getMembers();

                int count = supporter.Length;

                for (int i = 0; i < count; ++i)
                {
                    if (supporter[i] != null)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Unlike the total war save, there is no fullness check: the three working party objects
        /// are sent as they are, with GuildTotalWarParty1 as the type argument.
        /// </summary>
        public void reqSaveGuildTotalWarParty(Action callback = null)
        {
            SessionManager.instance.setGuildTotalWarTeam(Account.instance.id, PartyType.GuildTotalWarParty1,
                _guildTotalWarParties[PartyType.GuildTotalWarParty1], _guildTotalWarParties[PartyType.GuildTotalWarParty2], _guildTotalWarParties[PartyType.GuildTotalWarParty3], (requestResultCode, value, retryCallback) =>
                {
                    if (SessionManager.instance.isTimedOut(requestResultCode.state))
                    {
                        reqSaveGuildTotalWarParty(callback);

                        return;
                    }

                    if (SessionManager.isOK(requestResultCode))
                    {
                        // The callback runs before the saved twins are synced, so
                        // isGuildTotalWarPartyChanged still reads true inside it.
                        if(callback != null)
                        {
                            callback();
                        }

                        updateGuildTotalWarParties();
                    }
                    else
                    {
                        // Besides the usual error handling, the extra action reloads all parties
                        // from the server. That resets the guild teams to the server's stored
                        // state.
                        SessionManager.instance.requestErrorAction(requestResultCode, retryCallback, () =>
                        {
                            Singleton<SupporterManager>.instance.reqGetPartyAll();
                        });
                    }
                });
        }

        /// <summary>
        /// Edits only the working copy of the given guild team.
        /// </summary>
        public void updateGuildTotalWarParty(PartyType partyType, int slot, DataCode.Value supporterId)
        {
            _guildTotalWarParties[partyType].setMember(slot, supporterId);
        }

        /// <summary>
        /// Copies every guild team into its saved twin.
        /// </summary>
        void updateGuildTotalWarParties()
        {
            foreach (var pair in _guildTotalWarParties)
            {
                _savedGuildTotalWarParties[pair.Key].copyFrom(pair.Value);
            }
        }

        bool isGuildTotalWarPartyGroupMember(PartyType partyType, DataCode.Value value)
        {
            return _guildTotalWarParties[partyType].isMember(value);
        }

        void initGuildTotalWarParties()
        {
            // Team types from GuildTotalWarParty1 up to but excluding GuildTotalWarBoundary get
            // one working and one saved RaidParty each.
            for (PartyType index = PartyType.GuildTotalWarParty1; (int)index < (int)PartyType.GuildTotalWarBoundary; ++index)
            {
                _guildTotalWarParties.Add(index, new RaidParty());
                _savedGuildTotalWarParties.Add(index, new RaidParty());
            }

            selectGuildTotalWarParty(PartyType.GuildTotalWarParty1);
        }

        /// <summary>
        /// Same rebuild as setNormalParty, with server slots mapped from 1-based to 0-based.
        /// </summary>
        void setGuildTotalWarParty(PartyInfo partyInfo)
        {
            _guildTotalWarParties[partyInfo.partyType].clearParty();
            var memberInfo = partyInfo.supporters;

            for (int i = 0, count = memberInfo.Count; i < count; ++i)
            {
                _guildTotalWarParties[partyInfo.partyType].setMember(memberInfo[i].slot - 1, memberInfo[i].npcDataCode);
            }

            // Syncs the saved twins of all guild teams, not just the one loaded, so any pending
            // edits to the others count as saved too.
            updateGuildTotalWarParties();
        }
        #endregion SupporterParty GuildTotalWarParty 관련

        // parties
        public void setParties(List<PartyInfo> partyInfoList)
        {
            // The checks are independent ifs, so a type matching more than one family is loaded
            // into each. Types matching none, such as total war teams that come from
            // reqGetTotalWarParty, are skipped.
            for (int i = 0, count = partyInfoList.Count; i < count; ++i)
            {
                if(PartyDef.isNormalParty(partyInfoList[i].partyType))
                {
                    setNormalParty(partyInfoList[i]);
                }
                if (PartyDef.isRaidParty(partyInfoList[i].partyType))
                {
                    setRaidParty(partyInfoList[i]);
                }
                if (PartyDef.isGuildTotalWarParty(partyInfoList[i].partyType))
                {
                    setGuildTotalWarParty(partyInfoList[i]);
                }
            }
        }

        #region Handler
        /// <summary>
        /// On success the reply's list goes to setParties. Any other result goes to
        /// requestErrorAction together with the retry callback.
        /// </summary>
        void getPartyAllCompleted(RequestResultCode requestResultCode, PartyInfoAll value
                                       , Action retryCallback)
        {
            if (SessionManager.isOK(requestResultCode))
            {
                setParties(value.list);
            }
            else
            {
                SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
            }
        }
        #endregion
    }
}
