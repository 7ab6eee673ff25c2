/*
 * Notification type flags on separate bits (Badge 1, Sound 2, Alert 4), so Alert | Badge gives 5.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class IOSUIUserNotificationType {
	public const int Alert = 1 << 2;
	public const int Sound = 1 << 1;
	public const int Badge = 1;







	[MethodImpl(MethodImplOptions.NoInlining)]
	public IOSUIUserNotificationType()
	{
	}




}
