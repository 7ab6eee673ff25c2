/*
 * Shows a list of web notices one at a time, skipping URLs that Settings.canSeeNotice rejects
 * unless forced, and calls the final callback once the list runs out. Closing records the current
 * URL through Settings.addSeenNotice when the hide-today toggle is on, then moves to the next
 * notice. The do-not-show handler closes after a 0.1 second delay and starts that delay only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Rs2.Protocol;

using UnityEngine;

namespace Rs2
{
	public class EventNotice : MonoBehaviour
	{
		[SerializeField]
		private WebViewSprite webViewSprite;
		[SerializeField]
		private UIToggle hideToday;
		bool _force;//강제 노출여부

		Action _finalCallback;

		NoticeList _notices;
		int _noticeIndex;

		Coroutine _waitAndCloseCoroutine;

		IEnumerator waitAndClose()
		{
			yield return new WaitForSeconds(0.1f);

			gevClose();
		}

		public void gevDoNotShowToday()
		{
			if (_waitAndCloseCoroutine != null) {
				return;
			}

			_waitAndCloseCoroutine = StartCoroutine(waitAndClose());
		}

		public void gevClose()
		{
			if (_waitAndCloseCoroutine != null) {
				StopCoroutine(_waitAndCloseCoroutine);
				_waitAndCloseCoroutine = null;
			}

			if (hideToday.value) {
				Settings.addSeenNotice(webViewSprite.url);
			}

			showNextNotice();
		}

		public void show(NoticeList notices, Action callback, bool force = false)
		{
			_finalCallback = callback;

			_notices = notices;
			// Starting at -1 lets the first showNextNotice step land on index 0, and an empty list
			// hides the notice and calls back at once.
			_noticeIndex = -1;
			_force = force;

			showNextNotice();
		}

		public void hide()
		{
			webViewSprite.close();

			gameObject.SetActive(false);
		}

		private void showNextNotice()
		{
			_noticeIndex++;

			if (_noticeIndex >= _notices.Count) {
				hide();
				_finalCallback();
				return;
			}

			var notice = _notices.List[_noticeIndex];

			if (_force == false) {
				if (Settings.canSeeNotice(notice.URL) == false) {
					// 다음 이벤트를 보여준다.
					showNextNotice();
					return;
				}
			}

			gameObject.SetActive(true);
			webViewSprite.open(notice.URL);
			hideToday.value = false;
		}
	}
}
