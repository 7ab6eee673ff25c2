/*
 * Defines the serializable data shapes exchanged with the game server: lists, avatars, catalog
 * entries, login and link results, buffs, attendance, fatigue and supporters. Most classes only
 * hold fields. A few also have computed properties that decode a packed value or convert between
 * stored and displayed time. Some classes store local time and expose UTC, while others store UTC
 * and expose local time, so check which field is the stored one before writing to it.
 * AccountAchievementRecord is the only type that reads and writes itself through a ByteStream, and
 * it uses a fixed field order.
 */
using System;
using System.Collections.Generic;

using sne;

namespace Rs2.Protocol
{
	[Serializable]
	public class PublicListResult
	{
		/// <summary>
		/// The constructor leaves the list unset, so it is null until deserialization or a caller
		/// fills it; the other list wrappers in this file behave the same way.
		/// </summary>
		public List<int>	list;
		
		public PublicListResult()
		{
		}
	}
	
	[Serializable]
	public class SimpleAvatarInfo
	{
		public ulong		avatarId;// uint64_t
		public string		name;// char
		public DataCode.Value 		playerCode;// int32_t
		public short		level;// int16_t
	}
	
	[Serializable]
	public class SimpleAvatarInfoList
	{
		public List<SimpleAvatarInfo>	list;
		
		public SimpleAvatarInfoList()
		{
		}
	}
	
	[Serializable]
	public class CatalogData
	{
		/// <summary>
		/// One number serves two meanings: an equipment data code or a supporter id. codeType,
		/// derived from this same number, decides which one applies.
		/// </summary>
		public uint catalog_idx ;// uint32_t
		public byte hasReward ;// uint8_t
		
		public int supporterId 
		{
			get
			{
				// Equipment entries report supporter id 0; any other entry returns the raw index
				// as an int. The setter here and the dataCode setter both overwrite catalog_idx,
				// so setting one replaces the other.
				return codeType == CodeType.Value.Equipment ? 0 : (int)catalog_idx;
			}
			set
			{
				catalog_idx = (uint)value;
			}
		}
		public DataCode.Value dataCode
		{
			get
			{
				// Non-equipment entries report DataCode.Value.Invalid rather than a code.
				return codeType == CodeType.Value.Equipment ? (DataCode.Value)catalog_idx : DataCode.Value.Invalid;
			}
			set
			{
				catalog_idx = (uint)value;
			}
		}
		public CodeType.Value codeType
		{
			get
			{
				// Recomputed from catalog_idx on every read and never stored, so it changes as
				// soon as either setter writes a new value.
				return DataCode.getCodeType((DataCode.Value)catalog_idx) ;
			}
		}
		
		public CatalogData()
		{
		}
	}
	
	[Serializable]
	public class CatalogList
	{
		public List<CatalogData>	list;
		
		public CatalogList()
		{
		}
	}
	
	[Serializable]
	public class CatalogReward
	{
		public ItemInfo item ;// blade::rs2::ItemInfo
		
		public CatalogReward()
		{
		}
	}
	
	[Serializable]
	public class ItemIdStruct
	{
		public ulong uid ;// uint64_t
		
		public ItemIdStruct()
		{
		}
	}

	// lock거나 아니거나 같은 데이터로 보내주기 때문에 lockState를 bool로 바꿀 수 없다.
	[Serializable]
	public class LockResult
	{
		public ulong uid ;// uint64_t
		public byte lockState ;// uint8_t
		
		public LockResult()
		{
		}
	}
	
	[Serializable]
	public class RS2M_LoginResult
	{
		public ulong accountId;
		public byte withdraw;
		public string nickname;
		public string guest_id;
		public string user_id;
		public byte visible;

		public List<Rs2AppInfo.PlatformCode> linkedPlatforms;
		
		public bool wasWithdrawn
		{
			get
			{
				// Any nonzero byte counts as withdrawn, not only 1.
				return withdraw != 0;
			}
		}
	}

