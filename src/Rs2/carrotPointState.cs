/*
 * Carrot point states Default, CanReceive and Received; Default is 0.
 */
namespace Rs2
{
	public enum carrotPointState
	{
		Default,
		CanReceive,
		Received,
	}
}
