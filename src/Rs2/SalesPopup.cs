/*
 * Shows a sales popup for one shop item code. setSalesPopupInfo fills the title, background and
 * subscription text from the data tables, and it decides whether the don't-show-again toggle is
 * visible. gevPurchaseItem buys the stored item through the in-app purchase manager. Every close
 * path (the close button, the depth object's close event and the delayed coroutine) runs through
 * gevClose. gevClose records the seen date if the toggle is visible and checked, then closes the
 * owning dialog if one was set or else deactivates this object.
 */
using UnityEngine;
using System;
using System.Collections;


namespace Rs2
{
    public class SalesPopup : MonoBehaviour
    {
        [SerializeField]
        UITexture bgImage;
        [SerializeField]
        UIToggle doNowShowAgainToggle;
        [SerializeField]
        UILabel titleLabel;
        [SerializeField]
        UILabel doNotShowAgainLabel;
        [SerializeField]
        UILabel purchaseLabel;

        [SerializeField] 
        UILabel subscriptionWithdrawGuideLabel;
        [SerializeField] 
        UILabel subscriptionBtnLabel;
        
        DataCode.Value _shopItemCode;
        DialogSalesPopup _dialogSalesPopup;
        Coroutine _waitAndCloseCoroutine;


        private void Awake()
        {
            GUIDepthObject guiDepthObj = GetComponent<GUIDepthObject>();
            // Routes a close from the depth object through gevClose, so the don't-show-again
            // choice is still saved.
            guiDepthObj.closeEvent = new Action(OnCancel);
        }
        public void setSalesPopupInfo(DataCode.Value shopItemCode, bool isShopMenu)
        {
            // In the shop menu the toggle is hidden, so gevClose never records a seen date.
            // Elsewhere the toggle is shown and reset to unchecked.
            if (isShopMenu)
            {
                doNowShowAgainToggle.gameObject.SetActive(false);
            }
            else
            {
                doNowShowAgainToggle.gameObject.SetActive(true);
                doNowShowAgainToggle.Set(false, true);
            }

            // gevPurchaseItem and gevClose both use this code later.
            _shopItemCode = shopItemCode;
            titleLabel.text = L10n.getDataCodeName(shopItemCode);

            SalesPopupTemplate salesPopup = BaseDataTable<SalesPopupTable, SalesPopupTemplate, DataCode.Value>.instance.getTemplate(shopItemCode);
            if (salesPopup != null)
            {
                bgImage.mainTexture = MonoSingleton<ResourceManager>.instance.loadSalesPopupBgTexture(salesPopup.bgImageName);
            }

            doNotShowAgainLabel.text = L10n.getText("txt_ui_donotshowagain");

            var shopItem = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(shopItemCode);

            string subscriptionGuide = string.Empty;

            if (shopItem == null)
            {
                // With no shop item entry, the subscription labels keep whatever text they already
                // had.
                return;
            }

            // A subscriptionType of 1 selects the nonrefundable message. Any other value selects
            // the standard subscription message.
            if (shopItem.subscriptionType != 1)
            {
                subscriptionGuide = L10n.getText("txt_msg_subscription");
            }
            else
            {
                subscriptionGuide = L10n.getText("txt_msg_subscription_nonrefundable");
            }

            subscriptionWithdrawGuideLabel.text = subscriptionGuide;
            subscriptionBtnLabel.text = L10n.getText("txt_ui_subscriptopn");
        }

        public void setDialogSalesPopup(DialogSalesPopup dialog)
        {
            _dialogSalesPopup = dialog;
        }

        public void gevOpenSubscriptionWithdrawGuide()
        {
            Pelvedex.openSubscriptionWithdrawGuide();
        }

        IEnumerator waitAndClose()
        {
            // The close runs 0.1 seconds after the tap instead of at once.
            yield return new WaitForSeconds(0.1f);

            gevClose();
        }

        public void gevPurchaseItem() 
        {
            var shopItem = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(_shopItemCode);
            Singleton<InAppPurchaseManager>.instance.purchase(shopItem);
        }

        public void gevClose()
        {
            // Stops a pending delayed close, so a direct close does not trigger a second close
            // later.
            if (null != _waitAndCloseCoroutine)
            {
                StopCoroutine(_waitAndCloseCoroutine);
                _waitAndCloseCoroutine = null;
            }

            // activeInHierarchy is false in the shop menu, so the date is saved only outside it.
            if (doNowShowAgainToggle.gameObject.activeInHierarchy && doNowShowAgainToggle.value)
            {
                // The entry is keyed by the item code and stores the server date as a short date
                // string.
                Settings.setSeenSalesPopupToday(_shopItemCode, TimeManager.serverTime.Date.ToShortDateString());
            }

            if (null != _dialogSalesPopup)
            {
                _dialogSalesPopup.closeDialogMenu();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public void gevDoNotShowToday()
        {
            // Repeated taps start only one delayed close.
            if (null != _waitAndCloseCoroutine)
                return;
            _waitAndCloseCoroutine = StartCoroutine(waitAndClose());
        }

        void OnCancel()
        {
            gevClose();
        }
    } // class SalesPopup
} // namespace Rs2
