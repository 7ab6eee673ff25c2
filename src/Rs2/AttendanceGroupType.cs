/*
 * Six groups numbered 0 to 5; NewUser, at zero, is the default.
 */
namespace Rs2
{
	public enum AttendanceGroupType
	{
		NewUser = 0,
		ReturnUser1 = 1,
		ReturnUser2 = 2,
		NormalUser = 3,
		Continuous = 4,
		Event = 5
	}
}
