namespace Rs2
{
	/// <summary>
	/// Notification kinds from Notice 0 to FiveTowerKeyAlarm 4; MAX is 5, the count of kinds before
	/// it.
	/// </summary>
	public enum NotificationType
	{
		Notice,
		Fatigue,
		PvPTicket,
		Expansion,
		FiveTowerKeyAlarm,
		MAX
	}
}
