/*
 * Holds serializable records for campfires, campfire buffs, coupon results, daily dungeon setup,
 * in-app purchase start and finish results and item use. Most keep a UTC field with a local-time
 * property that converts on each read and write. DailyDungeonInitData is the reverse: start_day
 * and today hold local times, and only their _utc properties convert. Its elementType works out
 * the day's element from those dates and the stored type, and an implicit conversion turns the
 * record into a DailyDungeonData.
 */
namespace Rs2.Protocol {
using System;
using System.Collections.Generic;
[Serializable]
public class CampfireInfo {
	public	byte slot;
	public	string nickname;
	public	byte size;
	public	DateTime endTimeUTC;
	public	DateTime endTime {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return endTimeUTC.ToLocalTime();}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]set { endTimeUTC = value.ToUniversalTime();}
	}
}

[Serializable]
public class CampfireList {
	public	List<CampfireInfo> list;
}

[Serializable]
public class RecvCampfireBuff {
	public	bool isValid;
	public	uint buffCode1;
	public	uint buffCode2;
}

[Serializable]
public class CouponUseResult {
	public	string msg;
}

[Serializable]
public class DailyDungeonInitData {
	public	System.DateTime start_day;
	public	System.DateTime start_day_utc {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return start_day.ToUniversalTime();}
		// Writing 00:00 UTC in a UTC+9 zone stores 09:00 local, so the field stays in the local
		// time that elementType compares against.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]set { start_day = value.ToLocalTime();}
	}
	public	System.DateTime today;
	public	System.DateTime today_utc {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return today.ToUniversalTime();}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]set { today = value.ToLocalTime();}
	}
	public	byte type;
	public	ElementType elementType {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get {
			// The stored type is returned during the calendar day of today; on any other day the
			// rotation below is used.
			if(DateTime.Now.Date == today.Date) {
				return (ElementType)type;
			}
			// Elapsed time is measured against the local clock, so start_day must be in local time
			// for the day count to be right.
			TimeSpan timespan_react = System.DateTime.Now - start_day;
			double totalDays = timespan_react.TotalDays;
			// The cast applies before the division, so 10.5 days becomes 10, which gives
			// weekNumber 1 and loopNumber 3.
			int weekNumber = (int)totalDays / 7;
			int loopNumber = (int)totalDays % 7;
			// For that example, (1 + 3) % 7 gives element 4. At exactly 7 days, weekNumber 1 and
			// loopNumber 0 give 1, so each new week shifts the sequence by one, and any time at or
			// after start_day gives a value from 0 to 6.
			return (ElementType)((weekNumber + loopNumber) % 7);
		}
	}
	/// <summary>
	/// The account keeps the reply as DailyDungeonData, its days moved to the server's local time.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static implicit operator DailyDungeonData(DailyDungeonInitData data) {
		// Each conversion creates a new DailyDungeonData and fills it through setData.
		DailyDungeonData dailyDungeonData = new DailyDungeonData();
		dailyDungeonData.setData(data);
		return dailyDungeonData;
	}
}

[Serializable]
public class InAppPurchaseStartResult {
	public	long purchase_idx;
	public	DateTime start_time_utc;
	public	DateTime start_time {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return start_time_utc.ToLocalTime();}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]set { start_time_utc = value.ToUniversalTime();}
	}
}

[Serializable]
public class InAppPurchaseFinishResult {
	public	long purchase_idx;
	public	List<ItemInfo> items;
	public	int alreadyComplete;
	public	DateTime recv_time_utc;
	public	DateTime recv_time {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return recv_time_utc.ToLocalTime();}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]set { recv_time_utc = value.ToUniversalTime();}
	}
	public	bool isAlreadyCompleted {
		// Any nonzero alreadyComplete counts as completed, so 1 and 2 both read as true and only 0
		// reads as false.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return alreadyComplete != 0;}
	}
}

[Serializable]
public class ItemUseResult {
	public	ulong uid;
	public	int use;
}

}
