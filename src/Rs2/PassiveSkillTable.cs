using Schemas;
using Beebyte.Obfuscator;

namespace Rs2
{
    /// <summary>
    /// Passive skills looked up by data code through the base table alone.
    /// </summary>
    [Skip]
    public class PassiveSkillTable : DataTableByDataCode<PassiveSkillTable, PassiveSkillTemplate>
    {

    }

}
