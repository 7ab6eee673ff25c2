/*
 * Wraps one equip_enhance_t schema row in typed read-only properties and builds a table of such
 * rows keyed by the row's index. The table constructor sizes its base from the template array's
 * length, using zero when the array is null. It then adds one template per row, so a null array
 * leaves the table empty.
 */
using Schemas;

namespace Rs2 {
    public class EquipEnhanceTemplate : BaseDataTemplate<equip_enhance_t> {
        public EquipEnhanceTemplate(equip_enhance_t entry) : base(entry) {}

        public int index {
            // Casts the stored index to int; the constructor below uses the same index field as
            // the table key.
            get { return (int)entry.index; }
        }

        public float additionRate {
            get { return entry.addition_rate; }
        }

        public uint additionBase {
            get { return entry.addition_base; }
        }

        public float shardBase {
            get { return entry.shard_base; }
        }

        /// <summary>
        /// There is one gold base value per grade, each read unchanged from the row, and callers
        /// choose which one applies.
        /// </summary>
        public float goldBaseNormal {
            get { return entry.gold_base_normal; }
        }

        public float goldBaseMasterPiece {
            get { return entry.gold_base_masterpiece; }
        }

        public float goldBaseArtifact {
            get { return entry.gold_base_artifact; }
        }

        public float goldBaseLegend {
            get { return entry.gold_base_legend; }
        }

        public float goldBaseMythic {
            get { return entry.gold_base_mythic; }
        }
    }

    [Beebyte.Obfuscator.Skip]
    public class EquipEnhanceTable : DataTableByDataCode<EquipEnhanceTable, EquipEnhanceTemplate>
    {
        public EquipEnhanceTable(Schemas.equip_enhance_table table)
            : base(table.equip_enhance_template?.Length ?? 0)
        {
            if (table.equip_enhance_template == null)
                return;

            foreach (var entry in table.equip_enhance_template)
            {
                // Each row is keyed by its index, so what happens on a repeated index is up to add
                // in the base class.
                add(entry.index, new EquipEnhanceTemplate(entry));
            }
        }
    }
}
