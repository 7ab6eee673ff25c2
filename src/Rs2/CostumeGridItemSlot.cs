/*
 * Draws one costume as a shop grid cell and reports clicks on it. apply stores the costume and its
 * optional shop entry, puts the price label back at its first-seen position, then calls
 * updateItem. updateItem draws the icon, grade and prefix beads, and shows either the owned and
 * worn state or the price with sale, hot, limited and new labels. Those label helpers both set
 * widgets and return a flag. Each of them reads shopItemTemplate, which looks the template up
 * again by the entry's code on every access.
 */
using UnityEngine;
using Rs2.Protocol;
using System;
using System.Diagnostics;


namespace Rs2
{
    public class CostumeGridItemSlot : MonoBehaviour
    {
        [SerializeField]
        public GUICostumeItemInfo guiLinker;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CostumeItem costumeItem;

        public CostumeItem _costumeItem
        {
            get
            {
                return costumeItem;
            }

            private set
            {
                costumeItem = value;
            }
        }

        public bool sorted = false;

        public event Action<CostumeItem, ShopItemInfo> callback;

        public bool isHasCostume = false;

        public bool isEquip = false;

        private ShopItemInfo shopIteminfo;

        private Vector3 _priceInitPos;

        private bool _priceInitPosCaptured = false;

        /// <summary>
        /// The getter dereferences shopIteminfo, so callers must check it for null first, as
        /// updateItem and isSaleCostume do.
        /// </summary>
        public ShopItemTemplate shopItemTemplate
        {
            get
            {
                return ShopItemTable.instance.getTemplate((DataCode.Value)shopIteminfo.shopItemCode);
            }
        }

        public void apply(CostumeItem item, ShopItemInfo shopitem)
        {
            _costumeItem = item;

            shopIteminfo = shopitem;

            // Captured once on the first apply and restored on every apply, so a slot reused after
            // an in-app item starts again from the original position.
            if (!_priceInitPosCaptured)
            {
                _priceInitPos = guiLinker.itemCost.gameObject.transform.localPosition;
                _priceInitPosCaptured = true;
            }
            guiLinker.itemCost.gameObject.transform.localPosition = _priceInitPos;

            // isEquip holds updateItem's worn flag, not whether the costume is owned.
            isEquip = updateItem();

            if (isEquip)
            {
                // The name is set only when the costume is worn, so a reused slot later given an
                // unworn costume keeps this name.
                gameObject.name = "CostumeGridItemSlot0";
            }
        }

        public bool updateItem()
        {
            bool hasCostume = false;
            bool isWorn = false;
            bool isHotCoustume = false;
            bool isLimitedObject = false;


            // The helpers below only switch these labels on, so both are cleared here before the
            // redraw.
            guiLinker.saleObject.SetActive(false);
            guiLinker.limitObject.SetActive(false);

            guiLinker.itemImage.atlas = ContentHelper.Item.getAtlas(_costumeItem.itemCode);
            guiLinker.itemImage.spriteName = ContentHelper.Item.getIconName(_costumeItem.itemCode);
            guiLinker.itemGrade.spriteName = ContentHelper.Item.getGradeSpriteName(_costumeItem.itemCode);

            hasCostume = Singleton<Account>.instance.costumeInventory.hasCostume(_costumeItem.itemCode);

            isWorn = Singleton<Account>.instance.activeAvatar.isCostumeWornByShop(_costumeItem.itemCode);

            // An owned costume shows no price; when the active avatar wears it, the state text is
            // the literal tag string followed by the localized worn text.
            if (hasCostume)
            {
                guiLinker.itemCost.gameObject.SetActive(false);

                if (isWorn)
                {
                    guiLinker.itemState.text = string.Format("{0}{1}", "[8ff860]", L10n.getText("txt_msg_worn_costume"));
                    guiLinker.itemState.gameObject.SetActive(true);
                }
                else
                {
                    guiLinker.itemState.gameObject.SetActive(false);
                }
            }
            else
            {
                guiLinker.itemState.gameObject.SetActive(false);

                // An unowned costume with no shop entry has no price, so its cost is hidden.
                guiLinker.itemCost.gameObject.SetActive(shopIteminfo != null);

                if (shopIteminfo != null)
                {
                    guiLinker.costSprite.spriteName = IconPayment.getPaymentIcon(shopItemTemplate.paymentMethod);
                    guiLinker.itemCost.text = L10n.toIntString(shopItemTemplate.itemCost);

                    // Order matters here. isSaleCostume overwrites the base price text set just
                    // above with the discounted price. setInAppPurchaseProductInfo runs last, so
                    // an in-app product's text replaces both.
                    isSaleCostume();

                    isHotCoustume = isHotCostume();

                    isLimitedObject = isLimitedCostume();

                    // isHotCostume runs before isLimitedCostume, so when both apply the limited
                    // sprite overwrites the hot one. The new label is evaluated only when neither
                    // of them applies.
                    if (!isHotCoustume && !isLimitedObject)
                    {
                        isNewCostume();
                    }

                    setInAppPurchaseProductInfo();
                }
            }

            // Beads are matched to prefix slots by index. Each empty slot hides its bead.
            for (int i = 0; i < guiLinker.prefix.Length; ++i)
            {
                if (_costumeItem.prefixSlot.isPrefixSlotIsFilled(i))
                {
                    guiLinker.prefix[i].spriteName = PrefixCode.getGradeBeadIcon((DataCode.Value)_costumeItem.prefixSlot.prefix[i].prefixCode);
                    guiLinker.prefix[i].gameObject.SetActive(true);
                }
                else
                {
                    guiLinker.prefix[i].gameObject.SetActive(false);
                }
            }

            // Returns the worn flag, which apply uses to set isEquip.
            return isWorn;
        }

