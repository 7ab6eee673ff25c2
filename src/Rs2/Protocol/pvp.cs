/*
 * Holds the PvP protocol records: ranking and ticket status, outgoing match and cancel requests,
 * and the results of battles and rewards. Ticket times are kept as local-time fields, and each UTC
 * property converts on every read and write rather than storing a second value. The request
 * constructors fill every field, fix the method string and turn the autoskill flag into 0 or 1.
 * Item, player and reward codes are stored as ints, and the DataCode.Value properties cast them
 * both ways.
 */
namespace Rs2.Protocol {
using System;
using System.Collections.Generic;
/// <summary>
/// Unlike the clear records, the stored field here is local time and the UTC property is the
/// derived one.
/// </summary>
[Serializable]
public class PvPMyInfo_mini {
	public	ulong rank;
	public	uint score;
	public	int ticket;
	/// <summary>
	/// The getter of ticketUpdateTimeUTC calls ToUniversalTime, so a stored value of
	/// DateTimeKind.Unspecified is treated as local time and shifted by the local offset.
	/// </summary>
	public	System.DateTime ticketUpdateTime;
	public	System.DateTime ticketUpdateTimeUTC {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return ticketUpdateTime.ToUniversalTime();}
		// ToLocalTime treats an Unspecified value as UTC. A time given here with no kind is
		// therefore shifted into local time before it is stored.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]set { ticketUpdateTime = value.ToLocalTime();}
	}
}

[Serializable]
public class PvPMyInfo {
	public	ulong rank;
	public	ulong total;
	public	uint score;
	public	uint league;
	public	uint room;
	public	short leagueChange;
	public	int ticket;
	public	System.DateTime ticketUpdateTime;
	/// <summary>
	/// Same conversion pair as PvPMyInfo_mini, so both records read the same ticket time the same
	/// way.
	/// </summary>
	public	System.DateTime ticketUpdateTimeUTC {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return ticketUpdateTime.ToUniversalTime();}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]set { ticketUpdateTime = value.ToLocalTime();}
	}
	/// <summary>
	/// Plain assignments with no range check; a negative count or any DateTimeKind is stored as
	/// given.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public	void setTicket(int count) {
		ticket = count;
	}
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public	void setTicketUpdateTime(System.DateTime updateTime) {
		// Writes the local field directly with no conversion. A value of kind Utc is kept as is,
		// and ticketUpdateTimeUTC later returns it unchanged, because ToUniversalTime leaves Utc
		// values alone.
		ticketUpdateTime = updateTime;
	}
	public	int win;
	public	int winContinue;
	public	int lose;
	public	byte hasReward;
	/// <summary>
	/// Only the exact value 1 counts as rewarded; any other nonzero byte reads false.
	/// </summary>
	public	bool isRewarded {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return hasReward == 1;}
	}
	public	int winRewardCount;
	public	int winRewardItemCode;
	/// <summary>
	/// Casting an int to an enum does no check, so a code with no named DataCode.Value member still
	/// comes back as that number.
	/// </summary>
	public	DataCode.Value winRewardItemDataCode {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return (DataCode.Value)winRewardItemCode;}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]set { winRewardItemCode = (int)value;}
	}
}

[Serializable]
public class PvPRank {
	public	ulong accountId;
	public	string name;
	public	uint score;
	public	uint league;
	public	uint room;
	public	int playerCode;
	/// <summary>
	/// The int field is what is stored. This property only casts, so any int code round-trips
	/// unchanged.
	/// </summary>
	public	DataCode.Value playerDataCode {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return (DataCode.Value)playerCode;}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]set { playerCode = (int)value;}
	}
	public	int level;
	public	int rank;
	public	int total;
	public	string user_id;
	public	byte visible;
}

[Serializable]
public class PvPTopRanking {
	public	List<PvPRank> list;
}

[Serializable]
public class PvPTicketBuyResult {
	public	uint cost;
}

/// <summary>
/// Lacks [Serializable] while the MultiPlayRoomInfo that lists it has it, so serializers that
/// honour the attribute may skip these entries.
/// </summary>
public class SimplePetInfo {
	public	ulong petId;
	public	uint petCode;
	public	byte grade;
	public	sbyte slot;
	public	byte skillLevel;
	public	ushort activePoint;
	public	System.DateTime lastUseAPTime;
}

[Serializable]
public class MultiPlayRoomInfo : ErrorResult {
	public	string address;
	public	ushort port;
	public	uint secret;
	public	uint roomId;
	public	List<SimplePetInfo> pets;
}

