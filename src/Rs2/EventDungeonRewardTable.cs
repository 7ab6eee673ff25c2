/*
 * Loads the event dungeon reward rows into a map keyed by row index and into a parallel list in
 * row order. Callers get every reward row for a dungeon by scanning that list.
 */
using UnityEngine;
using Rs2;
using Schemas;
using System.Collections.Generic;
using Beebyte.Obfuscator;
using System.Runtime.CompilerServices;

namespace Rs2
{
    [Skip]
    public class EventDungeonRewardTable : BaseDataTable<EventDungeonRewardTable, EventDungeonRewardTemplate, int>
    {
        private List<EventDungeonRewardTemplate> _eventRewardList;

        public EventDungeonRewardTable(Schemas.event_dungeon_reward_group_table table)
            : base(table.event_dungeon_reward_group_template?.Length ?? 0)
        {
            // A dungeon has several reward rows, so rows are keyed by their position.
            _eventRewardList = new List<EventDungeonRewardTemplate>();
            // A null row array becomes an empty one, so the map and list are empty but never null.
            var entries = table.event_dungeon_reward_group_template ?? new event_dungeon_reward_group_t[0];
            for (int i = 0; i < entries.Length; i++)
            {
                var template = new EventDungeonRewardTemplate(entries[i]);
                // The index key is unique per row, so rows sharing a dungeon code cannot overwrite
                // each other.
                _map.Add(i, template);
                _eventRewardList.Add(template);
            }
        }

        #region Methods
        /// <summary>
        /// Scans every row and returns a new list in table order. It is empty when no row matches,
        /// and changing it does not affect the table.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<EventDungeonRewardTemplate> getEventRewardList(DataCode.Value dungeonCode)
        {
            List<EventDungeonRewardTemplate> list = new List<EventDungeonRewardTemplate>();
            for (int i = 0; i < _eventRewardList.Count; i++)
            {
                if (_eventRewardList[i].dungeonCode == dungeonCode)
                    list.Add(_eventRewardList[i]);
            }
            return list;
        }
        #endregion
    }
}
