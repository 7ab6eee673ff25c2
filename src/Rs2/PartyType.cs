/*
 * Party ids in blocks: normal 1 to 9 with NormalBoundary 10, raid 11 to 19 with RaidBoundary 20,
 * total war 101 to 103 with 104, and guild total war 201 to 203 with 204.
 */
namespace Rs2
{
	public enum PartyType
	{
		NormalParty1 = 1,
		NormalParty2,
		NormalParty3,
		NormalParty4,
		NormalParty5,
		NormalParty6,
		NormalParty7,
		NormalParty8,
		NormalParty9,
		NormalBoundary,
		RaidParty1 = 11,
		RaidParty2,
		RaidParty3,
		RaidParty4,
		RaidParty5,
		RaidParty6,
		RaidParty7,
		RaidParty8,
		RaidParty9,
		RaidBoundary,
		TotalWarParty1 = 101,
		TotalWarParty2,
		TotalWarParty3,
		TotalWarBoundary,
		GuildTotalWarParty1 = 201,
		GuildTotalWarParty2,
		GuildTotalWarParty3,
		GuildTotalWarBoundary,
		/// <summary>
		/// SupporterExpChange follows at 205 and None at 206, so no member has the value 0.
		/// </summary>
		SupporterExpChange,
		None
	}
}
