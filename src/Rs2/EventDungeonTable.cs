/*
 * Loads event dungeon rows into a map keyed by event dungeon code and into a list kept in row
 * order. Lookups by group, scene or dungeon code scan that list linearly.
 */
using System.Collections.Generic;
using Rs2;
using UnityEngine;
using Beebyte.Obfuscator;
using System.Runtime.CompilerServices;

namespace Rs2
{
    [Skip]
    public class EventDungeonTable : DataTableByDataCode<EventDungeonTable, EventDungeonTemplate>
    {
        /// <summary>
        /// Holds every row in insertion order. It is created before the null check, so the lookups
        /// work on an empty list when the table has no rows.
        /// </summary>
        private List<EventDungeonTemplate> _eventDungeonList;

        public EventDungeonTable(Schemas.event_dungeon_table table)
            : base(table.event_dungeon_template?.Length ?? 0)
        {
            _eventDungeonList = new List<EventDungeonTemplate>();

            if (table.event_dungeon_template == null)
                return;

            foreach (var entry in table.event_dungeon_template)
            {
                var template = new EventDungeonTemplate(entry);
                add(entry.event_dungeon_code, template);
                _eventDungeonList.Add(template);
            }
        }

        #region Methods

        /// <summary>
        /// Returns a new list of every dungeon in the event group, in row order; it is empty if
        /// none match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<EventDungeonTemplate> getEventDungeon(DataCode.Value eventGroupCode)
        {
            List<EventDungeonTemplate> list = new List<EventDungeonTemplate>();
            for (int i = 0; i < _eventDungeonList.Count; i++)
            {
                if (_eventDungeonList[i].eventGroupCode == eventGroupCode)
                    list.Add(_eventDungeonList[i]);
            }
            return list;
        }

        /// <summary>
        /// Returns the first row whose scene code matches, or null. Later rows with the same scene
        /// are never returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventDungeonTemplate getEventDungeonBySceneCode(DataCode.Value sceneCode)
        {
            for (int i = 0; i < _eventDungeonList.Count; i++)
            {
                if (_eventDungeonList[i].sceneCode == sceneCode)
                {
                    return _eventDungeonList[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the same dungeon that the code-keyed map holds, but by scanning the list. It
        /// returns null when the code is absent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventDungeonTemplate getEventDungeonByDungeonCode(DataCode.Value dungeonCode)
        {
            for (int i = 0; i < _eventDungeonList.Count; i++)
            {
                if (_eventDungeonList[i].eventDungeonCode == dungeonCode)
                {
                    return _eventDungeonList[i];
                }
            }

            return null;
        }
        #endregion
    }
}
