/*
 * Two placement choices; Fixed, at zero, is the default, and Random is 1.
 */
namespace ProCore.Decals
{
	public enum Placement
	{
		Fixed = 0,
		Random = 1
	}
}
