/*
 * Fills a table of passive skill templates keyed by skill code; building each template also looks
 * up its skill group and buff, so this load reads those tables too.
 */
using Schemas;
using Beebyte.Obfuscator;

namespace Rs2
{
    [Skip]
    public class PassiveSkillTable : DataTableByDataCode<PassiveSkillTable, PassiveSkillTemplate>
    {
        public PassiveSkillTable(Schemas.passive_skill_table table)
            : base(table.passive_skill_template?.Length ?? 0)
        {
            if (table.passive_skill_template == null)
                return;

            foreach (var entry in table.passive_skill_template)
            {
                add(entry.skill_code, new PassiveSkillTemplate(entry));
            }
        }

    }

}
