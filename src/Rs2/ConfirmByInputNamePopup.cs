/*
 * Shows a popup that asks the player to type a value and passes the text to a confirm callback.
 * setPopup fills the labels, clears the input, stores both callbacks and shows the popup.
 * gevConfirm rejects empty input with a message and keeps the popup open, while gevCancel runs the
 * cancel callback and then hides the popup.
 */
using System;
using UnityEngine;

namespace Rs2
{
    public class ConfirmByInputNamePopup : MonoBehaviour
    {
        #region Structures

        [Serializable]
        private struct GUIConfirmByInputName
        {
            public UILabel title;
            public UILabel inputDesc;
            public UILabel contents;       
            public UILabel confirmButton;
            public GameObject cancelButton;
            public UIInput inputs;
        }
        #endregion

        #region Fields
        [SerializeField] private GUIConfirmByInputName guiLinker;
        Action<string> _confirmCallback;
        Action _cancelCallback;
        #endregion

        /// <summary>
        /// Clears the input each time the object is enabled, on top of the clear in setPopup.
        /// </summary>
        void OnEnable()
        {
            guiLinker.inputs.value = string.Empty;
        }

       public void setPopup(string title, string inputDesc, string contents, string buttonLabel, bool showCancelButton = false, Action<string> confirmCallback = null, Action cancelCallback = null)
        {
            guiLinker.title.text = title;
            guiLinker.inputDesc.text = inputDesc;
            guiLinker.contents.text = contents;
            guiLinker.confirmButton.text = buttonLabel;
            // The cancel button is hidden unless the caller asks for it.
            guiLinker.cancelButton.SetActive(showCancelButton);
            guiLinker.inputs.value = string.Empty;
            _confirmCallback = confirmCallback;
            _cancelCallback = cancelCallback;

            gameObject.SetActive(true);
        }

        public void gevConfirm()
        {
            // Empty input leaves the popup open; text made only of spaces is not empty and passes.
            if (string.IsNullOrEmpty(guiLinker.inputs.value))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_input_empty"));
                return;
            }
            // The popup hides before the callback runs, so the callback can open another popup or
            // reuse this one.
            string value = guiLinker.inputs.value;
            Action<string> confirmCallback = _confirmCallback;
            gameObject.SetActive(false);
            if (confirmCallback != null)
                confirmCallback(value);
        }

        public void gevCancel()
        {
            // The cancel callback runs while the popup is still active, the reverse of the order
            // used by confirm.
            if (_cancelCallback != null)
                _cancelCallback();
            gameObject.SetActive(false);
        }
    }
}
