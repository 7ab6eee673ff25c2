namespace Rs2
{
	/// <summary>
	/// Stored as a byte; Unknown is 0, and Boundary (4) is one past VeryHard.
	/// </summary>
	public enum StageDifficulty : byte
	{
		Unknown = 0,
		Normal,
		Hard,
		VeryHard,
		Boundary
	}

	public enum StageNation : byte
	{
		Invalid = 0,

		/// <summary>
		/// First aliases Dameld (1).
		/// </summary>
		First,
		Dameld = First,
		Nacriema,
		Godome,
		Sorund,
		Sorund_2,
		Rerinope,
		Augusta,
		Eript,
		/// <summary>
		/// WorldStageEnd aliases Eript (8), so world stages run 1 to 8 with both ends included.
		/// </summary>
		WorldStageEnd = Eript,

		// 이쪽에서 개별 스테이지들을 찾을 때 유용하게 사용할 수 있는 key값

		// none table key : 테이블을 찾을 때 key로 사용되지는 않는 code들..
		Test = 99,

		// table key
		Raid = 100,
		/// <summary>
		/// Members after Test are fixed codes; only named values are valid.
		/// </summary>
		EventDungeon = 110,
		DailyNeutral = 190,
        DailyFire = 191,
        DailyWater = 192,
        DailyWind = 193,
        DailyEarth = 194,
        DailyLight = 195,
        DailyDarkness = 196,
        Tutorial = 199,
		Colosseum = 200,
		TotalWar = 210, // 대회전
		GuildTotarWar = 211, //재회전
		MolinerTower = 250,
		/// <summary>
		/// These follow MolinerTower, so they are 251 and 252.
		/// </summary>
		SwebTower,
		VulvTower
	}
}
