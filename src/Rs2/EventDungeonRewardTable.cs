using UnityEngine;
using Rs2;
using Schemas;
using System.Collections.Generic;
using Beebyte.Obfuscator;
using System.Runtime.CompilerServices;

namespace Rs2
{
    /// <summary>
    /// Reward rows for event dungeons, keyed by int.
    /// </summary>
    [Skip]
    public class EventDungeonRewardTable : BaseDataTable<EventDungeonRewardTable, EventDungeonRewardTemplate, int>
    {
        private List<EventDungeonRewardTemplate> _eventRewardList;

        #region Methods
        /// <summary>
        /// Linear scan in list order. Returns a new list on every call, empty when no row matches
        /// the dungeon.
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
