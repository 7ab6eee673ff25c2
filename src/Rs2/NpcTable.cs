/*
 * Loads NPC templates into a table keyed by NPC code, then answers group queries by scanning every
 * stored template and keeping those whose group code, derived from its own NPC code, equals the
 * requested one.
 */
using System.Collections.Generic;
using Schemas;
using Beebyte.Obfuscator;

namespace Rs2
{
    [Skip]
    public class NpcTable : DataTableByDataCode<NpcTable, NpcTemplate>
    {
        public NpcTable(Schemas.npc_table table)
            : base(table.npc_template?.Length ?? 0)
        {
            // A null array leaves the table empty, matching the zero size given to the base.
            if (table.npc_template == null)
                return;

            foreach (var entry in table.npc_template)
            {
                add(entry.npc_code, new NpcTemplate(entry));
            }
        }

        /// <summary>
        /// 그룹 코드에 해당하는 NPC 들 얻기 :
        /// </summary>
        public List<NpcTemplate> getGroupTemplates(int npcGroup)
        {
            var temps = new List<NpcTemplate>();

            foreach (var t in _map)
            {
                var npcTemp = t.Value as NpcTemplate;
                if (npcTemp.npcGroupCode != npcGroup) continue;

                temps.Add(npcTemp);
                
            }

            return temps;
        }

        
    }
    

}
