/*
 * Loads fish templates into a table keyed by fish code; a null template array leaves the table
 * empty.
 */
namespace Rs2 {
    [Beebyte.Obfuscator.Skip]
    public class FishTable : DataTableByDataCode<FishTable, FishTemplate>
    {
        /// <summary>
        /// The base receives the entry count, 0 when the array is null.
        /// </summary>
        public FishTable(Schemas.fish_table table)
            : base(table.fish_template?.Length ?? 0)
        {
            if (table.fish_template == null)
                return;

            foreach (var entry in table.fish_template)
            {
                add(entry.fish_code, new FishTemplate(entry));
            }
        }
    }
}
