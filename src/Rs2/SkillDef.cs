/*
 * Skill constants; the player skill level maximum is held as 20.
 */
namespace Rs2
{
	public static class SkillDef
	{
		public const int maxPlayerSkillLevel = 20;
	}
}
