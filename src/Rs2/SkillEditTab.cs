/*
 * Skill edit tabs Normal, Transform and Passive; Boundary (3) equals the tab count.
 */
namespace Rs2
{
	public enum SkillEditTab
	{
		Normal,
		Transform,
		Passive,
		Boundary,
	}
}
