/*
 * Builds the guild member list: the parameterized updateContents stores the members, attendance
 * entries, leader ids and capacity, then the other overload rebuilds one grid item per member, the
 * member count label and the attendance bar. Each item's show-info, deport, accept and refusal
 * events are hooked to private handlers that forward them to the public relay delegates. The sort
 * toggle switches between newest-first and oldest-first update time and rebuilds from the stored
 * data, so the parameterized overload must run before the other overload or the toggle is used.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Rs2.Protocol;

namespace Rs2
{
      [Serializable]
      public class GUIGuildMembersBase : MonoBehaviour
      {
		/// <summary>
		/// Watch picks the average attendance text for the ratio label; every other value uses the
		/// plain attendance text.
		/// </summary>
		public enum ShowType
		{
			Watch = 0 ,
			LookAt ,
			Manager
		}

		public delegate void dRelayShowInfo(ulong avatarId);
		public delegate void dRelayDeport(ulong accountId);
		public delegate void dRelayAccept(GuildMemberInfo memberInfo);
		public delegate void dRelayRefusal(ulong accountId);
		/// <summary>
		/// These relays must be assigned before items raise events, since the handlers below call
		/// them directly.
		/// </summary>
		public dRelayShowInfo eventRelayShowInfo;
		public dRelayDeport eventRelayDeport;
		public dRelayAccept eventRelayAccept;
		public dRelayRefusal eventRelayRefusal;
		
		[SerializeField] GridController gridCtrl;
		[SerializeField] UIScrollView scrollView;
		[SerializeField] UILabel memberCount;
		[SerializeField] UISprite sortOrder;
		[SerializeField] UIProgressBar attendanceBar;
		[SerializeField] UILabel attendanceRatio;
		
		ShowType _showType;
		List<GuildMemberInfo> _memberInfoList;
		List<GuildAttendanceInfo> _attendanceList;
		ulong _masterId = 0 ;
		ulong _subMasterId = 0 ;
		int _maxGuildUserCount;

		List<DialogGuildMemberListItem> memberItemList = new List<DialogGuildMemberListItem>();

		/// <summary>
		/// Each enable starts in newest-first order, with the sort sprite flipped to match.
		/// </summary>
		void OnEnable()
		{
			showAccessOrder = true;
			sortOrder.flip = showAccessOrder ? UIBasicSprite.Flip.Vertically : UIBasicSprite.Flip.Nothing;
		}

		public void updateContents( 
			ShowType showType , 
			List<GuildMemberInfo> guildMemberInfos , 
			List<GuildAttendanceInfo> attendanceList, 
			ulong master , 
			ulong subMaster ,
			int maxGuildUserCount
		)
		{
			_showType = showType;
			// Kept by reference, so the sort in the other overload reorders the caller's list as
			// well.
			_memberInfoList = guildMemberInfos;
			_attendanceList = attendanceList;
			_masterId = master;
			_subMasterId = subMaster;
			_maxGuildUserCount = maxGuildUserCount;
			updateContents();
		}

		public void updateContents()
		{
			removeAllGuildMemberItems() ;
			
			string format = string.Empty;
			switch (_showType)
			{
			case ShowType.Watch:
				format = L10n.getText("txt_ui_average_attendance_ratio");
				break;
			default:
				format = L10n.getText("txt_ui_attendance_ratio");
				break;
			}
			
			// sort order by time
			_memberInfoList.Sort( (lhs, rhs) => { return showAccessOrder ? rhs.updateTime.CompareTo(lhs.updateTime) : lhs.updateTime.CompareTo(rhs.updateTime); } );
			
			// After the sort the list runs newest to oldest by updateTime when showAccessOrder is
			// true and oldest first otherwise, and items are added in that order.
			int memberCountValue = _memberInfoList.Count;
			
			for (int i = 0; i < memberCountValue; i++)
			{
				var data = _memberInfoList[i];
				// A member counts as attended when any attendance entry has the same accountId,
				// found by a linear scan of the whole attendance list for each member.
				bool attendanced = false;
				if (_attendanceList != null)
				{
					for (int j = 0; j < _attendanceList.Count; j++)
					{
						if (_attendanceList[j].accountId == data.accountId)
						{
							attendanced = true;
							break;
						}
					}
				}
				var item = addItem(data, attendanced);
				memberItemList.Add(item);
			}
			
			// Lay out the grid only after all items are added, then reset the scroll view's
			// position.
			gridCtrl.reposition();
			scrollView.ResetPosition();
			
			// For 12 listed members and a capacity of 30 this shows the label followed by 12 / 30.
			memberCount.text = string.Format("{0} {1} / {2}", L10n.getText("txt_ui_guild_members"), memberCountValue, _maxGuildUserCount);

			float ratio = 0;

			// The ratio is attendance entries over listed members, e.g. 3 entries for 12 members
			// gives 0.25 and shows 25. A null attendance list, as in the loop above, counts as no
			// attendance. Entries with no matching member still count, so the value can pass 1.
			if (0 < memberCountValue && _attendanceList != null)
				ratio = (float)_attendanceList.Count / (float)memberCountValue;
			
			attendanceBar.value = ratio;
			// The percent is truncated, so a ratio of 0.256 shows as 25.
			attendanceRatio.text = string.Format(format, (int)(ratio * 100));
		}
		
		/// <summary>
		/// Detaches every handler that addItem attached before the grid drops the items, so old
		/// items no longer forward events here.
		/// </summary>
		void removeAllGuildMemberItems()
		{
			for (int i = 0; i < memberItemList.Count; i++)
			{
				var item = memberItemList[i];
				item.eventShowUserInfo -= showGuildMemberInfo;
				item.eventDeport -= deportGuildMember;
				item.eventAccept -= acceptToGuildMember;
				item.eventRefusal -= refuseToGuildMember;
			}
			gridCtrl.removeAllItem();
			memberItemList.Clear();
		}

		DialogGuildMemberListItem addItem(GuildMemberInfo memberInfo, bool attendanced)
		{
			var item = gridCtrl.addItem(false);
			var uic = item.GetComponent<DialogGuildMemberListItem>();
			// Hands the item its member data, both leader ids and the attendance flag.
			uic.setMemberInfo(memberInfo, _masterId, _subMasterId, attendanced);
			uic.eventShowUserInfo += showGuildMemberInfo;
			uic.eventDeport += deportGuildMember;
			uic.eventAccept += acceptToGuildMember;
			uic.eventRefusal += refuseToGuildMember;
			return uic;
		}
		
		void showGuildMemberInfo(ulong avatarId)
		{
			eventRelayShowInfo(avatarId);
		}
		
		void deportGuildMember(ulong id)
		{
			eventRelayDeport(id);
		}
		
		void acceptToGuildMember(GuildMemberInfo targetInfo)
		{
			eventRelayAccept(targetInfo);
		}
		
		void refuseToGuildMember(ulong id)
		{
			eventRelayRefusal(id);
		}

		bool showAccessOrder;
		/// <summary>
		/// Bound to the sort button: reverses the order, flips the sprite and rebuilds every item
		/// from the stored data.
		/// </summary>
		public void gevToggleSortOrder()
		{
			showAccessOrder = !showAccessOrder;
			sortOrder.flip = showAccessOrder ? UIBasicSprite.Flip.Vertically : UIBasicSprite.Flip.Nothing;
			updateContents();
		}
      }
}
