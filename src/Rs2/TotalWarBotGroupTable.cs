using UnityEngine;
using System.Collections.Generic;
using Rs2;
using System.Runtime.CompilerServices;

namespace Rs2
{
    /// <summary>
    /// Bot groups keyed by data code, with a separate lookup from difficulty to group index.
    /// </summary>
    public class TotalWarBotGroupTable : DataTableByDataCode<TotalWarBotGroupTable, TotalWarBotGroupTemplate>
    {
        #region Variables
        Dictionary<byte, uint> _groupByDifficulty;

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public uint getGroupIndexByDiffuculty(byte difficulty)
        {
            uint index = 0;
            // An unknown difficulty returns 0 rather than throwing.
            if (_groupByDifficulty.TryGetValue(difficulty, out index)==false)
            {
                return 0;
            }
            return index;
        }
    }
}
