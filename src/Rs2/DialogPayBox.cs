namespace Rs2
{
    using System;
    using UnityEngine;

    // 공용 구매 팝업: 아이템 또는 문구, 한두 가지 재화의 가격, 눌린 버튼을 알려준다.
    public class DialogPayBox : DialogBase
    {
        [SerializeField] UILabel titleLabel;
        [SerializeField] UILabel bodyLabel;
        [SerializeField] UILabel infoLabel;
        [SerializeField] UISprite itemIcon;
        [SerializeField] UILabel amountLabel;

        [SerializeField] GameObject singlePaymentRoot;
        [SerializeField] GUIPaymentInfo singlePayment;
        [SerializeField] UILabel purchaseButtonLabel;

        [SerializeField] GameObject multiplePaymentRoot;
        [SerializeField] GUIPaymentInfo firstPayment;
        [SerializeField] GUIPaymentInfo secondPayment;

        [SerializeField] GameObject manashardMenu;
        [SerializeField] UILabel weaponShardLabel;
        [SerializeField] UILabel armorShardLabel;
        [SerializeField] UILabel accessoryShardLabel;

        [SerializeField] GameObject mileageMenu;
        [SerializeField] UILabel mileageLabel;

        /// <summary>
        /// Replaced on every show; the buttons report through it only when it is not null.
        /// </summary>
        private Action<PaymentMessageBoxAction> _callback;
        private Action<MessageBoxAction> _notEnoughPaymentCallback;

        /// <summary>
        /// Index 0 holds the single price or the first of two. Index 1 is used only by
        /// showMultiplePayment.
        /// </summary>
        private PaymentMethod[] _payments = new PaymentMethod[2];
        private uint[] _costs = new uint[2];

        /// <summary>
        /// An item paid with instead of a currency; Invalid when the price is in a currency.
        /// </summary>
        private DataCode.Value _paymentCode = DataCode.Value.Invalid;

        private bool _isOpen = false;
        public bool isOpen
        {
            get { return _isOpen; }
        }

        // 마나샤드 보유량: a panel of the purchase box shown, beside its price.
        public void showManashardMenu()
        {
            Account account = Singleton<Account>.instance;

            setActive(manashardMenu, true);
            setText(weaponShardLabel, L10n.toIntString(account.weaponShardCount()));
            setText(armorShardLabel, L10n.toIntString(account.armorShardCount()));
            setText(accessoryShardLabel, L10n.toIntString(account.accessoryShardCount()));
        }

        /// <summary>
        /// A panel of the purchase box shown, beside its price: how far the account's premium or
        /// normal mileage has come toward its reward, e.g. "30 / 100".
        /// </summary>
        public void showMileageMenu(DataCode.Value itemCode, bool isPremium)
        {
            Account account = Singleton<Account>.instance;

            setActive(mileageMenu, true);

            int point = isPremium ? account.premiumMileagePoint : account.normalMileagePoint;
            int max = isPremium ? account.premiumMileageMax : account.normalMileageMax;
            setText(mileageLabel, string.Format("{0} / {1}", L10n.toIntString(point), L10n.toIntString(max)));
        }

        public void getItemFree(DataCode.Value itemCode, string title, string body, string buttonText, Action<PaymentMessageBoxAction> callback)
        {
            show(title, body, callback, null);
            setItem(itemCode, 0);
            showFreeButton(buttonText);
        }

        public void getItemFreeSummonSelection(DataCode.Value playerCode, string title, string body, string buttonText, Action<PaymentMessageBoxAction> callback)
        {
            show(title, body, callback, null);
            setText(amountLabel, L10n.getDataCodeName(playerCode));
            showFreeButton(buttonText);
        }

        /// <summary>
        /// A price paid with an item: the account must hold cost of paymentCode in its inventory.
        /// </summary>
        public void purchaseItem(DataCode.Value itemCode, DataCode.Value paymentCode, uint cost, string title, string body, Action<PaymentMessageBoxAction> callback, Action<MessageBoxAction> notEnoughPaymentCallback = null, bool enableIcon = true, int amount = 0, string info = "")
        {
            show(title, body, callback, notEnoughPaymentCallback);
            if (enableIcon)
            {
                setItem(itemCode, amount);
            }
            setText(infoLabel, info);

            // For a price paid with an item, _payments[0] stays Invalid from show. canPay
            // therefore checks _paymentCode first and compares the inventory amount against
            // _costs[0].
            _paymentCode = paymentCode;
            _costs[0] = cost;
            setActive(singlePaymentRoot, true);
            setPaymentInfo(singlePayment, ContentHelper.Item.getAtlas(paymentCode), ContentHelper.Item.getIconName(paymentCode), L10n.toIntString(cost));
        }

        public void purchaseItem(DataCode.Value itemCode, PaymentMethod payment, uint cost, string title, string body, Action<PaymentMessageBoxAction> callback, Action<MessageBoxAction> notEnoughPaymentCallback = null, bool enableIcon = true, int amount = 0, string info = "")
        {
            show(title, body, callback, notEnoughPaymentCallback);
            if (enableIcon)
            {
                setItem(itemCode, amount);
            }
            setText(infoLabel, info);
            showSinglePayment(payment, cost, L10n.toIntString(cost));
        }

        /// <summary>
        /// A costume paid with real money shows realMoneyCost, the store's price text, in place of
        /// the cost.
        /// </summary>
        public void purchaseCostume(CostumeItem costume, PaymentMethod payment, uint cost, string title, string body, Action<PaymentMessageBoxAction> callback, string realMoneyCost = "", Action<MessageBoxAction> notEnoughPaymentCallback = null)
        {
            show(title, body, callback, notEnoughPaymentCallback);
            setItem(costume.itemCode, 0);

            // A real-money cost is still stored, but canPay never checks it against the account.
            string costText = (payment == PaymentMethod.RealMoney) ? realMoneyCost : L10n.toIntString(cost);
            showSinglePayment(payment, cost, costText);
        }

        public void purchaseTextOnly(PaymentMethod payment, uint cost, string title, string body, Action<PaymentMessageBoxAction> callback, Action<MessageBoxAction> notEnoughPaymentCallback = null)
        {
            show(title, body, callback, notEnoughPaymentCallback);
            showSinglePayment(payment, cost, L10n.toIntString(cost));
        }

        public void multiplePurchaseTextOnly(PaymentMethod payment1, uint cost1, PaymentMethod payment2, uint cost2, string title, string body, Action<PaymentMessageBoxAction> callback, Action<MessageBoxAction> notEnoughPaymentCallback = null, string info = "")
        {
            show(title, body, callback, notEnoughPaymentCallback);
            setText(infoLabel, info);
            showMultiplePayment(payment1, cost1, payment2, cost2);
        }

        public void multiplePurchaseItem(DataCode.Value itemCode, PaymentMethod payment1, uint cost1, PaymentMethod payment2, uint cost2, string title, string body, Action<PaymentMessageBoxAction> callback, Action<MessageBoxAction> notEnoughPaymentCallback = null)
        {
            show(title, body, callback, notEnoughPaymentCallback);
            setItem(itemCode, 0);
            showMultiplePayment(payment1, cost1, payment2, cost2);
        }

        // 모닥불: 하루 한번 골드로 피운다.
        public void purchaseCampfire(Action<PaymentMessageBoxAction> callback, Action<MessageBoxAction> notEnoughPaymentCallback = null)
        {
            show(L10n.getText("txt_ui_campfire"), L10n.getText("txt_msg_campfire_purchase"), callback, notEnoughPaymentCallback);
            // The same table value is both checked by canPay and displayed, so the price shown is
            // the price required.
            showSinglePayment(PaymentMethod.Gold, PropertyTable.costCampfire, L10n.toIntString(PropertyTable.costCampfire));
        }

        public void openHelpPageByTutorial()
        {
            openHelpPage(Protocol.TutorialCategory.bonfire);
        }

        public void hide()
        {
            _isOpen = false;
            gameObject.SetActive(false);
        }

        public void gevExitClicked()
        {
            hide();
            report(PaymentMessageBoxAction.Exit);
        }

        // 단일 재화 구매 또는 무료 수령
        public void gevPurchaseClicked()
        {
            // On failure, canPay has already hidden the box and shown the shortage message. No
            // action is reported to _callback.
            if (!canPay(0))
            {
                return;
            }

            // The box is hidden before reporting, so a callback that opens the box again through
            // show stays open. Reversing the order would close the new box.
            hide();
            report(PaymentMessageBoxAction.PurchaseOk);
        }

        public void gevPayment1Clicked()
        {
            if (!canPay(0))
            {
                return;
            }

            hide();
            report(PaymentMessageBoxAction.UsePaymentType1);
        }

        public void gevPayment2Clicked()
        {
            if (!canPay(1))
            {
                return;
            }

            hide();
            report(PaymentMessageBoxAction.UsePaymentType2);
        }

        /// <summary>
        /// Every show starts from a closed state: no item, no price, no info, no menu.
        /// </summary>
        private void show(string title, string body, Action<PaymentMessageBoxAction> callback, Action<MessageBoxAction> notEnoughPaymentCallback)
        {
            // The previous show's callbacks are dropped without being called.
            _callback = callback;
            _notEnoughPaymentCallback = notEnoughPaymentCallback;
            // Prices from an earlier show are cleared here, so canPay never checks a leftover
            // price. A box with no price set is treated as free.
            _paymentCode = DataCode.Value.Invalid;
            _payments[0] = _payments[1] = PaymentMethod.Invalid;
            _costs[0] = _costs[1] = 0;

            setText(titleLabel, title);
            setText(bodyLabel, body);
            setText(infoLabel, string.Empty);
            setText(amountLabel, string.Empty);
            if (itemIcon != null)
            {
                itemIcon.gameObject.SetActive(false);
            }
            setActive(singlePaymentRoot, false);
            setActive(multiplePaymentRoot, false);
            setActive(manashardMenu, false);
            setActive(mileageMenu, false);

            _isOpen = true;
            gameObject.SetActive(true);
        }

        private void showFreeButton(string buttonText)
        {
            setActive(singlePaymentRoot, true);
            // An empty sprite name hides the payment icon. Since _payments[0] stays Invalid,
            // canPay lets the button through.
            setPaymentInfo(singlePayment, null, string.Empty, string.Empty);
            setText(purchaseButtonLabel, buttonText);
        }

        private void showSinglePayment(PaymentMethod payment, uint cost, string costText)
        {
            _payments[0] = payment;
            _costs[0] = cost;
            setActive(singlePaymentRoot, true);
            setPaymentInfo(singlePayment, MonoSingleton<ResourceManager>.instance.loadAtlas(IconPayment.atlasName), IconPayment.getPaymentIcon(payment), costText);
        }

        private void showMultiplePayment(PaymentMethod payment1, uint cost1, PaymentMethod payment2, uint cost2)
        {
            _payments[0] = payment1;
            _costs[0] = cost1;
            _payments[1] = payment2;
            _costs[1] = cost2;
            setActive(multiplePaymentRoot, true);

            UIAtlas atlas = MonoSingleton<ResourceManager>.instance.loadAtlas(IconPayment.atlasName);
            setPaymentInfo(firstPayment, atlas, IconPayment.getPaymentIcon(payment1), L10n.toIntString(cost1));
            setPaymentInfo(secondPayment, atlas, IconPayment.getPaymentIcon(payment2), L10n.toIntString(cost2));
        }

        private void setItem(DataCode.Value itemCode, int amount)
        {
            if (itemIcon != null)
            {
                itemIcon.gameObject.SetActive(true);
                itemIcon.atlas = ContentHelper.Item.getAtlas(itemCode);
                itemIcon.spriteName = ContentHelper.Item.getIconName(itemCode);
            }
            // An amount of 0 or 1 shows no count.
            setText(amountLabel, (amount > 1) ? L10n.toIntString(amount) : string.Empty);
        }

        /// <summary>
        /// Whether the account can pay the price at index. When it cannot, the box closes and the
        /// shortage message shows, reporting to the not-enough callback. A free box has no price
        /// and is always payable.
        /// </summary>
        private bool canPay(int index)
        {
            Account account = Singleton<Account>.instance;

            // An item price exists only at index 0. Index 1 always goes through the currency
            // check.
            if (index == 0 && _paymentCode != DataCode.Value.Invalid)
            {
                if (account.inventory.getItemAmount(_paymentCode) >= _costs[0])
                {
                    return true;
                }

                hide();
                MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_not_enough_item"), L10n.getDataCodeName(_paymentCode)), _notEnoughPaymentCallback);
                return false;
            }

            // A free box leaves this Invalid.
            PaymentMethod payment = _payments[index];
            // Real money is charged by the store, not from the account's currencies.
            if (payment == PaymentMethod.Invalid || payment == PaymentMethod.RealMoney)
            {
                return true;
            }

            if (account.hasEnoughPayment(payment, _costs[index]))
            {
                return true;
            }

            hide();
            // The shortage message reports to _notEnoughPaymentCallback, which may be null.
            account.notEnoughPaymentMessage(payment, _notEnoughPaymentCallback);
            return false;
        }

        private void report(PaymentMessageBoxAction action)
        {
            if (_callback != null)
            {
                _callback(action);
            }
        }

        private static void setPaymentInfo(GUIPaymentInfo paymentInfo, UIAtlas atlas, string spriteName, string costText)
        {
            if (paymentInfo.paymentIcon != null)
            {
                paymentInfo.paymentIcon.gameObject.SetActive(!string.IsNullOrEmpty(spriteName));
                // A null atlas keeps whatever atlas the icon already had. The free button passes
                // null together with an empty name, and that combination leaves the icon hidden.
                if (atlas != null)
                {
                    paymentInfo.paymentIcon.atlas = atlas;
                }
                paymentInfo.paymentIcon.spriteName = spriteName;
            }
            setText(paymentInfo.itemCost, costText);
        }

        private static void setText(UILabel label, string text)
        {
            if (label != null)
            {
                label.text = text;
            }
        }

        private static void setActive(GameObject target, bool on)
        {
            if (target != null)
            {
                target.SetActive(on);
            }
        }
    }
}
