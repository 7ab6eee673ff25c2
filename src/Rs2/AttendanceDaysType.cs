/*
 * Five kinds; the 14-day entry, not the 3-day one, takes the zero value.
 */
namespace Rs2
{
	public enum AttendanceDaysType
	{
		AttendanceDays_14 = 0,
		AttendanceDays_3 = 1,
		AttendanceDays_5 = 2,
		AttendanceDays_7 = 3,
		ContinuousAttendance = 4
	}
}
