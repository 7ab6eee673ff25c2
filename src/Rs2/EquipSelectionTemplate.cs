/*
 * Exposes one equip_selection_t row (code, group, equipment type, atlas and icon names) and
 * collects all rows in a table keyed by selection code. getGroupList scans the whole map on each
 * call and returns every template whose group matches, so its cost grows with table size.
 */
using Schemas;
using System.Collections.Generic;

namespace Rs2 {
    public class EquipSelectionTemplate : BaseDataTemplate<equip_selection_t> {
        public EquipSelectionTemplate(equip_selection_t entry) : base(entry) {}

        public DataCode.Value code {
            get { return (DataCode.Value)(int)entry.equip_selection_code; }
        }
        public uint group {
            get { return entry.group_id; }
        }
        public byte equiptype {
            get { return (byte)entry.equip_type; }
        }
        public string atlasName {
            get { return entry.atlas_name; }
        }
        public string iconName {
            get { return entry.icon_name; }
        }
    }

    [Beebyte.Obfuscator.Skip]
    public class EquipSelectionTable : DataTableByDataCode<EquipSelectionTable, EquipSelectionTemplate> {
        public EquipSelectionTable(Schemas.equip_selection_table table)
            : base(table.equip_selection_template?.Length ?? 0) {
            if (table.equip_selection_template == null)
                return;

            foreach (var entry in table.equip_selection_template) {
                add(entry.equip_selection_code, new EquipSelectionTemplate(entry));
            }
        }

        /// <summary>
        /// Builds a new list on every call, which is empty when nothing matches and ordered as the
        /// map enumerates. For example, with templates in groups 1, 2 and 1, a call with 1 returns
        /// the two group-1 templates.
        /// </summary>
        public List<EquipSelectionTemplate> getGroupList(int group) {
            List<EquipSelectionTemplate> list = new List<EquipSelectionTemplate>();

            foreach (var pair in _map) {
                var template = pair.Value;

                // The uint group and the int argument both widen to long before comparing, so a
                // negative argument never matches.
                if (template.group == group) {
                    list.Add(template);
                }
            }

            return list;
        }
    }
}