[Serializable]
public class PvPMatchRequest {
	public	string method;
	public	uint errorCode;
	/// <summary>
	/// errorCode is cast to int first, so values above int.MaxValue become negative codes, for
	/// example 4294967295 maps to -1.
	/// </summary>
	public	DataCode.Value asErrorDataCode {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return (DataCode.Value)(int)errorCode;}
	}
	public	ulong accountId;
	public	ulong avatarId;
	public	int partyNum;
	public	int autoskill;
	public	int petPartyNo;

	/// <summary>
	/// petPartyNo arrives as an sbyte and is widened into the int field. Values built through this
	/// constructor therefore stay within -128 to 127.
	/// </summary>
	public PvPMatchRequest(ulong accountId, ulong avatarId, int partyNum, bool autoskill, sbyte petPartyNo) {
		this.method = "pvp.match";
		this.accountId = accountId;
		this.avatarId = avatarId;
		this.partyNum = partyNum;
		// The flag goes out as an int: true becomes 1 and false becomes 0. The same mapping is
		// used in FriendlyMatchRequest.
		this.autoskill = autoskill ? 1 : 0;
		this.petPartyNo = petPartyNo;
	}
}

[Serializable]
public class FriendlyMatchRequest {
	public	string method;
	public	uint errorCode;
	public	DataCode.Value asErrorDataCode {
		// Same cast as PvPMatchRequest. For example, an errorCode of 2147483648 reads as
		// int.MinValue.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return (DataCode.Value)(int)errorCode;}
	}
	public	ulong accountId;
	public	ulong avatarId;
	public	ulong targetId;
	public	int partyNum;
	public	int autoskill;
	/// <summary>
	/// Here petPartyNo is an sbyte, while PvPMatchRequest uses an int for the same name; values
	/// outside -128 to 127 do not fit.
	/// </summary>
	public	sbyte petPartyNo;

	/// <summary>
	/// Differs from PvPMatchRequest only by targetId and the method string. Its petPartyNo
	/// parameter and field are both sbyte, so nothing is widened here.
	/// </summary>
	public FriendlyMatchRequest(ulong accountId, ulong avatarId, ulong targetId, int partyNum, bool autoskill, sbyte petPartyNo) {
		this.method = "friendly.match";
		this.accountId = accountId;
		this.avatarId = avatarId;
		this.targetId = targetId;
		this.partyNum = partyNum;
		this.autoskill = autoskill ? 1 : 0;
		this.petPartyNo = petPartyNo;
	}
}

[Serializable]
public class PvPMatchCancel {
	public	string method;
	public	ulong accountId;
	public	ulong avatarId;

	/// <summary>
	/// Carries no errorCode or asErrorDataCode, unlike the two match requests. Only the method
	/// string and the two ids are set.
	/// </summary>
	public PvPMatchCancel(ulong accountId, ulong avatarId) {
		this.method = "pvp.match.cancel";
		this.accountId = accountId;
		this.avatarId = avatarId;
	}
}

[Serializable]
public class PvPBeginBattle {
	public	ulong id;
	/// <summary>
	/// Alias over id; both names read and write the same stored value.
	/// </summary>
	public	ulong accountId {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return id;}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]set { id = value;}
	}
	public	AvatarInfo enemy;
	public	SupporterInfo mainSupporter;
	public	SupporterInfo subSupporter;
	public	ItemInfo costumeInfo;
}

[Serializable]
public class PvPEndBattle {
	public	bool win;
	/// <summary>
	/// gainScore is signed, so it can hold a negative value, while totalScore is unsigned.
	/// </summary>
	public	int gainScore;
	public	uint totalScore;
	public	ulong gainGold;
}

[Serializable]
public class PvPReward {
	public	uint league;
	public	uint leagueLevel;
	public	uint gold;
	public	uint cash;
	public	uint subCash;
}

[Serializable]
public class PvPRankReward {
	public	uint league;
	public	uint leagueRank;
	public	List<ItemBase> itemList;
}

[Serializable]
public class PvPReturnWinContinue {
	public	uint winContinue;
}

[Serializable]
public class PvPWinReward {
	public	ItemInfo item;
	public	int nextRewardCode;
	/// <summary>
	/// nextRewardCode is the stored value. Setting this property overwrites it with the enum's int
	/// value.
	/// </summary>
	public	DataCode.Value nextRewardDataCode {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return (DataCode.Value)nextRewardCode;}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]set { nextRewardCode = (int)value;}
	}
}

[Serializable]
public class CashPointExchangeResult {
	public	uint step;
	public	uint count;
}

}
