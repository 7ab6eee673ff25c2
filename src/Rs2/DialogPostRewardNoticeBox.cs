/*
 * Shows a reward notice popup with a title, body and item icon, plus either an OK button or a
 * go-to-menu button with a close button. Each show method makes the box visible, hides every
 * button and enables only the ones for its layout. It then fills the icon, stores the callback and
 * points backBtnAction at the matching handler. The click handlers hide the box first and then
 * pass the chosen PostRewardNoticeAction to the stored callback. While the box is open, setVisible
 * also registers its child camera and layer with EasyTouch.
 */
namespace Rs2
{
    using System;
    using UnityEngine;
    using HedgehogTeam.EasyTouch;

    // TopBadge 보상지급 안내처럼 유저 액션을 유도하지 않는 보상지급 안내 팝업
    public class DialogPostRewardNoticeBox : MonoBehaviour
    {
        /// <summary>
        /// Replaced on every show call and never cleared, so each click reports to whichever caller
        /// showed the box last.
        /// </summary>
        private Action<PostRewardNoticeAction> _callback;
        [SerializeField] UIButton okButton;
        [SerializeField] UIButton gotoMenuButton;
        [SerializeField] UIButton closeButton;
        [SerializeField] UILabel titleLabel;
        [SerializeField] UILabel itemNameLabel;
        [SerializeField] UILabel bodyLabel;
        [SerializeField] purchaseGoodsIcon itemIcon;

        /// <summary>
        /// Set by each show method to the handler for the current layout: OK for showOk and Close
        /// for gotoMenu.
        /// </summary>
        public Action backBtnAction;
        private bool _isOpen = false;
        public bool isOpen
        {
            get { return _isOpen; }
        }

        public void showOk(string title, string body, DataCode.Value itemCode, Action<PostRewardNoticeAction> callback, int amount = 0)
        {
            showOk(title, body, L10n.getText("txt_ui_ok"), itemCode, callback, amount);
        }

        public void showOk(string title, string body, string ok, DataCode.Value itemCode, Action<PostRewardNoticeAction> callback, int amount = 0)
        {
            this.setVisible(true);
            this.titleLabel.text = title;
            this.bodyLabel.text = body;
            this.hideAllButtons();
            this.enableButton(this.okButton, ok);
            this.enableItemIcon(itemCode, amount);
            this._callback = callback;
            // Only OK is visible in this layout, so back acts as OK.
            this.backBtnAction = () => { this.gevOkClicked(); };
        }

        public void gotoMenu(string title, string body, string gotoMenuText, DataCode.Value itemCode, Action<PostRewardNoticeAction> callback, int amount = 0)
        {
            this.setVisible(true);
            this.titleLabel.text = title;
            this.bodyLabel.text = body;
            this.hideAllButtons();
            this.enableButton(this.gotoMenuButton, gotoMenuText);
            // The close button keeps its own label, so it is switched on directly instead of
            // through enableButton.
            this.closeButton.gameObject.SetActive(true);
            this.enableItemIcon(itemCode, amount);
            this._callback = callback;
            // Back maps to Close, not GotoMenu, so it dismisses the box without navigating.
            this.backBtnAction = () => { this.gevCloseClicked(); };
        }

        public void hide()
        {
            this.setVisible(false);
        }

        void setVisible(bool on)
        {
            // The box's child camera and layer are only registered with EasyTouch when an
            // EasyTouch instance exists and the box has a child camera.
            if (InputManager.isEasyTouchExists() == true)
            {
                Camera nGUICamera = this.GetComponentInChildren<Camera>();
                if (nGUICamera != null)
                {
                    var easyTouch = EasyTouch.instance;
                    if (on)
                    {
                        easyTouch.nGUICameras.Add(nGUICamera);
                    }
                    else
                    {
                        easyTouch.nGUICameras.Remove(nGUICamera);
                    }
                    if (on == true)
                    {
                        // OR sets this object's layer bit in the EasyTouch layer mask.
                        easyTouch.nGUILayers |= 1 << this.gameObject.layer;
                    }
                    else
                    {
                        // XOR flips the layer bit back off, but this is skipped when a ChatManager
                        // exists and reports its window was opened, which leaves the layer in the
                        // mask.
                        if (ChatManager.hasInstance() == false || ChatManager.instance.wasChatWindowOpened == false)
                        {
                            easyTouch.nGUILayers ^= 1 << this.gameObject.layer;
                        }
                    }
                }
            }
            this.gameObject.SetActive(on);
            this._isOpen = on;
            if (on)
            {
                // Opening the box also hides any loading screen.
                LoadingSceneController.hide();
            }
        }

        void hideAllButtons()
        {
            this.okButton.gameObject.SetActive(false);
            this.gotoMenuButton.gameObject.SetActive(false);
            this.closeButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// The amount label stays hidden for 0 or 1 and is shown only for amounts above 1, using N0
        /// grouping, so 1500 is shown as x1,500 under an English culture.
        /// </summary>
        void enableItemIcon(DataCode.Value itemCode, int amount = 0)
        {
            this.itemIcon.baseObject.SetActive(true);
            this.itemIcon.itemAmount.enabled = false;
            this.itemIcon.itemIcon.atlas = ContentHelper.Item.getAtlas(itemCode);
            this.itemIcon.itemIcon.spriteName = ContentHelper.Item.getIconName(itemCode);
            this.itemIcon.itemGrade.spriteName = ContentHelper.Item.getGradeSpriteName(itemCode);
            if (amount > 1)
            {
                this.itemIcon.itemAmount.enabled = true;
                this.itemIcon.itemAmount.text = string.Format ("x{0:N0}", amount);
            }
            this.itemNameLabel.text = L10n.getDataCodeName(itemCode);
        }

        void enableButton(UIButton button, string text)
        {
            button.gameObject.SetActive(true);
            // The button must have a UILabel child, because the text is written to the first one
            // found.
            var label = button.GetComponentInChildren<UILabel>();
            label.text = text;
        }

        /// <summary>
        /// The box is hidden before the callback runs, so a callback that calls a show method again
        /// leaves the box open with its new content.
        /// </summary>
        void buttonClicked(PostRewardNoticeAction action)
        {
            this.hide();
            if (this._callback != null)
            {
                this._callback(action);
            }
        }

        public void gevOkClicked()
        {
            this.buttonClicked(PostRewardNoticeAction.Ok);
        }

        public void gevGotoMenuClicked()
        {
            this.buttonClicked(PostRewardNoticeAction.GotoMenu);
        }

        public void gevCloseClicked()
        {
            this.buttonClicked(PostRewardNoticeAction.Close);
        }
    }
}
