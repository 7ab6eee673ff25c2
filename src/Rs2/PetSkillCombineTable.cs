/*
 * Stores pet skill lock-cost rows keyed by each row's index as a string, and finds a cost by
 * scanning the rows for the first one whose lock count and pet grade both match.
 */
using Schemas;
using Beebyte.Obfuscator;

namespace Rs2
{
    [Skip]
    public class PetSkillCombineTable : BaseDataTable<PetSkillCombineTable, PetSkillCombineTemplate, string>
    {
        public PetSkillCombineTable(Schemas.pet_skill_combine_table table)
            : base(table.pet_skill_combine_template?.Length ?? 0)
        {
            if (table.pet_skill_combine_template == null)
                return;

            foreach (var entry in table.pet_skill_combine_template)
            {
                _map.Add(entry.Index.ToString(), new PetSkillCombineTemplate(entry));
            }
        }

        /// <summary>
        /// 스킬 잠금 옵션 비용 얻기:
        /// </summary>
        public uint getCombineCost(uint lockCount, uint petGrade)
        {
            foreach (PetSkillCombineTemplate table in this.templates)
            {
                if (table.lockCount == lockCount)
                {
                    if (table.petGrade == petGrade)
                    {
                        return table.price;
                    }
                }
            }
            // With no matching row the cost is 0, so a missing combination reads the same as a
            // free one.
            return 0;
        }
    }
}
