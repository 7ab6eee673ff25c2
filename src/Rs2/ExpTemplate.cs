/*
 * Wraps one experience schema entry: the level it describes, its exp range, and the equipment and
 * gear-myth costs tied to that level. Properties read straight from the entry.
 */
using System.Diagnostics;

namespace Rs2 {
    public class ExpTemplate : BaseDataTemplate<Schemas.exp_t> {
        [DebuggerHidden]
        public ExpTemplate(Schemas.exp_t entry) : base(entry) {}

        public int level {
            get { return entry.level; }
        }

        /// <summary>
        /// The sorted table returns the top capped entry's minExp as its maximum exp.
        /// </summary>
        public ulong minExp {
            get { return entry.min_exp; }
        }

        /// <summary>
        /// The table sorts on this value and compares exp against it with a strict less-than.
        /// </summary>
        public ulong maxExp {
            get { return entry.max_exp; }
        }

        public uint equipmentCost {
            get { return entry.equipment_levelup_cost; }
        }

        public uint mythMaterialAmount1 {
            get { return entry.gear_myth_material1_count; }
        }

        public uint mythMaterialAmount2 {
            get { return entry.gear_myth_material2_count; }
        }

        public uint mythGoldCost {
            get { return entry.gear_myth_gold; }
        }
    }
}
