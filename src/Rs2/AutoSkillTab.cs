/*
 * Three tabs numbered 0 to 2; Normal, at zero, is the default.
 */
namespace Rs2
{
	public enum AutoSkillTab
	{
		Normal = 0,
		Transform = 1,
		Pet = 2
	}
}
