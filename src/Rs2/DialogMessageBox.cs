namespace Rs2
{
    using System;
    using UnityEngine;

    // 확인, 예/아니오, 예/아니오/기타 버튼을 가진 공용 메시지 팝업
    public class DialogMessageBox : MonoBehaviour
    {
        /// <summary>
        /// Set on every show and replaced by the next show; buttonClicked invokes it only when not
        /// null.
        /// </summary>
        private Action<MessageBoxAction> _callback;
        [SerializeField] UILabel bodyLabel;
        [SerializeField] UIButton okButton;
        [SerializeField] UIButton yesButton;
        [SerializeField] UIButton noButton;
        [SerializeField] UIButton anotherButton;

        /// <summary>
        /// Count-down text under the body; hidden on every show, shown by whoever runs a timeout.
        /// </summary>
        public UILabel infoLabel;
        /// <summary>
        /// Picture of a failed expedition; hidden on every show, so only the caller that needs it
        /// turns it on after showing.
        /// </summary>
        public GameObject expeditionFailureImage;

        public Action backBtnAction;
        private bool _isOpen = false;
        public bool isOpen
        {
            get { return _isOpen; }
        }

        /// <summary>
        /// Same as the full overload, with the localized OK text as the button label.
        /// </summary>
        public void showOk(string body, Action<MessageBoxAction> callback)
        {
            showOk(body, L10n.getText("txt_ui_ok"), callback);
        }

        public void showOk(string body, string ok, Action<MessageBoxAction> callback)
        {
            this.show(body, callback);
            this.enableButton(this.okButton, ok);
            // The back key acts as OK, the only way to dismiss this mode.
            this.backBtnAction = () => { this.gevOkClicked(); };
        }

        /// <summary>
        /// Same as the full overload, with the localized yes and no texts as the button labels.
        /// </summary>
        public void showYesNo(string body, Action<MessageBoxAction> callback)
        {
            showYesNo(body, L10n.getText("txt_ui_yes"), L10n.getText("txt_ui_no"), callback);
        }

        public void showYesNo(string body, string yes, string no, Action<MessageBoxAction> callback)
        {
            this.show(body, callback);
            this.enableButton(this.yesButton, yes);
            this.enableButton(this.noButton, no);
            // The back key answers no.
            this.backBtnAction = () => { this.gevNoClicked(); };
        }

        public void showYesNoAnother(string body, string yes, string no, string another, Action<MessageBoxAction> callback)
        {
            this.show(body, callback);
            this.enableButton(this.yesButton, yes);
            this.enableButton(this.noButton, no);
            this.enableButton(this.anotherButton, another);
            this.backBtnAction = () => { this.gevNoClicked(); };
        }

        public void hide()
        {
            this.setVisible(false);
        }

        void show(string body, Action<MessageBoxAction> callback)
        {
            this.setVisible(true);
            this.bodyLabel.text = body;
            // Clears the buttons and extras of the previous show first, so only the ones for this
            // mode stay active.
            this.hideAllButtons();
            this.infoLabel.gameObject.SetActive(false);
            this.expeditionFailureImage.SetActive(false);
            this._callback = callback;
        }

        void setVisible(bool on)
        {
            this.gameObject.SetActive(on);
            this._isOpen = on;
        }

        void hideAllButtons()
        {
            this.okButton.gameObject.SetActive(false);
            this.yesButton.gameObject.SetActive(false);
            this.noButton.gameObject.SetActive(false);
            this.anotherButton.gameObject.SetActive(false);
        }

        void enableButton(UIButton button, string text)
        {
            button.gameObject.SetActive(true);
            var label = button.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                label.text = text;
            }
        }

        void buttonClicked(MessageBoxAction action)
        {
            // Hides before calling back, so a callback that opens the box again with a new show is
            // not hidden afterwards.
            this.hide();
            if (this._callback != null)
            {
                this._callback(action);
            }
        }

        public void gevOkClicked()
        {
            this.buttonClicked(MessageBoxAction.Ok);
        }

        public void gevYesClicked()
        {
            this.buttonClicked(MessageBoxAction.Yes);
        }

        public void gevNoClicked()
        {
            this.buttonClicked(MessageBoxAction.No);
        }

        public void gevAnotherClicked()
        {
            this.buttonClicked(MessageBoxAction.Another);
        }
    }
}
