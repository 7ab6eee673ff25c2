namespace Rs2 {
    [Beebyte.Obfuscator.Skip]
    public class GuildShopTable : DataTableByDataCode<GuildShopTable, GuildShopTemplate> {}
}
