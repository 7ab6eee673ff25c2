/*
 * Loads bot group templates from the schema table into a lookup keyed by group code. At the same
 * time it fills a map from difficulty byte to group index, so callers can pick a group for a given
 * difficulty.
 */
using UnityEngine;
using System.Collections.Generic;
using Rs2;
using System.Runtime.CompilerServices;

namespace Rs2
{
    public class TotalWarBotGroupTable : DataTableByDataCode<TotalWarBotGroupTable, TotalWarBotGroupTemplate>
    {
        #region Variables
        Dictionary<byte, uint> _groupByDifficulty;

        #endregion

        public TotalWarBotGroupTable(Schemas.totalwar_bot_group_table table)
            : base(table.totalwar_bot_group_template?.Length ?? 0)
        {
            _groupByDifficulty = new Dictionary<byte, uint>();

            if (table.totalwar_bot_group_template == null)
                return;

            foreach (var entry in table.totalwar_bot_group_template)
            {
                var template = new TotalWarBotGroupTemplate(entry);
                add(entry.totalwar_bot_group_code, template);
                // Templates that share a difficulty overwrite each other here, so the map keeps
                // the group index of the last such row read.
                _groupByDifficulty[template.groupDiffculty] = template.groupIndex;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public uint getGroupIndexByDiffuculty(byte difficulty)
        {
            uint index = 0;
            // An unknown difficulty returns 0, which looks the same as a stored group index of 0.
            if (_groupByDifficulty.TryGetValue(difficulty, out index)==false)
            {
                return 0;
            }
            return index;
        }
    }
}
