/*
 * Builds the buff icon list for a scroll view by gathering the account's buffs for the active
 * avatar plus enabled event buffs, then rebuilding the icon grid from that list. The list is
 * rebuilt each time the dialog is enabled, and gevClose hides it.
 */
using System.Collections.Generic;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
	public class DialogBuffInfoList : MonoBehaviour
	{
		[SerializeField]
		UIScrollView				scrollView;

		[SerializeField]
		GridController				gridIconController;

		List<BuffInfo>				_buffInfoList = new List<BuffInfo>();

		void OnEnable()
		{
			updateBuffList();
		}

		public void updateBuffList()
		{
			var avatar = default(Avatar);
			var buffList = default(List<BuffInfo>);

			// Clearing first keeps repeated enables from showing duplicate icons.
			_buffInfoList.Clear();
			avatar		= Singleton<Account>.instance.activeAvatar;
			buffList	= Singleton<Account>.instance.buffList;

			var buff			= default(BuffInfo);
			var count			= default(int);
			count				= buffList.Count;
			for(var i = 0; i < count; i++)
			{
				buff = buffList[i];
				// Buffs with asAvatarId zero are kept for any avatar; all others only for the
				// active one.
				if(buff.asAvatarId != 0 && buff.asAvatarId != avatar.id)
					continue;
				_buffInfoList.Add(buff);
			}

			var eventList = Singleton<Account>.instance.gameEventInfoList;
			var evtInfo		= default(GameEvent);
			var bfInfo		= default(BuffInfo);
			count = eventList.Count;
			for(var i = 0; i < count; i++)
			{
				evtInfo = eventList[i];
				if(evtInfo.getType != GameEventType.Buff ||
					false == evtInfo.isEnabled())
					continue;

				// Each enabled buff event becomes a new BuffInfo carrying its buff code and start
				// and end times, so it is drawn like an ordinary buff.
				bfInfo				= new BuffInfo();
				bfInfo.buffCode	= (int)evtInfo.buffDataCode;
				bfInfo.startTime	= evtInfo.getStartTime;
				bfInfo.endTime		= evtInfo.getEndTime;
				_buffInfoList.Add(bfInfo);
			}

			updateBuffIcons();
		}

		void updateBuffIcons()
		{
			gridIconController.removeAllItem();

			var buffCount = _buffInfoList.Count;

			for(var i = 0; i < buffCount; i++)
			{
				addBuffIcon(_buffInfoList[i]);
			}

			// The grid is laid out once after all items are added, then the scroll view returns to
			// its start.
			gridIconController.reposition();
			scrollView.ResetPosition();
		}

		void addBuffIcon(BuffInfo info)
		{
			var newBuffIcon = default(GameObject);
			var buffInfoIcon = default(BuffInfoIcon);

			newBuffIcon = gridIconController.addItem(false);

			buffInfoIcon = newBuffIcon.GetComponent<BuffInfoIcon>();

			buffInfoIcon.setBuffInfo((DataCode.Value)info.buffCode);
			buffInfoIcon.setBuffRemainTime(info.endTime);
		}

		public void gevClose()
		{
			this.gameObject.SetActive(false);
		}
	}
}
