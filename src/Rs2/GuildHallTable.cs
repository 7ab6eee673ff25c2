/*
 * Loads guild-hall templates keyed by guild-hall code and also buckets them by object type, in
 * source order. Group lookup and the highest-level query both read those buckets, which are filled
 * as each entry is added.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Rs2 {
    [Beebyte.Obfuscator.Skip]
    public class GuildHallTable : DataTableByDataCode<GuildHallTable, GuildHallTemplate> {
        /// <summary>
        /// One list per object type that has at least one template; types with none have no key.
        /// </summary>
        private Dictionary<GuildHallItemType, List<GuildHallTemplate>> _groups;

        public GuildHallTable(Schemas.guildhall_table table)
            : base(table.guildhall_template?.Length ?? 0) {
            // Created before the null check so getMaxLevel works on an empty table.
            _groups = new Dictionary<GuildHallItemType, List<GuildHallTemplate>>();

            if (table.guildhall_template == null)
                return;

            foreach (var entry in table.guildhall_template) {
                var template = new GuildHallTemplate(entry);
                add(entry.guildhall_code, template);
                addToGroup(template);
            }
        }

        [DebuggerHidden]
        public List<GuildHallTemplate> getGroup(GuildHallItemType itemType) {
            // Throws KeyNotFoundException for a type with no templates; getMaxLevel is the form
            // that tolerates a missing type.
            return _groups[itemType];
        }

        [DebuggerHidden]
        public byte getMaxLevel(GuildHallItemType itemType) {
            List<GuildHallTemplate> group;
            if (!_groups.TryGetValue(itemType, out group)) {
                return 0;
            }

            int iter = 0;
            int len = group.Count;
            byte ret = 0;
            while (iter < len) {
                if (group[iter].level > ret) {
                    ret = group[iter].level;
                }
                ++iter;
            }

            return ret;
        }

        private void addToGroup(GuildHallTemplate entry) {
            List<GuildHallTemplate> group;
            // The list for a type is created the first time that type is seen.
            if (!_groups.TryGetValue(entry.objectType, out group)) {
                group = new List<GuildHallTemplate>();
                _groups.Add(entry.objectType, group);
            }

            group.Add(entry);
        }
    }
}
