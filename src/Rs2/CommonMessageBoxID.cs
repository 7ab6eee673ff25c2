/*
 * Two box IDs: None at zero and DualInvite at 1.
 */
namespace Rs2
{
	public enum CommonMessageBoxID
	{
		None = 0,
		DualInvite = 1
	}
}
