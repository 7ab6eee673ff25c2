/*
 * Loads bot supporter templates from the schema table into a lookup keyed by each row's supporter
 * code. If the template array is missing, the table is built with capacity 0 and stays empty.
 */
using UnityEngine;
using Rs2;
using Beebyte.Obfuscator;

namespace Rs2 {
    [SkipAttribute]
    public class TotalWarBotSupporterTable : DataTableByDataCode<TotalWarBotSupporterTable, TotalWarBotSupporterTemplate>
    {
        public TotalWarBotSupporterTable(Schemas.totalwar_bot_supporter_table table)
            : base(table.totalwar_bot_supporter_template?.Length ?? 0)
        {
            if (table.totalwar_bot_supporter_template == null)
                return;

            foreach (var entry in table.totalwar_bot_supporter_template)
            {
                add(entry.totalwar_bot_supporter_code, new TotalWarBotSupporterTemplate(entry));
            }
        }
    }
}
