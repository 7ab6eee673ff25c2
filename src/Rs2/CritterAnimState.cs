/*
 * Four animation states numbered 0 to 3; Idle, at zero, is the default.
 */
namespace Rs2
{
	public enum CritterAnimState
	{
		Idle = 0,
		Idle2 = 1,
		Move = 2,
		Move2 = 3
	}
}
