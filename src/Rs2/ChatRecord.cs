/*
 * Holds one chat message's data, plus yes/no questions about its type and sender that the chat
 * views use to format, filter and group messages. Only type, text, sender account and time are set
 * at construction; the other fields are assigned afterwards.
 */
using System;
using System.Runtime.CompilerServices;

namespace Rs2
{
    /// <summary>
    /// This is a data sent by the server
    /// </summary>
    public class ChatRecord
    {
        public ChatMessageType chatMessageType;
        public UInt64 fromAccountId;
        /// <summary>
        /// Used by the balloon view to look up user info; zero there means no lookup.
        /// </summary>
        public UInt64 fromAvatarId;
        public DataCode.Value fromAvatarCode;
        public string fromAccountNickname;
        /// <summary>
        /// Non-empty on your own whisper, where it names the recipient; see isMyWhisper.
        /// </summary>
        public string toAccountNickname;
        public String message;
        public bool shouldDisplyInMiniChat;
        public DateTime at;
        public bool isHistory;
        public int channelId;

        /// <summary>
        /// A new record is stamped with the current server time and shows in the mini chat too;
        /// callers change both where they need to, e.g. for history entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChatRecord(ChatMessageType chatMessageType, string message, UInt64 fromAccountId)
        {
            this.chatMessageType = chatMessageType;
            this.message = message;
            this.fromAccountId = fromAccountId;
            this.at = TimeManager.serverTime;
            this.shouldDisplyInMiniChat = true;
        }

        /// <summary>
        /// Day separators are kept out of lobby chat; all other types are shown there.
        /// </summary>
        public bool shouldDisplyInLobbyChat
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (!isDaySeparator());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isValid()
        {
            // A day separator is valid without text. Every other type needs a non-empty message.
            return (chatMessageType == ChatMessageType.DaySeparator || !string.IsNullOrEmpty(this.message));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isSystemMessage()
        {
            return (this.chatMessageType == ChatMessageType.SystemMessage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isChannelMessage()
        {
            return this.chatMessageType == ChatMessageType.Channel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isPartyMessage()
        {
            return (this.chatMessageType == ChatMessageType.Party);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isGuildMessage()
        {
            return (this.chatMessageType == ChatMessageType.Guild);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isWhisperMessage()
        {
            return (this.chatMessageType == ChatMessageType.Whisper);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isDaySeparator()
        {
            return (this.chatMessageType == ChatMessageType.DaySeparator);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isMine()
        {
            // Compares against the id of the account singleton, so the answer depends on which
            // account is logged in.
            return this.fromAccountId == Singleton<Account>.instance.id;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isMyWhisper()
        {
            // True for your own record with a recipient nickname set. The whisper view uses this
            // to choose the "to" wording over the "from" wording.
            return this.isMine() && !string.IsNullOrEmpty(this.toAccountNickname);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChatFilterType toChatFilterType()
        {
            // Channel, system and day separator messages all fall to the default and map to the
            // All filter.
            switch (this.chatMessageType)
            {
                case ChatMessageType.Guild:
                    return ChatFilterType.Guild;
                case ChatMessageType.Party:
                    return ChatFilterType.Party;
                case ChatMessageType.Whisper:
                    return ChatFilterType.Whisper;
                default:
                    return ChatFilterType.All;
            }
        }

        /// <summary>
        /// Compare 2 ChatRecord and returns the result if the 2 display at the same Background.
        /// This method compares ChatType, FromAccountId and ChannelId, and also toAccountNickname if ChatType is Whisper.
        /// </summary>
        /// <param name="other"></param>
        /// <returns> returns true if the 2 records is from same Partner,otherwise returns false. </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isFromSameSource(ChatRecord other)
        {
            if (other == null)
                return false;

            if (this.chatMessageType != other.chatMessageType)
                return false;

            if (this.fromAccountId != other.fromAccountId)
                return false;

            if (this.channelId != other.channelId)
                return false;

            // Whispers also compare the recipient. Your whispers to two different people therefore
            // start separate groups even though the sender, type and channel match.
            if (this.chatMessageType == ChatMessageType.Whisper)
            {
                if (this.toAccountNickname != other.toAccountNickname)
                    return false;
            }

            return true;
        }
    }
}
