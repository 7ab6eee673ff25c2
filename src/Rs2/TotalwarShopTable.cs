/*
 * Loads total war shop templates from the schema table into a lookup keyed by shop item code. A
 * missing template array leaves the table empty with capacity 0.
 */
using UnityEngine;
using Rs2;
using Beebyte.Obfuscator;

namespace Rs2 {
    [SkipAttribute]
    public class TotalwarShopTable : DataTableByDataCode<TotalwarShopTable, TotalwarShopTemplate>
    {
        public TotalwarShopTable(Schemas.totalwar_shop_table table)
            : base(table.totalwar_shop_template?.Length ?? 0)
        {
            if (table.totalwar_shop_template == null)
                return;

            foreach (var entry in table.totalwar_shop_template)
            {
                add(entry.totalwar_shopitem_code, new TotalwarShopTemplate(entry));
            }
        }
    }
}
