/*
 * Two view choices; Organizational, at zero, is the default value.
 */
namespace ProCore.Decals
{
	public enum DecalView
	{
		Organizational = 0,
		Atlas = 1
	}
}
