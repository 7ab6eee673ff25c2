/// <summary>
/// The values skip 3, with Declined at 2 and Active at 4; Unknown is zero.
/// </summary>
public enum UM_TBM_ParticipantStatus
{
	Unknown = 0,
	Invited = 1,
	Declined = 2,
	Active = 4,
	Done = 5
}