        public void gevItemClicked()
        {
            // The event is invoked without a null check, so a handler must be subscribed before
            // the first click.
            callback(_costumeItem, shopIteminfo);

            enableSelectedEffect(true);
        }

        public void enableSelectedEffect(bool enable)
        {
            guiLinker.selectEffect.SetActive(enable);
        }

        public bool compareCostumeItem(CostumeItem item)
        {
            return _costumeItem.Equals(item);
        }

        public bool isSaleCostume()
        {
            bool isSale = false;
            // A sale is never shown without a shop entry, for an in-app real-money product, or
            // when the entry has no discount. Otherwise it depends on the server time in UTC.
            if (null == shopIteminfo || (shopItemTemplate.paymentMethod == PaymentMethod.RealMoney && !string.IsNullOrEmpty(shopItemTemplate.productId)) || !shopIteminfo.hasDiscount)
            {
                isSale = false;
            }
            else
            {
                isSale = shopIteminfo.isOnDiscount(TimeManager.serverTimeUTC);
            }

            if (!isSale)
            {
                return false;
            }

            guiLinker.saleObject.SetActive(true);
            guiLinker.saleValue.text = string.Format("{0}{1}", shopIteminfo.discount.ToString(), "%");
            // For example, a discount of 30 gives a factor of 0.7. A cost of 1000 then shows 700,
            // and a cost of 999 shows 699 because the result is floored.
            float pValue = (100f - shopIteminfo.discount) / 100f;
            guiLinker.itemCost.text = Mathf.FloorToInt(((float)shopItemTemplate.itemCost) * pValue).ToString();
            return true;
        }

        public bool isLimitedCostume()
        {
            if (shopIteminfo == null)
            {
                return false;
            }

            if (!shopIteminfo.hasStartEndTime)
            {
                return false;
            }

            // The limited label appears only while the server time falls inside the entry's shop
            // window.
            if (shopIteminfo.isOnShop(TimeManager.serverTimeUTC) == false)
            {
                return false;
            }

            // Labels are switched on here; updateItem switches them off before each refresh.
            guiLinker.limitObject.SetActive(true);
            // 기간 한정 표시 
            guiLinker.limitSprite.spriteName = "Label_Limitid";

            return true;
        }

        public bool isNewCostume()
        {
            bool isNew = false;

            if (shopIteminfo == null)
            {
                isNew = false;
            }
            else
            {
                // Unlike the other labels, newObject is set either way here, so this call also
                // hides a stale new label.
                isNew = shopIteminfo.isNew(TimeManager.serverTimeUTC);
            }

            guiLinker.newObject.SetActive(isNew);
            return isNew;
        }

        public bool isHotCostume()
        {
            if (shopIteminfo == null)
            {
                return false;
            }

            if (!shopIteminfo.isHotItem)
            {
                return false;
            }

            guiLinker.limitObject.SetActive(true);
            guiLinker.limitSprite.spriteName = "Label_hot";

            return true;
        }

        private void setInAppPurchaseProductInfo()
        {
            // This is the same in-app test that isSaleCostume uses to exclude sales.
            bool isInAppProduct = shopItemTemplate.paymentMethod == PaymentMethod.RealMoney && !string.IsNullOrEmpty(shopItemTemplate.productId);

            if (isInAppProduct)
            {
                guiLinker.itemCost.text = ContentHelper.Etc.inAppPurchaseProductInfo(shopItemTemplate);

                // The x offset doubles the captured position and z is forced to 0, so a captured x
                // of 10 moves the label to x 20. apply restores the captured position before every
                // redraw.
                guiLinker.itemCost.transform.localPosition = new Vector3(2f * _priceInitPos.x, _priceInitPos.y, 0f);
            }

            // The currency icon is hidden for an in-app product, whose text comes from its product
            // info instead.
            guiLinker.costSprite.gameObject.SetActive(!isInAppProduct);
        }
    }
}
