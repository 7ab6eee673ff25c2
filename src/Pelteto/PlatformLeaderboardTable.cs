#region

using Beebyte.Obfuscator;
using UnityEngine;

#endregion

namespace Rs2
{
    /// <summary>
    /// Lookup by leaderboard code comes from the base table; this class adds nothing.
    /// </summary>
    [Skip]
    public class PlatformLeaderboardTable :
        DataTableByDataCode<PlatformLeaderboardTable, PlatformLeaderboardTemplate>
    {
    }
}
