/*
 * Wraps one pet row and exposes its codes, skill group, maximum action points and grade effect;
 * the pet group and grade are not stored but derived from the pet code through PetCode.
 */
using UnityEngine;

namespace Rs2
{
	public class PetTemplate : BaseDataTemplate<Schemas.pet_t>
	{
		public PetTemplate(Schemas.pet_t entry) : base(entry)
		{
			checkInvariant();
		}

		public DataCode.Value petCode { get { return (DataCode.Value)(int)this.entry.pet_code; } }
		/// <summary>
		/// Group and grade are worked out again from petCode on every read.
		/// </summary>
		public int petGroup { get { return PetCode.getPetGroupCode(this.petCode); } }
        public int petGrade { get { return PetCode.getGradeIndex(this.petCode);  } }
        public uint activeSkillGroup { get { return entry.active_skill_group_code; } }
        public ushort maxActivePoint { get { return entry.max_ap; } }
		public string gradeEffect { get { return entry.grade_effect; } }
        /// <summary>
        /// The stored NPC code is cast to int and then to DataCode.Value, the same way as petCode.
        /// </summary>
        public DataCode.Value npcCode { get { return (DataCode.Value)(int)entry.npc_code; } }

        private void checkInvariant()
		{

		}
	}
}
