using System;
using UnityEngine;

namespace Rs2
{
    /// <summary>
    ///  길드 마크 변경 확정 팝업 컨트롤러
    /// </summary>
    public class ConfirmChangeGuildMarkPopup : MonoBehaviour
    {
        #region Structures

        /// <summary>
        ///  인스펙터 창과 연동되는 오브젝트 핸들
        /// </summary>
        [Serializable] private struct GUIConfirmChangeGuildMark
        {
            //! 변경 전 마크 스프라이트
            public UISprite before;
            //! 변경 후 마크 스프라이트
            public UISprite after;
            //! 변경 안내 텍스트
            public UILabel desc;
            //! 지불 수단 아이콘
            public UISprite payType;
            //! 지불 수단 비용 텍스트
            public UILabel cost;
        }

        #endregion

        #region Fields

        // === Component ===
        [SerializeField] GUIConfirmChangeGuildMark guiLinker;

        //! 마크 변경 확정 시 호출될 콜백
        Action _confirmCallback;

        #endregion

        /// <summary>
        ///  마크 변경 확정 팝업 구성
        /// </summary>
        public void setPopup(string beforeName, string afterName, PaymentMethod payMethod, uint cost, System.Action confirmCallback)
        {
            // The popup is activated first, so the widgets below are already live when they are
            // filled.
            gameObject.SetActive(true);

            guiLinker.before.spriteName = beforeName;
            guiLinker.after.spriteName = afterName;
            // The description always names the cash label, whatever payMethod is passed. Only the
            // icon and the amount follow the arguments.
            guiLinker.desc.text = string.Format(L10n.getText("txt_msg_guild_change_mark_desc"), L10n.getText("txt_ui_cash"), cost);
            // Payment icons are looked up in the etcItem atlas, so the sprite name must exist
            // there.
            guiLinker.payType.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas("etcItem");
            guiLinker.payType.spriteName = IconPayment.getPaymentIcon(payMethod);
            guiLinker.cost.text = L10n.toIntString(cost);

            _confirmCallback = confirmCallback;
        }

        /// <summary>
        ///  마크 변경 확정 팝업에서 확정/취소에 따른 동작 연출 후 팝업 종료
        /// </summary>
        void closePopup(bool confirm)
        {
            // Only confirmation invokes the callback. Cancelling just hides the popup.
            if (confirm && _confirmCallback != null)
                _confirmCallback();

            gameObject.SetActive(false);
        }

        #region UI Events

        /// <summary>
        ///  마크 변경 선택 시
        /// </summary>
        public void gevConfirmChange()
        {
            closePopup(true);
        }
        /// <summary>
        ///  변경 취소 선택 시
        /// </summary>
        public void gevClose()
        {
            closePopup(false);
        }
        #endregion
    }
}
