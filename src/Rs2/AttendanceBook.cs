/*
 * A MonoBehaviour base whose setAttendanceBook takes attendance progress and reward data but does
 * nothing here; subclasses can override it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
	public class AttendanceBook : MonoBehaviour
	{
		public virtual void setAttendanceBook(
			List<AttendanceRewardTemplate> rewardTemplate,
			DataCode.Value rewardGroupCode,
			int accruedDays,
			bool alreadyReceived,
			int continuousDays,
			int recvDays,
			bool hasContinuousReward)
		{
		}
	}
}
