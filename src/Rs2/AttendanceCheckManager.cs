/*
 * Claims the daily attendance reward and the daily guild attendance from the server, storing each
 * result on the Account singleton. The reward path is a chain: a successful daily claim triggers
 * an event-attendance check, and a pending event triggers the event reward claim. The caller's
 * callback runs at the end of that chain, or at once on failure. Each path then starts a
 * GameManager coroutine that repeats the request without a callback shortly after the next server
 * midnight.
 */
using Random = System.Random;
using Rs2;
using Rs2.Protocol;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using UnityEngine.UI;

namespace Rs2
{
	public class AttendanceCheckManager
	{
		public void reqAttendanceReward(Action callback = null)
		{
			SessionManager.instance.getAttendanceReward(Account.instance.id, delegate(RequestResultCode requestResultCode, AttendanceReward value, Action retryCallback)
			{
				// 이미 수령하셨다면 무시하기 때문에 성공 실패만 처리한다.
				bool isNoEventErrorCode = false;
				if (SessionManager.isOK(requestResultCode))
				{
					value.recvTimeUTC = TimeManager.serverTimeUTC;  // recvTime은 클라이언트 시간으로 동기화 시킨다.
					Account.instance.setLastAttendanceRecord(value);

					// 출석 체크를 한 다음에 이벤트 출석 체크 남아있는지 검사한다.
					reqHasEventAttendance(callback);
				}
				else
				{
					if (null != callback)
					{
						callback();
					}

					// An already-received result is expected, so it skips the error action and the
					// error report.
					isNoEventErrorCode = requestResultCode.errorCode == PropertyTable.alreadyReceivedAttendanceReward;

					if (isNoEventErrorCode == false)
					{
						SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);

						// The error code is cast to a DataCode value to get its localized name,
						// which is sent with a fixed request label; the reply is ignored.
						string resultError = L10n.getDataCodeName((DataCode.Value)requestResultCode.errorCode);
						string requestName = "출석";
						SessionManager.instance.sendError(Account.instance.id, resultError, requestName, delegate(RequestResultCode requestResultCode2, PublicResult value2, Action retryCallback2) { });
					}
				}

				// Rescheduling runs after success and failure alike, so the daily claim keeps
				// repeating every day.
				MonoSingleton<GameManager>.instance.StartCoroutine(reqAttendanceRewardNextDay());
			});
		}

		public void reqSetGuildAttendance(Action callback = null)
		{
			Account account = Account.instance;
			bool guildJoined = account.isGuildJoined();

			// Skipping still reschedules, so the check runs again tomorrow, for example after the
			// player joins a guild.
			if (guildJoined == false || ContentHelper.Guild.shouldGuildAttendance() == false)
			{
				if (null != callback)
				{
					callback();
				}

				MonoSingleton<GameManager>.instance.StartCoroutine(reqSetGuildAttendanceNextDay());
				return;
			}

			SessionManager.instance.attendanceGuild(account.id, account.guild.guildId, delegate(RequestResultCode result, PublicResult value, Action retryCallback)
			{
				if (SessionManager.isOK(result))
				{
					// One server time value is written to both ContentHelper and the account, so
					// the two records agree.
					DateTime date = TimeManager.serverTime;
					ContentHelper.Guild.setGuildAttendance(date);
					account.setGuildAttendance(date);

					if (null != callback)
					{
						callback();
					}
				}
				else
				{
					SessionManager.instance.requestErrorAction(result, retryCallback);
				}

				MonoSingleton<GameManager>.instance.StartCoroutine(reqSetGuildAttendanceNextDay());
			});
		}

		void reqHasEventAttendance(Action callback = null)
		{
			var account = Account.instance;

			SessionManager.instance.getAttendanceEvent(delegate(RequestResultCode requestResultCode, AttendanceEvent value, Action retryCallback)
			{
				if (SessionManager.isOK(requestResultCode))
				{
					// A null event, or one whose period excludes the current server time, counts
					// as no event attendance.
					if (value == null || value.isOnEventAttendance(TimeManager.serverTime) == false)
					{
						account.setNoEventAttendance();
					}
					else
					{
						account.checkHasEventAttendance(value);
					}
				}
				else
				{
					// On failure the flag is cleared first; a no-event error is an expected
					// outcome and skips the error action.
					account.setNoEventAttendance();

					if (requestResultCode.errorCode != PropertyTable.thereisNoEventAttendance)
					{
						SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
					}
				}

				// The callback runs exactly once: either it is handed on to the event reward
				// claim, or it is called here.
				if (account.hasEventAttendance)
					reqAttendanceEventReward(callback);
				else if (null != callback)
					callback();
			});
		}

		void reqAttendanceEventReward(Action callback = null)
		{
			SessionManager.instance.getAttendanceEventReward(Account.instance.id, delegate(RequestResultCode requestResultCode, AttendanceEventReward value, Action retryCallback)
			{
				if (SessionManager.isOK(requestResultCode))
				{
					value.recvTimeUTC = TimeManager.serverTimeUTC;  // recvTime은 클라이언트 시간으로 동기화 시킨다.
					Account.instance.setLastAttendanceEventRecord(value);
				}
				else if (requestResultCode.errorCode != PropertyTable.alreadyReceivedAttendanceReward &&
				         requestResultCode.errorCode != PropertyTable.thereisNoEventAttendance)
				{
					// Only errors other than already-received and no-event reach the shared error
					// handler.
					SessionManager.instance.requestErrorAction(requestResultCode, retryCallback);
				}

				if (null != callback)
				{
					callback();
				}
			});
		}

		private IEnumerator reqAttendanceRewardNextDay()
		{
			// Example: at server time 23:59:00 the next midnight is 60 seconds away, so the wait
			// is 70 seconds. The extra 10 seconds make sure the request fires after the date has
			// changed.
			DateTime tommorowDateTime = TimeManager.serverTime.AddDays(1).Date;
			TimeSpan tomorrowTimeRemain = (tommorowDateTime.Subtract(TimeManager.serverTime));
			float waitForSeconds = (float)tomorrowTimeRemain.TotalSeconds + 10f; // 같은 날짜에 해야하니 오차 +10초로 준다.

			yield return new WaitForSeconds(waitForSeconds);
			this.reqAttendanceReward();
		}

		private IEnumerator reqSetGuildAttendanceNextDay()
		{
			// This uses the same midnight plus 10 seconds wait as the daily reward, so guild
			// attendance is retried once per server day.
			DateTime tommorowDateTime = TimeManager.serverTime.AddDays(1).Date;
			TimeSpan tomorrowTimeRemain = (tommorowDateTime.Subtract(TimeManager.serverTime));
			float waitForSeconds = (float)tomorrowTimeRemain.TotalSeconds + 10f; // 같은 날짜에 해야하니 오차 +10초로 준다.

			yield return new WaitForSeconds(waitForSeconds);
			this.reqSetGuildAttendance();
		}
	}
}
