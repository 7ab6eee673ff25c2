/*
 * Holds serializable records for stage, tower and dialog clear results, hidden stage lists,
 * supporter exp gains and tower key and ticket counts. Times live in fields ending in UTC, and the
 * paired properties convert on read with ToLocalTime and, where they have a setter, on write with
 * ToUniversalTime, so the properties hold no state of their own. Integer codes are exposed as
 * DataCode.Value by a plain cast in both directions.
 */
namespace Rs2.Protocol {
using System;
using System.Collections.Generic;
[Serializable]
public class StageClearResult : BaseClearResult {
	public	ushort level;
	public	bool isRecycled;
	public	int originItemCode;
	/// <summary>
	/// The cast does no range check, so an originItemCode with no matching enum member still comes
	/// back as that raw number, and setting stores the enum's integer value unchanged.
	/// </summary>
	public	DataCode.Value originItemDataCode {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return (DataCode.Value)originItemCode;}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]set { originItemCode = (int)value;}
	}
	public	byte hiddenStage;
	public	DateTime hiddenStageExpireTimeUTC;
	public	DateTime hiddenStageExpireTime {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return hiddenStageExpireTimeUTC.ToLocalTime();}
		// Setting a local time of 09:00 in a UTC+9 zone stores 00:00 UTC, and reading it back in
		// that zone gives 09:00 again.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]set { hiddenStageExpireTimeUTC = value.ToUniversalTime();}
	}
}

[Serializable]
public class SupporterExpInfo {
	public	int supporterId;
	public	long exp;
}

[Serializable]
public class StageClearResultEx {
	public	StageClearResult reward;
	/// <summary>
	/// Pairs one clear result with a list of exp gains, each entry keyed by its own supporterId.
	/// </summary>
	public	List<SupporterExpInfo> supporter;
}

[Serializable]
public class HiddenStageInfo {
	public	DataCode.Value fromSceneCode;
	public	byte hiddenType;
	public	DateTime expireTimeUTC;
	public	DateTime expireTime {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return expireTimeUTC.ToLocalTime();}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]set { expireTimeUTC = value.ToUniversalTime();}
	}
}

[Serializable]
public class HiddenStageList {
	public	List<HiddenStageInfo> list;
}

[Serializable]
public class TowerKey {
	/// <summary>
	/// redKey and maxRedKey are bytes, so both stay within 0 to 255, while blueKey is an int.
	/// </summary>
	public	byte redKey;
	public	byte maxRedKey;
	public	int blueKey;
	public	DateTime redKeyUpdateTimeUTC;
	public	DateTime redKeyUpdateTime {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return redKeyUpdateTimeUTC.ToLocalTime();}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]set { redKeyUpdateTimeUTC = value.ToUniversalTime();}
	}
}

[Serializable]
public class StartTowerResult {
	public	TowerKey keyInfo;
	public	DateTime lastUseTimeUTC;
	public	DateTime lastUseTime {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return lastUseTimeUTC.ToLocalTime();}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]set { lastUseTimeUTC = value.ToUniversalTime();}
	}
	/// <summary>
	/// Start results carry the key state and the time of last use together with a list of PetInfo
	/// entries.
	/// </summary>
	public	List<PetInfo> pet;
}

[Serializable]
public class AvatarTowerClearList {
	public	byte towerFloor1;
	public	byte towerFloor2;
	public	byte towerFloor3;
	public	byte towerFloor4;
	public	byte towerFloor5;
	public	DateTime reset_tower_timeUTC;
	public	DateTime resetTowerTime {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return reset_tower_timeUTC.ToLocalTime();}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]set { reset_tower_timeUTC = value.ToUniversalTime();}
	}
}

[Serializable]
public class AvatarTowerTicketInfo {
	public	byte ticket;
	public	DateTime ticketUpdateTimeUTC;
	public	DateTime ticketUpdateTime {
		// A zero Ticks value, the default DateTime, is returned without conversion, so an unset
		// time stays equal to default(DateTime) and callers can test for it. There is no setter,
		// so writes must go to ticketUpdateTimeUTC directly.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return ticketUpdateTimeUTC.Ticks != 0 ? ticketUpdateTimeUTC.ToLocalTime() : ticketUpdateTimeUTC;}
	}
}

[Serializable]
public class TowerClearResult {
	/// <summary>
	/// This is the same value as towerCode seen through a cast, so setting either one changes both.
	/// </summary>
	public	DataCode.Value towerDataCode {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]get { return (DataCode.Value)towerCode;}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]set { towerCode = (int)value;}
	}
	public	int towerCode;
	public	int sceneCode;
}

[Serializable]
public class DialogClearResult {
	/// <summary>
	/// sceneCode is a uint here but an int in TowerClearResult, so code moving a value between them
	/// needs a cast.
	/// </summary>
	public	uint sceneCode;
	public	List<ItemInfo> rewards;
}

}
