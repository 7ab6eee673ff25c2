using UnityEngine;
using Schemas;

namespace Rs2
{
    /// <summary>
    /// Holds no lookups of its own; all access goes through the inherited data-code table.
    /// </summary>
    [Beebyte.Obfuscator.SkipAttribute]
    public class SkillGroupTable : DataTableByDataCode<SkillGroupTable, SkillGroupTemplate>
    {
    }
}
