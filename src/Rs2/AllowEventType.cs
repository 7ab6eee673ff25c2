/*
 * Four levels numbered 0 to 3, from None up to TotallyEnable.
 */
namespace Rs2
{
	public enum AllowEventType
	{
		None = 0,
		JustVerticalRotation = 1,
		AllRotation = 2,
		TotallyEnable = 3
	}
}
