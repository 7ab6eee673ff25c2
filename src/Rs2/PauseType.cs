/*
 * Pause causes: None 0, then Freeze, Stone, Stun, Capture and Common 5.
 */
namespace Rs2
{
	public enum PauseType
	{
		None,
		Freeze,
		Stone,
		Stun,
		Capture,
		Common
	}
}
