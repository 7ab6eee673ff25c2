namespace Rs2
{
	/// <summary>
	/// 드론 스킬 캐릭터 상태 FSM
	/// </summary>
	public class DroneSkillState : CharacterSkillState
	{
		/// <summary>
		/// 생성자
		/// </summary>
		public DroneSkillState() : base() { }

		/// <summary>
		/// 상태 이탈
		/// </summary>
		public override void onExit()
		{
			// Skips the base collider and movement restore; only finishes the skill and ends the
			// drone's combat.
			owner.cachedCharacterSkill.skillFinished();

			var drone = owner as Drone;
			drone.combatFinished();
		}
	}
}
