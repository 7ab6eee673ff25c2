/*
 * Wraps one shop item row, exposing category, display, payment and cost columns as typed values.
 * Costs for equipment categories scale with a level. Two free supporter summon items take their
 * cooldown from the Account singleton rather than from the row.
 */
using UnityEngine;

using Schemas;
using Rs2;

namespace Rs2
{
    public class ShopItemTemplate : BaseDataTemplate<shop_item_t>
    {
        public ShopItemTemplate(shop_item_t entry) : base(entry)
        {
        }

        BaseStats _baseStats;

        public BaseStats baseStats
        {
            get { return _baseStats; }
            private set { _baseStats = value; }
        }

        public DataCode.Value shopItemCode
        {
            get { return (DataCode.Value)entry.shop_item_code; }
        }

        public DataCode.Value targetItemCode
        {
            get { return (DataCode.Value)entry.target_item_code; }
        }

        public ShopCategory shopCategoty
        {
            get { return (ShopCategory)entry.category; }
        }

        public ShopDisplayType displayInShop
        {
            get { return (ShopDisplayType)entry.display_in_shop; }
        }

        public int displayOrder
        {
            get { return entry.item_display_number; }
        }

        public PaymentMethod paymentMethod
        {
            get { return (PaymentMethod)entry.payment_method; }
        }

        public byte subscriptionType
        {
            get { return entry.subscription_type; }
        }

        public uint itemCost
        {
            get { return entry.item_cost; }
        }

        /// <summary>
        /// Only Equipment and RaidEquipment scale: cost 100 at level 5 gives 500. Other categories
        /// return the flat cost.
        /// </summary>
        public uint itemCostByLevel (int level) {
			if(shopCategoty != ShopCategory.Equipment && shopCategoty != ShopCategory.RaidEquipment)
                return entry.item_cost;
            return (uint)(entry.item_cost * level);
        }

        public bool hasSubPaymentMethod
        {
            // Tells whether the row set payment_method2.
            get { return entry.payment_method2Specified; }
        }

        public PaymentMethod paymentMethod2
        {
            get { return (PaymentMethod)entry.payment_method2; }
        }

        public uint itemCost2
        {
            get { return entry.item_cost2; }
        }

        /// <summary>
        /// Scales only for Equipment, unlike itemCostByLevel, which also scales RaidEquipment.
        /// </summary>
        public uint itemCost2ByLevel (int level) {
			if(shopCategoty != ShopCategory.Equipment)
                return entry.item_cost2;
            return (uint)(entry.item_cost2 * level);
        }

        public uint itemCount
        {
            get { return entry.item_count; }
        }

        public string atlasName
        {
            get { return entry.atlas_name; }
        }

        public string iconName
        {
            get { return entry.icon_name; }
        }

        /// <summary>
        /// The two free summon codes read their interval from the current Account instance, so the
        /// value follows account state; any other item gives 0.
        /// </summary>
        public int getCooltime
        {
            get
            {
                int cooltime;
                if (PropertyTable.freeNormalSupporterSummon == shopItemCode)
                {
                    cooltime = Singleton<Account>.instance.normalSupporterCouponTimeInterval;
                }
                else if (PropertyTable.freePremiumSupporterSummon == shopItemCode)
                {
                    cooltime = Singleton<Account>.instance.premiumSupporterCouponTimeInterval;
                }
                else
                {
                    cooltime = 0;
                }
                return cooltime;
            }
        }

        /// <summary>
        /// True for exactly the two codes that getCooltime reads an interval for.
        /// </summary>
        public bool hasCooltime
        {
            get { return PropertyTable.freeNormalSupporterSummon == shopItemCode || PropertyTable.freePremiumSupporterSummon == shopItemCode;  }
        }

        public string productId
        {
            get { return entry.product_id; }
        }
        
        public bool isRealMoneyItem
        {
            get { return paymentMethod == PaymentMethod.RealMoney; }
        }
    }
}
