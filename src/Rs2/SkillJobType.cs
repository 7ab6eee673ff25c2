namespace Rs2
{
	/// <summary>
	/// The job step a skill group belongs to (skill_group skill_jobstep): the basic job, then the
	/// first, second and third job changes.
	/// </summary>
	public static class SkillJobType
	{
		public enum Value : byte
		{
			Basic = 0,
			First = 1,
			Second = 2,
			Third = 3,
		}
	}
}
