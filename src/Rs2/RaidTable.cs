/*
 * Loads raid rows into a table keyed by raid code and can hand out all of them as a list.
 */
using System.Collections.Generic;

namespace Rs2
{
    [Beebyte.Obfuscator.Skip]
    public class RaidTable : DataTableByDataCode<RaidTable, RaidTemplate>
    {
        public RaidTable(Schemas.raid_table table)
            : base(table.raid_template?.Length ?? 0)
        {
            if (table.raid_template == null)
                return;

            foreach (var entry in table.raid_template)
            {
                add(entry.raid_code, new RaidTemplate(entry));
            }
        }

        public List<RaidTemplate> getAll()
        {
            // A new list is built on every call, so callers may add or remove entries without
            // changing the table.
            List<RaidTemplate> raidTemplates = new List<RaidTemplate>();
            raidTemplates.AddRange(this.templates);
            return raidTemplates;
        }
    }
}
