/*
 * Loads PvP reward rows into a table keyed by reward code, and finds a row by grade and index,
 * computing the code as an offset from the lowest PvP reward code.
 */
namespace Rs2
{
    [Beebyte.Obfuscator.Skip]
    public class PvPRewardTable : DataTableByDataCode<PvPRewardTable, PvPRewardTemplate>
    {
        public PvPRewardTable(Schemas.pvp_reward_table table)
            : base(table.pvp_reward_template?.Length ?? 0)
        {
            if (table.pvp_reward_template == null)
                return;

            foreach (var entry in table.pvp_reward_template)
            {
                add(entry.pvp_reward_code, new PvPRewardTemplate(entry));
            }
        }

        public PvPRewardTemplate getTemplateByGrade(int grade, int index = 0)
        {
            // Each grade adds 256 * 256 and the index adds 1. For example, grade 2 and index 3
            // give the minimum code plus 131072 plus 3.
            DataCode.Value dataCode = (DataCode.Value) ((int) DataCode.getMinDataCode(CodeType.Value.PvPreward) + 256 * 256 * grade + index);
            return getTemplate(dataCode);
        }
    }
}
