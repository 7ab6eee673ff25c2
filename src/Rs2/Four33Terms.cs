/*
 * Displays the terms of service and privacy policy in two web views and records the player's
 * agreement. show instantiates the dialog under the UI root and calls openWebView, which loads
 * both pages and sets the button label. The agree button, Escape and a close through the depth
 * system all run gevAgreement, so dismissing the dialog counts as agreeing. gevAgreement tears the
 * dialog down and queues doPopupAgreed, which records the agreement and runs the callback.
 */
using Rs2;
using Rs2.Protocol;
using System;
using UnityEngine;

namespace Rs2
{
    public class Four33Terms : MonoBehaviour
    {
        [SerializeField]
        private WebViewSprite termsSprite;

        [SerializeField]
        private WebViewSprite privacySprite;

        [SerializeField]
        private UILocalize okButtonLabelLocalize;

        private Action _agreeTerms;

        private void Awake()
        {
            GUIDepthObject component = GetComponent<GUIDepthObject>();
            component.closeEvent = new Action(Close);
        }

        private void Update()
        {
            if (Input.GetKeyUp(KeyCode.Escape) && !Singleton<DialogBaseOrderController>.hasInstance())
            {
                gevAgreement();
            }
        }

        public void gevAgreement()
        {
            termsSprite.close();
            privacySprite.close();
            base.transform.parent = null;
            gameObject.SetActive(false);
            UnityEngine.Object.Destroy(base.gameObject);
            MainThreadManager.Run(new Action(doPopupAgreed));
        }

        public void openWebView(string termsUrl, string privacyUrl, Action callback)
        {
            termsSprite.open(termsUrl);
            // The privacy page is queued through MainThreadManager instead of being opened in the
            // same call as the terms page.
            MainThreadManager.Run(() => privacySprite.open(privacyUrl));
            this._agreeTerms = callback;
            // The button text key depends on whether a callback is waiting on agreement.
            if (callback == null)
            {
                okButtonLabelLocalize.key = "txt_ui_ok";
            }
            else
            {
                okButtonLabelLocalize.key = "txt_ui_agree";
            }
        }

        public static void show(UIRoot uiRoot, Action callback = null)
        {
            GameObject original = MonoSingleton<ResourceManager>.instance.loadGuiPrefab("dormenia_terms");
            GameObject gameObject = NGUITools.AddChild(uiRoot.gameObject, original);
            Four33Terms component = gameObject.GetComponent<Four33Terms>();
            component.openWebView("http://game-api.example/webview/terms/service.aspx", "http://game-api.example/webview/terms/privacy.aspx", callback);
        }

        private void doPopupAgreed()
        {
            string textMessage = null;
            // Only the first agreement is stored and announced with a toast showing today's date
            // as yyyy/MM/dd; later agreements only run the callback.
            if (!Settings.isTermsAgreed())
            {
                Settings.setTermsAgreed();
                string format = L10n.getText("txt_msg_setting_permission_push");
                DateTime now = DateTime.Now;
                textMessage = string.Format(format, now.ToString("yyyy/MM/dd"));
            }
            if (!string.IsNullOrEmpty(textMessage))
            {
                AndroidToast.ShowToastNotification(textMessage);
            }
            if (this._agreeTerms != null)
            {
                this._agreeTerms();
            }
        }

        private void Close()
        {
            gevAgreement();
        }
    }
}
