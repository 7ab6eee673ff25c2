/*
 * Maps avatar levels to experience ranges. Templates are stored twice: keyed by level in the base
 * map, and in an array sorted by ascending maxExp that the exp and level lookups index. Exp
 * lookups and the max-exp query only look at the first min(maxAvatarLevel, template count) entries
 * of that array, so the property table's level cap limits the result.
 */
namespace Rs2 {
    [Beebyte.Obfuscator.Skip]
    public class ExpTable : BaseDataTable<ExpTable, ExpTemplate, int> {
        /// <summary>
        /// Sorted by maxExp once in the constructor; all three lookups depend on that order.
        /// </summary>
        private ExpTemplate[] _templatesByMaxExp;

        public ExpTable(Schemas.exp_table table)
            : base(table.exp_template?.Length ?? 0) {
            // A null schema array becomes an empty array, so the table and the sorted array are
            // both empty.
            var entries = table.exp_template ?? new Schemas.exp_t[0];
            _templatesByMaxExp = new ExpTemplate[entries.Length];

            for (int i = 0; i < entries.Length; i++) {
                var template = new ExpTemplate(entries[i]);
                _map.Add(template.level, template);
                _templatesByMaxExp[i] = template;
            }

            System.Array.Sort(_templatesByMaxExp, (a, b) => a.maxExp.CompareTo(b.maxExp));
        }

        /// <summary>
        /// Returns the first capped entry whose maxExp exceeds exp, otherwise the last capped
        /// entry; with maxExp 100, 250, 500 and a cap of 3, exp 120 returns the second and exp 900
        /// the third. If the cap or the table is 0, end - 1 is -1 and the final index throws.
        /// </summary>
        public ExpTemplate getTemplateByExp(ulong exp) {
            // Don't remove this.
            // ios error...
            int end = (PropertyTable.maxAvatarLevel >= _templatesByMaxExp.Length)
                  ? _templatesByMaxExp.Length
                  : PropertyTable.maxAvatarLevel;

            ExpTemplate template;
            for (int i = 0, cnt = end; i < cnt; i++) {
                template = _templatesByMaxExp[i];
                if (exp < template.maxExp) {
                    return template;
                }
            }

            return _templatesByMaxExp[end - 1];
        }

        public ulong getMaxExp() {
            int end = (PropertyTable.maxAvatarLevel >= _templatesByMaxExp.Length)
                  ? _templatesByMaxExp.Length
                  : PropertyTable.maxAvatarLevel;

            // Returns the minExp of the highest capped entry, the exp at which that level begins.
            return _templatesByMaxExp[end - 1].minExp;
        }
        
        // level > 0, indexOf(700) = 699
        public ExpTemplate getTemplateByLevel(int level) {
            // Valid only for 1 to the template count; the index is into the maxExp-sorted array,
            // so level 1 maps to the entry with the smallest maxExp.
            return _templatesByMaxExp[level - 1];
        }
    }
}
