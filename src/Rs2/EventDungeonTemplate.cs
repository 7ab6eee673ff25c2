/*
 * Wraps one event dungeon row, exposing its dungeon, event group and scene codes as
 * DataCode.Value. It also returns its recommended level and the atlas and sprite names used for
 * its icon as stored.
 */
using Beebyte.Obfuscator;
using Rs2;
using Schemas;
using UnityEngine;
using System.Runtime.CompilerServices;


namespace Rs2
{
    public class EventDungeonTemplate : BaseDataTemplate<Schemas.event_dungeon_t>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventDungeonTemplate(Schemas.event_dungeon_t entry) : base(entry) { }
        public DataCode.Value eventDungeonCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (DataCode.Value)entry.event_dungeon_code; }
        }
        public DataCode.Value eventGroupCode
        {
            // The group code comes from the schema field evnet_group_code.
            // EventDungeonTable.getEventDungeon filters on this value.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (DataCode.Value)entry.evnet_group_code; }
        }
        /// <summary>
        /// Returned as the unsigned value stored in the row, without conversion.
        /// </summary>
        public uint recommendLevel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return entry.level_recommend; }
        }
        public DataCode.Value sceneCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (DataCode.Value)entry.scene_code; }
        }
        public string atlasName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return entry.dungeon_atlas; }
        }
        public string iconName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return entry.dungeon_sprite; }
        }
    }
}
