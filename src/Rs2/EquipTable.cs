using UnityEngine;
using Schemas;
using Beebyte.Obfuscator;

namespace Rs2
{
    /// <summary>
    /// Equipment templates looked up by data code.
    /// </summary>
    [Skip]
    public class EquipTable : DataTableByDataCode<EquipTable, EquipTemplate>
    {
    }
}
