/// <summary>
/// Seven statuses numbered 0 to 6; STATUS_NOT_INVITED_YET is the zero default.
/// </summary>
public enum UM_RTM_ParticipantStatus
{
	STATUS_NOT_INVITED_YET = 0,
	STATUS_INVITED = 1,
	STATUS_JOINED = 2,
	STATUS_DECLINED = 3,
	STATUS_LEFT = 4,
	STATUS_FINISHED = 5,
	STATUS_UNRESPONSIVE = 6
}
