/*
 * Holds supporter data exchanged with the server: a base record that serializes itself over an sne
 * stream, two derived records, a collection keyed by npc code, and plain result records. Group id
 * and grade are not stored but derived from npcCode through NpcCode, so changing npcCode changes
 * both. Card counts are merged in SupporterInfoList, which creates an entry the first time a code
 * is added.
 */
using System.Collections.Generic;
using UnityEngine;
using sne;


namespace Rs2.Protocol
{
	[System.Serializable]
	public class BaseSupporterInfo : sne.IStreamable
	{
		public DataCode.Value npcDataCode		{	get	{	return (DataCode.Value)npcCode;	} }
		public int supporterId					{	get	{	return NpcCode.getNpcGroupCode(npcDataCode);}}
		public int grade						{	get	{	return NpcCode.getNpcGroupIndex(npcDataCode); }}	// 0 based


		public bool isValid()	{ return DataCode.isValid(npcDataCode); }

		public uint npcCode;
		public ushort level;
		public ulong experience;
		public ushort skillLevel;
		public List<ItemInfo> equipments;

		/// <summary>
		/// Reads or writes the four scalar fields in fixed order and then the equipment list; on
		/// read the list is created first so its contents have somewhere to load.
		/// </summary>
		public virtual void serialize( ByteStream stream )
		{
			var input = stream as InputStream;
			var output = stream as OutputStream;

			if ( stream.isInput() )
			{
				npcCode = input.readUInt32();
				level = input.readUInt16();
				experience = input.readUInt64();
				skillLevel = input.readUInt16();

				if ( equipments == null )
					equipments = new List<ItemInfo>();
			}
			else
			{
				output.write( npcCode );
				output.write( level );
				output.write( experience );
				output.write( skillLevel );
			}

			equipments.serialize( stream );
		}
    }

    [System.Serializable]
	public class SupporterInfo : BaseSupporterInfo
	{
		/// <summary>
		/// The base serialize is not overridden, so state and cardCount are neither written nor
		/// read by it.
		/// </summary>
		public int state;
		public ushort cardCount;

		public SupporterInfo()
		{
		}

		/// <summary>
		/// The record of supporter under another npc code, card count and skill level. Equipment
		/// is left out, so applying the record keeps what the supporter wears.
		/// </summary>
		public SupporterInfo( Supporter supporter, uint npcCode, ushort cardCount, ushort skillLevel )
		{
			this.npcCode = npcCode;
			this.level = (ushort)supporter.currentLevel;
			this.experience = supporter.currentExperience;
			this.skillLevel = skillLevel;
			this.cardCount = cardCount;
			this.state = supporter.state;
		}
    }

    [System.Serializable]
	public class TeamSupporterInfo : BaseSupporterInfo
	{
		public int slot;

		public TeamSupporterInfo()
		{
		}

		/// <summary>
		/// Copies the base fields only, and equipments becomes the same list instance, so changes
		/// made through either object are seen by both; slot stays 0.
		/// </summary>
		public TeamSupporterInfo( BaseSupporterInfo supporter )
		{
			npcCode = supporter.npcCode;
			level = supporter.level;
			experience = supporter.experience;
			skillLevel = supporter.skillLevel;
			equipments = supporter.equipments;
		}
	}

    [System.Serializable]
	public class SupporterInfoList
	{
		public List<SupporterInfo> list = new List<SupporterInfo>();


		/// <summary>
		/// Returns the first entry whose npcCode equals the given code exactly, or null when none
		/// matches.
		/// </summary>
		public SupporterInfo getSupporter( DataCode.Value code )
		{
			return list.Find( delegate(SupporterInfo elem)
						  {
							  return elem.npcCode == (uint)code;
						  } );
		}

		/// <summary>
		/// Compares the group code derived from each npcCode, so entries of different grades in one
		/// group all match and the first one in list order wins.
		/// </summary>
		public SupporterInfo getSupporterByGroupId( int groupId )
		{
			return list.Find( delegate(SupporterInfo elem) {
				return elem.supporterId == groupId;
			} );
		}

		/// <summary>
		/// Merges cards by exact code: a new code gets an entry holding addCount, while a known one
		/// adds to it, so 5 cards plus 3 gives 8. Because cardCount is a ushort, the sum wraps past
		/// 65535 unless arithmetic is checked.
		/// </summary>
		public void add( DataCode.Value code, ushort addCount )
		{
			var supporter = getSupporter( code );
			if ( supporter == null ) {
				supporter = new SupporterInfo();
				supporter.npcCode = (uint)code;
				supporter.cardCount = addCount;
				list.Add( supporter );
			}
			else {
				supporter.cardCount += addCount;
			}
		}
	}



	[System.Serializable]
	public class SetMainSupporterResult
	{
		public DataCode.Value npcCode;
	}

	[System.Serializable]
	public class SupporterUpgradeResult
	{
		public int cost;
		public DataCode.Value npcCode;
		public ushort consumption;
	}

	[System.Serializable]
	public class SupporterMaxRewardResult
	{
		public ushort consumptionCount;
	}

	[System.Serializable]
	public class SupporterGradeInitializationdResult
	{
  		public int cost;
  		public int card;
  	}

	[System.Serializable]
	public class SupporterExtractElementEssenceResult
	{
		public int cost;
		public int addCount;
		public ItemBase item;
		public ushort leftCard;   			// 남아있는 서포터 카드 개수.
	}

	[System.Serializable]
	public class SupporterSkillLevelupResult
	{
		public int consumptionCount;
		public int level;
	}
}
