/*
 * Runs the in-app purchase flow on Unity IAP, with each sale recorded through the game server.
 * initialize registers the products and starts Unity IAP, and OnInitialized then keeps the store
 * controller and marks products that still hold receipts as pending. A purchase first asks
 * SessionManager.startPurchase for a purchase index, then starts the store purchase with that
 * index as the payload. When the store reports a purchase, finishPurchase tells the server, and
 * the transaction is only confirmed to the store after the server replies. _isPurchasing and the
 * pending-product set are shared across these steps and stop a second purchase from starting while
 * one is open.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Rs2
{
    /// <summary>
    /// Singleton that is also the IStoreListener passed to UnityPurchasing.Initialize, so Unity IAP
    /// calls back into this same instance.
    /// </summary>
    public class InAppPurchaseManager : Singleton<InAppPurchaseManager>, IStoreListener
    {
        public static string currencySymbol;

        /// <summary>
        /// Null until OnInitialized runs, and isInitialized depends on that.
        /// </summary>
        IStoreController _storeController;
        IAppleExtensions _appleExtensions;
        /// <summary>
        /// Product ids with a receipt that has not yet been confirmed to the store. purchase
        /// refuses these ids, and confirmPurchase removes them.
        /// </summary>
        HashSet<string> _pendingProducts = new HashSet<string>();
        /// <summary>
        /// True from the server start request until the purchase is confirmed, fails or gets a
        /// server error. While it is true, purchase returns without a message.
        /// </summary>
        bool _isPurchasing;


        public IStoreController storeController
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return _storeController; }
        }

        public bool isInitialized
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get { return _storeController != null; }
        }

        #region Methods

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void
        initialize()
        {
            // A second call after initialization only clears the purchasing flag, so purchase can
            // be used again after a flow was left open.
            if (isInitialized)
            {
                _isPurchasing = false;

                return;
            }

            // Products must be added to the builder before Initialize, because Unity IAP only
            // knows the products in this configuration.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            registerProducts(builder);

            UnityPurchasing.Initialize(this, builder);
        }
        
        // Step 1. 가능한 상품인지 확인하고 인앱결제 UI로 넘어감.
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void
        purchase(ShopItemTemplate itemTemplate)
        {
            // Before initialization there is no controller to look products up in, so the user is
            // told and initialization is retried when the box is dismissed.
            if (isInitialized == false)
            {
                var msg = L10n.getText("txt_msg_inapp_initialization_product");

                MonoSingleton<CommonMessageBox>.instance.showOk(msg, (action) => initialize());

                return;
            }

            if (_isPurchasing)
            {
                return;
            }

            var productId = itemTemplate.productId;
            var iapTemplate = BaseDataTable<IapTable, IapTemplate, string>.instance.getTemplate(productId);
            // WithID returns null for an id that is not in the configured catalog, which is
            // handled just below.
            var product = getProduct(productId);

            if (product == null)
            {
                var msg = L10n.getText("txt_msg_inapp_notfound_product");

                MonoSingleton<CommonMessageBox>.instance.showOk(msg);

                return;
            }

            var isPendingProduct = this.isPendingProduct(productId);

            if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // On iOS a purchase index kept in Settings also counts as pending, so a purchase
                // started but never confirmed still blocks buying the same product again.
                isPendingProduct |=
                !string.IsNullOrEmpty(Settings.getIapPurchaseIdx(productId));
            }

            // A product that is not pending goes on to the guest check and then to the server
            // start request.
            if (isPendingProduct == false)
            {
                beforePurchase(() =>
                {
                    purchase(product, itemTemplate, iapTemplate);
                });
                
                return;
            }

            {
                // Reached only for a pending product: the user is told a purchase of it is already
                // in progress.
                var msg = L10n.getText("txt_msg_inapp_buying_product");

                MonoSingleton<CommonMessageBox>.instance.showOk(msg);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void
        restorePendingProducts()
        {
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        void
        beforePurchase(System.Action purchaseCallback)
        {
            // The guest warning only applies on iOS, and every other platform purchases at once.
            if (UnityEngine.Application.platform != RuntimePlatform.IPhonePlayer)
            {
                purchaseCallback();

                return;
            }

            var account = Account.instance;

            // An iOS guest account with no default platform link must accept the warning popup
            // first, and the purchase runs only through the popup's callback.
            if (account.isDefaultPlatformLinked() == false &&
                account.isPlatformLinked(Rs2AppInfo.PlatformCode.Guest))
            {
                GuestPurchaseWarningPopup.show(purchaseCallback);

                return;
            }

            purchaseCallback();
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        void
        purchase(Product product,
                 ShopItemTemplate itemTemplate,
                 IapTemplate iapTemplate)
        {
            // Set before the server call, so a second tap while waiting for the reply is ignored
            // by purchase.
            _isPurchasing = true;

            var productId = product.definition.id;
            var accountId = Account.instance.id;
            var price = product.metadata.localizedPriceString;
            // The store's ISO currency code is turned into the number the server expects.
            var currency = Rs2AppInfo.getCurrencyNumber(product.metadata.isoCurrencyCode);
            var platform = getPlatform();

            SessionManager.instance.startPurchase(accountId,
                                                  itemTemplate.shopItemCode,
                                                  productId,
                                                  Rs2AppInfo.market,
                                                  price,
                                                  price,
                                                  platform,
                                                  currency,
            (result,
             receipt,
             retryCallback) =>
            {
                // If the server rejects the start, the flag is cleared and the error action may
                // retry through retryCallback. No store purchase is started.
                if (SessionManager.isOK(result) == false)
                {
                    _isPurchasing = false;

                    SessionManager.instance.requestErrorAction(result, retryCallback);

                    return;
                }

                // The server's purchase index becomes the store payload and links the store
                // transaction to the server record.
                var purchaseIdx = receipt.purchase_idx.ToString();

                requestPurchase(product, purchaseIdx);
            });
        }
        
        // Step 2. 인앱결제를 요청
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        void
        requestPurchase(Product product, string payload)
        {
            // On iOS the payload is stored per product id before the purchase starts, because
            // productPurchased later reads it back from Settings and not from the store.
            if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
            {
                var productId = product.definition.id;

                Settings.addIapPurchase(productId, payload);
            }

            _storeController.InitiatePurchase(product, payload);
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        void
        confirmPurchase(Product product, string purchaseIdx)
        {
            {
                // Finishes the transaction that ProcessPurchase left pending, so the store will
                // not deliver it again.
                _storeController.ConfirmPendingPurchase(product);
            }

            // Clears the iOS purchase index so purchase no longer treats this product as pending.
            if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
            {
                var productId = product.definition.id;

                Settings.removeIapPurchase(productId);
            }
            
            _isPurchasing = false;
            removePendingProduct(product.definition.id);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        void
        productPurchased(Product product)
        {
            var productId = product.definition.id;
            // Stays empty on non-iOS platforms unless the server reply replaces it.
            var purchaseIdx = string.Empty;
            var accountId = Account.instance.id;

            if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
            {
                purchaseIdx = Settings.getIapPurchaseIdx(productId);
            }

            // Marked pending first, so the product cannot be bought again while the server is
            // checking the receipt.
            addPendingProduct(productId);

            var receipt = product.receipt;

            // Sends the store receipt to the server. The store transaction stays open until the
            // callback below confirms it.
            SessionManager.instance.finishPurchase(accountId,
                                                   productId,
                                                   purchaseIdx,
                                                   Rs2AppInfo.market,
                                                   receipt,
                                                   product.metadata.localizedPriceString,
            (result,
             serverResult,
             retryCallback) =>
            {
                // On a recoverable failure the product stays pending and unconfirmed, and only the
                // purchasing flag is cleared before the error action runs.
                if (result.isSucceeded() == false &&
                    result.isUnrecoverablePurchase() == false)
                {
                    _isPurchasing = false;

                    SessionManager.instance.requestErrorAction(result, retryCallback);

                    return;
                }

                // An unrecoverable result still goes on to confirm, with the purchase index left
                // as before: the Settings value on iOS, or empty elsewhere.
                if (result.isUnrecoverablePurchase() == false)
                {
                    purchaseIdx = serverResult.purchase_idx.ToString();
                }

                confirmPurchase(product, purchaseIdx);

                // Items are only added when the server says this purchase was not already done, so
                // a receipt delivered twice does not grant items twice.
                if (serverResult.isAlreadyCompleted == false)
                {
                    Account.instance.addPurchasedItemsToInventory(productId);
                }
            });
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        void
        registerProducts(ConfigurationBuilder builder)
        {
            // Every table entry is added as a consumable with only a Google Play store id. Other
            // stores use the product id itself.
            foreach (var template in BaseDataTable<IapTable, IapTemplate, string>.instance.templates)
            {
                builder.AddProduct(template.productId,
                                   ProductType.Consumable,
                                   new IDs
                                   {
                                       { template.AOS_Id, GooglePlay.Name }
                                   });
            }
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        void
        checkAvailableItems()
        {
            // Runs right after initialization, before any purchase this session, so a receipt
            // found here belongs to a transaction left unfinished earlier.
            var products = _storeController.products.all;

            for (int i = 0, length = products.Length; i < length; ++i)
            {
                var product = products[i];

                // Only purchasable products that still hold a receipt are marked pending.
                if (product.availableToPurchase == false)
                {
                    continue;
                }

                if (product.hasReceipt == false)
                {
                    continue;
                }

                var productId = product.definition.id;

                addPendingProduct(productId);
            }
        }
        
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        void
        addPendingProduct(string productId)
        {
            // A HashSet keeps each id once, so adding an id twice changes nothing.
            if (_pendingProducts.Contains(productId) == false)
            {
                _pendingProducts.Add(productId);
            }
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        void
        removePendingProduct(string productId)
        {
            _pendingProducts.Remove(productId);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        bool
        isPendingProduct(string productId)
        {
            return _pendingProducts.Contains(productId);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        Product
        getProduct(string productId)
        {
            return _storeController.products.WithID(productId);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        string
        getPlatform()
        {
            // Platforms other than Android and iOS send the None code. The result is the enum's
            // integer value written as decimal text.
            var code = Rs2AppInfo.PlatformCode.None;

            if (Application.platform == RuntimePlatform.Android)
            {
                code = Rs2AppInfo.PlatformCode.googlePlus;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                code = Rs2AppInfo.PlatformCode.gameCenter;
            }

            var platform = (int)code;

            return platform.ToString();
        }

        #endregion


        #region IStoreListener

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void
        OnInitialized(IStoreController controller,
                      IExtensionProvider extensions)
        {
            // Setting the controller is what makes isInitialized true.
            _storeController = controller;
            _appleExtensions = extensions.GetExtension<IAppleExtensions>();

            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                _appleExtensions.RegisterPurchaseDeferredListener((product) =>
                {
                });
            }

            // Must come after the controller is set, since checkAvailableItems reads
            // _storeController.products.
            checkAvailableItems();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void
        OnInitializeFailed(InitializationFailureReason error)
        {
            switch (error)
            {
                case InitializationFailureReason.AppNotKnown:
                case InitializationFailureReason.PurchasingUnavailable:
                case InitializationFailureReason.NoProductsAvailable:
                {
                    break;
                }
            }
        }

        public PurchaseProcessingResult
        ProcessPurchase(PurchaseEventArgs e)
        {
            productPurchased(e.purchasedProduct);

            // Returning Pending keeps the transaction open in Unity IAP until
            // ConfirmPendingPurchase is called after the server reply in productPurchased.
            return PurchaseProcessingResult.Pending;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public void
        OnPurchaseFailed(Product p, PurchaseFailureReason reason)
        {
            string message = null;

            // Any store failure ends the purchase, so the next purchase call is not ignored.
            _isPurchasing = false;

            // The stored iOS index is dropped, so a failed purchase does not leave the product
            // blocked as pending.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                Settings.removeIapPurchase(p.definition.id);
            }

            switch (reason)
            {
                case PurchaseFailureReason.PurchasingUnavailable:
                {
                    message = "txt_msg_inapp_invigorate_payment";

                    break;
                }
                case PurchaseFailureReason.ProductUnavailable:
                {
                    message = "txt_msg_inapp_notfound_product";

                    break;
                }
                case PurchaseFailureReason.PaymentDeclined:
                {
                    message = "txt_msg_inapp_refusal_payment";

                    break;
                }
                case PurchaseFailureReason.SignatureInvalid:
                {
                    message = "txt_msg_inapp_signature_invalid";

                    break;
                }
                case PurchaseFailureReason.DuplicateTransaction:
                {
                    message = "txt_msg_inapp_duplicate_transaction";

                    break;
                }
                case PurchaseFailureReason.UserCancelled:
                {
                    message = "txt_msg_inapp_cancel_buy";

                    break;
                }
                case PurchaseFailureReason.ExistingPurchasePending:
                {
                    message = "txt_msg_inapp_buying_otherproduct";

                    break;
                }
                case PurchaseFailureReason.Unknown:
                {
                    message = "txt_msg_inapp_error_buying";

                    break;
                }
                default:
                {
                    break;
                }
            }

            // Failure reasons without a message key, which fall to the default case, show no
            // message box.
            if (string.IsNullOrEmpty(message) == false)
            {
                var msg = L10n.getText(message);

                MonoSingleton<CommonMessageBox>.instance.showOk(msg);
            }
        }
        #endregion
    }
}
