/*
 * Serializable data classes for party formation and raid lobby messages. PartyMemberInfo stores a
 * summon as supporterId plus grade and converts to and from one DataCode through NpcCode.
 * PartyInfo derives a PartyType from type and partyNum. Each raid request class that has an
 * argument constructor fills a fixed method string, the account and avatar ids, and a raidCode
 * narrowed to uint. The response classes add cast or alias getters, and RaidLobbyInfo also checks
 * the lobby and finds its master among the avatars.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Rs2.Protocol
{
	/// <summary>
	/// 파티편성 정보 멤버
	/// </summary>
	[System.Serializable]
	public class PartyMemberInfo
	{
		public byte slot;
		public short supporterId;
		public byte grade;	// 1~10
		
		// 소환 코드(DataCode.chara)로 반환
		public int npcCode
		{
			// npcCode is only an int view of npcDataCode, so it reads and writes supporterId and
			// grade through NpcCode; no combined code is stored.
			get { return (int)this.npcDataCode; }
			set { this.npcDataCode = (DataCode.Value)value; }
		}
		// 소환 코드(DataCode.chara)로 반환
		public DataCode.Value npcDataCode
		{
			// The getter rebuilds the code from supporterId and grade on each read. The setter
			// splits a code into group code and group index and narrows them to short and byte.
			get { return NpcCode.getDataCode(supporterId, grade); }
			set {
				supporterId = (short)NpcCode.getNpcGroupCode(value);
				grade = (byte)NpcCode.getNpcGroupIndex(value);
			}
		}
	}
	
	/// <summary>
	/// 파티편성 정보
	/// </summary>
	[System.Serializable]
	public class PartyInfo
	{
		public byte type;
		public byte partyNum;
		public List<PartyMemberInfo> supporters;
		
		public PartyType partyType
		{
			// type and partyNum are promoted to int before the arithmetic, so type 2 with partyNum
			// 3 gives (2-1)*10+3 = 13, and type 1 with partyNum 0 gives 0.
			get { return (PartyType)((type-1)*10 + partyNum); }
		}
	}
	
	[System.Serializable]
	public class PartyInfoAll
	{
		public List<PartyInfo> list;
	}

	/// <summary>
	/// 레이드 파티편성 정보
	/// </summary>
	[System.Serializable]
	public class RaidPartyMemberSet
	{
		public byte setNumber;
		public int slot; // 0~10
		public int setNpcCode;
		public int releaseNpcCode;
		
		public DataCode.Value setNpcDataCode
		{
			get { return (DataCode.Value)setNpcCode; }
		}
		
		public DataCode.Value releaseNpcDataCode
		{
			get { return (DataCode.Value)releaseNpcCode; }
		}
	}
	
	[System.Serializable]
	public class RaidPartyInfo
	{
		public byte setNumber;
		/// <summary>
		/// Each entry holds a raw int code, which the indexer below casts to DataCode.Value.
		/// </summary>
		public int[] slot; // *int : DataCode.chara (최대 10개의 화신)
		
		public DataCode.Value this[int number]
		{
			// number must lie within slot's bounds and slot must be non-null, or the array access
			// throws.
			get { return (DataCode.Value)slot[number]; }
			set { slot[number] = (int)value; }
		}
	}
	
	[System.Serializable]
	public class RaidPartyList
	{
		public RaidPartyInfo[] party;
		
		public RaidPartyInfo this[int number]
		{
			// This is a plain pass-through to party, so the same bounds and non-null rules apply.
			get { return party[number]; }
			set { party[number] = value; }
		}
	}
	
	[System.Serializable]
	public class RaidStartInfo : ErrorResult
	{
		public int raidCode;
		public int sceneCode;
		public List<PetInfo> pet;
		public DataCode.Value raidDataCode
		{
			get { return (DataCode.Value)raidCode; }
		}
		public DataCode.Value sceneDataCode
		{
			get { return (DataCode.Value)sceneCode; }
		}
	}
	
	[System.Serializable]
	public class RaidRetireInfo
	{
		public int raidCode;
		public DataCode.Value raidDataCode
		{
			get { return (DataCode.Value)raidCode; }
		}
	}

	[System.Serializable]
	public class RaidMakeLobby
	{
		public string method;
		public ulong accountId;
		public ulong avatarId;
		public uint raidCode;

		public RaidMakeLobby(ulong accountId, ulong avatarId, DataCode.Value raidCode)
		{
			// The method string names the server call. Each request constructor hard-codes its own
			// value here.
			this.method = "raid.lobby.make";
			this.accountId = accountId;
			this.avatarId = avatarId;
			this.raidCode = (uint)raidCode;
		}
	}

	[System.Serializable]
	public class RaidMatchStart : ErrorResult
	{
		public string method;
	}
	
	[System.Serializable]
	public class RaidLobbyInfo : ErrorResult
	{
		public string method;
		public ulong masterId;
		public uint raidCode;
		public ulong key; // 친구 초대시 로비 참가 인증값
		public List<MultiPlayUserInfo> avatars;
		
		public DataCode.Value asRaidCode
		{ get { return (DataCode.Value)raidCode; } }
		
		public ulong masterAccountId
		{ get { return masterId; } }
		
		public bool isValid()
		{
			// A zero masterId is taken to mean there is no lobby, so any nonzero master counts as
			// valid.
			return ( masterAccountId != 0UL );
		}
		public bool isCreated(ulong localAccountId)
		{
			// This is true only when the given local account is the lobby master.
			return ( masterAccountId == localAccountId );
		}
		
		public MultiPlayUserInfo getMasterUserInfo()
		{
			// A linear scan returns the first avatar whose accountId matches the master, or null
			// when none does. avatars must be non-null.
			int count = avatars.Count;
			for(int i = 0; i < count; ++i)
			{
				MultiPlayUserInfo user = avatars[i];
				if( user.accountId == masterAccountId )
				{
					return user;
				}
			}
			return null;
		}
	}
	
	[System.Serializable]
	public class RaidMatchRequest : ErrorResult
	{
		public string method;
		public ulong accountId;
		public ulong avatarId;

		public RaidMatchRequest(ulong accountId, ulong avatarId)
		{
			this.method = "raid.match.start";
			this.accountId = accountId;
			this.avatarId = avatarId;
		}
	}
	
	[System.Serializable]
	public class RaidMatchCancel : ErrorResult
	{
		public string method;
		public ulong accountId;
		public ulong avatarId;
		public uint raidCode;

		public ulong asCancelAccountId
		{ get { return accountId; } }

		/// <summary>
		/// This leaves method null and every id and code at zero. Only the other constructor sets
		/// method to "raid.match.cancel".
		/// </summary>
		public RaidMatchCancel()
		{
		}

		public RaidMatchCancel(ulong accountId, ulong avatarId, DataCode.Value raidCode)
		{
			this.method = "raid.match.cancel";
			this.accountId = accountId;
			this.avatarId = avatarId;
			this.raidCode = (uint)raidCode;
		}
	}

	[System.Serializable]
	public class RaidJoinLobby : ErrorResult
	{
		public string method;
		public ulong accountId;
		public ulong avatarId;
		public uint raidCode;
		public ulong lobbyMasterId;
		public ulong lobbyKey; // 친구 초대시 사용

		public RaidJoinLobby(ulong accountId, ulong avatarId, DataCode.Value raidCode, ulong lobbyMasterId, ulong lobbyKey)
		{
			this.method = "raid.lobby.join";
			this.accountId = accountId;
			this.avatarId = avatarId;
			this.raidCode = (uint)raidCode;
			this.lobbyMasterId = lobbyMasterId;
			this.lobbyKey = lobbyKey;
		}
	}
	
	[System.Serializable]
	public class RaidSelectFriend : ErrorResult
	{
		public string method;
		public ulong accountId;
		public ulong avatarId;
		public uint raidCode;
		public ulong lobbyMasterId;
		public ulong lobbyKey;
		public string nickname;

		public RaidSelectFriend(ulong accountId, ulong avatarId, DataCode.Value raidCode, ulong lobbyMasterId, ulong lobbyKey, string nickname)
		{
			this.method = "raid.lobby.invite";
			this.accountId = accountId;
			this.avatarId = avatarId;
			this.raidCode = (uint)raidCode;
			this.lobbyMasterId = lobbyMasterId;
			this.lobbyKey = lobbyKey;
			this.nickname = nickname;
		}
	}
	
	[System.Serializable]
	public class RaidKickMember : ErrorResult
	{
		public string method;
		public ulong avatarId;

		/// <summary>
		/// This leaves method null and avatarId at zero, unlike the constructor below.
		/// </summary>
		public RaidKickMember()
		{
		}

		public RaidKickMember(ulong avatarId)
		{
			this.method = "raid.kick";
			this.avatarId = avatarId;
		}
		
		public ulong asAvatarId
		{ get { return avatarId; } }
	}
	
	[System.Serializable]
	public class RaidPingMember : ErrorResult
	{
		public string method;
		public ulong avatarId;
		public int ping;
		
		public ulong asAvatarId
		{ get { return avatarId; } }
	}
	
	[System.Serializable]
	public class RaidLobbyChat : ErrorResult
	{
		public string method;
		public ulong avatarId;
		public string msg;

		/// <summary>
		/// This leaves method null and avatarId at zero. msg is never set by either constructor.
		/// </summary>
		public RaidLobbyChat()
		{
		}

		public RaidLobbyChat(ulong avatarId)
		{
			this.method = "raid.lobby.chat";
			this.avatarId = avatarId;
		}
		
		public ulong asAvatarId
		{ get { return avatarId; } }
	}
}
