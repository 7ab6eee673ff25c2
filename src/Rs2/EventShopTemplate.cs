/*
 * Wraps one event-shop schema entry and exposes its raw fields as typed values: codes are cast to
 * DataCode.Value and counts to int, while price and slot pass through as uint. Every property
 * reads the entry on each call, so the template holds no state of its own beyond it.
 */
using System.Diagnostics;

namespace Rs2 {
    public class EventShopTemplate : BaseDataTemplate<Schemas.event_shop_t> {
        //스탯템플릿
        public BaseStats baseStats { get; private set; }

        /// <summary>
        /// Same code the owning table uses as this template's key.
        /// </summary>
        public DataCode.Value shopItemCode {
            get { return (DataCode.Value)entry.event_shopitem_code; }
        }

        /// <summary>
        /// Compared against the group code when the table filters templates by group.
        /// </summary>
        public DataCode.Value shopGroupCode {
            get { return (DataCode.Value)entry.event_group_code; }
        }

        public DataCode.Value itemTargetCode {
            get { return (DataCode.Value)entry.shopitem_target_code; }
        }

        /// <summary>
        /// Collected, without duplicates, by the table's payment-list query.
        /// </summary>
        public DataCode.Value paymentCode {
            get { return (DataCode.Value)entry.payment_code; }
        }

        public int itemBuyCount {
            get { return (int)entry.buy_count; }
        }

        public int itemAmount {
            get { return (int)entry.shopitem_amount; }
        }

        public uint itemCost {
            get { return entry.shopitem_price; }
        }

        public uint slotNumber {
            get { return entry.shopitem_slot; }
        }


        [DebuggerHidden]
        public EventShopTemplate(Schemas.event_shop_t entry) : base(entry) {}
    }
}
