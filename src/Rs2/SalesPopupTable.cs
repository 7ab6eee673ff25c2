/*
 * Builds the sales popup table from schema rows keyed by each row's shop item code, and leaves it
 * empty when there are no rows.
 */
namespace Rs2
{
    [Beebyte.Obfuscator.Skip]
    public class SalesPopupTable : DataTableByDataCode<SalesPopupTable, SalesPopupTemplate>
    {
        public SalesPopupTable(Schemas.sales_popup_table table)
            : base(table.sales_popup_template?.Length ?? 0)
        {
            if (table.sales_popup_template == null)
                return;

            foreach (var entry in table.sales_popup_template)
            {
                add(entry.shop_item_code, new SalesPopupTemplate(entry));
            }
        }
    }
}
