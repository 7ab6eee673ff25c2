/*
 * Wraps one guild-shop schema entry, exposing item code, target, price, amount, slot, sell count
 * and required guild level. The target code is built by casting the entry's target index field to
 * a data code.
 */
using System.Diagnostics;

namespace Rs2 {
    public class GuildShopTemplate : BaseDataTemplate<Schemas.guild_shop_t> {
        [DebuggerHidden]
        public BaseStats baseStats { get; private set; }

        public DataCode.Value guildShopCode {
            get { return (DataCode.Value)entry.guild_shopitem_code; }
        }

        /// <summary>
        /// Read from shopitem_target_index and cast directly.
        /// </summary>
        public DataCode.Value targetItemCode {
            get { return (DataCode.Value)entry.shopitem_target_index; }
        }

        public uint shopItemPrice {
            get { return entry.shopitem_price; }
        }

        public uint shopItemAmount {
            get { return entry.shopitem_amount; }
        }

        public uint shopItemSlot {
            get { return entry.shopitem_slot; }
        }

        public uint shopItemSellCount {
            get { return entry.shopitem_sell_count; }
        }

        /// <summary>
        /// Guild level read from the entry.
        /// </summary>
        public uint shopItemGuildLevel {
            get { return entry.shopitem_guild_level; }
        }

        [DebuggerHidden]
        public GuildShopTemplate(Schemas.guild_shop_t entry) : base(entry) {}
    }
}
