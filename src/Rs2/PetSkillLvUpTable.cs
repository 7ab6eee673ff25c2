/*
 * Loads pet skill level-up rows into a table keyed by each row's Index as a string, and answers
 * the success chance of raising a skill at a given pet grade and level.
 */
using UnityEngine;
using Beebyte.Obfuscator;

namespace Rs2
{
    [Skip]
	public class PetSkillLvUpTable : BaseDataTable<PetSkillLvUpTable, PetSkillLvUpTemplate, string>
	{
		public PetSkillLvUpTable(Schemas.pet_skill_lvup_table table)
			: base(table.pet_skill_lvup_template?.Length ?? 0)
		{
			// A missing row array leaves the table empty instead of failing.
			if (table.pet_skill_lvup_template == null)
				return;

			foreach (var entry in table.pet_skill_lvup_template)
			{
				_map.Add(entry.Index.ToString(), new PetSkillLvUpTemplate(entry));
			}
		}

		/// <summary>
		/// Scans the rows in order and returns the first one whose grade and starting level both
		/// match; with no match the chance is 0.
		/// </summary>
		public float getLevelUpProbability(uint petGrade, uint skillLevel)
		{
			foreach (var template in templates)
			{
                if (( template.petGrade == petGrade ) && (template.fromLevel == skillLevel))
                {
                    return template.probability;
                }
			}
            return 0;
		}
	}
}
