/*
 * Serializable season event data: each info stores its period in UTC fields, and startDate and
 * endDate convert to local time on every read and back to UTC on every write, so the UTC fields
 * stay the only stored values.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Rs2.Protocol
{
	[Serializable]
	public class SeasonEventCommonInfo{
		public int eventGroup;
		public DateTime startDateUTC;
		public DateTime endDateUTC;

		public DateTime startDate {
			get{ 
				return startDateUTC.ToLocalTime();
			}
			// ToUniversalTime treats a value of Unspecified kind as local time before converting.
			set{ startDateUTC = value.ToUniversalTime(); }
		}
		
		public DateTime endDate {
			get { 
				return endDateUTC.ToLocalTime();
			}
			set{ endDateUTC = value.ToUniversalTime(); }
		}
	}

	[Serializable]
	public class SeasonEventCommonList{
		public List<SeasonEventCommonInfo> list;
	}

	[Serializable]
	public class SeasonEventShopBuyResult{
		public int paymentCode;
		public int remainCount;
		public int itemCode;
		public int itemCount;
	}
}
