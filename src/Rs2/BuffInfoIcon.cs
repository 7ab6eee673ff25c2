/*
 * Shows a buff's icon, name and description, and counts down its remaining time against the
 * server's UTC clock. setBuffInfo fills the static text. setBuffRemainTime starts one of two
 * refresh coroutines. With an hour or more left, the label refreshes every 29 seconds until close
 * to the hour mark. It then hands off to a 0.4-second refresh that runs until the time reaches
 * zero. The single stored coroutine handle is what OnDestroy stops.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Rs2
{
	public class BuffInfoIcon : MonoBehaviour
	{
		[SerializeField]
		private GUIBuffInfoIcon guiLinker;

		private Coroutine _updateRemainTime;

		private DateTime _endTime;

		private void OnDestroy()
		{
			if (null != _updateRemainTime)
			{
				StopCoroutine(_updateRemainTime);
				_updateRemainTime = null;
			}
		}

		public void setBuffInfo(DataCode.Value buffCode)
		{
			BuffTemplate template = BuffTable.instance.getTemplate(buffCode);
			guiLinker.buffIcon.spriteName = template.entry.icon;
			guiLinker.nameLabel.text = L10n.getDataCodeName(buffCode);
			guiLinker.descLabel.text = L10n.parseDescText(buffCode, 1, Colors.normalColor);
		}
		public void setBuffRemainTime(DateTime endTime)
		{
			_endTime = endTime;
			DateTime dateTime = _endTime.ToUniversalTime();
			TimeSpan timeSpan = dateTime.Subtract(TimeManager.serverTimeUTC);
			long remainTime = timeSpan.Ticks;
			// TimeSpan ticks are 100 ns, so 36,000,000,000 is one hour; for example, 90 minutes
			// left gives 1 and picks the slow loop.
			if (remainTime / 36000000000L >= 1)
			{
				_updateRemainTime = StartCoroutine(updateRemainTime());
			}
			else
			{
				_updateRemainTime = StartCoroutine(updateRemainTimeMinute());
			}
		}

		private void updateTimeLabel(long remainTime)
		{
			guiLinker.remainTime.text = GUITime.tickToTimeStringForShop(remainTime);
		}

		private IEnumerator updateRemainTime()
		{
			WaitForSeconds updateTime = new WaitForSeconds(29f);
			while (true)
			{
				DateTime dateTime = _endTime.ToUniversalTime();
				TimeSpan timeSpan = dateTime.Subtract(TimeManager.serverTimeUTC);
				long remainTime = timeSpan.Ticks;
				updateTimeLabel(remainTime);
				// The label is updated first, so it shows the final zero or negative value before
				// the loop ends.
				if (remainTime <= 0)
				{
					yield break;
				}
				// 1,200,000,000 ticks is two minutes, so the handoff happens once under 62 minutes
				// remain; for example, 61 minutes gives (61 - 2) / 60 = 0.
				if ((remainTime - 1200000000L) / 36000000000L < 1)
				{
					break;
				}
				yield return updateTime;
			}
			if (null != _updateRemainTime)
			{
				StopCoroutine(_updateRemainTime);
			}
			// Storing the new handle lets OnDestroy stop the fast loop rather than this finished
			// one.
			_updateRemainTime = StartCoroutine(updateRemainTimeMinute());
		}

		private IEnumerator updateRemainTimeMinute()
		{
			WaitForSeconds updateTime = new WaitForSeconds(0.4f);
			while (true)
			{
				DateTime dateTime = _endTime.ToUniversalTime();
				TimeSpan timeSpan = dateTime.Subtract(TimeManager.serverTimeUTC);
				long remainTime = timeSpan.Ticks;
				updateTimeLabel(remainTime);
				if (remainTime <= 0)
				{
					yield break;
				}
				yield return updateTime;
			}
		}
	}
}
