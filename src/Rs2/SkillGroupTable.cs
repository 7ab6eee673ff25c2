/*
 * Builds the skill group lookup from a schema table, keying each template by skill_group_code; a
 * null template array yields an empty table sized 0.
 */
using UnityEngine;
using Schemas;

namespace Rs2
{
    [Beebyte.Obfuscator.SkipAttribute]
    public class SkillGroupTable : DataTableByDataCode<SkillGroupTable, SkillGroupTemplate>
    {
        public SkillGroupTable(Schemas.skill_group_table table)
            : base(table.skill_group_template?.Length ?? 0)
        {
            if (table.skill_group_template == null)
                return;

            foreach (var entry in table.skill_group_template)
            {
                add(entry.skill_group_code, new SkillGroupTemplate(entry));
            }
        }
    }
}
