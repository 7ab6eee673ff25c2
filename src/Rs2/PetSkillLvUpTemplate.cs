/*
 * Wraps one pet skill level-up row and exposes its pet grade, starting skill level and success
 * probability as read-only values.
 */
using UnityEngine;

namespace Rs2
{
	public class PetSkillLvUpTemplate : BaseDataTemplate<Schemas.pet_skill_lvup_t>
	{
		public PetSkillLvUpTemplate( Schemas.pet_skill_lvup_t entry)
			: base( entry) 
		{
		}

		public uint petGrade { get { return this.entry.PetGrade; } }
		public uint fromLevel { get { return this.entry.FromLevel; } }
		public float probability {get { return this.entry.success_prob;  } }
    }
}
