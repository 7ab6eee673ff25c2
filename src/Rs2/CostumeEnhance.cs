/*
 * Drives the costume upgrade window. openEnhanceMenu fills in the current icon, the next grade's
 * details and the payment buttons, and a press on payment 1 sends the upgrade request. A
 * successful response switches to the result popup, upgrades the local inventory, then refreshes
 * the tooltip and calls the caller's callback. The chosen payment and cost are stored when the
 * button is pressed. They are passed to the content manager only if the window is closed while the
 * result popup is showing.
 */
using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// Widgets for the costume being upgraded; the description shows the next grade's
    /// sub-description, not the current costume's.
    /// </summary>
    [System.Serializable]
    public class GUIEnhanceCostumeIcon
    {
        public UISprite costumeIcon;
        public UISprite costumeGrade;
        public UILabel descTitle;
        public UILabel costumeDesc;
    }

    /// <summary>
    /// Widgets of the success popup, filled with the next grade's icon when the menu opens, so a
    /// later success only has to switch visibility.
    /// </summary>
    [System.Serializable]
    public class GUIEnhanceCostumeResult
    {
        public UISprite costumeIcon;
        public UISprite costumeGrade;
        public UILabel message;
    }

    /// <summary>
    /// One payment button. setButton writes payment and cost, and a press reads them back; the two
    /// sprite names switch its look between affordable and unaffordable.
    /// </summary>
    [System.Serializable]
    public class GUIEnhanceCostumeButton
    {
        public UISprite paymentIcon;
        public UILabel costLabel;
        public UIButton button;
        public string enableButtonSprite;
        public string disableButtonSprite;

        public PaymentMethod payment;
        public uint cost;
    }

    public class CostumeEnhance : MonoBehaviour
    {
        #pragma warning disable 0414
        [SerializeField] private GameObject uiObject;

        [SerializeField] private GUIEnhanceCostumeIcon costumeIcon;

        [SerializeField] private GameObject resultPopup;
        [SerializeField] private GUIEnhanceCostumeResult costumeResult;

        [SerializeField] private GUIEnhanceCostumeButton payment1Btn;
        [SerializeField] private GUIEnhanceCostumeButton payment2Btn;

        [SerializeField] private string enableButtonSprite;

        private ItemTooltip _itemTooltip;
        /// <summary>
        /// Set only when a next grade exists, so after a costume with no next grade it still holds
        /// the previous costume's code.
        /// </summary>
        private DataCode.Value _currentCostumeCode;
        private CostumeItem _upgradedItem;

        // choiced payment method
        private PaymentMethod _selectedPayment;
        private uint _selectedCost;

        #pragma warning restore 0414

        public System.Action callbackUpdate;
        
        /// <summary>
        /// Must run before any payment press, since the press sends the _currentCostumeCode set
        /// here.
        /// </summary>
        public void openEnhanceMenu(CostumeItem costume)
        {
            uiObject.SetActive(true);
            resultPopup.SetActive(false);

            // Null means the costume has no next grade; the menu then stays open with the previous
            // icon and labels left as they were, and the first payment button disabled.
            _upgradedItem = costume.getNextGradeItem();
            // The second button is hidden on every open, so only the first payment option can be
            // pressed even though setButton below still fills it.
            payment2Btn.button.gameObject.SetActive(false);

            if (_upgradedItem == null)
            {
                payment1Btn.button.enabled = false;
                payment1Btn.button.normalSprite = payment1Btn.disableButtonSprite;
                payment1Btn.button.gameObject.GetComponent<Collider>().enabled = false;
                return;
            }

            CostumeTemplate costumeTemplate = costume.costumeTemplate;
            CostumeTemplate upgradedTemplate = _upgradedItem.costumeTemplate;
            _currentCostumeCode = costumeTemplate.costumeCode;

            costumeIcon.costumeIcon.atlas = ContentHelper.Item.getAtlas(_currentCostumeCode);
            costumeIcon.costumeIcon.spriteName = ContentHelper.Item.getIconName(_currentCostumeCode);
            costumeIcon.costumeGrade.spriteName = ContentHelper.Item.getGradeSpriteName(_currentCostumeCode);
            costumeIcon.descTitle.text = L10n.getText("txt_ui_costume_enhancestate");
            costumeIcon.costumeDesc.text = L10n.getDataCodeSubDesc(upgradedTemplate.costumeCode);

            // Each template payment type maps to Cash or SubCash, and any other code becomes
            // Invalid; Account.hasEnoughPayment then decides whether the button is enabled.
            setButton(payment1Btn, getPaymentMethod(costumeTemplate.upgradePaymentType1), costumeTemplate.upgradeCost1);
            setButton(payment2Btn, getPaymentMethod(costumeTemplate.upgradePaymentType2), costumeTemplate.upgradeCost2);

            // The result popup is filled with the next grade now, so showResult only toggles
            // visibility.
            DataCode.Value code = upgradedTemplate.costumeCode;
            costumeResult.costumeIcon.atlas = ContentHelper.Item.getAtlas(code);
            costumeResult.costumeIcon.spriteName = ContentHelper.Item.getIconName(code);
            costumeResult.costumeGrade.spriteName = ContentHelper.Item.getGradeSpriteName(code);
            costumeResult.message.text = L10n.getText("txt_ui_costume_enhance_success");
        }
        
        public void setItemTooltip(ItemTooltip tooltip)
        {
            _itemTooltip = tooltip;
        }

        public void setCallbackUpdate(System.Action callback)
        {
            callbackUpdate = callback;
        }

        /// <summary>
        /// Runs only after the server confirms. The inventory is upgraded from the stored current
        /// code first, so the tooltip and callback that follow can read the new state.
        /// </summary>
        private void showResult()
        {
            uiObject.SetActive(false);
            resultPopup.SetActive(true);

            MonoSingleton<AudioManager>.instance.stopEffectSound("UI_Benefit_001");
            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Benefit_001");          //강화가 끝나 음악을 글로벌로 재생

            Singleton<Account>.instance.costumeInventory.upgradeCostume(_currentCostumeCode);

            if (_itemTooltip != null)
            {
                _itemTooltip.updateCostumeInfo(_upgradedItem);                  //툴팁의 정보를 업데이트 하기위해 
                _itemTooltip.inventorySlotUpdate(false);
            }

            if (callbackUpdate != null)
            {
                callbackUpdate();
            }
        }

        /// <summary>
        /// Turns the stored payment into the consumable type sent by gevClose; Invalid or any
        /// unlisted value gives ConsumableItemType Invalid.
        /// </summary>
        private ConsumableItemType.Value convert(PaymentMethod payment)
        {
            switch(payment)
            {
                case PaymentMethod.Gold:
                return ConsumableItemType.Value.Gold;

                case PaymentMethod.Cash:
                return ConsumableItemType.Value.Cash;

                case PaymentMethod.SubCash:
                return ConsumableItemType.Value.SubCash;
            }
            return ConsumableItemType.Value.Invalid;
        }

        /// <summary>
        /// Only PropertyTable's cash and sub-cash codes are recognised; any other code, a gold code
        /// included, yields Invalid.
        /// </summary>
        private PaymentMethod getPaymentMethod(DataCode.Value code)
        {
            if (code == PropertyTable.cashCode)      
            {
                return PaymentMethod.Cash;
            }
            else if (code == PropertyTable.subCashCode)
            {
                return PaymentMethod.SubCash;
            }

            return PaymentMethod.Invalid;
        }

        /// <summary>
        /// Stores payment and cost on the button for the press handler. It switches enabled state,
        /// sprite, collider and label colour together, so an unaffordable button cannot be clicked
        /// and shows its cost in red.
        /// </summary>
        private void setButton(GUIEnhanceCostumeButton button, PaymentMethod payment, uint cost)
        {
            button.costLabel.text = cost.ToString();
            button.paymentIcon.spriteName = IconPayment.getPaymentIcon(payment);            
            button.payment = payment;
            button.cost = cost;

            if(Singleton<Account>.instance.hasEnoughPayment(payment, cost) == true)                   //보유한 재화가 충분하면
            {
                button.button.enabled = true;

                button.button.normalSprite = button.enableButtonSprite;

                button.button.gameObject.GetComponent<Collider>().enabled = true;
                button.costLabel.color = Color.white;
            }
            else                                                                                //부족하면
            {
                button.button.enabled = false;

                button.button.normalSprite = button.disableButtonSprite;
                button.button.gameObject.GetComponent<Collider>().enabled = false;
                button.costLabel.color = Color.red;
            }
        }

        /// <summary>
        /// The choice is cached first because gevClose reads these fields after the response
        /// arrives. The server reply comes back through onResponseUpgradeCostume.
        /// </summary>
        public void gevUpgradeByPayment1()
        {
            _selectedCost = payment1Btn.cost;
            _selectedPayment = payment1Btn.payment;

            //value와, 신뢰값만 보내고 무조건 처리하도록 하자
            //messagebox를 띄우는 것 보다 해커를 차단하는게 나음
            MonoSingleton<SessionManager>.instance.upgradeCostume(Singleton<Account>.instance.id, _currentCostumeCode, onResponseUpgradeCostume);
        }

        public void gevUpgradeByPayment2()
        {
            MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_will_add_function"), null);
        }
        
        /// <summary>
        /// The spent currency is reported only when the result popup is active, that is after a
        /// successful upgrade; closing from the menu reports nothing.
        /// </summary>
        public void gevClose()
        {
            if (resultPopup.activeInHierarchy == true)                                      //강화결과 창이 활성화 되어있는 경우
            {
                MonoSingleton<ContentManager>.instance.pushGameConfigToUse(convert(_selectedPayment), _selectedCost);
            }

            gameObject.SetActive(false);
        }

        /// <summary>
        /// On success shows the result. Otherwise it passes the result code and the retry callback
        /// to requestErrorAction; the returned payload is not read here.
        /// </summary>
        private void onResponseUpgradeCostume(RequestResultCode requestResultCode, Rs2.Protocol.PublicResult value, System.Action retryCallback)
        {
            if (SessionManager.isOK(requestResultCode) == true)
            {
                showResult();
                return;
            }
            else
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
            }
        }
    }
}
