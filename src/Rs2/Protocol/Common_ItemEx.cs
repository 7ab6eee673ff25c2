/*
 * Declares the data shapes exchanged with the server for achievements, missions, pets and prefix
 * scrolls. Most are plain serializable holders. PetInfo reads and writes itself on an sne byte
 * stream. PrefixScroll reuses ItemBase's stream layout, exposing its id and code under prefix
 * names.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Rs2.Protocol
{
	#region 업적

	//업적
	[Serializable]
	public class AchievementListFromServer
	{
		public List<DataCode.Value> achievements;
	}

	[Serializable]
	public class AchievementClearResult
	{
		public DataCode.Value achievementCode;
		public DataCode.Value buffCode;
	}

	#endregion

	#region 미션

	//미션
	[Serializable]
	public class MissionDataFromServer
	{
		public byte type;	//(1은 매일, 2는 매주)
		public DataCode.Value missionCode;
	}

	[Serializable]
	public class AvatarMissionRecord
	{
		public int stage;
		public int minion;
		public int boss;
		public int raid;
		public int guildRaid;
		public int expedition;
	}

	[Serializable]
	public class MissionListFromServer
	{
		public List<MissionDataFromServer> missions;
	}

	[Serializable]
	public class MissionClearResult
	{
		public DataCode.Value missionCode;
		public DataCode.Value itemCode;		//지급된 보상
		public int itemCount;
	}

	#endregion

	#region 펫 정보

	[Serializable]
	public class PetInfo : sne.IStreamable
	{
		public UInt64 petId;			//DBKey
		public UInt32 petCode;			//DataCode.Value type
		public Byte grade;				//1 ~ 7
		public Byte lockState;
		public SByte partyNo;			//PetParty 번호, -1은 none
		public SByte slot;				//pet party slot 번호
		public DataCode.Value activeSkill;
		public Byte skillLevel;
		public UInt16 activePoint;		//	펫 스킬 AP
		public DateTime lastUseAPTime;			//	펫 스킬 상태 갱신 시각

		public PetInfo(){
		}

		/// <summary>
		/// A pet from a match room: party number and lock state are not sent there and stay 0.
		/// </summary>
		public PetInfo(SimplePetInfo info){
			petId			= info.petId;
			petCode			= info.petCode;
			grade			= info.grade;
			slot			= info.slot;
			skillLevel		= info.skillLevel;
			activePoint		= info.activePoint;
			lastUseAPTime	= info.lastUseAPTime;
		}
		public DataCode.Value	petGroupCode	{ get{ return (DataCode.Value)petCode; } set { petCode = (uint)value; } }
		/// <summary>
		/// petGroupCode returns the raw stored code, while petDataCode combines it with grade
		/// through PetCode.getDataCode. Both setters store the given value straight into petCode
		/// without touching grade.
		/// </summary>
		public DataCode.Value	petDataCode		{ get{ return PetCode.getDataCode (petCode, grade); } set { petCode = (uint)value; } }
		/// <summary>
		/// A pet is valid when its grade-combined code, not the raw petCode, has code type Pet.
		/// </summary>
		public bool isValid(){ 
			return (DataCode.getCodeType(petDataCode) == CodeType.Value.Pet);
		}

		/// <summary>
		/// The field order is fixed: id, code, grade, lock state, party, slot, skill code as 32
		/// bits, skill level and AP. lastUseAPTime comes last, as a 64-bit count of seconds since
		/// the Unix epoch.
		/// </summary>
		public virtual void serialize(sne.ByteStream stream){
			if (stream.isInput ()) {
				sne.InputStream input = stream as sne.InputStream;
				petId 			= input.readUInt64 ();
				petCode 		= input.readUInt32();
				grade 			= input.readByte();
				lockState 		= input.readByte ();
				partyNo			= input.readSByte ();
				slot 			= input.readSByte ();
				activeSkill		= (DataCode.Value)input.readUInt32 ();
				skillLevel		= input.readByte ();
				activePoint 	= input.readUInt16 ();
				{
					// Read seconds are added to 1970-01-01 UTC, so the result has
					// DateTimeKind.Utc. For example, 60 becomes 00:01:00 on that day.
					DateTime dt = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
					long eptime = input.readInt64 ();
					lastUseAPTime = dt.AddSeconds(eptime);
				}
			} else {
				sne.OutputStream output = stream as sne.OutputStream;
				output.write(petId);
				output.write(petCode);
				output.write(grade);
				output.write(lockState);
				output.write(partyNo);
				output.write(slot);
				output.write((UInt32)activeSkill);
				output.write(skillLevel);
				output.write(activePoint);
				{
					DateTime dt = new DateTime(1970,1,1,0,0,0,DateTimeKind.Utc);
					TimeSpan span = lastUseAPTime - dt;
					// The cast drops fractional seconds, so 90.7 s is written as 90. A default
					// DateTime, in year 1, gives a negative count.
					long eptime = (long)(span.TotalSeconds);
					output.write(eptime);
				}
			}
		}
	}

	[Serializable]
	public class PetInfoList
	{
		public List<PetInfo> list;				

		/// <summary>
		/// Matches on the raw petCode, not on the grade-combined petDataCode, and returns null when
		/// no pet matches.
		/// </summary>
		public PetInfo getPet( DataCode.Value code ){ return list.Find (elem => (DataCode.Value)elem.petCode == code);}
		public void add( DataCode.Value code, ushort addCount ){
			PetInfo p = getPet (code);
			if (p == null) {
				p = new PetInfo ();
				p.petCode = (uint)code;
				return;
			}
		}
	}
	#endregion

	#region 접두사 / 접두사 스크롤

	[Serializable]
	public class PrefixScroll : ItemBase{
		public Byte blessed;
		/// <summary>
		/// prefixId and prefixCode are aliases of ItemBase's uid and itemCode. The inherited
		/// serialize therefore carries them, but not blessed.
		/// </summary>
		public UInt64 prefixId { get { return uid; } set { uid = value; } }
		public DataCode.Value prefixCode { get { return itemDataCode; } set { itemDataCode = value; } }
		/// <summary>
		/// Only a stored value of 1 reads as blessed; the setter writes 1 for true and 0 for false.
		/// </summary>
		public bool isBlessed { get { return blessed == 1; } set { blessed = (value == false) ? (byte)0 : (byte)1; } }
	}
	
	[Serializable]
	public class PrefixList
	{
		public List<PrefixScroll> list;
	}
	
	[Serializable]
	public class PrefixAttachResult
	{
		public UInt64 prefix_uid;
		public UInt64 equip_uid;
		public PrefixSlot slot;
	}
	
	[Serializable]
	public class PrefixDetachResult
	{
		public Int32 equip_uid;
		public SByte slot;
		public PrefixScroll prefix;
		public Int32 cash;
	}
	#endregion
}
