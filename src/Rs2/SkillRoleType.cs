/*
 * Skill roles as a nested byte enum; All is 0 and Boundary 9 closes the list.
 */
using System;

namespace Rs2
{
	public static class SkillRoleType
	{
		public enum Value : byte
		{
			All = 0,
			Defender,
			Infighter,
			Shooter,
			Nuker,
			Healer,
			Buffer,
			Debuffer,
			Summoner,

			Boundary,
		}
	}
}
