using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// 통합 프로필창.
    /// 어디서든 아바타나 이름을 클릭해서 누른 사람의 프로필창을 보여줄수 있는 컨트롤러
    /// </summary>
    public class CommonAvatarInfo : MonoSingleton<CommonAvatarInfo>
    {
        /// <summary>
        /// Stays null when the prefab fails to load or has no DialogAvatarInfo, so every public
        /// method checks it before use.
        /// </summary>
        public DialogAvatarInfo avatarInfo { get; private set; }

        public bool isOpen => this.avatarInfo!=null && this.avatarInfo.isOpen;
        
        /// <summary>
        /// Loads the window once when the singleton starts; later calls skip loading because
        /// loadResource returns early once avatarInfo is set.
        /// </summary>
        public override void Init()
        {
            loadResource();
        }

        /// <summary>
        /// 아바타 정보창 열기.
        /// </summary>
        /// <param name="accountId">대상</param>
        /// <param name="targetId">지금 보는 사람</param>
        public void openAvatarInfo(ulong accountId, ulong targetId)
        {
            if (this.avatarInfo != null)
            {
                this.avatarInfo.openAvatarInfo(accountId, targetId);
            }
        }

        /// <summary>
        /// 아바타 정보창 숨기기.
        /// </summary>
        public void hide()
        {
            if (this.avatarInfo != null)
            {
                this.avatarInfo.hide();
            }
        }
        
        /// <summary>
        /// Forwards the back button to the window, so back handling for the profile lives in
        /// DialogAvatarInfo.
        /// </summary>
        public void back()
        {
            if (this.avatarInfo!=null)
            {
                this.avatarInfo.backBtnAction();
            }
        }
        
        /// <summary>
        /// 리소스를 로딩함.
        /// </summary>
        private void loadResource()
        {
            if (this.avatarInfo == null)
            {
                var gameObject = MonoSingleton<ResourceManager>.instance.loadGui("CommonAvatarInfo");
                if (gameObject != null)
                {
                    // Parenting to the singleton's object keeps the window alive and grouped with
                    // its controller.
                    gameObject.transform.parent = this.gameObject.transform;

                    this.avatarInfo = gameObject.GetComponent<DialogAvatarInfo>();
                }
            }
        }
    }
}
