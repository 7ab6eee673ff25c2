/*
 * Turns a schema shop table into templates keyed by shop item code, then answers lookups by target
 * item code, product ID or shop category. The constructor passes the entry count to the base, or 0
 * when the array is null. Each lookup scans every entry of _map in its enumeration order rather
 * than using the key.
 */
using UnityEngine;
using Schemas;
using System.Collections.Generic;

namespace Rs2
{
    [Beebyte.Obfuscator.SkipAttribute]
    public class ShopItemTable : DataTableByDataCode<ShopItemTable,ShopItemTemplate>
    {
        public ShopItemTable(Schemas.shop_item_table table)
            : base(table.shop_item_template?.Length ?? 0)
        {
            // A null array leaves the table empty instead of throwing in the loop.
            if (table.shop_item_template == null)
                return;

            foreach (var entry in table.shop_item_template)
            {
                add(entry.shop_item_code, new ShopItemTemplate(entry));
            }
        }

        public ShopItemTemplate getShopItemTemplateByTargetcode(DataCode.Value targetcode)
        {
            foreach (var kv in _map)
            {
                ShopItemTemplate shopItemTemplate = kv.Value;
                // The first match in map order is returned, so shared target codes resolve by
                // enumeration order; null when none match.
                if (shopItemTemplate.targetItemCode == targetcode)
                {
                    return shopItemTemplate;
                }
            }

            return null;
        }

        public ShopItemTemplate getShopItemTemplateByProductID(string productId)
        {
            foreach (var kv in _map)
            {
                ShopItemTemplate shopItemTemplate = kv.Value;
                if (shopItemTemplate.productId == productId)
                {
                    return shopItemTemplate;
                }
            }

            return null;
        }

        public List<ShopItemTemplate> getShopItemTemplateByCategory(ShopCategory category)
        {
            // A fresh list is built on each call, empty when nothing matches.
            var result = new List<ShopItemTemplate>();
            foreach (var kv in _map)
            {
                ShopItemTemplate shopItemTemplate = kv.Value;
                if (shopItemTemplate.shopCategoty == category)
                {
                    result.Add(shopItemTemplate);
                }
            }

            return result;
        }
    }
}
