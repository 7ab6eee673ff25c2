/*
 * Holds the grade and enhance multipliers of each battle-power row in a table keyed by row
 * position. A null array is swapped for an empty one, so the loop runs zero times and the table
 * stays empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Rs2
{
    public class AvatarBattlepowerTemplate : BaseDataTemplate<Schemas.avatar_battlepower_t>
    {
        public float grade
        {
            get
            {
                return entry.grade_multiplication;
            }
        }

        /// <summary>
        /// This multiplier comes from enhance_multiplication, just as grade comes from
        /// grade_multiplication.
        /// </summary>
        public float enhance
        {
            get
            {
                return entry.enhance_multiplication;
            }
        }

        public AvatarBattlepowerTemplate(Schemas.avatar_battlepower_t entry)
            : base(entry)
        {
        }
    }

    [Beebyte.Obfuscator.Skip]
    public class AvatarBattlepowerTable : DataTableByDataCode<AvatarBattlepowerTable, AvatarBattlepowerTemplate>
    {
        public AvatarBattlepowerTable(Schemas.avatar_battlepower_table table)
            : base(table.avatar_battlepower_template?.Length ?? 0)
        {
            // Rows have no code column: row n holds the multipliers of code n, the code type they score.
            var entries = table.avatar_battlepower_template ?? new Schemas.avatar_battlepower_t[0];
            for (int i = 0; i < entries.Length; i++)
            {
                // The index i is the key, so a row's code shifts if rows are reordered or
                // inserted.
                add((uint)i, new AvatarBattlepowerTemplate(entries[i]));
            }
        }
    }
}
