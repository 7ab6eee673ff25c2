namespace Rs2
{
	/// <summary>
	/// 펫 스킬 캐릭터 상태 FSM
	/// </summary>
	public class PetSkillState : CharacterSkillState
	{
		/// <summary>
		/// 생성자
		/// </summary>
		public PetSkillState() : base() { }

		/// <summary>
		/// 상태 이탈
		/// </summary>
		public override void onExit()
		{
			// Skips the base collider and movement restore; only finishes the skill and notifies
			// the pet.
			owner.cachedCharacterSkill.skillFinished();
			var pet = owner as PetEntity;
			pet.petSkillFinished();
		}
	}
}
