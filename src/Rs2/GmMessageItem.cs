/*
 * Shows one GM message row with sender, title and a new-message marker, and refreshes the time
 * left until expiry every half second while enabled. Reading the row hides the marker and passes
 * the message id to the readMessage callback.
 */
using System;
using System.Collections;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
      public class GmMessageItem : MonoBehaviour
      {
		[Serializable]
		public struct GUIGmMessageItem
		{
			public UILabel gmName;
			public UILabel msgTitle;
			public UILabel remainTime;
			public GameObject newMsg;
		}
		
		public GUIGmMessageItem guiLinker;
		public Action<ulong> readMessage;
		public bool isReaded {
			get;
			set;
		}
		
		GmMessageData _msgData;
		Coroutine _updateTimeCoroutine;
		
		void OnDisable()
		{
			if(_updateTimeCoroutine != null)
				StopCoroutine(_updateTimeCoroutine);
		}
		
		public void updateData(GmMessageData data)
		{
			_msgData = data;
			
			// A null message leaves the row's labels unchanged and starts no timer.
			if(data == null)
				return;
			
			updateContents();
			_updateTimeCoroutine = StartCoroutine(updateTime());
		}

		void updateContents()
		{
			guiLinker.gmName.text = _msgData.senderName;
			guiLinker.msgTitle.text = _msgData.title;
			guiLinker.newMsg.SetActive(_msgData.isRead == 0);
		}
		
		IEnumerator updateTime()
		{
			var waitTime = new WaitForSeconds(0.5f);
			
			while(true)
			{
				var remainTime = _msgData.expireDateUTC.Subtract(TimeManager.serverTimeUTC);
				// Despite the name, this holds TimeSpan ticks of 100 nanoseconds, and the
				// formatter receives it as ticks.
				long remainSeconds = remainTime.Ticks;
				guiLinker.remainTime.text = GUITime.tickToTimeStringForPost(remainSeconds);
				
				// The text is written before this check, so the last remaining time is shown
				// before the loop ends.
				if(remainSeconds <= 0)
					yield break;
				
				yield return waitTime;
			}
		}
		
		public void gevRead()
		{
			if(readMessage == null)
				return;
			
			guiLinker.newMsg.SetActive(false);
			readMessage(_msgData.messageId);
		}
      }
}
