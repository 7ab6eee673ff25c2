/*
 * Fills one chat balloon's widgets from a ChatRecord: portrait, name line, message text, optional
 * time and a background tint chosen by message type. updateMessage also stores the sender's avatar
 * id and nickname in fields. gevNameClicked later reads those fields to open the sender's info
 * popup, so it has nothing to act on until updateMessage has run. The portrait and name are hidden
 * when the previous record came from the same source, so runs of messages from one sender read as
 * a single group. eventCloseChatDialog is handed to the popup, or invoked after user info opens
 * through the session request path.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
    public class ChatMessageBalloon : MonoBehaviour
    {
        public delegate void EventCloseChatDialog();
        
        [SerializeField]
        GUIChatMessageBalloon guiLinker;

        /// <summary>
        /// Pairs a message type with the background colour used for balloons of that type.
        /// </summary>
        [Serializable]
        struct GUIMessageTypeColor
        {
            public ChatMessageType chatMsgType;
            public Color bgColor;
        }
        /// <summary>
        /// getBGColor scans this array in order, so the first entry for a type wins. Types with no
        /// entry fall back to white.
        /// </summary>
        [SerializeField]
        GUIMessageTypeColor[] bgColors;

        /// <summary>
        /// Set by updateMessage and read when the name is clicked or user info is requested. A
        /// value of zero makes gevNameClicked return without opening anything.
        /// </summary>
        private UInt64 _avatarId;
        private string _nickName;

        /// <summary>
        /// May be null. Every place that raises it checks for null first or hands it on unchanged.
        /// </summary>
        public EventCloseChatDialog eventCloseChatDialog;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateMessage(ChatRecord chatRecord, ChatRecord lastChatRecord, bool reposiotionTable)
        {
            _avatarId = chatRecord.fromAvatarId;

            // Stays empty for system messages and when no player template matches the avatar code.
            string prefixPortraitName = string.Empty;
            if (!chatRecord.isSystemMessage())
            {
                PlayerTemplate playerTemplate = BaseDataTable<PlayerTable, PlayerTemplate, DataCode.Value>.instance.getTemplate(chatRecord.fromAvatarCode);
                if (playerTemplate != null)
                    prefixPortraitName = playerTemplate.portraitName;
            }

            string prefix = ChatManager.makeChatPrefix(chatRecord);
            _nickName = chatRecord.fromAccountNickname;
            // A whisper's name line uses a localized template instead of the chat prefix. Your own
            // whisper shows the recipient under the "to" key. Any other whisper shows the sender
            // under the "from" key.
            if (chatRecord.isWhisperMessage())
            {
                string nickName = _nickName;
                string messageKey = "txt_msg_chat_from_whisper";
                if (chatRecord.isMyWhisper())
                {
                    nickName = chatRecord.toAccountNickname;
                    messageKey = "txt_msg_chat_to_whisper";
                }
                guiLinker.nickName.text = string.Format(L10n.getText(messageKey), string.Format(Colors.accountNameColor, nickName));
            }
            else
            {
                guiLinker.nickName.text = prefix + string.Format(Colors.accountNameColor, _nickName);
            }

            guiLinker.message.text = chatRecord.message;
            guiLinker.leaderIcon.mainTexture = MonoSingleton<ResourceManager>.instance.loadCardIconTexture(prefixPortraitName);
            updateMsgBGColor(chatRecord.chatMessageType);

            // printedSize is read after the text is assigned, so it measures this message. For
            // example, a 520-wide text is clamped to width 400 and wraps by growing in height. A
            // 300-wide text lets the label size itself freely.
            float messageWidth = guiLinker.message.printedSize.x;
            if (messageWidth > 400)
            {
                guiLinker.message.overflowMethod = UILabel.Overflow.ResizeHeight;
                guiLinker.message.width = 400;
            }
            else
            {
                guiLinker.message.overflowMethod = UILabel.Overflow.ResizeFreely;
            }

            // The time label is optional on the prefab, so it is only filled when present.
            if (guiLinker.time != null)
            {
                guiLinker.time.text = string.Format("{0:t}", chatRecord.at);
            }

            // isFromSameSource returns false for a null previous record, so the first balloon
            // always shows its portrait and name.
            bool isSameSource = chatRecord.isFromSameSource(lastChatRecord);
            guiLinker.leaderIcon.gameObject.SetActive(!isSameSource);
            guiLinker.nickName.gameObject.SetActive(!isSameSource);

            // Only done on request, and it needs a UITable component on the parent object.
            if (reposiotionTable)
            {
                transform.parent.GetComponent<UITable>().repositionNow = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void reqGetOtherUserInfo()
        {
            MonoSingleton<SessionManager>.instance.getOtherUserInfoByAvatarId(_avatarId, onGetOtherUserInfo);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void onGetOtherUserInfo(RequestResultCode requestResultCode, Protocol.OtherUserInfo value, Action retryCallback)
        {
            // On failure the retry callback is passed to the shared error handler, and neither the
            // user info dialog nor the close event follows.
            if (!SessionManager.isOK(requestResultCode))
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                return;
            }

            MonoSingleton<DialogMenuManager>.instance.openUserInfo(value);
            if (eventCloseChatDialog != null)
                eventCloseChatDialog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void updateMsgBGColor(ChatMessageType chatMsgType)
        {
            if (null == guiLinker.msgBg)
                return;

            guiLinker.msgBg.color = getBGColor(chatMsgType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        Color getBGColor(ChatMessageType chatMsgType)
        {
            // Linear search; the array is expected to be short, one entry per coloured type.
            for (int index = 0, lenght = bgColors.Length; index < lenght ; index++)
            {
                if (bgColors[index].chatMsgType == chatMsgType)
                    return bgColors[index].bgColor;
            }

            return Color.white;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevNameClicked()
        {
            if (!MonoSingleton<DialogMenuManager>.hasInstance())
                return;

            // Zero means updateMessage has not set a sender, so there is no one to look up.
            if (0UL == _avatarId)
                return;

            // While a PlayManager exists and its play is not finished, a localized bottom alert is
            // shown instead of the popup.
            if (MonoSingleton<PlayManager>.hasInstance() && false == MonoSingleton<PlayManager>.instance.isFinished)
            {
                string msg = L10n.getText("txt_msg_userinfo_not_allowed");
                AlertMessage.showBottomMessage(msg, Colors.alertCampfireEffectColor, 0.8f);
                return;
            }

            MonoSingleton<CommonOtherUserInfo>.instance.openUserInfoPopup(_avatarId, _nickName, eventCloseChatDialog);
        }
    }
}
