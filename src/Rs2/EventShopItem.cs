/*
 * Renders one event shop entry. `setItem` stores the template and fills the item icon, the name
 * with its amount, the event end date, the remaining purchase count and the payment icon and cost,
 * using the item table and account data. `setCallback` registers the buy handler, and `gevBuyItem`
 * forwards the template to it unless the purchase limit blocks it.
 */
using UnityEngine;
using System;
using Rs2.Protocol;
using System.Collections.Generic;

namespace Rs2
{
    public class EventShopItem : MonoBehaviour
    {
        [Serializable]
        public struct GUIEventShopItem
        {
            public UISprite icon;

            public UILabel name;
            public UILabel eventEndDate;
            public UILabel remainCount;
            public UISprite paymentIcon;
            public UILabel cost;

            public GameObject soldOut;
        }

        [SerializeField]
        GUIEventShopItem guiLinker;

        EventShopTemplate _eventShopTemplate = null;
        Action<EventShopTemplate> _callback = null;

        /// <summary>
        /// Only recomputed for limited items; for unlimited items it keeps its previous value,
        /// which is 0 initially.
        /// </summary>
        int _buyRemainCount = 0;

        public void setItem( EventShopTemplate template)
        {
            _eventShopTemplate = template;
            updateContent();
        }

        public void setCallback( Action<EventShopTemplate> callback)
        {
            _callback = callback;
        }

        void updateContent()
        {
            ConsumableItemTemplate itemTemplate = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(_eventShopTemplate.itemTargetCode);
            guiLinker.icon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas(itemTemplate.atlasName);
            guiLinker.icon.spriteName = itemTemplate.entry.icon_name;
            // Shows the localized item name with its amount, e.g. "Name x3".
            guiLinker.name.text = string.Format("{0} x{1}", L10n.getDataCodeName(_eventShopTemplate.itemTargetCode), _eventShopTemplate.itemAmount);

            DateTime endTime = Singleton<Account>.instance.getEventEndTime(_eventShopTemplate.shopGroupCode);
            // Year, month and day with no zero padding.
            guiLinker.eventEndDate.text = string.Format("{0}/{1}/{2}", endTime.Year, endTime.Month, endTime.Day);

            // An `itemBuyCount` of 0 marks the item as unlimited; the sold-out marker is not
            // touched in this branch.
            if (_eventShopTemplate.itemBuyCount == 0)
            {
                guiLinker.remainCount.text = L10n.getText("txt_ui_eventshop_unlimited");
            }
            else
            {
                Dictionary<DataCode.Value, ShopBuyItemInfo> buyList = Singleton<Account>.instance.shopbuyItemList;
                int boughtCount = 0;
                if (buyList.ContainsKey(_eventShopTemplate.shopItemCode))
                    boughtCount = buyList[_eventShopTemplate.shopItemCode].buycount;

                // A missing purchase record counts as zero bought. For example, a limit of 5 with
                // 2 bought leaves 3; a remaining count of 0 or less shows sold-out and hides the
                // count label.
                _buyRemainCount = _eventShopTemplate.itemBuyCount - boughtCount;
                guiLinker.remainCount.text = _buyRemainCount.ToString();
                guiLinker.soldOut.SetActive(_buyRemainCount <= 0);
                guiLinker.remainCount.gameObject.SetActive(_buyRemainCount > 0);
            }

            ConsumableItemTemplate paymentTemplate = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(_eventShopTemplate.paymentCode);
            guiLinker.paymentIcon.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas(paymentTemplate.atlasName);
            guiLinker.paymentIcon.spriteName = paymentTemplate.entry.icon_name;
            guiLinker.cost.text = _eventShopTemplate.itemCost.ToString();
        }

        public void gevBuyItem()
        {
            // Limited items with a remaining count of zero return here; unlimited items go through
            // to the handler.
            if (_eventShopTemplate.itemBuyCount != 0 && _buyRemainCount == 0)
                return;

            // With no handler registered, a click does nothing.
            if (_callback != null)
                _callback(_eventShopTemplate);
        }
    } // class EventShopItem
} // namespace Rs2
