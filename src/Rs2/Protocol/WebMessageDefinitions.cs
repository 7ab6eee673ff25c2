/*
 * Serializable event quest data, received as personal and common lists. Times are stored as UTC
 * and exposed as local-time properties. Personal quests work out whether a reward is claimable
 * from the clear flag and the progress count, and common quests work out whether they are active
 * by comparing their local period against TimeManager.serverTime.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

namespace Rs2.Protocol
{
	/// <summary>
	/// イベントクエスト情報
	/// </summary>
	[System.Serializable]
	public class EventQuestInfo
	{
		public ulong accountId;
		public int quest_code;
		public int target_type;
		public int target_value;
		public int currentCount;
		public byte is_cleared;
		public DateTime s_timeUTC;
		public DateTime e_timeUTC;

		public DateTime s_time {
			get{ 
				return s_timeUTC.ToLocalTime();
			}
			set{ s_timeUTC = value.ToUniversalTime(); }
		}

		public DateTime e_time {
			get { 
				return e_timeUTC.ToLocalTime();
			}
			set{ e_timeUTC = value.ToUniversalTime(); }
		}

		public bool isReward{
			get
			{
				// True only while the quest is uncleared and progress has reached the target. With
				// target_value 5, a currentCount of 5 gives true and 4 gives false; once
				// is_cleared is 1 it is false whatever the count.
				return !iscleared&&target_value<=currentCount;
			}
		}
		
		public bool iscleared{
			get{ 
				// Only the byte value 1 counts as cleared.
				return is_cleared == 1;
			}
		}
	}

	/// <summary>
	/// 共通イベントクエスト情報
	/// </summary>
	[System.Serializable]
	public class CommonEventQuestInfo
	{
		public int quest_code;
		public int target_type;
		public int target_value;
		public int condition_value1;
		public int condition_value2;
		public int condition_value3;
		public string url;
		public int itemCode;
		public int itemCount;
		public DateTime s_timeUTC;
		public DateTime e_timeUTC;
		
		public DateTime s_time {
			get{ 
				return s_timeUTC.ToLocalTime();
			}
			set{ s_timeUTC = value.ToUniversalTime(); }
		}
		
		public DateTime e_time {
			get { 
				return e_timeUTC.ToLocalTime();
			}
			set{ e_timeUTC = value.ToUniversalTime(); }
		}

		public bool isActive{
			get{
				// Both bounds are exclusive, so exactly at the start or the end time the quest
				// reads as inactive.
				return s_time<TimeManager.serverTime&&e_time>TimeManager.serverTime;
			}
		}
		
	}

	[System.Serializable]
	public class EventQuestList
	{
		public List<EventQuestInfo> personal_list;
		public List<CommonEventQuestInfo> common_list;
	}
}
