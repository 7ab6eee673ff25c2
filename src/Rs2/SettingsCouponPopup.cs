/*
 * A coupon-entry popup. openCouponPopup shows it with both fields emptied, and gevSendCoupon
 * checks the entered code locally before sending it with the account id through SessionManager. A
 * successful reply closes the popup once the user confirms the message. The GUIDepthObject on the
 * same object is given CloseEvent, so a close triggered from there takes the same gevClose path as
 * the close button.
 */
using UnityEngine;

namespace Rs2
{
    public class SettingsCouponPopup : MonoBehaviour
    {
        [SerializeField] private UILabel                couponCodeLabel = null;
        [SerializeField] private UIInput                couponInput = null;


		//--------------------------------------------
		public SettingsCouponPopup () {}


        //--------------------------------------------
        private void	Awake()
        {
            GUIDepthObject guiDepthObject = gameObject.GetComponent<GUIDepthObject>();
            // Hooks the depth object's close request into gevClose, so both ways of closing only
            // deactivate this object.
            guiDepthObject.closeEvent = CloseEvent;
        }


        //--------------------------------------------
        public void openCouponPopup()
        {
            gameObject.SetActive(true);
            // Both fields are reset on every open, so text from an earlier attempt is not sent
            // again.
            couponCodeLabel.text = string.Empty;
            couponInput.value = string.Empty;
        }


        //--------------------------------------------
        public void gevClose()
        {
            gameObject.SetActive(false);
		}


        //--------------------------------------------
        public void gevSendCoupon()
        {
            // The code is taken from couponCodeLabel's text; couponInput is only cleared, never
            // read, here.
            string code = couponCodeLabel.text;
            if (code.Length == 0)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_coupon_empty"), null);
                return;
            }

            // Non-empty codes shorter than 16 characters are rejected without a request; for
            // example, a 10-character code shows the wrong-coupon message, while a 16-character
            // one goes to the server.
            if (code.Length < 16)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_coupon_wrong"), null);
                return;
            }

            MonoSingleton<SessionManager>.instance.useServiceCoupon(Singleton<Account>.instance.id,
                                                                    code,
                                                                    (requestResultCode, value, retryCallback) => {
                                            // On success the popup closes only after the user
                                            // dismisses the message; any other result code goes to
                                            // SessionManager's shared error handling together with
                                            // the retry callback.
                                            if (SessionManager.isOK(requestResultCode))
                                            {
                                                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_coupon_complete"), (actionType) => {gevClose();});
                                            }
                                            else
                                            {
                                                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                                            }
                                        });
        }


        //--------------------------------------------
        private void    CloseEvent()
        {
            gevClose();
        }



    }
}
