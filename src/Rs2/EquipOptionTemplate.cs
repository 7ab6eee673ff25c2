/*
 * Wraps one equip_option_t row, casting its raw code, grade and attack-point fields to enums, and
 * resolves its buff once at construction. The table keys each template by its option code, and a
 * null template array yields an empty table.
 */
using Schemas;
using System.Collections.Generic;

namespace Rs2 {
    public class EquipOptionTemplate : BaseDataTemplate<equip_option_t> {
        public DataCode.Value equipOptionCode {
            get { return (DataCode.Value)(int)entry.equip_option_code; }
        }
        public OptionGrade equipOptionGrade {
            get { return (OptionGrade)entry.equip_option_grade; }
        }
        public AttackPointType attackPointType {
            get { return (AttackPointType)entry.attack_point_type; }
        }
        public float battlepowerMultiplication {
            get { return entry.battlepower_multiplication; }
        }

        public BuffTemplate buff { get; private set; }

        public EquipOptionTemplate(equip_option_t entry) : base(entry) {
            // initialize runs inside the constructor, so buff is already set when any caller first
            // reads it, and only this class can assign it.
            initialize();
        }

        public DataCode.Value getBuffCode() {
            // Returns Invalid instead of failing when no buff was resolved, which lets callers
            // test the code rather than check buff for null.
            return buff != null ? buff.buffCode : DataCode.Value.Invalid;
        }

        private void initialize() {
            // Resolves the row's buff code through DataTableUtil.initEffect, passing a null list
            // as the second argument.
            buff = DataTableUtil.initEffect(entry.buff_code, (List<string>)null);
        }
    }

    [Beebyte.Obfuscator.Skip]
    public class EquipOptionTable : DataTableByDataCode<EquipOptionTable, EquipOptionTemplate>
    {
        public EquipOptionTable(Schemas.equip_option_table table)
            : base(table.equip_option_template?.Length ?? 0)
        {
            if (table.equip_option_template == null)
                return;

            foreach (var entry in table.equip_option_template)
            {
                add(entry.equip_option_code, new EquipOptionTemplate(entry));
            }
        }
    }
}
