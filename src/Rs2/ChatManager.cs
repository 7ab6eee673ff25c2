/*
 * Keeps one chat session for the logged-in account, holds the local chat log, tracks who is in the
 * current channel and the guild channel, and passes session events to one registered UI callback.
 * Most IChatSessionCallback methods do not act at once: they queue a closure under a lock, and a
 * coroutine runs the queue once per frame, so participant maps and chat records are changed from
 * that coroutine. tryToConnect replaces the session and starts two coroutines, a reconnect watcher
 * and the queue pump. New records wait in _chatRecords until the UI pulls them with
 * getOldestChatMessage, which moves most of them into a bounded backlog. disconnect resets all of
 * this state except the remembered channel and the whisper targets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

using Rs2.Protocol;
using Rs2.Multi;

namespace Rs2
{
  /// <summary>
  /// Lives as a MonoSingleton and is also the callback object handed to each ChatSession it
  /// creates.
  /// </summary>
  public class ChatManager :
    MonoSingleton<ChatManager>,
    IChatSessionCallback
  {
    // Constant datas.
    public int maxChatMessageCount;
    /// <summary>
    /// Seconds between passes of watchConnection; read once when that coroutine starts.
    /// </summary>
    public float reconnectInterval;

    // Transformed datas.
    bool _isChatChannelEntered;
    /// <summary>
    /// Channel to ask for on the next connect, so that a reconnect returns to the same channel.
    /// tryToConnect passes it and then sets it to 0, and chatConnected or chatChannelChanged store
    /// the current channel again. disconnect does not reset it.
    /// </summary>
    int _prevChannelId;

    /// <summary>
    /// Records not yet read by the UI. Its capacity comes from maxChatMessageCount, but adding to
    /// it does not trim it; getOldestChatMessage removes from the front.
    /// </summary>
    List<ChatRecord> _chatRecords;

    /// <summary>
    /// Time of the last record added through addChatRecord, used to decide when to insert a day
    /// separator; disconnect sets it to DateTime.MinValue.
    /// </summary>
    DateTime _lastMessageTime;

    /// <summary>
    /// Channel members other than the local player, keyed by account id.
    /// </summary>
    Dictionary<ulong, Participant> _channelParticipants = new Dictionary<ulong, Participant>();
    /// <summary>
    /// Profile info keyed by avatar id, filled asynchronously after a participant enters.
    /// </summary>
    Dictionary<ulong, OtherUserInfo> _channelUserInfos = new Dictionary<ulong, OtherUserInfo>();
    /// <summary>
    /// Maps avatar id to account id, so that avatar-based lookups can reach _channelParticipants.
    /// </summary>
    Dictionary<ulong, ulong> _channelAvatars = new Dictionary<ulong, ulong>();
    /// <summary>
    /// Last appearance state sent to the session, so setSquareAppearance sends only when the value
    /// changes.
    /// </summary>
    bool _isSquareAppearing;

    // Guild
    bool _isGuildChannelEntered;
    /// <summary>
    /// Guild-channel counterparts of the three channel maps above, with the same keys.
    /// </summary>
    Dictionary<ulong, Participant> _guildMembers = new Dictionary<ulong, Participant>();
    Dictionary<ulong, OtherUserInfo> _guildUserInfos = new Dictionary<ulong, OtherUserInfo>();
    Dictionary<ulong, ulong> _guildAvatars = new Dictionary<ulong, ulong>();
    /// <summary>
    /// Last guild appearance state sent, used like _isSquareAppearing.
    /// </summary>
    bool _isGuildAppearing;

    // back up chat
    List<ChatRecord> _chatRecordsBack;

    /// <summary>
    /// Nicknames that answered a whisper, capped at 8 by addWhisperTarget and saved to the account
    /// settings.
    /// </summary>
    List<string> _whisperTargets = new List<string>();

    // Volatile datas.
    ChatSession _chatSession;
    /// <summary>
    /// Handle of the watchConnection coroutine; null when it is not running.
    /// </summary>
    Coroutine _watchConnection;
    /// <summary>
    /// UI receiver of session events. When it is null, some events write positions straight into
    /// Participant objects instead of forwarding them.
    /// </summary>
    IChatManagerCallback _callback;
    /// <summary>
    /// Closures queued by the session callbacks; every access goes through _lockObject.
    /// </summary>
    List<Action> _pendingCallbacks = new List<Action>();
    /// <summary>
    /// Handle of the coroutine that runs the queue each frame.
    /// </summary>
    Coroutine _callPendingCallbacks;
    object _lockObject = new object();

    /// <summary>
    /// 0 whenever there is no connected session.
    /// </summary>
    public int currentChannelId
    {
      get { return isConnected ? _chatSession.currentChannelId : 0; }
    }

    public bool isConnected
    {
      get { return _chatSession != null && _chatSession.isConnected; }
    }

    /// <summary>
    /// Enumerates the live dictionary, so a participant entering or leaving during enumeration
    /// invalidates the enumerator.
    /// </summary>
    public Dictionary<ulong, OtherUserInfo>.Enumerator channelUserInfos
    {
      get { return _channelUserInfos.GetEnumerator(); }
    }

    public Dictionary<ulong, OtherUserInfo>.Enumerator guildUserInfos
    {
      get { return _guildUserInfos.GetEnumerator(); }
    }

    public List<string>.Enumerator whisperTargets
    {
      get { return _whisperTargets.GetEnumerator(); }
    }

    /// <summary>
    /// Set by chatWindowOpened and chatWindowClosed; whispered uses it to decide whether to raise
    /// hasNewWhisper.
    /// </summary>
    public bool wasChatWindowOpened { get; private set; }
    public bool hasNewWhisper { get; private set; }

    /// <summary>
    /// Null until setSquareAppearance receives a transform. It is passed to connect and to channel
    /// selection, and moveTo overwrites it.
    /// </summary>
    public ChatTransform localPlayerTransformOnSquare { get; private set; }
    public ChatTransform localPlayerTransformOnGuild { get; private set; }

    /// <summary>
    /// DontDestroyOnLoad keeps this object and its session across scene loads.
    /// </summary>
    public override void Init()
    {
      DontDestroyOnLoad(this);

      // The backlog starts with half the capacity, for example 100 and 50; this sets only the
      // initial sizes, and the backlog is capped in getOldestChatMessage.
      _chatRecords = new List<ChatRecord>(maxChatMessageCount);
      _chatRecordsBack = new List<ChatRecord>(maxChatMessageCount / 2);
    }

    /// <summary>
    /// Disabling the component closes the session and stops both coroutines.
    /// </summary>
    void OnDisable()
    {
      disconnect();
    }

    #region Static Methods
    /// <summary>
    /// Combines the typed prefix, the sender nickname put into the Colors.accountNameColor format,
    /// and the text, as "prefix name: message".
    /// </summary>
    public static string makeChatMessage(ChatRecord chatRecord)
    {
      var prefix = makeChatPrefix(chatRecord);
      var nickname = string.Format(Colors.accountNameColor, chatRecord.fromAccountNickname);
      return string.Format("{0}{1}: {2}", prefix, nickname, chatRecord.message);
    }

    /// <summary>
    /// The default label shares the Channel branch, so SystemMessage, DaySeparator and any other
    /// unlisted type get the channel prefix.
    /// </summary>
    public static string makeChatPrefix(ChatRecord chatRecord)
    {
      string colorPrefix;
      string title;
      switch (chatRecord.chatMessageType)
      {
        case ChatMessageType.Whisper:
          colorPrefix = Colors.whisperChatPrefix;
          title = "txt_ui_chat_whisper";
          break;
        case ChatMessageType.Party:
          colorPrefix = Colors.partyChatPrefix;
          title = "txt_ui_chat_party";
          break;
        case ChatMessageType.Channel:
        default:
          colorPrefix = Colors.channelChatPrefix;
          title = "txt_ui_chat_channel_only";
          break;
        case ChatMessageType.Guild:
          colorPrefix = Colors.guildChatPrefix;
          title = "txt_ui_chat_guild";
          break;
      }
      // The color string is a format that wraps the localized label.
      return string.Format(colorPrefix, L10n.getText(title));
    }
    #endregion

    #region Public Methods - MonoBehavior
    /// <summary>
    /// Opens or closes the dialog based on the flag kept by chatWindowOpened and chatWindowClosed.
    /// </summary>
    public void toggleChatDialog()
    {
      if (!wasChatWindowOpened)
        MonoSingleton<ChatDialogManager>.instance.gevOpenChatDialog();
      else
        MonoSingleton<ChatDialogManager>.instance.closeChatDialog();
    }
    #endregion

    #region Public Methodds

    public void setCallback(IChatManagerCallback callback)
    {
      _callback = callback;
    }

    /// <summary>
    /// Starts a connection only if logged in and not already connected; tryToConnect discards any
    /// existing session first.
    /// </summary>
    public void checkConnection()
    {
      if (!MonoSingleton<SessionManager>.instance.isLoggedIn)
        return;

      // Already try to connect.
      if (isConnected)
        return;

      tryToConnect();
    }

    /// <summary>
    /// The queue pump is stopped first, and the queue is cleared at the end, so events from the
    /// closed session are not applied afterwards. Records, timing and all four state flags are
    /// reset, but _prevChannelId and the whisper targets are kept for the next connect.
    /// </summary>
    public void disconnect()
    {
      if (_callPendingCallbacks != null)
      {
        StopCoroutine(_callPendingCallbacks);
        _callPendingCallbacks = null;
      }

      if (_chatSession != null)
      {
        _chatSession.disconnect();
        _chatSession = null;
      }

      if (_watchConnection != null)
        StopCoroutine(_watchConnection);
      _watchConnection = null;

      if (_chatRecords != null)
        _chatRecords.Clear();

      if (_chatRecordsBack != null)
        _chatRecordsBack.Clear();

      _lastMessageTime = DateTime.MinValue;

      _isSquareAppearing = false;
      _isChatChannelEntered = false;

      _isGuildChannelEntered = false;
      _isGuildAppearing = false;

      clearPendingCallbacks();
      clearChannelParticipants();
      clearGuildMembers();
    }

    /// <summary>
    /// Convert.ToInt32 throws on text that is not a number or does not fit an int, and that case is
    /// ignored. A null string converts to 0 and is rejected with other values that are zero or
    /// less. Asking for the current channel sends nothing. Expects _chatSession to exist.
    /// </summary>
    public void changeChannel(string channel)
    {
      var channelId = 0;
      try
      {
        channelId = Convert.ToInt32(channel);
      }
      catch (Exception)
      {
        // Not a number, ignore
        return;
      }
      if (channelId <= 0 || channelId == currentChannelId)
        return;

      // Sends the stored square transform so that the player keeps the same position in the new
      // channel.
      _chatSession.sendSelectChannelMessage(channelId, localPlayerTransformOnSquare);
    }

    public void setRecommendedChannel()
    {
      _chatSession.sendRecommendChannelMessage(localPlayerTransformOnSquare);
    }

    /// <summary>
    /// Removes matching records from both the pending list and the backlog.
    /// </summary>
    public void removeChatRecords(ChatMessageType type)
    {
      _chatRecords.RemoveAll(chatRecord => chatRecord.chatMessageType == type);

      _chatRecordsBack.RemoveAll(chatRecord => chatRecord.chatMessageType == type);
    }
    /// <summary>
    /// Sends the appearance only while connected and only when it differs from the last value sent.
    /// The transform is stored even when offline, and the ChatTransform is created on first use.
    /// </summary>
    public void setSquareAppearance(bool on, Transform playerTransform = null)
    {
      if (isConnected && _isSquareAppearing != on)
      {
        _chatSession.setSquareAppearance(on);
        _isSquareAppearing = on;
      }

      if (playerTransform != null)
      {
        if (localPlayerTransformOnSquare == null)
          localPlayerTransformOnSquare = new ChatTransform();
        localPlayerTransformOnSquare.set(playerTransform);
      }
    }

    /// <summary>
    /// Nothing is sent or stored offline. While a SquareManager exists,
    /// localPlayerTransformOnSquare must already be set by setSquareAppearance.
    /// </summary>
    public void moveTo(Vector3 position, Quaternion rotation)
    {
      if (!isConnected)
        return;

      _chatSession.sendMoveTo(position, rotation);

      if (MonoSingleton<SquareManager>.hasInstance())
        localPlayerTransformOnSquare.set(position, rotation);
    }

    public void evade(int angle, bool backward)
    {
      if (isConnected)
        _chatSession.sendEvade(angle, backward);
    }

    /// <summary>
    /// Empty text and messages sent while offline are dropped silently.
    /// </summary>
    public void sendChatMessage(string msg)
    {
      if (string.IsNullOrEmpty(msg))
        return;

      if (isConnected)
        _chatSession.sendChatMessage(msg);
    }

    /// <summary>
    /// The self-whisper check runs before the connection check, so the notice is shown even
    /// offline. After sending, checkWhisperTarget reports the target as unavailable if no whisper
    /// response adds it within 2 seconds, and a local copy of the whisper is added to the log.
    /// </summary>
    public void sendWhisperMessage(string msg, string toNickname)
    {
      if (string.IsNullOrEmpty(msg))
        return;

      var account = Singleton<Account>.instance;
      var accountId = account.id;
      var accountName = account.accountNick;
      var avatarId = account.activeAvatar.id;
      var avatarCode = account.activeAvatar.dataCode;

      if (toNickname == accountName)
      {
        addSystemMessage(L10n.getText("txt_msg_chat_not_self_whisper"), true);
        return;
      }

      if (!isConnected)
        return;

      _chatSession.sendWhisperMessage(accountId, accountName, avatarId, avatarCode, toNickname, msg);

      StartCoroutine(checkWhisperTarget(toNickname));

      // createChatRecord leaves the sender fields of a Whisper record empty, so they are filled
      // here.
      var record = createChatRecord(ChatMessageType.Whisper, accountId, msg);
      if (record != null && record.isValid())
      {
        record.fromAccountNickname = accountName;
        record.fromAvatarCode = avatarCode;
        record.toAccountNickname = toNickname;
        addChatRecord(record);
      }
    }

    public void sendCampfireMessage(int campfireSlot, bool big)
    {
      if (isConnected)
        _chatSession.sendCampfireMessage(campfireSlot, big);
    }

    /// <summary>
    /// The raid and friendly-duel senders below do not check the connection and expect _chatSession
    /// to exist.
    /// </summary>
    public void sendRaidPartyInvitationMessage(DataCode.Value raidCode, ulong lobbyKey, ulong toAccountId)
    {
      var account = Singleton<Account>.instance;
      _chatSession.sendRaidPartyInvitationMessage(
        account.id, account.accountNick, raidCode, lobbyKey, toAccountId);
    }

    public void sendRaidPartyCancelInvitationMessage(ulong toAccountId)
    {
      var account = Singleton<Account>.instance;
      _chatSession.sendRaidPartyCancelInvitationMessage(account.accountNick, toAccountId);
    }

    public void sendRaidPartyRejectMessage(DataCode.Value raidCode, ulong toAccountId, InvitationRejectReason reason)
    {
      var account = Singleton<Account>.instance;
      _chatSession.sendRaidPartyRejectMessage(
        account.id, account.accountNick, raidCode, toAccountId, (int)reason);
    }

    public void sendFriendlyDualInvitationMessage(ulong toAccountId)
    {
      var account = Singleton<Account>.instance;
      var avatar = account.activeAvatar;
      _chatSession.sendFriendlyDualInvitationMessage(
        account.id, account.accountNick, avatar.id, toAccountId);
    }

    public void sendFriendlyDualCancelInvitationMessage(ulong toAccountId)
    {
      var account = Singleton<Account>.instance;
      _chatSession.sendFriendlyDualCancelInvitationMessage(account.accountNick, toAccountId);
    }

    public void sendFriendlyDualRejectMessage(ulong toAccountId, InvitationRejectReason reason)
    {
      var account = Singleton<Account>.instance;
      _chatSession.sendFriendlyDualRejectMessage(
        account.id, account.accountNick, toAccountId, (int)reason);
    }

    public void sendFriendyDualAcceptMessage(ulong toAccountId)
    {
      var account = Singleton<Account>.instance;
      var avatar = account.activeAvatar;
      _chatSession.sendFriendlyDualAcceptMessage(
        account.id, account.accountNick, avatar.id, toAccountId);
    }

    /// <summary>
    /// Rank 3 uses red markup and every other rank green. The localized template receives nickname,
    /// color, item name and place, and the result goes out as ordinary channel chat.
    /// </summary>
    public void sendItemMessage(int itemRank, string itemName, string place)
    {
      string color;
      switch (itemRank)
      {
        case 3:
          color = "[ff0000]";
          break;
        default:
          color = "[008000]";
          break;
      }
      var msg = string.Format(
        L10n.getText("txt_msg_chat_gain_player"),
        Singleton<Account>.instance.accountNick, color, itemName, place);
      sendChatMessage(msg);
    }
    #endregion

    #region Public Methods - Guild
    /// <summary>
    /// Same rules as setSquareAppearance, applied to the guild channel and its transform.
    /// </summary>
    public void setGuildAppearance(bool on, Transform playerTransform = null)
    {
      if (isConnected && _isGuildAppearing != on)
      {
        _chatSession.setGuildAppearance(on);
        _isGuildAppearing = on;
      }

      if (playerTransform != null)
      {
        if (localPlayerTransformOnGuild == null)
          localPlayerTransformOnGuild = new ChatTransform();
        localPlayerTransformOnGuild.set(playerTransform);
      }
    }

    /// <summary>
    /// Unlike sendChatMessage, this does not check the connection; it expects _chatSession to
    /// exist.
    /// </summary>
    public void sendGuildChatMessage(string msg)
    {
      if (string.IsNullOrEmpty(msg))
        return;

      _chatSession.sendGuildChatMessage(msg);
    }

    public void leaveGuildChannel()
    {
      _chatSession.leaveGuildChannel();
    }

    /// <summary>
    /// Same pattern as moveTo; localPlayerTransformOnGuild must be set before a SquareManager
    /// exists.
    /// </summary>
    public void guildMoveTo(Vector3 position, Quaternion rotation)
    {
      if (!isConnected)
        return;

      _chatSession.sendGuildMoveTo(position, rotation);

      if (MonoSingleton<SquareManager>.hasInstance())
        localPlayerTransformOnGuild.set(position, rotation);
    }
    #endregion

    #region Public Methods - Add chat message
    public void addSystemMessage(string msg, bool shouldDisplyInMiniChat = true)
    {
      // System records carry account id 0, and the text is wrapped in the system-message color
      // format.
      var record = new ChatRecord(ChatMessageType.SystemMessage, string.Format(Colors.chatSystmeMessage, msg), 0);
      record.shouldDisplyInMiniChat = shouldDisplyInMiniChat;
      addChatRecord(record);
    }

    public void addBonfireMessage(string msg, bool shouldDisplyInMiniChat = true)
    {
      // Same as addSystemMessage, but with fixed orange markup instead of the Colors format.
      var record = new ChatRecord(ChatMessageType.SystemMessage, string.Format("[ff8b24]{0}[-]", msg), 0);
      record.shouldDisplyInMiniChat = shouldDisplyInMiniChat;
      addChatRecord(record);
    }

    public void addUserMessage(string msg, bool shouldDisplyInMiniChat = true)
    {
      // Adds the text as a system record without any color wrapping.
      var record = new ChatRecord(ChatMessageType.SystemMessage, msg, 0);
      record.shouldDisplyInMiniChat = shouldDisplyInMiniChat;
      addChatRecord(record);
    }
    #endregion

    #region Public Methods - Get Chat Message
    /// <summary>
    /// Returns the live backlog list, not a copy.
    /// </summary>
    public List<ChatRecord> getChatRecordsBack()
    {
      return _chatRecordsBack;
    }

    /// <summary>
    /// Takes records off the front, oldest first, returning null when nothing is pending. Respawn,
    /// fishing and guild GUI control messages are returned but not archived; others go to the
    /// backlog, which drops its oldest entry beyond maxChatMessageCount. With a limit of 100, the
    /// 101st archived record removes the first one.
    /// </summary>
    public ChatRecord getOldestChatMessage()
    {
      if (_chatRecords.Count == 0)
        return null;

      var record = _chatRecords[0];
      _chatRecords.RemoveAt(0);

      // Respawn is matched exactly, while the fishing markers are matched with Contains because
      // their senders append data after the marker.
      if (record.message == "/trespawn/t"
        || record.message.Contains("/tfishingIdle/t")
        || record.message.Contains("/tfishingUp/t")
        || record.message.Contains("/tfishingBroadcast/t"))
        return record;

      if (ContentHelper.Guild.isContainsGuildGUIMessage(record.message)
        || ContentHelper.Guild.isContainGuildGUIMessageNonHistoryType(record.message))
        return record;

      _chatRecordsBack.Add(record);
      if (_chatRecordsBack.Count > maxChatMessageCount)
        _chatRecordsBack.RemoveAt(0);

      return record;
    }

    // Channel Chat

    public bool isChannelParticipating(ulong accountId)
    {
      return _channelParticipants.ContainsKey(accountId);
    }

    public bool isChannelParticipatingByAvatarId(ulong avatarId)
    {
      return _channelAvatars.ContainsKey(avatarId);
    }

    /// <summary>
    /// Two-step lookup, avatar id to account id to participant; returns null if either step misses.
    /// </summary>
    public Participant getChannelParticipantByAvatarId(ulong avatarId)
    {
      var accountId = 0ul;
      Participant p = null;
      if (_channelAvatars.TryGetValue(avatarId, out accountId))
        _channelParticipants.TryGetValue(accountId, out p);
      return p;
    }

    // Guild Chat    

    public bool isGuildParticipating(ulong accountId)
    {
      return _guildMembers.ContainsKey(accountId);
    }

    public bool isGuildParticipatingByAvatarId(ulong avatarId)
    {
      return _guildAvatars.ContainsKey(avatarId);
    }

    public Participant getGuildMemberByAvatarId(ulong avatarId)
    {
      var accountId = 0ul;
      Participant p = null;
      if (_guildAvatars.TryGetValue(avatarId, out accountId))
        _guildMembers.TryGetValue(accountId, out p);
      return p;
    }
    #endregion

    #region Public Methods - For tweaking message
    /// <summary>
    /// These messages travel as ordinary channel chat wrapped in marker tokens;
    /// getOldestChatMessage recognizes the markers and keeps them out of the backlog.
    /// </summary>
    public void sendRespwanMessage()
    {
      sendChatMessage("/trespawn/t");
    }

    public void sendFishingStartMessage(float rotation)
    {
      // The rotation is appended after the marker as text.
      sendChatMessage("/tfishingIdle/t" + rotation.ToString());
    }

    public void sendFishingUpMessage(int fishCode)
    {
      sendChatMessage("/tfishingUp/t" + fishCode.ToString());
    }

    public void sendFishingBroadcaset(string message)
    {
      sendChatMessage("/tfishingBroadcast/t" + message);
    }
    #endregion

    /// <summary>
    /// The prefix comes from Common.guildGUIMessages, indexed by the enum value, followed by
    /// "guildId,message"; for guildId 12 and message "x" the result is the prefix followed by
    /// "12,x".
    /// </summary>
    public void sendGuildGUIMessage(GuildHistory.HistoryType type, int guildId, string message)
    {
      var msg = string.Format("{0}{1},{2}", Common.guildGUIMessages[(int)type], guildId, message);
      sendGuildChatMessage(msg);
    }

    public void sendGuildGUIMessageNonHistoryType(GuildHistory.NonHistoryType type, int guildId, string message)
    {
      var msg = string.Format("{0}{1},{2}", Common.guildGUIMessagesNonHistoryType[(int)type], guildId, message);
      sendGuildChatMessage(msg);
    }

    /// <summary>
    /// Remove followed by Add replaces an existing entry; Add alone would throw on an existing key.
    /// </summary>
    public void updateUserInfo(ulong avatarId, OtherUserInfo userInfo)
    {
      _channelUserInfos.Remove(avatarId);
      _channelUserInfos.Add(avatarId, userInfo);
    }

    /// <summary>
    /// Stores the info only if the avatar is in the channel avatar map, and replaces any earlier
    /// entry.
    /// </summary>
    public void updateGuildUserInfo(ulong avatarId, OtherUserInfo userInfo)
    {
      if (isChannelParticipatingByAvatarId(avatarId))
      {
        _guildUserInfos.Remove(avatarId);
        _guildUserInfos.Add(avatarId, userInfo);
      }
    }

    /// <summary>
    /// Opening the window counts as reading any new whisper, so the flag is cleared and every chat
    /// indicator is refreshed.
    /// </summary>
    public void chatWindowOpened()
    {
      wasChatWindowOpened = true;
      hasNewWhisper = false;

      updateChatNewFlag();
    }

    public void chatWindowClosed()
    {
      wasChatWindowOpened = false;
    }

    #region Private Methods
    /// <summary>
    /// disconnect first resets all state and nulls both coroutine handles, so each call starts
    /// fresh coroutines. The remembered channel is used for this one connect only and is then set
    /// to 0.
    /// </summary>
    void tryToConnect()
    {
      disconnect();

      var account = Singleton<Account>.instance;
      _chatSession = new ChatSession(account.id, this);
      _chatSession.connect(
        MonoSingleton<SessionManager>.instance.getSessionId(),
        localPlayerTransformOnSquare,
        _prevChannelId);
      _prevChannelId = 0;

      if (_watchConnection == null)
        _watchConnection = StartCoroutine(watchConnection());
      if (_callPendingCallbacks == null)
        _callPendingCallbacks = StartCoroutine(doCallPendingCallback());
    }

    /// <summary>
    /// Returns early when the account has no guild or the guild channel is already entered. Without
    /// a stored guild transform, a default ChatTransform is sent. Expects _chatSession to exist.
    /// </summary>
    void tryToEnterGuildChannel()
    {
      var account = Singleton<Account>.instance;
      if (!account.isGuildJoined() || _isGuildChannelEntered)
        return;

      var guild = account.guild;
      var isInGuildHall = account.isInGuildHall;
      var transform = localPlayerTransformOnGuild;
      if (transform == null)
        transform = new ChatTransform();
      _chatSession.enterGuildChannel(
        transform, (ulong)guild.guildId, isInGuildHall);
    }

    /// <summary>
    /// Answers a whisper probe with this account's id and nickname; the sender adds the name to its
    /// whisper targets through whisperResponsed.
    /// </summary>
    void sendWhisperResponse(ulong toAccountId)
    {
      var account = Singleton<Account>.instance;
      var accountId = account.id;
      var accountName = account.accountNick;
      _chatSession.sendWhisperResponse(
          accountId, accountName, toAccountId);
    }

    /// <summary>
    /// Waits 2 seconds and shows the "unavailable" notice once if no whisper response has added the
    /// target, unless PlayManager has gone away.
    /// </summary>
    IEnumerator checkWhisperTarget(string toNickname)
    {
      // The loop body always ends with break, so at most one check runs after the 2-second wait.
      while (MonoSingleton<PlayManager>.hasInstance())
      {
        yield return new WaitForSeconds(2f);

        if (hasWhisperTarget(toNickname))
          break;

        addSystemMessage(string.Format(L10n.getText("txt_msg_chat_unavailable_whisper_target"),
          string.Format(Colors.accountNameColor, toNickname)), true);
        break;
      }
    }

    /// <summary>
    /// The local player is skipped. Participants with avatar id 0 are not tracked at all. A
    /// duplicate account or avatar id makes Dictionary.Add throw, which ends the enclosing queued
    /// closure and is logged by callPendingCallbacks. The UI hears of the avatar only after its
    /// profile request succeeds, with index being its position in the join list.
    /// </summary>
    void participantEntered(Participant p, int index)
    {
      if (p.accountId == Singleton<Account>.instance.id)
        return;

      if (p.avatarId != 0)
      {
        _channelParticipants.Add(p.accountId, p);
        _channelAvatars.Add(p.avatarId, p.accountId);

        MonoSingleton<SessionManager>.instance.getOtherUserInfoByAvatarId(
          p.avatarId, delegate(
            RequestResultCode requestResultCode,
            OtherUserInfo userInfo,
            Action retryCallback)
          {
            if (requestResultCode != RequestResultCode.OK)
            {
              MonoSingleton<SessionManager>.instance.logErrorMessage(requestResultCode);
              return;
            }

            if (userInfo == null)
              return;
            _channelUserInfos.Add(p.avatarId, userInfo);

            if (_callback != null)
              _callback.onAvatarEntered(userInfo, index);
          });
      }
    }

    /// <summary>
    /// Same as participantEntered but for guild maps, and without the avatar id 0 check, so such
    /// members are tracked.
    /// </summary>
    void guildMemberEntered(Participant p, int index)
    {
      if (p.accountId == Singleton<Account>.instance.id)
        return;

      _guildMembers.Add(p.accountId, p);
      _guildAvatars.Add(p.avatarId, p.accountId);

      MonoSingleton<SessionManager>.instance.getOtherUserInfoByAvatarId(
        p.avatarId,
        delegate(
          RequestResultCode requestResultCode,
          OtherUserInfo userInfo,
          Action retryCallback)
        {
          if (requestResultCode != RequestResultCode.OK)
          {
            MonoSingleton<SessionManager>.instance.logErrorMessage(requestResultCode);
            return;
          }

          if (userInfo == null)
            return;

          _guildUserInfos.Add(p.avatarId, userInfo);

          if (_callback != null)
          {
            _callback.onAvatarEntered(userInfo, index);
          }
        });
    }

    /// <summary>
    /// The lock is taken because session callbacks and the per-frame pump both touch the queue.
    /// </summary>
    void addPendingCallback(Action callback)
    {
      lock (_lockObject)
      {
        _pendingCallbacks.Add(callback);
      }
    }

    /// <summary>
    /// Runs the whole pass under the lock, so other callers of addPendingCallback wait until it
    /// ends. The count is read once, so entries added during the pass are cleared without running.
    /// </summary>
    void callPendingCallbacks()
    {
      lock (_lockObject)
      {
        for (int i = 0, iMax = _pendingCallbacks.Count; i < iMax; ++i)
        {
          var callback = _pendingCallbacks[i];
          try
          {
            callback();
          }
          catch (Exception e)
          {
            Debug.LogException(e);
          }
        }
        // The whole queue is cleared after the pass. A callback that throws is logged, and the
        // callbacks after it in the same pass still run.
        _pendingCallbacks.Clear();
      }
    }

    void clearPendingCallbacks()
    {
      lock (_lockObject)
      {
        _pendingCallbacks.Clear();
      }
    }

    /// <summary>
    /// For Channel and Guild, own messages take sender data from the account; other senders must be
    /// in the matching member map, otherwise null is returned. Party reads the sender from
    /// userInfo, which must not be null. Whisper returns the record with empty sender fields for
    /// the caller to fill, and all other types return null.
    /// </summary>
    ChatRecord createChatRecord(
      ChatMessageType messageType, ulong accountId, string msg, MultiPlayUserInfo userInfo = null)
    {
      var record = new ChatRecord(messageType, msg, accountId);
      // Stamps the channel current at creation, which is 0 when offline.
      record.channelId = currentChannelId;

      if (messageType == ChatMessageType.Channel || messageType == ChatMessageType.Guild)
      {
        if (accountId == Singleton<Account>.instance.id)
        {
          record.fromAccountNickname = Singleton<Account>.instance.accountNick;
          record.fromAvatarId = Singleton<Account>.instance.activeAvatar.id;
          record.fromAvatarCode = Singleton<Account>.instance.activeAvatar.dataCode;
          return record;
        }

        var p = messageType == ChatMessageType.Channel
          ? getChannelParticipant(accountId)
          : getGuildMember(accountId);
        if (p == null)
          return null;

        record.fromAccountNickname = p.accountNickname;
        record.fromAvatarId = p.avatarId;
        record.fromAvatarCode = p.avatarCode;
      }
      else if (messageType == ChatMessageType.Party)
      {
        record.fromAccountNickname = userInfo.avatarInfo.name;
        record.fromAvatarId = userInfo.avatarInfo.asAvatarId;
        record.fromAvatarCode = userInfo.avatarInfo.playerDataCode;
      }
      else if (messageType == ChatMessageType.Whisper)
      {

      }
      else
        return null;

      return record;
    }

    void clearChannelParticipants()
    {
      _channelParticipants.Clear();
      _channelUserInfos.Clear();
      _channelAvatars.Clear();
    }

    void clearGuildMembers()
    {
      _guildMembers.Clear();
      _guildAvatars.Clear();
      _guildUserInfos.Clear();
    }

    /// <summary>
    /// Existing guild records are removed from the back so that the remaining indices stay valid.
    /// History entries then pass through addChatRecord, so day separators are inserted, and
    /// campfire notices are skipped. The open dialog is refreshed only when the history has
    /// entries.
    /// </summary>
    void updateGuildChatHistory(List<GuildChannelInfo.GuildChatEntry> chatHistory)
    {
      for (int i = _chatRecords.Count - 1; i >= 0; i--)
      {
        var record = _chatRecords[i];
        if (record.isGuildMessage())
          _chatRecords.RemoveAt(i);
      }

      for (int i = 0, iMax = chatHistory.Count; i < iMax; ++i)
      {
        var entry = chatHistory[i];
        var record = new ChatRecord(ChatMessageType.Guild, entry.content, entry.accountId);
        if (!isAllowedGuildHistoryMessage(record))
          continue;
        record.fromAccountNickname = entry.username;
        record.fromAvatarId = entry.avatarId;
        record.fromAvatarCode = entry.playerCode;
        record.at = entry.time;
        record.isHistory = true;

        addChatRecord(record);
      }


      if (chatHistory.Count > 0)
      {
        var chatDlgCtrl = MonoSingleton<ChatDialogManager>.instance.chatDlgCtrl;
        if (chatDlgCtrl != null && chatDlgCtrl.enabled)
          chatDlgCtrl.refreshChatMessages();
      }
    }

    /// <summary>
    /// Copies the saved names into a new list, so later changes to the saved setting do not reach
    /// this list until the next call.
    /// </summary>
    void updateWhisperTargets()
    {
      _whisperTargets = new List<string>();

      var whisperTargets = Singleton<AccountSettingManager>.instance.setting.whisperTargets;
      if (whisperTargets != null)
        _whisperTargets.AddRange(whisperTargets);
    }

    /// <summary>
    /// Refreshes the chat indicator on each UI that currently exists; any of them may be absent.
    /// </summary>
    void updateChatNewFlag()
    {
      if (MonoSingleton<DialogMenuManager>.hasInstance())
      {
        MonoSingleton<DialogMenuManager>.instance.gameInfoUI.updateChat();
      }

      if (DialogLobby.instance != null)
      {
        DialogLobby.instance.updateChat();
      }

      if (MonoSingleton<HudController>.hasInstance())
      {
        MonoSingleton<HudController>.instance.updateChatNewFlag();
      }
    }

    /// <summary>
    /// A name already present is ignored. When more than 7 entries exist the oldest is dropped
    /// first, so 8 entries become 7 and then 8 again. The list itself is then stored in the
    /// settings and saved.
    /// </summary>
    void addWhisperTarget(ulong toAccountId, string toNickname)
    {
      if (hasWhisperTarget(toNickname))
        return;

      if (_whisperTargets.Count > 7)
        _whisperTargets.RemoveAt(0);
      _whisperTargets.Add(toNickname);

      var settingMgr = Singleton<AccountSettingManager>.instance;
      settingMgr.setting.whisperTargets = _whisperTargets;
      settingMgr.save(false);
    }

    /// <summary>
    /// The separator is added before the record so that it sits between the two days.
    /// </summary>
    void addChatRecord(ChatRecord record)
    {
      addChatSeparatorIfDayChanged(record);
      _chatRecords.Add(record);

      _lastMessageTime = record.at;
    }

    /// <summary>
    /// Only month and day are compared, not the year. No separator is added when the pending list
    /// is empty, and records added directly to _chatRecords do not update _lastMessageTime.
    /// </summary>
    void addChatSeparatorIfDayChanged(ChatRecord record)
    {
      if (_chatRecords.Count > 0
        && (_lastMessageTime.Month != record.at.Month || _lastMessageTime.Day != record.at.Day))
      {
        var separator = createDaySeparator(record.at);
        _chatRecords.Add(separator);
      }
    }

    /// <summary>
    /// Guild campfire notices are left out of the replayed history; every other message is kept.
    /// </summary>
    bool isAllowedGuildHistoryMessage(ChatRecord record)
    {
      var msgType = ContentHelper.Guild.getGuildMessageTypeNonHistoryType(record.message);
      if (msgType == GuildHistory.NonHistoryType.showGuildCampfireMsg)
        return false;

      return true;
    }

    /// <summary>
    /// Separators carry the time of the record that starts the new day and are kept out of the mini
    /// chat.
    /// </summary>
    ChatRecord createDaySeparator(DateTime time)
    {
      var record = new ChatRecord(ChatMessageType.DaySeparator, string.Empty, 0);
      record.at = time;
      record.shouldDisplyInMiniChat = false;
      return record;
    }

    bool hasWhisperTarget(string toNickname)
    {
      if (_whisperTargets.Exists(nickname => nickname == toNickname))
        return true;

      return false;
    }

    Participant getChannelParticipant(ulong accountId)
    {
      Participant p = null;
      _channelParticipants.TryGetValue(accountId, out p);
      return p;
    }

    Participant getGuildMember(ulong accountId)
    {
      Participant p = null;
      _guildMembers.TryGetValue(accountId, out p);
      return p;
    }

    /// <summary>
    /// The WaitForSeconds object is created once and reused on every pass. A session that is idle
    /// while the guild channel is not entered is reconnected if the user is logged in; tryToConnect
    /// then replaces this coroutine with a new one through disconnect. Once the channel is entered,
    /// each pass asks to enter the guild channel until guildJoined sets the flag.
    /// </summary>
    IEnumerator watchConnection()
    {
      var reconnectInterval = new WaitForSeconds(this.reconnectInterval);
      while (MonoSingleton<SessionManager>.hasInstance())
      {
        if (!(_isGuildChannelEntered || _chatSession.isConnecting || _chatSession.isConnected))
        {
          if (MonoSingleton<SessionManager>.instance.isLoggedIn)
            tryToConnect();
        }

        if (_chatSession.isConnected && _isChatChannelEntered)
        {
          tryToEnterGuildChannel();
        }

        yield return reconnectInterval;
      }
    }

    /// <summary>
    /// Runs the queued session events every frame while the session manager lives, as
    /// watchConnection does.
    /// </summary>
    IEnumerator doCallPendingCallback()
    {
      while (MonoSingleton<SessionManager>.hasInstance())
      {
        callPendingCallbacks();
        yield return null;
      }
    }
    #endregion

    #region Implements IChatSessionCallback
    /// <summary>
    /// Known codes become localized system messages. Any other code is passed to the callback, and
    /// is dropped when no callback is registered.
    /// </summary>
    public virtual void chatError(ChatCode code)
    {
      addPendingCallback(() =>
      {
        string message;
        switch (code)
        {
          case ChatCode.sameChannel:
            message = L10n.getText("txt_msg_chat_error_same");
            break;

          case ChatCode.invalidChannel:
            message = L10n.getText("txt_msg_chat_error_invalid");
            break;

          case ChatCode.accountNotFound:
            message = L10n.getText("txt_msg_chat_error_account");
            break;
          case ChatCode.sessionNotFound:
            message = L10n.getText("txt_msg_chat_error_session");
            break;

          case ChatCode.chatServerDown:
          case ChatCode.fatalError:
            message = L10n.getText("txt_msg_chat_error_chatserver");
            break;

          case ChatCode.fullChannel:
            message = L10n.getText("txt_msg_chat_error_full");
            break;

          default:
            message = string.Empty;
            break;
        }

        if (!string.IsNullOrEmpty(message))
        {
          addSystemMessage(message);
        }
        else
        {
          if (_callback != null)
            _callback.onChatError(code);
        }
      });
    }

    /// <summary>
    /// The participant maps are emptied because members arrive again through chatJoined. In a
    /// square inside the guild hall, guild appearance is on and square appearance off; in a square
    /// elsewhere, the reverse; outside a square, both are off.
    /// </summary>
    public virtual void chatConnected()
    {
      addPendingCallback(() =>
      {
        // System message
        addSystemMessage(string.Format(L10n.getText("txt_msg_chat_connected_1"), currentChannelId), true);

        clearChannelParticipants();
        clearGuildMembers();

        var account = Singleton<Account>.instance;
        var isInHall = account.isInGuildHall;
        var isInSquare = MonoSingleton<SquareManager>.hasInstance();
        _isSquareAppearing = isInSquare && !isInHall;
        _isGuildAppearing = isInSquare ? isInHall : false;

        if (_callback != null)
        {
          // Channel chat
          _callback.onChannelChanged();
        }

        // Whisper targets
        updateWhisperTargets();

        // Remembered so that the next reconnect asks for this channel.
        _prevChannelId = currentChannelId;
      });
    }

    /// <summary>
    /// The queue is cleared before the disconnect closure is added, so events still waiting from
    /// the lost session are dropped.
    /// </summary>
    public virtual void chatDisconnected()
    {
      clearPendingCallbacks();
      addPendingCallback(() =>
      {
        // System message
        addSystemMessage(L10n.getText("txt_msg_chat_disconnected"), true);

        clearChannelParticipants();
        clearGuildMembers();

        _isSquareAppearing = false;
        _isGuildAppearing = false;
        _isChatChannelEntered = false;
        _isGuildChannelEntered = false;

        if (_callback != null)
          _callback.onDisconnected();
      });
    }

    /// <summary>
    /// Without a callback the manager reports the result itself and updates the remembered channel
    /// and square appearance. With a callback it only clears the channel maps and lets the callback
    /// handle the change; the remembered channel is not updated in that case.
    /// </summary>
    public virtual void chatChannelChanged(bool isSucceeded)
    {
      addPendingCallback(() =>
      {
        if (_callback == null)
        {
          _prevChannelId = currentChannelId;

          if (isSucceeded)
          {
            addSystemMessage(string.Format(L10n.getText("txt_msg_chat_change_channel_1"), currentChannelId), true);

            var account = Singleton<Account>.instance;
            var isInChannel = account.isInAnyChannel();
            var isInHall = account.isInGuildHall;
            _isSquareAppearing = isInChannel && !isInHall;
          }
          else
          {
            addSystemMessage(L10n.getText("txt_msg_chat_change_full"), true);
          }
        }
        else
        {
          clearChannelParticipants();

          _callback.onChannelChanged();
        }
      });
    }

    public virtual void chatSystemMessage(string msg)
    {
      addPendingCallback(() =>
      {
        addSystemMessage(msg, true);
      });
    }

    /// <summary>
    /// The channel counts as entered only if the session is still connected when the closure runs,
    /// and the guild channel is then requested.
    /// </summary>
    public virtual void chatJoined(List<Participant> ps)
    {
      addPendingCallback(() =>
      {
        for (int i = 0, iMax = ps.Count; i < iMax; ++i)
        {
          participantEntered(ps[i], i);
        }

        if (_chatSession != null && _chatSession.isConnected)
        {
          _isChatChannelEntered = true;
        }

        tryToEnterGuildChannel();
      });
    }

    public virtual void chatJoined(Participant p)
    {
      addPendingCallback(() =>
      {
        participantEntered(p, 0);
      });
    }

    /// <summary>
    /// The callback is told before removal, so it still sees the participant. Unknown ids remove
    /// nothing.
    /// </summary>
    public virtual void chatLeft(ulong accountId)
    {
      addPendingCallback(() =>
      {
        Participant p;
        if (_channelParticipants.TryGetValue(accountId, out p))
        {
          if (_callback != null)
          {
            _callback.onAvatarLeft(p);
          }

          _channelAvatars.Remove(p.avatarId);
          _channelUserInfos.Remove(p.avatarId);
        }
        _channelParticipants.Remove(accountId);
      });
    }

    /// <summary>
    /// Added directly rather than through addChatRecord, so no day separator is inserted. Messages
    /// from unknown senders give a null record and are dropped.
    /// </summary>
    public virtual void chatted(ChatMessageInfo message)
    {
      addPendingCallback(() =>
      {
        var record = createChatRecord(ChatMessageType.Channel, message.accountId, message.content);
        if (record != null)
          _chatRecords.Add(record);
      });
    }

    /// <summary>
    /// Runs immediately, not through the queue. The sender is looked up in the connected multiplay
    /// game, or otherwise in the raid party, and the message is dropped if neither knows the
    /// avatar.
    /// </summary>
    public void partyChatted(ulong avatarId, string message)
    {
      var multiPlayManager = MonoSingleton<Rs2.Multi.MultiPlayManager>.instance;
      MultiPlayUserInfo userInfo = null;
      if (multiPlayManager.isConnected)
        userInfo = multiPlayManager.getGameUserInfo(avatarId);
      else
        userInfo = MonoSingleton<MultiPlayRaidManager>.instance.getPartyUserInfo(avatarId);

      if (userInfo == null)
        return;

      var record = createChatRecord(ChatMessageType.Party, userInfo.accountId, message, userInfo);
      if (record != null && record.isValid())
        _chatRecords.Add(record);
    }

    /// <summary>
    /// An empty target nickname is a probe, answered with a whisper response. Whispers meant for
    /// another nickname are ignored. hasNewWhisper is raised only while the chat window is closed.
    /// </summary>
    public virtual void whispered(WhisperMessageInfo message)
    {
      addPendingCallback(() =>
      {
        var account = Singleton<Account>.instance;
        if (string.IsNullOrEmpty(message.toNickname))
        {
          sendWhisperResponse(message.accountIdFrom);
          return;
        }
        else if (message.toNickname != account.accountNick)
          return;

        var record = createChatRecord(ChatMessageType.Whisper, message.accountIdFrom, message.content);
        if (record != null)
        {
          record.fromAccountNickname = message.fromNickname;
          record.fromAvatarId = message.avatarIdFrom;
          record.fromAvatarCode = message.avatarCodeFrom;
          _chatRecords.Add(record);
        }

        hasNewWhisper = !wasChatWindowOpened;
        updateChatNewFlag();
      });
    }

    /// <summary>
    /// The responding player becomes a whisper target, which is what checkWhisperTarget looks for.
    /// </summary>
    public virtual void whisperResponsed(WhisperResponseInfo message)
    {
      addPendingCallback(() =>
      {
        if (message.accountIdTo != Singleton<Account>.instance.id)
          return;

        addWhisperTarget(message.accountIdFrom, message.fromNickname);
      });
    }

    /// <summary>
    /// Forwarded only when a callback exists, the player is not in the guild hall and the sender is
    /// a known channel participant.
    /// </summary>
    public virtual void campfired(ulong accountId, int slot, bool big)
    {
      addPendingCallback(() =>
      {
        var p = getChannelParticipant(accountId);

        if (_callback != null)
        {
          if (Singleton<Account>.instance.isInGuildHall)
          {
            return;
          }

          if (p == null)
            return;

          _callback.onCampfired(p, slot, big);
        }
      });
    }

    /// <summary>
    /// The invitation handlers below act only on messages addressed to this account.
    /// </summary>
    public virtual void invited(InvitationMessageInfo info)
    {
      addPendingCallback(() =>
      {
        if (info.accountIdTo != Singleton<Account>.instance.id)
          return;

        InvitationMark.invited(info);
      });
    }

    public virtual void inviteCancelled(InvitationMessageInfo info)
    {
      addPendingCallback(() =>
      {
        if (info.accountIdTo != Singleton<Account>.instance.id)
          return;

        InvitationMark.inviteCancelled(info.fromNickname);
      });
    }

    public virtual void rejected(RejectMessageInfo info)
    {
      addPendingCallback(() =>
      {
        if (info.accountIdTo != Singleton<Account>.instance.id)
          return;

        InvitationMark.inviteRejected(info);
      });
    }

    public virtual void dualInvited(InvitationMessageInfo info)
    {
      addPendingCallback(() =>
      {
        if (info.accountIdTo != Singleton<Account>.instance.id)
          return;

        InvitationMark.dualInvited(info);
      });
    }

    public virtual void dualInviteCancelled(InvitationMessageInfo info)
    {
      addPendingCallback(() =>
      {
        if (info.accountIdTo != Singleton<Account>.instance.id)
          return;

        InvitationMark.dualInviteCancelled(info.fromNickname);
      });
    }

    public virtual void dualRejected(RejectMessageInfo info)
    {
      addPendingCallback(() =>
      {
        if (info.accountIdTo != Singleton<Account>.instance.id)
          return;

        // Without an active FriendlyDualRequester the rejection has no effect.
        if (FriendlyDualRequester.instance != null)
        {
          FriendlyDualRequester.instance.inviteRejected(info);
          return;
        }
      });
    }

    public virtual void dualAccepted(AcceptMessageInfo info)
    {
      addPendingCallback(() =>
      {
        if (info.accountIdTo != Singleton<Account>.instance.id)
          return;

        // Without an active FriendlyDualRequester the acceptance has no effect.
        if (FriendlyDualRequester.instance != null)
        {
          FriendlyDualRequester.instance.inviteAccepted(info);
          return;
        }
      });
    }

    /// <summary>
    /// With a callback the move is forwarded outside the guild hall for known participants. Without
    /// one, the position is stored on the participant instead.
    /// </summary>
    public virtual void movedTo(ulong avatarId, Vector3 position)
    {
      addPendingCallback(() =>
      {
        var p = getChannelParticipantByAvatarId(avatarId);
        if (_callback != null)
        {
          if (Singleton<Account>.instance.isInGuildHall)
          {
            return;
          }

          if (p == null)
            return;

          _callback.onAvatarMovedTo(avatarId, position);
        }
        else
        {
          if (p != null)
            p.setPosition(position);
        }
      });
    }

    /// <summary>
    /// Unlike movedTo, the avatar is not checked against the participant maps before being
    /// forwarded.
    /// </summary>
    public virtual void evaded(ulong avatarId, int angle, bool backward)
    {
      addPendingCallback(() =>
      {
        if (_callback != null)
        {
          if (Singleton<Account>.instance.isInGuildHall)
          {
            return;
          }

          _callback.onAvatarEvaded(avatarId, angle, backward);
        }
      });
    }

    /// <summary>
    /// Handled per entry: inside the guild hall or for unknown accounts an entry is skipped when a
    /// callback exists. Without a callback the transform is stored on the participant.
    /// </summary>
    public virtual void transformSynced(List<AccountChatTransform> transforms)
    {
      addPendingCallback(() =>
      {
        int i, iMax;
        for (i = 0, iMax = transforms.Count; i < iMax; ++i)
        {
          var accountTransform = transforms[i];
          var p = getChannelParticipant(accountTransform.accountId);
          if (_callback != null)
          {
            if (Singleton<Account>.instance.isInGuildHall)
            {
              continue;
            }

            if (p == null)
              continue;

            _callback.onAvatarTransformSynced(
              p.avatarId,
              accountTransform.transform.getPosition(),
              accountTransform.transform.getRotation());
          }
          else
          {
            if (p != null)
              p.setTransform(accountTransform.transform);
          }
        }
      });
    }
    #endregion

    #region Implements IGuildChatSessionCallback
    /// <summary>
    /// Rebuilds the guild maps from the member list, replaces guild records with the server
    /// history, and sets guild appearance only in a square inside the hall. Setting
    /// _isGuildChannelEntered stops watchConnection from requesting the guild channel again.
    /// </summary>
    public virtual void guildJoined(GuildChannelInfo channelInfo)
    {
      addPendingCallback(() =>
      {
        addSystemMessage(L10n.getText("txt_msg_chat_guild_connected"), true);

        clearGuildMembers();

        int i = 0;
        int iMax = channelInfo.users.Count;

        for (; i < iMax; ++i)
        {
          var p = channelInfo.users[i];
          guildMemberEntered(p, i);
        }

        updateGuildChatHistory(channelInfo.chatHistory);

        var account = Singleton<Account>.instance;
        var isInHall = account.isInGuildHall;
        var isInGuild = MonoSingleton<SquareManager>.hasInstance();
        _isGuildAppearing = isInGuild && isInHall;
        _isGuildChannelEntered = true;
      });
    }

    public virtual void guildLeft()
    {
      addPendingCallback(() =>
      {
        // Clearing the flag lets watchConnection request the guild channel again on a later pass.
        _isGuildChannelEntered = false;
      });
    }

    public virtual void guildMemberJoined(Participant p)
    {
      addPendingCallback(() =>
      {
        guildMemberEntered(p, 0);
      });
    }

    /// <summary>
    /// Unlike chatLeft, members are removed from the maps only when they are found.
    /// </summary>
    public virtual void guildMemberLeft(ulong accountId)
    {
      addPendingCallback(() =>
      {
        Participant p;
        if (_guildMembers.TryGetValue(accountId, out p))
        {
          if (_callback != null)
          {
            _callback.onAvatarLeft(p);
          }

          _guildAvatars.Remove(p.avatarId);
          _guildUserInfos.Remove(p.avatarId);
          _guildMembers.Remove(accountId);
        }
      });
    }

    /* guild chat message */
    public virtual void guildChatted(ChatMessageInfo message)
    {
      addPendingCallback(() =>
      {
        var record = createChatRecord(ChatMessageType.Guild, message.accountId, message.content);
        if (record != null)
          _chatRecords.Add(record);
      });
    }

    /* avatar move & transform */
    public virtual void guildMovedTo(ulong avatarId, Vector3 position)
    {
      addPendingCallback(() =>
      {
        var p = getGuildMemberByAvatarId(avatarId);
        if (_callback != null)
        {
          if (Singleton<Account>.instance.isInGuildHall)
          {
            return;
          }

          if (p == null)
            return;

          _callback.onAvatarMovedTo(avatarId, position);
        }
        else
        {
          if (p != null)
            p.setPosition(position);
        }
      });
    }

    /// <summary>
    /// Unknown members are skipped before the callback check, so the null test in the else branch
    /// is always true.
    /// </summary>
    public virtual void guildTransformSynced(List<AccountChatTransform> transforms)
    {
      addPendingCallback(() =>
      {
        int i, iMax;
        for (i = 0, iMax = transforms.Count; i < iMax; ++i)
        {
          var accountTransform = transforms[i];
          var p = getGuildMember(accountTransform.accountId);
          if (p == null)
            continue;

          if (_callback != null)
          {
            if (Singleton<Account>.instance.isInGuildHall)
            {
              continue;
            }

            _callback.onAvatarTransformSynced(
              p.avatarId, accountTransform.transform.getPosition(), accountTransform.transform.getRotation());
          }
          else
          {
            if (p != null)
              p.setTransform(accountTransform.transform);
          }
        }
      });
    }

    public virtual void guildServerDown()
    {
      // Clearing the flag lets watchConnection try the guild channel again on a later pass.
      addPendingCallback(() =>
      {
        _isGuildChannelEntered = false;
        addSystemMessage(L10n.getText("txt_msg_chat_guild_disconnected"), true);
      });
    }

    /// <summary>
    /// The session asks this to decide appearance; the player appears only while a UI callback is
    /// registered.
    /// </summary>
    public virtual bool shouldAppear()
    {
      return _callback != null;
    }
    #endregion
  }
}
