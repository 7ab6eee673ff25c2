/*
 * Wraps each prefix_t row as a PrefixTemplate. Its getters read or cast row fields, and it holds
 * two buff lists and two effect-script lists, one pair for buff_code and one for buff_code_ex.
 * PrefixTable creates a template per row, registers it under prefix_code, and then calls
 * initialize. initialize passes each code column to DataTableUtil.initEffect to fill the matching
 * lists, and the lists stay empty until it runs.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Rs2 {
    public class PrefixTemplate : BaseDataTemplate<Schemas.prefix_t> {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PrefixTemplate(Schemas.prefix_t entry) : base(entry) {
        }

        //------------------------------------------------------------
        #region Property
        public DataCode.Value prefixCode {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return (DataCode.Value)entry.prefix_code;
            }
        }
        public int group {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return entry.prefix_group;
            }
        }
        public int grade {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return entry.prefix_grade;
            }
        }
        /// <summary>
        /// Derived from the prefix code through PrefixCode rather than read from a row field.
        /// </summary>
        public int effectType {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return PrefixCode.getEffectType(prefixCode);
            }
        }
        public AttackPointType attackPointType {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return (AttackPointType)entry.attack_point_type;
            }
        }
        public float battlepowerMultiplication {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return entry.battlepower_multiplication;
            }
        }
        #endregion
        #region Buff Data
        /// <summary>
        /// Created empty with the template; initialize fills them.
        /// </summary>
        List<string> _effectScripts = new List<string>();
        /// <summary>
        /// The "ex" lists hold data from buff_code_ex, and the others from buff_code. The getters
        /// return these live lists, so a caller that changes them changes the template.
        /// </summary>
        List<string> _exEffectScripts = new List<string>();
        List<BuffTemplate> _buffs = new List<BuffTemplate>();
        List<BuffTemplate> _exBuffs = new List<BuffTemplate>();

        public List<string> effectScripts {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return _effectScripts;
            }
        }
        public List<string> exEffectScripts {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return _exEffectScripts;
            }
        }
        public List<BuffTemplate> buffs {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return _buffs;
            }
        }
        public List<BuffTemplate> exBuffs {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return _exBuffs;
            }
        }
        #endregion
        #region Atlas Data
        public string atlasName {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return entry.atlas_name;
            }
        }
        public string spriteName {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return entry.sprite_name;
            }
        }
        #endregion

        //------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void initialize() {
            // Each call fills one buff list and its matching script list from a single code
            // column. No element list is collected, because null is passed.
            DataTableUtil.initEffect(entry.buff_code, _buffs, _effectScripts, (List<ElementType>)null);
            DataTableUtil.initEffect(entry.buff_code_ex, _exBuffs, _exEffectScripts, (List<ElementType>)null);
        }
    }

    //------------------------------------------------------------
    [Beebyte.Obfuscator.Skip]
    public class PrefixTable : DataTableByDataCode<PrefixTable, PrefixTemplate> {
        /// <summary>
        /// Sized from the row count, or 0 when the array is null. A null array adds nothing.
        /// </summary>
        public PrefixTable(Schemas.prefix_table table)
            : base(table.prefix_template?.Length ?? 0) {
            if (table.prefix_template == null)
                return;

            foreach (var entry in table.prefix_template) {
                var template = new PrefixTemplate(entry);
                add(entry.prefix_code, template);
                // The template is added before its buff lists are filled. The constructor
                // completes both steps for every row before the table can be used.
                template.initialize();
            }
        }
    }
}
