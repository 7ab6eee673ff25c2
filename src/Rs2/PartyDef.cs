/*
 * Classifies PartyType values into normal, raid, total war and guild total war ranges by comparing
 * them against enum bounds, and exposes member limits and party counts. Normal and raid ranges
 * stop before an exclusive ...Boundary value, while both total war ranges end inclusively at
 * ...Party3, so a new party type must sit inside the matching bounds.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

namespace Rs2
{
	public static class PartyDef
	{
#region 일반 파티

		public const int maxNormalPartyMemberCount	= 2;

		/// <summary>
		/// Steps the enum one integer at a time, so the count equals NormalBoundary minus
		/// NormalParty1 and is recomputed on every read; for example, a boundary two above the
		/// first value gives 2.
		/// </summary>
		public static int maxNormalPartyCount
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get
			{
				int normalPartyCount	= 0;
				for ( PartyType i = PartyType.NormalParty1; i < PartyType.NormalBoundary; ++i )
				{
					++normalPartyCount;
				}

				return normalPartyCount;
			}
		}

#endregion 일반 파티




#region 레이드 파티

		public const int maxRaidPartyMemberCount = 5;

		public static int maxRaidPartyCount
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get
			{
				int count	= 0;
				for ( PartyType i = PartyType.RaidParty1; i < PartyType.RaidBoundary; ++i )
				{
					++count;
				}

				return count;
			}
		}

#endregion 레이드 파티




#region 전면전 파티

		public static int maxTotalWarPartyCount
		{
			[MethodImpl( MethodImplOptions.NoInlining )]
			get
			{
				int totalWarPartyCount	= 0;
				// The upper bound is inclusive here, so the count is TotalWarParty3 minus
				// TotalWarParty1 plus one.
				for ( PartyType i = PartyType.TotalWarParty1; i <= PartyType.TotalWarParty3; ++i )
				{
					++totalWarPartyCount;
				}

				return totalWarPartyCount;
			}
		}

#endregion 전면전 파티



		[MethodImpl( MethodImplOptions.NoInlining )]
		public static bool isNormalParty( PartyType partyType )	{ return ( PartyType.NormalParty1 <= partyType ) && ( partyType < PartyType.NormalBoundary ); }

		[MethodImpl( MethodImplOptions.NoInlining )]
		public static bool isRaidParty( PartyType partyType ) { return ( PartyType.RaidParty1 <= partyType ) && ( partyType < PartyType.RaidBoundary ); }

		[MethodImpl( MethodImplOptions.NoInlining )]
		public static bool isTotalWarParty( PartyType partyType ) { return ( PartyType.TotalWarParty1 <= partyType ) && ( partyType <= PartyType.TotalWarParty3 ); }

		[MethodImpl( MethodImplOptions.NoInlining )]
		public static bool isGuildTotalWarParty( PartyType partyType ) { return ( PartyType.GuildTotalWarParty1 <= partyType ) && ( partyType <= PartyType.GuildTotalWarParty3 ); }

		[MethodImpl( MethodImplOptions.NoInlining )]
		public static bool isSameCategory( PartyType partyType1, PartyType partyType2 )
		{
			if ( isNormalParty( partyType1 ) )
			{
				return isNormalParty( partyType2 );
			}
			else if ( isRaidParty( partyType1 ) )
			{
				return isRaidParty( partyType2 );
			}
			else
			{
				// Only normal and raid parties can match, so any other first type returns false,
				// even TotalWarParty1 compared with itself.
				return false;
			}
		}
		
	}
}
