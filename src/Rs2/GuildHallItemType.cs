namespace Rs2
{
	/// <summary>
	/// Invalid is 0; Boundary comes after the last real type and counts them.
	/// </summary>
	public enum GuildHallItemType
	{
		Invalid,
		GuildHall,
		BonFire,
		FireWood,
		Orb,
		Flag,
		WeaponHolder,
		GuildShop,
		/// <summary>
		/// The hall manager that can be hired for the guild hall.
		/// </summary>
		GuildManager,
		Boundary
	}
}
