/*
 * Steps through a notice list one web page at a time, and hides itself and calls the final
 * callback when show or the OK handler finds no notice left.
 */
using System;

using UnityEngine;

using Rs2.Protocol;

namespace Rs2
{
	public class GameNotice : MonoBehaviour
	{
		[SerializeField]
		private WebViewSprite webViewSprite;

		Action _finalCallback;

		NoticeList _notices;
		int _noticeIndex;

		public void gevOk()
		{
			if (showNextNotice() == false) {
				_finalCallback();
			}
		}

		public void show(NoticeList notices, Action callback)
		{
			_finalCallback = callback;

			_notices = notices;
			_noticeIndex = -1;

			if (showNextNotice() == false) {
				_finalCallback();
			}
		}

		//! @return true이면 다음 노티스가 존재한다.
		private bool showNextNotice()
		{
			// The next index is checked before it is incremented, so the index never goes past the
			// last notice.
			if (_noticeIndex + 1 >= _notices.Count) {
				gameObject.SetActive(false);
				return false;
			}

			_noticeIndex++;

			var notice = _notices.List[_noticeIndex];

			gameObject.SetActive(true);
			webViewSprite.open(notice.URL);
			return true;
		}
	}
}
