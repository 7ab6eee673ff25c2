using UnityEngine;
using Schemas;
using Rs2;
using Beebyte.Obfuscator;

namespace Rs2
{
    /// <summary>
    /// Lookup by data code only, with all behaviour inherited from the base table.
    /// </summary>
    [Skip]
    public class SeasonbundleTable : DataTableByDataCode<SeasonbundleTable, SeasonBundleTemplate>
    {
    }
}
