/*
 * Three quality levels, Low, Medium and High; Low is the 0 default.
 */
namespace Rs2
{
	public enum Quality
	{
		Low,
		Medium,
		High
	}
}
