/*
 * Wraps one guild-hall schema entry: its code, object type, asset name, level and the terms, time,
 * cost and buff value tied to leveling it. Object type is read from its own field, which the table
 * uses for grouping, not decoded from the code.
 */
using System.Diagnostics;

namespace Rs2 {
    public class GuildHallTemplate : BaseDataTemplate<Schemas.guildhall_t> {
        [DebuggerHidden]
        public GuildHallTemplate(Schemas.guildhall_t entry) : base(entry) {}

        public DataCode.Value guildHallCode {
            get { return (DataCode.Value)entry.guildhall_code; }
        }

        public GuildHallItemType objectType {
            get { return (GuildHallItemType)entry.object_type; }
        }

        public string assetName {
            get { return entry.asset_name; }
        }

        public byte level {
            get { return entry.object_level; }
        }

        /// <summary>
        /// Read from the entry's levelup_terms field.
        /// </summary>
        public byte requireGuildHallLevel {
            get { return entry.levelup_terms; }
        }

        public uint levelUpTime {
            get { return entry.levelup_time; }
        }

        public uint levelUpCost {
            get { return entry.levelup_cost; }
        }
        
        public uint buff1Value
        {
            get { return entry.guildhall_buff1_value; }
        }
    }
}
