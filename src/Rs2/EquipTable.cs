/*
 * Builds a lookup of equipment templates keyed by equip code, wrapping each schema row in an
 * EquipTemplate; when the row array is null the table stays empty.
 */
using UnityEngine;
using Schemas;
using Beebyte.Obfuscator;

namespace Rs2
{
    [Skip]
    public class EquipTable : DataTableByDataCode<EquipTable, EquipTemplate>
    {
        public EquipTable(Schemas.equip_table table)
            : base(table.equip_template?.Length ?? 0)
        {
            if (table.equip_template == null)
                return;

            foreach (var entry in table.equip_template)
            {
                add(entry.equip_code, new EquipTemplate(entry));
            }
        }
    }
}
