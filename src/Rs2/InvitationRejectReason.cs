/*
 * Reasons an invitation is refused; Reject is 0, the default of an unset field.
 */
namespace Rs2
{
	public enum InvitationRejectReason
	{
		Reject,
		AlreadyInviting,
		AlreadyEntered,
		MultiPlaying,
		LowLevel
	}
}
