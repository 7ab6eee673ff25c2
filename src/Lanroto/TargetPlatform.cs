/*
 * Four platforms numbered 0 to 3; StandaloneWindows, at zero, is the default.
 */
namespace Lanroto
{
	public enum TargetPlatform
	{
		StandaloneWindows = 0,
		Android = 1,
		iOS = 2,
		StandaloneOSXIntel = 3
	}
}
