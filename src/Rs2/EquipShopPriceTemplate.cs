/*
 * Maps one equipshop_price_t row holding gold, shard and raid-coin prices for each equipment slot,
 * plus compose costs, and builds a table keyed by level. getTemplateByLevel first tries the exact
 * level. When no row has that level, it falls back to the first map entry whose key is at least
 * the requested level, or null when there is none. The fallback follows the map's enumeration
 * order, so it yields the next higher level only when that order is ascending.
 */
using Schemas;

namespace Rs2 {
    public class EquipShopPriceTemplate : BaseDataTemplate<equipshop_price_t> {
        public EquipShopPriceTemplate(equipshop_price_t entry) : base(entry) {}

        public int level {
            // This level is also the key the table stores the row under.
            get { return (int)entry.level; }
        }

        public uint goldWeapon {
            get { return entry.gold_weapon; }
        }

        public uint goldSubweapon {
            get { return entry.gold_subweapon; }
        }

        public uint goldGear {
            get { return entry.gold_gear; }
        }

        public uint goldAccessary {
            get { return entry.gold_accessary; }
        }

        public uint shardWeapon {
            get { return entry.shard_weapon; }
        }

        public uint shardSubweapon {
            get { return entry.shard_subweapon; }
        }

        public uint shardGear {
            get { return entry.shard_gear; }
        }

        public uint shardAccessary {
            get { return entry.shard_accessary; }
        }

        public uint raidWeapon {
            get { return entry.raidcoin_weapon; }
        }

        public uint raidSubweapon {
            get { return entry.raidcoin_subweapon; }
        }

        public uint raidGear {
            get { return entry.raidcoin_gear; }
        }

        public uint raidAccessary {
            get { return entry.raidcoin_accessary; }
        }

        /// <summary>
        /// Compose costs share the row with the slot prices, so a single level lookup serves both.
        /// </summary>
        public uint shardLegendCompose {
            get { return entry.shard_legend_compose; }
        }

        public uint shardRelicCompose {
            get { return entry.shard_relic_compose; }
        }

        public uint shardMasterCompose {
            get { return entry.shard_master_compose; }
        }

        public uint priceLegendCompose {
            get { return entry.price_legend_compose; }
        }

        public uint priceRelicCompose {
            get { return entry.price_relic_compose; }
        }

        public uint priceMasterCompose {
            get { return entry.price_master_compose; }
        }
    }

    [Beebyte.Obfuscator.Skip]
    public class EquipShopPriceTable : DataTableByDataCode<EquipShopPriceTable, EquipShopPriceTemplate> {
        public EquipShopPriceTable(Schemas.equipshop_price_table table)
            : base(table.equipshop_price_template?.Length ?? 0) {
            if (table.equipshop_price_template == null)
                return;

            foreach (var entry in table.equipshop_price_template) {
                // Rows are keyed by level rather than by a data code, and getTemplateByLevel
                // relies on this when it casts a level into the key type.
                add(entry.level, new EquipShopPriceTemplate(entry));
            }
        }

        public EquipShopPriceTemplate getTemplateByLevel(int level) {
            // The level is cast directly to the key type, matching how the constructor added rows
            // by level.
            DataCode.Value code = (DataCode.Value)level;

            if (_map.ContainsKey(code)) {
                return _map[code];
            }

            // For example, with keys 10, 20 and 30 enumerated in that order, level 15 misses the
            // exact check and returns the level-20 row, while level 35 passes every key and
            // returns null.
            foreach (var pair in _map) {
                if (level <= (int)pair.Key) {
                    return pair.Value;
                }
            }

            return null;
        }
    }
}
