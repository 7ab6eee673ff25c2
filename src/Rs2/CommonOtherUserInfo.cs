/*
 * Singleton front for the popup that shows another user's info. Init loads the
 * "CommonOtherUserInfo" GUI object, parents it under this object and keeps its
 * DialogOtherUserInfo. openUserInfoPopup, hide and back pass straight to that dialog and do
 * nothing if it failed to load.
 */
using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// 통합 프로필창.
    /// 어디서든 아바타나 이름을 클릭해서 누른 사람의 프로필창을 보여줄수 있는 컨트롤러
    /// </summary>
    public class CommonOtherUserInfo : MonoSingleton<CommonOtherUserInfo>
    {
        public DialogOtherUserInfo otherUserInfo { get; private set; }

        /// <summary>
        /// False while the dialog is missing, so callers can check it before Init has loaded
        /// anything.
        /// </summary>
        public bool isOpen => this.otherUserInfo!=null && this.otherUserInfo.isOpen;
        
        public override void Init()
        {
            loadResource();
        }

        /// <summary>
        /// 팝업열기
        /// </summary>
        /// <param name="targetId"></param>
        /// <param name="targetName"></param>
        public void openUserInfoPopup(ulong targetId, string targetName, ChatMessageBalloon.EventCloseChatDialog eventCloseChatDialog = null)
        {
            if (this.otherUserInfo != null)
            {
                // The optional close-chat event is handed to the dialog along with the target's id
                // and name.
                this.otherUserInfo.openUserInfoPopup(targetId, targetName, eventCloseChatDialog);
            }
        }

        /// <summary>
        /// 팝업 숨기기.
        /// </summary>
        public void hide()
        {
            if (this.otherUserInfo != null)
            {
                this.otherUserInfo.hide();
            }
        }
        
        public void back()
        {
            if (this.otherUserInfo != null)
            {
                this.otherUserInfo.backBtnAction();
            }
        }
        
        /// <summary>
        /// 리소스를 로딩함.
        /// </summary>
        private void loadResource()
        {
            // Loads the dialog only once; if the load returns null, the field stays null and every
            // later call does nothing.
            if (this.otherUserInfo == null)
            {
                var gameObject = MonoSingleton<ResourceManager>.instance.loadGui("CommonOtherUserInfo");
                if (gameObject != null)
                {
                    gameObject.transform.parent = this.gameObject.transform;

                    this.otherUserInfo = gameObject.GetComponent<DialogOtherUserInfo>();
                }
            }
        }
    }
}
