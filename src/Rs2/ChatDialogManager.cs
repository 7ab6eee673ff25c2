/*
 * Takes at most one chat record from ChatManager each frame and routes it to where it belongs.
 * Control tokens drive other players' respawn and fishing in the square. Guild notices go to the
 * guild parser. Ordinary messages reach the chat dialog, the mini chat, the lobby chat and the
 * sender's head balloon. Start runs the per-frame loop, and gevOpenChatDialog creates the dialog
 * controller on first use and reuses it after that. The lobby flag from setIsLobbyMenu decides
 * whether the mini chat or the lobby chat shows incoming messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rs2.Multi;
using UnityEngine;
using Rs2.Protocol;
using ContentHelper;

namespace Rs2 {
    public class ChatDialogManager : MonoSingleton<ChatDialogManager> {
        #region public
        public ChatDlgCtrl chatDlgCtrl {
            get {
                return _chatDlgCtrl;
            }
        }
        #endregion // public
        #region Unity
        void Start() {
            StartCoroutine(doUpdateMessages());
        }
        /// <summary>
        /// Reopens the dialog when this component is enabled if ChatManager says the window was
        /// open, so the open state carries over.
        /// </summary>
        void OnEnable() {
            if (MonoSingleton<ChatManager>.instance.wasChatWindowOpened)
                gevOpenChatDialog();
        }
        #endregion
        #region public
        /// <summary>
        /// Entering the lobby shows the lobby chat and hides the mini chat. Leaving it only hides
        /// the lobby chat; the mini chat reappears when updateChatMessage next feeds it a record.
        /// </summary>
        public void setIsLobbyMenu(bool isLobby) {
            _isLobby = isLobby;

            if (_isLobby) {
                if (null != _lobbyChat)
                    _lobbyChat.show();
                miniChat.hide();
            }
            else {
                if (null != _lobbyChat)
                    _lobbyChat.hide();
            }
        }
        /// <summary>
        /// Returns null until gevOpenChatDialog has created the dialog controller.
        /// </summary>
        public Camera getChatDialogCamera() {
            if (null == _chatDlgCtrl)
                return null;
            return _chatDlgCtrl.getChatUICamera();
        }
        public void setChatLobbyMessage(ChatLobbyMessage msg) {
            _lobbyChat = msg;
        }
        public void closeChatDialog() {
            if (_chatDlgCtrl != null)
                _chatDlgCtrl.gevClose();
        }
        #region enable/disable Special chat
        /// <summary>
        /// Turning guild chat off also drops stored guild records, so they are not shown again. The
        /// hasInstance check lets this run when no ChatManager exists.
        /// </summary>
        public void enableGuildChat(bool on) {
            if (null != _chatDlgCtrl)
                _chatDlgCtrl.enableGuildChat(on);

            if (on == false && MonoSingleton<ChatManager>.hasInstance())
                MonoSingleton<ChatManager>.instance.removeChatRecords(ChatMessageType.Guild);
        }
        /// <summary>
        /// Same as enableGuildChat, but for party records.
        /// </summary>
        public void enablePartyChat(bool on) {
            if (null != _chatDlgCtrl)
                _chatDlgCtrl.enablePartyChat(on, true);

            if (!on && MonoSingleton<ChatManager>.hasInstance())
                MonoSingleton<ChatManager>.instance.removeChatRecords(ChatMessageType.Party);
        }
        #endregion // enable/disable Special chat
        #region whisper
        /// <summary>
        /// Opens the dialog first, creating it if needed, so _chatDlgCtrl is non-null before the
        /// whisper target is set.
        /// </summary>
        public void prepareWhisper(string toNickname) {
            gevOpenChatDialog();
            _chatDlgCtrl.prepareWhisper(toNickname);
        }
        #endregion // whisper
        #endregion // public
        #region private
        void updateChatMessage() {
            ChatRecord chatRecord;
            SquareManager sqMgr;
            // Read once per frame; every later branch uses this snapshot.
            bool isDialogActive = _chatDlgCtrl != null && _chatDlgCtrl.isActiveAndEnabled;

            // While the full dialog is visible, it follows ChatManager's current channel and the
            // mini chat stays hidden.
            if (isDialogActive) {
                _chatDlgCtrl.setChannelId(MonoSingleton<ChatManager>.instance.currentChannelId);
                if (!miniChat.isHidden)
                    miniChat.hide();
            }

            // A null or invalid record means nothing is handled this frame.
            chatRecord = MonoSingleton<ChatManager>.instance.getOldestChatMessage();
            if (chatRecord == null || !chatRecord.isValid())
                return;

            if (MonoSingleton<SquareManager>.hasInstance()) {
                sqMgr = MonoSingleton<SquareManager>.instance;

                // The respawn token must match the whole message, while the fishing tokens are
                // found with Contains. Their payload is whatever text remains after the token is
                // removed.
                if (chatRecord.message == "/trespawn/t") {
                    sqMgr.respawnOtherPlayer(chatRecord.fromAvatarId);
                    return;
                }
                if (chatRecord.message.Contains("/tfishingIdle/t")) {
                    // For example "/tfishingIdle/t1.5" leaves "1.5", so sp is 1.5. Text that does
                    // not parse leaves sp at 0.
                    string speed = chatRecord.message.Replace("/tfishingIdle/t", string.Empty);
                    ulong playerId = chatRecord.fromAvatarId;
                    float sp = 0;

                    float.TryParse(speed, out sp);

                    sqMgr.startFishingOtherPlayer(playerId, sp);
                    return;
                }
                if(chatRecord.message.Contains("/tfishingUp/t")) {
                    string id = chatRecord.message.Replace("/tfishingUp/t", string.Empty);
                    ulong playerId = chatRecord.fromAvatarId;
                    uint fishid = 0;

                    // A failed parse leaves fishid at 0, which is still cast and passed on.
                    uint.TryParse(id, out fishid);

                    sqMgr.catchFishOtherPlayer(playerId, (DataCode.Value)((int)fishid));
                    return;
                }
                if (chatRecord.message.Contains("/tfishingBroadcast/t")) {
                    string message = chatRecord.message.Replace("/tfishingBroadcast/t", string.Empty);
                    // The text left after removing the token is re-added to ChatManager as a user
                    // message.
                    MonoSingleton<ChatManager>.instance.addUserMessage(message, true);
                    return;
                }
            }
            else if (chatRecord.message == "/trespawn/t"
                    || chatRecord.message.Contains("/tfishingIdle/t")
                    || chatRecord.message.Contains("/tfishingUp/t")
                    || chatRecord.message.Contains("/tfishingBroadcast/t")) {
                return;
            }

            // Guild notices are recognised by their message text. The matching marker from
            // Common.guildGUIMessages is stripped to leave the member name, which is parsed with
            // the record's time.
            GuildHistory.HistoryType at =
                ContentHelper.Guild.getGuildGUIMessageType(chatRecord.message);
            if (at != GuildHistory.HistoryType.None) {
                string memberName =
                    chatRecord.message.Replace(Common.guildGUIMessages[(int)at], string.Empty);
                ContentHelper.Guild.parseGuildGUIMessage(at, memberName, chatRecord.at);
                return;
            }

            // Same as above for guild notices without a history type, stripped using
            // Common.guildGUIMessagesNonHistoryType.
            GuildHistory.NonHistoryType nht =
                ContentHelper.Guild.getGuildMessageTypeNonHistoryType(chatRecord.message);
            if (nht != GuildHistory.NonHistoryType.None) {
                string message =
                    chatRecord.message.Replace(Common.guildGUIMessagesNonHistoryType[(int)nht], string.Empty);
                ContentHelper.Guild.parseGuildGUIMessage(nht, message);
                return;
            }

            // The open dialog receives every remaining record, including history records.
            if (isDialogActive)
                _chatDlgCtrl.addChatMessage(chatRecord, true);

            // History records stop here, so they never reach the mini chat, the lobby chat or a
            // head balloon.
            if (chatRecord.isHistory)
                return;

            // The mini chat is fed only outside the lobby. While party chat is active, only party
            // messages reach it.
            if (!isDialogActive && chatRecord.shouldDisplyInMiniChat) {
                if (!_isLobby && null != miniChat) {
                    if (!isPartyChatEnabled() || chatRecord.isPartyMessage())
                        miniChat.updateMessage(chatRecord);
                }
                // Resyncs lobby chat visibility with the lobby flag whenever a mini-chat-eligible
                // record arrives.
                if (null != _lobbyChat) {
                    if (_isLobby)
                        _lobbyChat.show();
                    else
                        _lobbyChat.hide();
                }
            }

            // The lobby chat is updated whether or not the dialog is open.
            if (chatRecord.shouldDisplyInLobbyChat && null != _lobbyChat)
                _lobbyChat.updateMessage(chatRecord);

            showCharacterMessage(chatRecord);
        }
        /// <summary>
        /// Shows the text above the sender's avatar. It is skipped when there is no square, when
        /// the sender id is 0, or when the square has no head message for that avatar.
        /// </summary>
        void showCharacterMessage(ChatRecord chatRecord) {
            SquareManager sqMgr;
            ulong fromAvatarId;
            HeadMessage msg;

            if (!MonoSingleton<SquareManager>.hasInstance())
                return;
            
            sqMgr = MonoSingleton<SquareManager>.instance;
            fromAvatarId = chatRecord.fromAvatarId;
            if (fromAvatarId == 0)
                return;

            msg = sqMgr.getPlayersHeadMessage(fromAvatarId);
            if (null == msg)
                return;

            msg.updateMessageBalloon(chatRecord.message);
        }
        /// <summary>
        /// The loop never ends. The try/catch logs any exception from one record, so the loop keeps
        /// running, and yield null spaces the calls one frame apart.
        /// </summary>
        IEnumerator doUpdateMessages() {
            while (true) {
                try {
                    updateChatMessage();
                }
                catch (Exception e) {
                    UnityEngine.Debug.LogError(e);
                }
                yield return null;
            }
        }
        /// <summary>
        /// Party chat counts as enabled when the raid manager is connected, or when the multiplay
        /// manager is connected and the scene is a multiplay raid.
        /// </summary>
        bool isPartyChatEnabled() {
            if(MonoSingleton<MultiPlayRaidManager>.hasInstance()) {
                if(MonoSingleton<MultiPlayRaidManager>.instance.isConnected) {
                    return true;
                }
            }
            if (MonoSingleton<Rs2.Multi.MultiPlayManager>.hasInstance()) {
                if (MonoSingleton<Rs2.Multi.MultiPlayManager>.instance.isConnected
                        && MonoSingleton<SceneManager>.instance.isMultiPlayRaid)
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Reactivates an existing controller or instantiates one from chatDialogBundleName. Open
        /// receives justCreated.
        /// </summary>
        public void gevOpenChatDialog() {
            bool justCreated = true;
            GameObject prefab;

            if(null != _chatDlgCtrl) {
                _chatDlgCtrl.gameObject.SetActive(true);
                justCreated = false;
            }
            else {
                prefab = null;
                _chatDlgCtrl = GUIObject.activate<ChatDlgCtrl>(ref prefab, chatDialogBundleName, null);
            }

            _chatDlgCtrl.Open(justCreated);

            // Party and guild availability are set only on first creation. Later changes arrive
            // through enablePartyChat and enableGuildChat.
            if (justCreated) {
                _chatDlgCtrl.enablePartyChat(isPartyChatEnabled(), true);
                _chatDlgCtrl.enableGuildChat(Singleton<Account>.instance.isGuildJoined());
            }
        }
        #endregion // private

        #region member variables
        /// <summary>
        /// Assigned in the inspector; setIsLobbyMenu uses it without a null check.
        /// </summary>
        [SerializeField]
        ChatMiniChatMessage miniChat;
        [SerializeField]
        string chatDialogBundleName;
        ChatDlgCtrl _chatDlgCtrl;
        bool _isLobby = false;
        ChatLobbyMessage _lobbyChat;
        #endregion // member variables
    }
}
