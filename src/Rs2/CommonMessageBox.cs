/*
 * Singleton front for one shared message box dialog. Init loads the "CommonMessageBox" GUI object,
 * parents it under this object and keeps its DialogMessageBox, and the show methods then pass the
 * text, button labels (localized defaults where not given) and callback to that dialog. If the
 * dialog did not load, showOk and showYesNo use native Android popups instead and turn the native
 * result into a MessageBoxAction for the same callback. _id records which caller opened the
 * current box, so hide(int) closes only that caller's box. showExpeditionFailure can add a
 * countdown that presses OK on its own when it runs out.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Rs2
{
    public class CommonMessageBox : MonoSingleton<CommonMessageBox>
    {
        public DialogMessageBox messageBox { get; private set; }
        /// <summary>
        /// Owner tag of the open box: 0 after every show method except showYesNoAnother, which
        /// stores its id.
        /// </summary>
        private int _id; 

        public bool isOpen => this.messageBox != null && this.messageBox.isOpen;

        public override void Init()
        {
            loadResource();
        }

        #region static
        /// <summary>
        /// ok, 안드로이드 팝업창.
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="callback"></param>
        public static void showNativeOkPoup(string msg, Action callback)
        {
            // The loading screen is hidden before the native popup opens.
            LoadingSceneController.hide(null);
            // The callback runs on any completion result, so dismissing the popup also counts as
            // OK.
            AndroidMessage.Create("", msg, L10n.getText("txt_ui_ok"))
                .ActionComplete += (result) =>
            {
                callback();
            };
        }

        /// <summary>
        /// yes no 안드로이드 팝업창
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="callback"></param>
        public static void showNativeYesNoPoup(string msg, Action<bool> callback, string title = null, string yes = null, string no = null)
        {
            LoadingSceneController.hide(null);
            if (yes == null)
            {
                yes = L10n.getText("txt_ui_yes");
            }
            if (no == null)
            {
                no = L10n.getText("txt_ui_no");
            }
            if (title == null)
            {
                // A null title becomes an empty string before it is passed to
                // AndroidDialog.Create.
                title = String.Empty;
            }
            AndroidDialog.Create(title, msg, yes, no)
                .ActionComplete += (result) => 
            {
                // Only AndroidDialogResult.YES maps to true; every other result, including a
                // dismissal, reports false.
                callback(result == AndroidDialogResult.YES);
            };
        }

        #endregion
        /// <summary>
        /// 확인창
        /// </summary>
        /// <param name="body"></param>
        /// <param name="callback"></param>
        public void showOk(string body, Action<MessageBoxAction> callback = null)
        {
            // Clearing the id means a later hide(int) call with a nonzero id will not close this
            // box.
            this._id = 0;
            if (this.messageBox != null)
            {
                messageBox.showOk(body, L10n.getText("txt_ui_ok"), callback);
            }
            else
            {
                // Fallback when no dialog is loaded; the native OK is reported to the caller as
                // MessageBoxAction.Ok.
                showNativeOkPoup(body, () =>
                {
                    callback?.Invoke(MessageBoxAction.Ok);
                });
            }
        }

        /// <summary>
        /// 확인창
        /// </summary>
        /// <param name="body"></param>
        /// <param name="callback"></param>
        public void showOk(string body, string ok, Action<MessageBoxAction> callback = null)
        {
            this._id = 0;
            if (this.messageBox != null)
            {
                messageBox.showOk(body, ok, callback);
            }
            else
            {
                showNativeOkPoup(body, () =>
                {
                    callback?.Invoke(MessageBoxAction.Ok);
                });
            }
        }

        /// <summary>
        /// 원정실패창1
        /// </summary>
        /// <param name="body"></param>
        /// <param name="callback"></param>
        public void showExpeditionFailure(string body, Action<MessageBoxAction> callback, int timeout=0)
        {
            this._id = 0;
            messageBox.showOk(body, L10n.getText("txt_ui_ok"), callback);
            // The extra image is switched on after showOk has filled in the dialog.
            messageBox.expeditionFailureImage.SetActive(true);

            // A timeout of 0 or less shows no countdown, so the box stays until the user closes
            // it.
            if (0 < timeout) {
                // The coroutine is started on the message box component rather than on this
                // singleton.
                messageBox.StartCoroutine(this.doWaitTimeout(timeout));
            }
        }

        /// <summary>
        /// 예 / 아니오
        /// </summary>
        /// <param name="body"></param>
        /// <param name="callback"></param>
        public void showYesNo(string body, Action<MessageBoxAction> callback)
        {
            this._id = 0;
            if (this.messageBox != null)
            {
                messageBox.showYesNo(body, L10n.getText("txt_ui_yes"), L10n.getText("txt_ui_no"), callback);
            }
            else
            {
                // The native yes/no result is turned back into MessageBoxAction.Yes or No so
                // callers handle both paths the same way.
                showNativeYesNoPoup(body,
                    (result) =>
                    {
                        callback(result ? MessageBoxAction.Yes : MessageBoxAction.No);
                    });
            }
        }

        public void showYesNo(string body, string yes, string no, Action<MessageBoxAction> callback)
        {
            this._id = 0;
            if (this.messageBox!=null)
            {
                messageBox.showYesNo(body, yes, no, callback);
            }
            else
            {
                showNativeYesNoPoup(body,
                    (result) =>
                    {
                        callback(result ? MessageBoxAction.Yes : MessageBoxAction.No);
                    }, null, yes, no);
            }
        }
        
        public void showYesNoAnother(int id,string body, string yes, string no, string another, Action<MessageBoxAction> callback)
        {
            // Storing the caller's id lets only that caller close this box through hide(int).
            this._id = id;
            messageBox.showYesNoAnother(body, yes, no, another, callback);
        }

        /// <summary>
        /// 숨김.
        /// </summary>
        public void hide()
        {
            if (this.messageBox != null)
            {
                messageBox.hide();
            }
        }
        
        public void hide(int id)
        {
            // Example: after showYesNoAnother(7, …), hide(7) closes the box, but if showOk has run
            // since then, _id is 0 and hide(7) does nothing.
            if (this._id == id)
            {
                if (this.messageBox != null)
                {
                    messageBox.hide();
                }    
            }            
        }

        public void back()
        {
            if (this.messageBox != null)
            {
                messageBox.backBtnAction();
            }
        }

        /// <summary>
        /// 리소스를 로딩함.
        /// </summary>
        private void loadResource()
        {
            if(this.messageBox == null)
            {
                var gameObject = MonoSingleton<ResourceManager>.instance.loadGui("CommonMessageBox");
                if (gameObject != null)
                {
                    gameObject.transform.parent = this.gameObject.transform;

                    this.messageBox = gameObject.GetComponent<DialogMessageBox>();
                }
            }
        }
        
        private IEnumerator doWaitTimeout(int timeout)
        {
            // Counts down once per second: a timeout of 3 shows 3, 2 and 1, each for one second,
            // then hides the label and presses OK.
            this.messageBox.infoLabel.gameObject.SetActive(true);
            // A single WaitForSeconds object is reused for every step of the loop.
            var wfs = new WaitForSeconds(1.0f);
            for (int timer = timeout; timer > 0; timer--)
            {
                this.messageBox.infoLabel.text = String.Format(L10n.getText("txt_msg_close_after"), timer);
                yield return wfs;
            }
            this.messageBox.infoLabel.gameObject.SetActive(false);
            // Acts as if OK was clicked, so the caller's callback gets the same result as a manual
            // close.
            this.messageBox.gevOkClicked();
        }
    }
}