	[Serializable]
	public class RS2M_PlatformLinkResult
	{
		public int result;
		public string nickname;

		public bool isAnotherAccountLinked
		{
			get
			{
				// Result codes: 1 means success, -1 means already linked, -2 means another account
				// is linked. Any other value makes all three properties false.
				return result == -2;
			}
		}

		public bool isAlreadyLinked
		{
			get
			{
				return result == -1;
			}
		}

		public bool isSucceeded
		{
			get
			{
				return result == 1;
			}
		}
	}
	
	[Serializable]
	public class LimitedContents
	{
		public byte		contentType;
		/// <summary>
		/// The raw byte is cast directly, so a byte with no matching LimitedContentsType member
		/// comes back as a bare numeric enum value.
		/// </summary>
		public LimitedContentsType getType	{ get { return (LimitedContentsType)contentType;	} }
		public short	version ;
		public DateTime	openTime ;// utc 대신 serverUTCTime을 사용해야한다
		/// <summary>
		/// openTime is the stored field and holds local time; this property converts on every get
		/// and set. DateTime.ToUniversalTime treats an Unspecified Kind as local, and ToLocalTime
		/// treats it as UTC.
		/// </summary>
		public DateTime openTimeUTC 
		{
			get
			{
				return openTime.ToUniversalTime();
			}
			set
			{
				openTime = value.ToLocalTime();
			} 
		}
		public DateTime	closeTime ;// utc 대신 serverUTCTime을 사용해야한다
		public DateTime closeTimeUTC 
		{
			get
			{
				return closeTime.ToUniversalTime();
			}
			set
			{
				closeTime = value.ToLocalTime();
			} 
		}
	}
	
	[Serializable]
	public class LimitedContentsList
	{
		public List<LimitedContents>	list ;
		
		public LimitedContentsList()
		{
		}
	}

	[Serializable]
	public class AvatarResult
	{
		public ulong avatarId;
	}

	[Serializable]
	public class ServerTime
	{
		public DateTime	time;
		public DateTime	timeUTC;
		public int offset;// 미리 밀리초로 변환해놓는다.
	
		public ServerTime()
		{
		}
	}
	
	[Serializable]
	public class AccountAchievementRecord : IStreamable
	{
		public int stage;// uint32_t	업적갯수
		public int minion;// uint32_t	업적갯수
		public int boss;// uint32_t	업적갯수
		public int raid;// uint32_t	업적갯수
		public int guildRaid;// uint32_t	업적갯수
		public int guildJoin;// uint32_t	업적갯수
		public int expedition;// uint32_t	업적갯수
		public int allStat;// uint32_t	모든 스탯 업적갯수 
		public int strength ;// uint32_t	개별 스탯		
		public int dexterity ;// uint32_t	개별 스탯		
		public int constitution ;// uint32_t	개별 스탯		
		public int intelligence ;// uint32_t	개별 스탯		
		public int wisdom ;// uint32_t	개별 스탯		
		public int charisma ;// uint32_t	개별 스탯		
		public int lucky ;// uint32_t	개별 스탯		
        public int maxHp; // uint32_t	특성 업적갯수
        public int maxCp; // uint32_t	특성 업적갯수


        /// <summary>
        /// One method handles both directions, chosen by stream.isInput(). Both branches must list
        /// the same 17 fields in the same order. A new field must go at the same position in each
        /// branch and on the other side of the connection, or every later value shifts.
        /// </summary>
        public virtual void serialize(ByteStream stream)
		{
			if ( stream.isInput() ) {
				InputStream bs = stream as InputStream;
				stage = bs.readInt32();
				minion = bs.readInt32();
				boss = bs.readInt32();
				raid = bs.readInt32();
				guildRaid = bs.readInt32();
				guildJoin = bs.readInt32();
				expedition = bs.readInt32();
				allStat = bs.readInt32();
				strength = bs.readInt32();
				dexterity = bs.readInt32();
				constitution = bs.readInt32();
				intelligence = bs.readInt32();
				wisdom = bs.readInt32();
				charisma = bs.readInt32();
				lucky = bs.readInt32();
				maxHp = bs.readInt32();
				maxCp = bs.readInt32();
			}else{
				OutputStream bs = stream as OutputStream;
				bs.write(stage);
				bs.write(minion);
				bs.write(boss);
				bs.write(raid);
				bs.write(guildRaid);
				bs.write(guildJoin);
				bs.write(expedition);
				bs.write(allStat);
				bs.write(strength);
				bs.write(dexterity);
				bs.write(constitution);
				bs.write(intelligence);
				bs.write(wisdom);
				bs.write(charisma);
				bs.write(lucky);
				bs.write(maxHp);
				bs.write(maxCp);
			}
		}
        public AccountAchievementRecord()
		{
		}
	}
	
