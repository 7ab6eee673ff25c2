/*
 * Loads guild-shop templates into a table keyed by guild shop item code; a null template array
 * leaves the table empty.
 */
namespace Rs2 {
    [Beebyte.Obfuscator.Skip]
    public class GuildShopTable : DataTableByDataCode<GuildShopTable, GuildShopTemplate>
    {
        public GuildShopTable(Schemas.guild_shop_table table)
            : base(table.guild_shop_template?.Length ?? 0)
        {
            if (table.guild_shop_template == null)
                return;

            foreach (var entry in table.guild_shop_template)
            {
                // Duplicate item codes are handled however the base add handles them.
                add(entry.guild_shopitem_code, new GuildShopTemplate(entry));
            }
        }
    }
}
