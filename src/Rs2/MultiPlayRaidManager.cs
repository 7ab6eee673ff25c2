/*
 * Runs the client side of a multiplayer raid party lobby. It connects to the matching server,
 * keeps the party's members with their slot and playing state, and passes server events on to the
 * lobby dialog. createRaidLobby and enterRaidLobby go through connect, which stores the lobby
 * request, points the MatchingManager static handlers at this object, and sends the request once
 * onConnected fires. Incoming lobby events update the two avatar-keyed dictionaries and then the
 * dialog, if one is registered. A matched room marks the members as playing and hands off to
 * MultiPlayManager.login, and restoreRaidLobby later rebuilds the dialog from the kept state.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Rs2;
using Rs2.Multi;
using Rs2.Protocol;


namespace Rs2
{
    /// <summary>
    /// Init calls DontDestroyOnLoad, so this object and its party state survive scene loads;
    /// restoreRaidLobby relies on _raidLobbyInfo and the member dictionaries still being filled
    /// after a raid.
    /// </summary>
    public class MultiPlayRaidManager : MonoSingleton<MultiPlayRaidManager>, IMultiPlayRaidManagerCallback
    {
        /// <summary>
        /// Per-avatar lobby data: the UI slot the member occupies and whether that member is
        /// currently inside a match rather than waiting in the lobby.
        /// </summary>
        class MemberState
        {
            public int slotIndex;
            public bool isPlaying;

            public MemberState (int slotIndex, bool isPlaying)
            {
                this.slotIndex = slotIndex;
                this.isPlaying = isPlaying;
            }

            /// <summary>
            /// A negative slot index means no slot was assigned.
            /// </summary>
            public bool isValid () { return slotIndex >= 0; }
        }


        /* Private Variables    */
        DialogMultiPlayRaidLobby _lobbyDialog = null;
        /// <summary>
        /// Lobby request to send once the matching server connection is up; connect sets it and
        /// connectionSucceeded runs it once and clears it.
        /// </summary>
        Action _connectionCallback = null;

        /// <summary>
        /// Latest lobby info received from the server; raidCode, raidLobbyKey and getRaidCode
        /// dereference it, so they need a lobby to have been created or entered first.
        /// </summary>
        RaidLobbyInfo _raidLobbyInfo = null;

        /// <summary>
        /// Both dictionaries are keyed by avatar id and are filled and emptied together;
        /// partyMemberEntered uses Add, so a repeated avatar id throws instead of replacing.
        /// </summary>
        Dictionary<ulong, MultiPlayUserInfo> _partyMembers = new Dictionary<ulong, MultiPlayUserInfo>();
        Dictionary<ulong, MemberState> _partyMemberStates = new Dictionary<ulong, MemberState>();

        /// <summary>
        /// Cached waiting indicator, created on first use and then re-shown or hidden rather than
        /// recreated.
        /// </summary>
        GuiWaiting _guiWaiting = null;

        /* Public Variables     */
        public bool isConnected                 { get; private set; }
        /// <summary>
        /// True from lobbyDialogOpened until reset clears the reference; connectionLost does not
        /// clear it.
        /// </summary>
        bool isLobbyDialogOpened                { get { return _lobbyDialog != null; } }

        ulong localAccountId                    { get { return Singleton<Account>.instance.id; } }
        ulong localAvatarId                     { get { return Singleton<Account>.instance.activeAvatar.id; } }

        DataCode.Value raidCode                 { get { return _raidLobbyInfo.asRaidCode; } }
        public ulong raidLobbyKey               { get { return _raidLobbyInfo.key; } }


        public override void Init ()
        {
            DontDestroyOnLoad(this);
        }

        /* MatchingManager Events   */
        void onMatchingServerConnected()
        {
            connectionSucceeded();
        }

        /// <summary>
        /// isOpened false means the connection never opened, which is reported as a failure; true
        /// means an established connection dropped.
        /// </summary>
        void onMatchingServerDisconnected(bool isOpened)
        {
            if (isOpened == false)
            {
                connectionFailed();
            }
            else
            {
                connectionLost();
            }
        }

        /// <summary>
        /// A non-null error is shown through MatchingManager's coded message, and only a null error
        /// falls back to the generic internal-error text.
        /// </summary>
        void onMatchingServerError(ErrorResult error)
        {
            string title = null;

            if (error == null)
            {
                title = L10n.getText("txt_msg_raid_error_internal");
            }
            else
            {
                MatchingManager.showMatchingErrorMessage(error.asErrorDataCode);
                return;
            }

            MonoSingleton<CommonMessageBox>.instance.showOk(title, null);
        }

        /// <summary>
        /// Handles the lobby reply for both creating and joining; isCreated with the local account
        /// id picks the creator path. Party chat is enabled only on success, because the failure
        /// branch returns first.
        /// </summary>
        void onRaidLobbyInfo(RaidLobbyInfo lobbyInfo)
        {
            if (lobbyInfo.isFailed)
            {
                MatchingManager.showMatchingErrorMessage(lobbyInfo.asErrorDataCode);
                return;
            }
            else
            {
                // The raid code is stored on GameManager before the lobby dialog is opened.
                MonoSingleton<GameManager>.instance.raidTableCode = lobbyInfo.asRaidCode;

                if (lobbyInfo.isCreated(localAccountId) == true)
                {
                    raidLobbyCreated(lobbyInfo);
                }
                else
                {
                    raidLobbyEntered(lobbyInfo);
                }
            }

            MonoSingleton<ChatDialogManager>.instance.enablePartyChat(true);
        }

        void onRaidLobbyJoined(MultiPlayUserInfo userInfo)
        {
            partyMemberEntered(userInfo);
        }

        /// <summary>
        /// The leaving member is removed before a master change is applied, so the new master can
        /// take slot 0.
        /// </summary>
        void onRaidLobbyLeft(RaidWithdrawMember memberState)
        {
            if (memberState.isFailed == false)
            {
                partyMemberLeft(memberState.asAvatarId);

                if (memberState.isMasterChanged() == true)
                {
                    partyMasterChanged(memberState.asMasterAvatarId);
                }
            }
            else
            {
                 MatchingManager.showMatchingErrorMessage(memberState.asErrorDataCode);
            }
        }

        /// <summary>
        /// Uses the same removal path as leaving; when the kicked avatar is the local one,
        /// partyMemberLeft tells the dialog it was kicked.
        /// </summary>
        void onRaidLobbyKicked(RaidKickMember memberState)
        {
            if (memberState.isFailed ==  false)
            {
                partyMemberLeft(memberState.asAvatarId);
            }
            else
            {
                MatchingManager.showMatchingErrorMessage(memberState.asErrorDataCode);
            }
        }

        void onRaidLobbyPing (RaidPingMember memberPing)
        {
            partyMemberPong(memberPing.asAvatarId, (uint) memberPing.ping);
        }

        void onRaidLobbyChat(RaidLobbyChat chatMsg)
        {
            MonoSingleton<ChatManager>.instance.partyChatted(chatMsg.asAvatarId, chatMsg.msg);
        }

        void onRaidMatchingReturned(RaidReturnToLobby msg)
        {
            partyMemberReturned(msg.asAvatarId);
        }

        void onRaidMatchingStarted(RaidMatchStart startInfo)
        {
            matchingStarted(startInfo);
        }

        void onRaidMatchingCancelled(RaidMatchCancel cancelInfo)
        {
            if (cancelInfo.isFailed == false)
            {
                matchingCancelled(cancelInfo);
            }
            else
            {
                MatchingManager.showMatchingErrorMessage(cancelInfo.asErrorDataCode);
            }
        }

        void onMatchingSucceeded(MultiPlayRoomInfo roomInfo)
        {
            if (roomInfo.isFailed == false)
            {
                playStarted(roomInfo);
            }
            else
            {
                MatchingManager.showMatchingErrorMessage(roomInfo.asErrorDataCode);
            }
        }

        /* IMultiPlayRaidManager Events */
        public virtual void lobbyDialogOpened(DialogMultiPlayRaidLobby lobby)
        {
            _lobbyDialog = lobby;
        }

        /// <summary>
        /// Disconnects first, then drops the dialog reference, the member data and party chat.
        /// </summary>
        public virtual void lobbyDialogClosed()
        {
            leaveRaidLobby();
            reset();
        }

        /// <summary>
        /// The waiting indicator is hidden at once if the request is refused here; otherwise
        /// matchingStarted hides it when the server answers.
        /// </summary>
        public virtual void startMatching()
        {
            showWaiting();

            if (MonoSingleton<MatchingManager>.instance.requestSyncRaidMatch(localAccountId, localAvatarId) == false)
            {
                hideWaiting();
            }
        }

        public virtual void cancelMatching()
        {
            MonoSingleton<MatchingManager>.instance.cancelSyncRaid(localAccountId, localAvatarId, raidCode);
        }

        public virtual void kickMember(ulong memberAvatarId)
        {
            MonoSingleton<MatchingManager>.instance.kickSyncRaid(memberAvatarId);
        }

        public virtual void invitePlayer(ulong targetAccountId)
        {
            MonoSingleton<ChatManager>.instance.sendRaidPartyInvitationMessage(raidCode, raidLobbyKey, targetAccountId);
        }

        /* IMultiPlayRaidManager Callbacks  */
        public virtual DataCode.Value getRaidCode()
        {
            return  raidCode;
        }

        /// <summary>
        /// Reports the play-session connection of MultiPlayManager, not the lobby connection;
        /// connectionLost uses it to leave the lobby UI alone during a match.
        /// </summary>
        public virtual bool isPlaying()
        {
            return MonoSingleton<MultiPlayManager>.instance.isConnected;
        }

        void onPlaySessionError(Multi.ErrorCode.Value errorCode)
        {
        }

        /// <summary>
        /// The raid code is captured by the lambda and only sent after the matching server confirms
        /// the connection.
        /// </summary>
        public void createRaidLobby(DataCode.Value raidCode)
        {
            connect(() => 
                    {
                        MonoSingleton<MatchingManager>.instance.makeSyncRaidLobby(localAccountId, localAvatarId, raidCode);
                    });
        }

        public void leaveRaidLobby()
        {
            disconnect();
        }

        /// <summary>
        /// As with creating, the join request waits in _connectionCallback until the connection
        /// succeeds.
        /// </summary>
        public void enterRaidLobby(DataCode.Value raidCode, ulong lobbyMasterId, ulong lobbyKey)
        {
            connect(() =>
                {
                    MonoSingleton<MatchingManager>.instance.joinSyncRaid(localAccountId, localAvatarId, raidCode, lobbyMasterId, lobbyKey);
                });
        }

        /// <summary>
        /// Does nothing while disconnected or without lobby info. The lobby comes back only if the
        /// ticket check passes and checkFullInvenAndRun returns true, with raidLobbyRestored passed
        /// as its action; in every other case the connection and party state are dropped.
        /// </summary>
        public void restoreRaidLobby()
        {
            if (isConnected == false)
            {
                return;
            }

            if (_raidLobbyInfo == null)
            {
                return;
            }

            if (checkRaidTicket() == true)
            {
                if (MonoSingleton<GameManager>.instance.checkFullInvenAndRun(raidLobbyRestored) == true)
                {
                    return;
                }
            }

            disconnect();
            reset();
        }

        /// <summary>
        /// Rejections for any raid other than the current lobby's raid are ignored.
        /// </summary>
        public void invitationRejected(RejectMessageInfo info)
        {
            if (isConnected == false)
            {
                return;
            }

            if (info.asRaidCode == _raidLobbyInfo.asRaidCode)
            {
                _lobbyDialog.invitationRejected(info);
            }
        }

        
        /* PartyLobbyView Interfaces    */

        /** MultiPlayRaidManager methods
            @brief
                lobbyView에서 요청하는 인터페이스
        */

        public MultiPlayUserInfo getPartyUserInfo (ulong avatarId)
        {
            // Returns null for an avatar that is not in the party.
            MultiPlayUserInfo info = null;

            _partyMembers.TryGetValue(avatarId, out info);

            return info;
        }

        public bool canInvite(ulong accountId)
        {
            return _lobbyDialog.canInvite(accountId);
        }


        /* Delegate Proceducres     */
        void connectionSucceeded()
        {
            // isConnected is set before the callback runs, so a request issued from the callback
            // sees the connection as up.
            isConnected = true;

            hideWaiting();

            if (_connectionCallback != null)
            {
                _connectionCallback();
                // Cleared after running, so the stored request is sent at most once per connect.
                _connectionCallback = null;
            }
        }

        /// <summary>
        /// Shows the can't-connect message and tears down the handlers and connection that connect
        /// set up.
        /// </summary>
        void connectionFailed()
        {
            string title = null;

            hideWaiting();

            title = L10n.getText("txt_msg_raid_cant_connect");

            MonoSingleton<CommonMessageBox>.instance.showOk(title, null);

            disconnect();
        }

        /// <summary>
        /// The lobby dialog hears about the drop only when no play session is running. The member
        /// data is cleared in both cases.
        /// </summary>
        void connectionLost()
        {
            if (isPlaying() == false)
            {
                if (isLobbyDialogOpened == true)
                {
                    _lobbyDialog.disconnectedFromMatchingServer();
                }
            }

            _partyMembers.Clear();

            _partyMemberStates.Clear();

            disconnect();
        }

        /// <summary>
        /// The creator starts alone: only the local player is added, and the newly opened dialog
        /// picks the slot.
        /// </summary>
        void raidLobbyCreated(RaidLobbyInfo lobbyInfo)
        {
            _raidLobbyInfo = lobbyInfo;

            MonoSingleton<DialogMenuManager>.instance.openRaidPartyLobby(this);

            MultiPlayUserInfo info = Singleton<Account>.instance.makeMultiPlayUserInfo(StageType.Value.MultiPlayRaid);

            partyMemberEntered(info);
        }

        /// <summary>
        /// Adds the master first, then the local player, then every other avatar in the lobby info,
        /// skipping the first two by account id. Example: avatars [A(master), B, C(self)] are added
        /// in the order A, C, B.
        /// </summary>
        void raidLobbyEntered(RaidLobbyInfo lobbyInfo)
        {
            _raidLobbyInfo = lobbyInfo;

            MonoSingleton<DialogMenuManager>.instance.openRaidPartyLobby(this);

            MultiPlayUserInfo masterUserInfo = _raidLobbyInfo.getMasterUserInfo();

            //  ensure the lobby master is in first slot
            partyMemberEntered(masterUserInfo);

            MultiPlayUserInfo userInfoSelf = Singleton<Account>.instance.makeMultiPlayUserInfo(StageType.Value.MultiPlayRaid);

            partyMemberEntered(userInfoSelf);

            int memberCount = _raidLobbyInfo.avatars.Count;

            for (int i = 0; i < memberCount; ++i)
            {
                MultiPlayUserInfo info = _raidLobbyInfo.avatars[i];

                if (info.accountId == masterUserInfo.accountId)
                    continue;

                if (info.accountId == userInfoSelf.accountId)
                    continue;

                partyMemberEntered(info);
            }
        }

        /// <summary>
        /// Rebuilds the dialog from the stored member data after returning from a match. The local
        /// player and any bots are marked as not playing; other members keep their flags until
        /// partyMemberReturned arrives.
        /// </summary>
        void raidLobbyRestored ()
        {
            MonoSingleton<DialogMenuManager>.instance.openRaidPartyLobby(this);

            setMemberState(localAvatarId, false);

            Account account = Singleton<Account>.instance;

            foreach (KeyValuePair<ulong, MultiPlayUserInfo> pair in _partyMembers)
            {
                MultiPlayUserInfo info = pair.Value;

                if (info.accountId == account.id)
                {
                    // Refreshes the local player's level, which may have changed during the raid.
                    info.avatarInfo.level = (ushort)account.activeAvatar.currentLevel;
                }

                // ms is the same object setMemberState changes, so a bot's cleared playing flag is
                // already visible when userEntered reads ms below.
                MemberState ms = getPartyMemberState(info.avatarInfo.asAvatarId);

                if (info.isBot == true)
                {
                    setMemberState(info.avatarInfo.asAvatarId, false);
                }

                if (isLobbyDialogOpened == true)
                {
                    _lobbyDialog.userEntered(info, ms.slotIndex, ms.isPlaying);
                }
            }

            //  re-register own raid info to match lobby
            MonoSingleton<MatchingManager>.instance.returnToRaidLobby();
        }

        /// <summary>
        /// The slot comes from the dialog when one is open, or otherwise from getEmptySlotIndex. A
        /// duplicate avatar id makes _partyMembers.Add throw before either dictionary is changed.
        /// </summary>
        void partyMemberEntered(MultiPlayUserInfo userInfo)
        {
            int emptySlotIndex = -1;

            if (_lobbyDialog != null)
            {
                //  UI 상에 표시
                emptySlotIndex = _lobbyDialog.userEntered(userInfo);
            }
            else
            {
                emptySlotIndex = getEmptySlotIndex();
            }

            ulong  avatarId = userInfo.avatarInfo.asAvatarId;

            //  Add to party member list
            _partyMembers.Add(avatarId, userInfo);

            _partyMemberStates.Add(avatarId, new MemberState(emptySlotIndex, false));
        }

        /// <summary>
        /// Dictionary.Remove on an unknown id just returns false, so leaving twice is harmless to
        /// the dictionaries.
        /// </summary>
        void partyMemberLeft(ulong memberAvatarId)
        {
            //  Remove from party list
            _partyMembers.Remove(memberAvatarId);

            //  Remove Party Member
            _partyMemberStates.Remove(memberAvatarId);

            if (isLobbyDialogOpened == true)
            {
                // The local avatar leaving means it was removed from the party, so the dialog
                // shows the kicked state instead of an empty slot.
                if (localAvatarId == memberAvatarId)
                {
                    _lobbyDialog.kicked();
                }
                else
                {
                    _lobbyDialog.userLeft(memberAvatarId);
                }
            }
        }

        void partyMemberPong (ulong memberAvatarId, uint pingTime)
        {
            if (isLobbyDialogOpened == false)
                return;

            _lobbyDialog.pong(memberAvatarId, pingTime);
        }

        /// <summary>
        /// The playing flag is cleared even when no dialog is open, so a later restore shows the
        /// member as back in the lobby.
        /// </summary>
        void partyMemberReturned(ulong memberAvatarId)
        {
            setMemberState(memberAvatarId, false);

            if (isLobbyDialogOpened == false)
                return;

            _lobbyDialog.returned(memberAvatarId);
        }

        /// <summary>
        /// setMemberSlotIndex has no null check, so the new master must already be in
        /// _partyMemberStates.
        /// </summary>
        void partyMasterChanged(ulong masterAvatarId)
        {
            setMemberSlotIndex(masterAvatarId, 0);

            if (isLobbyDialogOpened == true)
            {
                _lobbyDialog.masterChanged(masterAvatarId);
            }
        }

        /// <summary>
        /// Hides the waiting indicator shown by startMatching, whether or not the start failed.
        /// </summary>
        void matchingStarted(RaidMatchStart startInfo)
        {
            hideWaiting();

            if (startInfo.isFailed == true)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_raid_cant_start"), null);
                return;
            }

            _lobbyDialog.matchingStarted(startInfo);
        }

        /// <summary>
        /// A cancelled match returns every member to the not-playing state.
        /// </summary>
        void matchingCancelled (RaidMatchCancel cancelInfo)
        {
            hideWaiting();

            _lobbyDialog.matchingCancelled(cancelInfo);

            setMembersState (false);
        }

        /// <summary>
        /// Every member is marked as playing before the login; restoreRaidLobby and
        /// partyMemberReturned clear the flags again afterwards.
        /// </summary>
        void playStarted(MultiPlayRoomInfo result)
        {
            setMembersState(true);

            _lobbyDialog.playStarted();

            MonoSingleton<MultiPlayManager>.instance.login(result.address, result.port, result.roomId, result.secret, StageType.Value.MultiPlayRaid, DataCode.Value.Invalid);
        }

        /* Other Procedures     */
        void setMembersState (bool isPlaying)
        {
            foreach (KeyValuePair<ulong, MemberState> pair in _partyMemberStates)
            {
                MemberState ms = pair.Value;

                ms.isPlaying = isPlaying;
            }
        }

        /// <summary>
        /// An unknown avatar is silently ignored.
        /// </summary>
        void setMemberState (ulong avatarId, bool isPlaying)
        {
            MemberState ms = getPartyMemberState(avatarId);

            if (ms != null)
            {
                ms.isPlaying = isPlaying;
            }
        }

        /// <summary>
        /// Unlike setMemberState, this dereferences the state without a null check.
        /// </summary>
        void setMemberSlotIndex (ulong avatarId, int slotIndex)
        {
            MemberState ms = getPartyMemberState(avatarId);

            ms.slotIndex = slotIndex;
        }

        MemberState getPartyMemberState (ulong avatarId)
        {
            MemberState ms = null;

            if (_partyMemberStates.TryGetValue(avatarId, out ms) == true)
            {
                return ms;
            }

            return null;
        }

        /// <summary>
        /// Finds the smallest slot index at or above 0 that the sorted list skips. Example: used
        /// slots {3, 0, 1} sort to {0, 1, 3}; the counter goes 0 to 1 to 2, then 3 &gt; 2 stops it,
        /// so 2 is returned. No members returns 0, and {0, 1, 2} returns 3.
        /// </summary>
        int getEmptySlotIndex()
        {
            List<int > slotIndices = new List<int>(_partyMemberStates.Count);

            //  Get existing slot indices exist
            foreach (KeyValuePair<ulong, MemberState> pair in _partyMemberStates)
            {
                MemberState ms = pair.Value;

                slotIndices.Add(ms.slotIndex);
            }

            //  Sort slot indices
            slotIndices.Sort();

            int emptySlotIndex = 0; //  slot index is 0 based

            int slotCount = slotIndices.Count;

            for (int i = 0; i < slotCount; ++i)
            {
                if (slotIndices[i] > emptySlotIndex)
                {
                    break;
                }

                ++emptySlotIndex;
            }

            return emptySlotIndex;
        }


        /// <summary>
        /// Any existing matching connection is dropped first. The static handlers are replaced by
        /// plain assignment before connect is called, so onConnected is in place when the reply
        /// comes. The session-error subscription uses +=, and disconnect removes it.
        /// </summary>
        void connect (Action connectionCallback)
        {
            if (MonoSingleton<MatchingManager>.instance.isConnected() == true)
            {
                MonoSingleton<MatchingManager>.instance.disconnect();
            }

            showWaiting();

            _connectionCallback = connectionCallback;

            /* Add event handlers */
            MatchingManager.onConnected = onMatchingServerConnected;
            MatchingManager.onDisconnected = onMatchingServerDisconnected;
            MatchingManager.onError = onMatchingServerError;

            MatchingManager.onRaidLobbyInfo = onRaidLobbyInfo;
            MatchingManager.onRaidLobbyJoined = onRaidLobbyJoined;
            MatchingManager.onRaidLobbyLeft = onRaidLobbyLeft;
            MatchingManager.onRaidLobbyKicked = onRaidLobbyKicked;
            MatchingManager.onRaidLobbyPing = onRaidLobbyPing;
            MatchingManager.onRaidLobbyChat = onRaidLobbyChat;
            MatchingManager.onRaidLobbyReturn = onRaidMatchingReturned;

            MatchingManager.onRaidMatchingStarted = onRaidMatchingStarted;
            MatchingManager.onRaidMatchingCancelled = onRaidMatchingCancelled;
            MatchingManager.onRoomInfo = onMatchingSucceeded;

            MonoSingleton<MatchingManager>.instance.connect();

            Rs2.Multi.MultiPlayManager.eventSessionError += onPlaySessionError;
        }

        /// <summary>
        /// Clears the connected flag, unsubscribes the session handler, and resets the static
        /// matching handlers, so later matching events no longer reach this object. MatchingManager
        /// is disconnected only if an instance exists. The party data is left for reset to clear.
        /// </summary>
        void disconnect ()
        {
            isConnected = false;

            Rs2.Multi.MultiPlayManager.eventSessionError -= onPlaySessionError;

            MatchingManager.resetEventHandlers();

            if (MonoSingleton<MatchingManager>.hasInstance() == true)
            {
                MonoSingleton<MatchingManager>.instance.disconnect();
            }
        }

        /// <summary>
        /// Reset drops the dialog reference and member data and turns off party chat; it leaves the
        /// connection to disconnect.
        /// </summary>
        void reset ()
        {
            _lobbyDialog = null;

            _partyMembers.Clear();
            _partyMemberStates.Clear();

            MonoSingleton<ChatDialogManager>.instance.enablePartyChat(false);
        }

        /// <summary>
        /// Compares the account's raid tickets with the ticket count in the raid's template. When
        /// they are short, it offers the item shop in a yes/no box and returns false whatever the
        /// answer.
        /// </summary>
        bool checkRaidTicket()
        {
            RaidTemplate template = BaseDataTable<RaidTable, RaidTemplate, DataCode.Value>.instance.getTemplate(_raidLobbyInfo.asRaidCode);

            if (Singleton<Account>.instance.raidTicket >= template.ticketCount)
            {
                return true;
            }

            MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_not_enough_raid_ticket"), (messageBoxActionType) =>
            {
                if (messageBoxActionType == MessageBoxAction.Yes)
                {
                    MonoSingleton<DialogMenuManager>.instance.openShopMenu(ShopCategory.Item);
                }
            });

            return false;
        }

        void showWaiting ()
        {
            // The loop body always breaks on its first pass: it either creates the indicator or
            // re-shows the cached one.
            while (true)
            {
                if (_guiWaiting == null)
                {
                    _guiWaiting = MonoSingleton<WaitingController>.instance.show(GuiWaiting.TextType.waiting, false);
                    break;
                }

                _guiWaiting.show(false);
                break;
            }
        }

        /// <summary>
        /// The reference is kept after hiding, so showWaiting can reuse it.
        /// </summary>
        void hideWaiting ()
        {
            if (_guiWaiting != null)
            {
                _guiWaiting.hide();
            }
        }
    }
}
