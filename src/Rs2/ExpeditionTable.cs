using System.Collections.Generic;
using System.Diagnostics;

namespace Rs2 {
    [Beebyte.Obfuscator.Skip]
    public class ExpeditionTable : DataTableByDataCode<ExpeditionTable, ExpeditionTemplate> {
        [DebuggerHidden]
        public List<ExpeditionTemplate> getOpenList(DataCode.Value value) {
            List<ExpeditionTemplate> list = new List<ExpeditionTemplate>();
            
            // Order follows the map's enumeration order, so callers should not expect a sorted
            // list.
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
