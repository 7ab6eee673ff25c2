/*
 * Builds a table of raid rank reward rows keyed by their reward code, and leaves it empty when the
 * schema holds no rows.
 */
namespace Rs2
{
    [Beebyte.Obfuscator.Skip]
    public class RaidRankRewardTable : DataTableByDataCode<RaidRankRewardTable, RaidRankRewardTemplate>
    {
        public RaidRankRewardTable(Schemas.raid_rank_reward_table table)
            : base(table.raid_rank_reward_template?.Length ?? 0)
        {
            if (table.raid_rank_reward_template == null)
                return;

            foreach (var entry in table.raid_rank_reward_template)
            {
                add(entry.raid_rank_reward_code, new RaidRankRewardTemplate(entry));
            }
        }
    }
}
