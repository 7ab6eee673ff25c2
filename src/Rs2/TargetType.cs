/*
 * Target kinds Monster, Enemy or Ally; Monster is the 0 default.
 */
namespace Rs2
{
	public enum TargetType
	{
		Monster,
		Enemy,
		Ally
	}
}
