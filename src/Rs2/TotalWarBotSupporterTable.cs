using UnityEngine;
using Rs2;
using Beebyte.Obfuscator;

namespace Rs2 {
    [SkipAttribute]
    public class TotalWarBotSupporterTable : DataTableByDataCode<TotalWarBotSupporterTable, TotalWarBotSupporterTemplate>
    {
    }
}
