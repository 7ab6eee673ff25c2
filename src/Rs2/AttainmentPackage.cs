/*
 * Three package kinds numbered 0 to 2; None, at zero, is the default.
 */
namespace Rs2
{
	public enum AttainmentPackage
	{
		None = 0,
		LevelUp = 1,
		Adventure = 2
	}
}
