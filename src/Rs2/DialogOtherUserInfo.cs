using System;
using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// 통합 프로필 팝업.
    /// Shows the name of the picked user with the actions on that user: view the user's info, or
    /// whisper to the user.
    /// </summary>
    public class DialogOtherUserInfo : MonoBehaviour
    {
        [SerializeField]
        private UILabel nameLabel;

        public Action backBtnAction;

        private bool _isOpen;
        private ulong _targetId;
        private string _targetName;
        private ChatMessageBalloon.EventCloseChatDialog _eventCloseChatDialog;

        public bool isOpen
        {
            get
            {
                return this._isOpen;
            }
        }

        /// <summary>
        /// targetId is the avatar id of the user. The close-chat event runs when an action leaves
        /// for another dialog, so the chat that opened this popup closes with it.
        /// </summary>
        public void openUserInfoPopup(ulong targetId, string targetName, ChatMessageBalloon.EventCloseChatDialog eventCloseChatDialog = null)
        {
            this._targetId = targetId;
            this._targetName = targetName;
            this._eventCloseChatDialog = eventCloseChatDialog;
            this.backBtnAction = this.hide;

            if (this.nameLabel != null)
                this.nameLabel.text = string.Format(Colors.accountNameColor, targetName);

            this.setVisible(true);
        }

        public void hide()
        {
            this.setVisible(false);
        }

        public void gevClosePopup()
        {
            this.hide();
        }

        // 정보보기
        public void gevShowUserInfo()
        {
            MonoSingleton<SessionManager>.instance.getOtherUserInfoByAvatarId(this._targetId, (requestResultCode, value, retryCallback) =>
            {
                // On failure the popup stays open and the error handler owns the retry.
                if (!SessionManager.isOK(requestResultCode))
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                    return;
                }

                this.hide();
                MonoSingleton<DialogMenuManager>.instance.openUserInfo(value);
                this.closeChatDialog();
            });
        }

        // 귓속말
        public void gevWhisper()
        {
            this.hide();

            ChatDlgCtrl chatDialog = FindObjectOfType<ChatDlgCtrl>();
            if (chatDialog != null)
                chatDialog.prepareWhisper(this._targetName);
        }

        private void closeChatDialog()
        {
            if (this._eventCloseChatDialog != null)
                this._eventCloseChatDialog();
        }

        private void setVisible(bool on)
        {
            this.gameObject.SetActive(on);
            this._isOpen = on;
        }
    }
}
