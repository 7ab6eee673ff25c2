/*
 * Describes one participant in a multiplayer session and moves it over an sne byte stream in both
 * directions. The single serialize method reads when the stream is an input and writes otherwise.
 * The field order inside it is therefore the wire format and must stay identical on both ends.
 * Supporters, costume and pets are reached through getters and presence checks that tolerate
 * missing objects. Supporter payloads are sent only when their validity flags say so.
 */
using System;
using System.Collections.Generic;

namespace Rs2.Protocol
{
	[Serializable]
	public class MultiPlayUserInfo : sne.IStreamable
	{
		// 계정 정보
		public string nickname;
		public AccountAchievementRecord achievementRecord;

		// 아바타 정보
		public BaseAvatarInfo avatarInfo;
		public BaseSupporterInfo supporter1;
		public BaseSupporterInfo supporter2;
		public bool isValidSupporter1;
		public bool isValidSupporter2;
		public ItemInfo costumeInfo;
		public List<PetInfo> pets;
		public bool isCostumeVisible;
		public bool isBot;
		public int representSupporter;
		public short level;
		public string user_id;
		public byte visible;

        public List<PetPassiveSkill> petSkills;

		public PetInfo mainPetInfo	{	get { return getPet( 1 ); } }
		public PetInfo subPetInfo	{	get { return getPet( 2 ); } }

		// 서포터
		public BaseSupporterInfo getSupporter( int index )
		{
			// Index 0 selects the first supporter, and any other value, including negative ones,
			// returns the second.
			return ( index == 0 ) ? supporter1 : supporter2;
		}

		/// <summary>
		/// Scans the pets in order and returns the first whose slot matches; slots 1 and 2 back the
		/// main and sub pet properties, and a null list or no match gives null.
		/// </summary>
		public PetInfo getPet( sbyte slot )
		{
			if ( pets == null )
				return null;

			var count = pets.Count;
			for ( var i = 0; i < count; ++i ) {
				var pet = pets[ i ];
				if ( pet.slot == slot )
					return pet;
			}
			return null;
		}

		// AccountID
		public ulong accountId		{ get { return avatarInfo.asAccountId; } }


		public virtual void serialize( sne.ByteStream stream )
		{
			var input = stream as sne.InputStream;
			var output = stream as sne.OutputStream;

			// Each nested object is created before reading or writing so the nested serialize
			// calls below have a target; on write, a missing one goes out as default values.
			if ( achievementRecord == null )
				achievementRecord = new AccountAchievementRecord();
			if ( avatarInfo == null )
				avatarInfo = new BaseAvatarInfo();

			// 서포터 정보
			if ( supporter1 == null )
				supporter1 = new BaseSupporterInfo();
			if ( supporter2 == null )
				supporter2 = new BaseSupporterInfo();

			// 의상 정보
			if ( costumeInfo == null )
				costumeInfo = new ItemInfo();

			// 기본정보
			if ( stream.isInput() ) {
				nickname = input.readString();
			}
			else {
				output.write( nickname );
			}

			achievementRecord.serialize( stream );
			avatarInfo.serialize( stream );

			if ( stream.isInput() ) {
				isValidSupporter1 = input.readBool();
				isValidSupporter2 = input.readBool();
			}
			else {
				output.write( isValidSupporter1 );
				output.write( isValidSupporter2 );
			}

			// A supporter body follows only when its flag is true, so on read the two flags must
			// be taken first to know whether those bytes exist at all.
			if ( isValidSupporter1 )
				supporter1.serialize( stream );

			if ( isValidSupporter2 )
				supporter2.serialize( stream );

			costumeInfo.serialize( stream );

			if ( stream.isInput() ) {
				isCostumeVisible = input.readBool();
				isBot = input.readBool();
				representSupporter = input.readInt32();
				level = input.readInt16();
			}
			else {
				output.write( isCostumeVisible );
				output.write( isBot );
				output.write( representSupporter );
				output.write( level );
			}

			// 펫 정보
			if ( pets == null )
				pets = new List<PetInfo>();
			if ( petSkills == null )
				petSkills = new List<PetPassiveSkill>();

			pets.serialize( stream );
            petSkills.serialize( stream );
		}



		/// <summary>
		/// True when either supporter exists and has a valid npc code, with the first one checked
		/// first.
		/// </summary>
		public bool hasSupporter()
		{
			if ( supporter1 != null && supporter1.isValid() )
				return true;
			if ( supporter2 != null )
				return supporter2.isValid();

			return false;
		}

		public bool hasCostume()
		{
			return ( costumeInfo != null && DataCode.isValid( costumeInfo.itemDataCode ) );
		}

		/// <summary>
		/// True only for a non-empty list whose entries are all non-null and valid; a single bad
		/// entry makes the whole result false.
		/// </summary>
		public bool hasPet()
		{
			if ( pets == null )
				return false;

			var count = pets.Count;
			if ( count == 0 )
				return false;

			for ( var i = 0; i < count; ++i ) {
				var pet = pets[ i ];
				if ( pet == null )
					return false;
				if ( !pet.isValid() )
					return false;
			}
			return true;
		}
	}
}
