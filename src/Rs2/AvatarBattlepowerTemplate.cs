using UnityEngine;
using UnityEngine.UI;

namespace Rs2
{
    /// <summary>
    /// Multipliers for avatar battle power, one for grade and one for enhancement.
    /// </summary>
    public class AvatarBattlepowerTemplate : BaseDataTemplate<Schemas.avatar_battlepower_t>
    {
        public float grade
        {
            get
            {
                return entry.grade_multiplication;
            }
        }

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
    }
}