	[Serializable]
	public class EnqueteReward
	{
		public int		idx;
		public int 		cash_count;
	}
	
	[Serializable]
	public class BuffInfo
	{
		// buff info
		public ulong			avatarId;
		public int				buffCode;
		public DateTime			startTimeUTC ;
		public DateTime			endTimeUTC ;
		
		// Convenience methods
		public DateTime startTime
		{
			get
			{
				return startTimeUTC.ToLocalTime();
			}
			set
			{
				startTimeUTC = value.ToUniversalTime();
			}
		}
		public DateTime endTime
		{
			get
			{
				return endTimeUTC.ToLocalTime();
			}
			set
			{
				endTimeUTC = value.ToUniversalTime();
			}
		}
		public ulong asAvatarId				{ get { return avatarId;							} }
	}
	
	[Serializable]
	public class BuffList
	{
		public List<BuffInfo> buffList ;
		
		public BuffList()
		{
		}
	}
	
	[Serializable]
	public class AttendanceReward
	{
		public DateTime 	recvTime ;
		public byte			type ;
		
		public short		group ;
		public byte			day ;
		
		public bool			hasContReward ;

		public byte			contRecvDay ;
		public byte			contCurrDay ;
		
		/// <summary>
		/// The reward code is built from the group and the day; for example, group 3 and day 7 go
		/// through AttendanceRewardCode.getMakeCode(3, 7).
		/// </summary>
		public DataCode.Value getRewardDataCode		{ get { return AttendanceRewardCode.getMakeCode(group, day); } }
		public DataCode.Value getContDataCode
		{
			get
			{
				if(hasContReward)
					return AttendanceRewardCode.getMakeCode(5000, contRecvDay);
				
				// Returned when there is no continuous reward, so callers can tell the case apart
				// without checking hasContReward.
				return DataCode.Value.Invalid;
			}
		}
		public DateTime recvTimeUTC
		{
			get
			{
				return recvTime.ToUniversalTime();
			}
			set
			{
				recvTime = value.ToLocalTime();
			}
		}
	}
	
	[Serializable]
	public class AttendanceEvent
	{
		public short		group ;
		public DateTime		startdateUTC ;
		public DateTime		enddateUTC ;

		/// <summary>
		/// The stored fields are UTC; these properties expose them in local time.
		/// </summary>
		public DateTime startDate
		{
			get
			{
				return startdateUTC.ToLocalTime();
			}
			set
			{
				startdateUTC = value.ToUniversalTime();
			}
		}
		public DateTime endDate
		{
			get
			{
				return enddateUTC.ToLocalTime();
			}
			set
			{
				enddateUTC = value.ToUniversalTime();
			}
		}
		
		// 출석 이벤트가 현재 진행중인지 체크하는 함수
		public bool isOnEventAttendance(DateTime now)
		{
			// A default (MinValue) start or end date means no event is configured, so the check
			// fails before any date conversion.
			if ( startdateUTC == DateTime.MinValue ) return false ;
			if ( enddateUTC == DateTime.MinValue ) return false ;
			DateTime startDate = this.startDate ;
			// Only calendar dates are compared, after converting start to local time; now is used
			// as given, so it should be local. Example: a start of the 3rd at 23:00 and a now of
			// the 3rd at 08:00 give a difference of 0, which is not negative, so the event counts
			// as started.
			if ( now.Date.Subtract(startDate.Date).Ticks < 0 ) return false ;
			
			DateTime endDate = this.endDate ;
			// The end day is inclusive: when now falls on the same date as endDate, the difference
			// is 0 and the event is still active.
			if ( endDate.Date.Subtract(now.Date).Ticks < 0 ) return false ;

			return true ;
		}
	}
	
