/*
 * Loads total war target templates from the schema table into a lookup keyed by target code. A
 * missing template array leaves the table empty with capacity 0.
 */
using UnityEngine;
using Rs2;
using Beebyte.Obfuscator;

namespace Rs2 {
    [SkipAttribute]
    public class TotalWarTargetTable : DataTableByDataCode<TotalWarTargetTable, TotalWarTargetTemplate>
    {
        public TotalWarTargetTable(Schemas.totalwar_target_table table)
            : base(table.totalwar_target_template?.Length ?? 0)
        {
            if (table.totalwar_target_template == null)
                return;

            foreach (var entry in table.totalwar_target_template)
            {
                add(entry.totalwar_target_code, new TotalWarTargetTemplate(entry));
            }
        }
    }
}
