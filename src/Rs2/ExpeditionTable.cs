/*
 * Loads expedition templates keyed by expedition code and offers one query returning every
 * template whose code, as an integer, is at or below a given code.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Rs2 {
    [Beebyte.Obfuscator.Skip]
    public class ExpeditionTable : DataTableByDataCode<ExpeditionTable, ExpeditionTemplate> {
        public ExpeditionTable(Schemas.expedition_table table)
            : base(table.expedition_template?.Length ?? 0) {
            if (table.expedition_template == null)
                return;

            foreach (var entry in table.expedition_template) {
                add(entry.expedition_code, new ExpeditionTemplate(entry));
            }
        }

        /// <summary>
        /// Order follows the map's enumeration, not code order; a value below every key gives an
        /// empty list.
        /// </summary>
        [DebuggerHidden]
        public List<ExpeditionTemplate> getOpenList(DataCode.Value value) {
            List<ExpeditionTemplate> list = new List<ExpeditionTemplate>();
            
            // Walks the whole map, so cost grows with the table size on each call.
            var enumerator = _map.GetEnumerator();
            while (enumerator.MoveNext()) {
                var item = enumerator.Current;
                if ((int) item.Key <= (int) value)                    
                    list.Add(enumerator.Current.Value);                
            }
            return list;
        }
    }
}