	[Serializable]
	public class AttendanceEventReward
	{
		public DateTime 	recvTime ;
		public short		group ;
		public byte			day ;

		public DataCode.Value getRewardDataCode		{ get { return AttendanceRewardCode.getMakeCode(group, day); } }
		public bool isNull()
		{
			// A record missing any one of receive time, group or day counts as empty.
			if(recvTime == DateTime.MinValue || group == 0 || day == 0)
                return true ;

			return false ;
		}
		public bool isLastDay()
		{
			// Day 0 of the group gives the code of the group's template, whose totalDays marks the
			// final day.
			DataCode.Value code = AttendanceRewardCode.getMakeCode(group, 0) ;
			AttendanceRewardGroupTemplate temp = AttendanceRewardGroupTable.instance.getTemplate(code) ;
			// totalDays is cast to byte to match day, so values above 255 wrap before the
			// comparison.
			if(day == (byte)temp.totalDays)
				return true ;
			
			return false ;
		}
		/// <summary>
		/// recvTime is stored as local time, like AttendanceReward.recvTime.
		/// </summary>
		public DateTime recvTimeUTC
		{
			get
			{
				return recvTime.ToUniversalTime();
			}
			set
			{
				recvTime = value.ToLocalTime();
			}
		}
	}
	
	[Serializable]
	public class FatiguInfo
	{
		public ushort		fatigue;
		public DateTime		fatigueUpdateTime ;
		public int			leftTime;
		
		/// <summary>
		/// fatigueUpdateTime is the stored local value; the UTC view is converted on each access.
		/// </summary>
		public DateTime fatigueUpdateTimeUTC
		{
			get
			{
				return fatigueUpdateTime.ToUniversalTime();
			}
			set
			{
				fatigueUpdateTime = value.ToLocalTime();
			}
		}
	}
	
	[Serializable]
	public class NicknameInfo
	{
		public string nickname;
	};
	
	[Serializable]
	public class SettingResult
	{
		public string	values;
	}
	
	[Serializable]
	public class RepresentSupporterInfo
	{
		public int				supporterId;
		public byte				grade ;
		public ulong			experience ;

		/// <summary>
		/// The supporter's npc code, made of its id and grade.
		/// </summary>
		public DataCode.Value supporterNpcCode
		{
			get { return NpcCode.getDataCode(supporterId, grade); }
		}
	}
	
	[Serializable]
	public class RepresentSupporterListInfo
	{
		public ulong 			accountId ;
		public DataCode.Value	representSupporterId ;
		public ulong			representExperience ;
		public int				representBattlePower ;
		public ushort skillLv; // uint16_t
	}
	
	[Serializable]
	public class AllianceSupporterInfo
	{
		public string guildName ;
		public RepresentSupporterListInfo[] supporterInfo ;
	}
	
	[Serializable]
	public class RepresentSupporterList
	{
		/// <summary>
		/// All three lists stay null until filled, as the empty constructor does not create them.
		/// </summary>
		public List<RepresentSupporterListInfo> list ;
		public List<AllianceSupporterInfo> allianceSupporterList ;
		public List<RepresentSupporterListInfo> muteSupporterList ;
		
		public RepresentSupporterList()
		{
		}
	}
	
	[Serializable]
	public class ComposePoint
	{
		public int	grade ;
		public int	point ;
	}
	
	[Serializable]
	public class ComposePointList
	{
		public List<ComposePoint> list ;
		
		public ComposePointList()
		{
		}
	}
}
