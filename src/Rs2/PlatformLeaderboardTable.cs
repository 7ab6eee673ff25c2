/*
 * Builds the platform leaderboard table, adding one template per row under its leaderboard code; a
 * missing row array yields an empty table.
 */
#region

using Beebyte.Obfuscator;
using UnityEngine;

#endregion

namespace Rs2
{
    [Skip]
    public class PlatformLeaderboardTable :
        DataTableByDataCode<PlatformLeaderboardTable, PlatformLeaderboardTemplate>
    {
        public PlatformLeaderboardTable(Schemas.platform_leaderboard_table table)
            : base(table.platform_leaderboard_template?.Length ?? 0)
        {
            // The base capacity is already 0 for a missing array, so returning early leaves a
            // consistent empty table.
            if (table.platform_leaderboard_template == null)
                return;

            foreach (var entry in table.platform_leaderboard_template)
            {
                add(entry.leaderboard_code, new PlatformLeaderboardTemplate(entry));
            }
        }
    }
}
