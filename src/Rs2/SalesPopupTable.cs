namespace Rs2
{
    /// <summary>
    /// Keyed lookup inherited from the base table; no extra queries.
    /// </summary>
    [Beebyte.Obfuscator.Skip]
    public class SalesPopupTable : DataTableByDataCode<SalesPopupTable, SalesPopupTemplate>
    {
    }
}
