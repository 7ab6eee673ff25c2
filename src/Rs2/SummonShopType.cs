namespace Rs2
{
	/// <summary>
	/// Supporter is 0; the order sets the numbers.
	/// </summary>
	public enum SummonShopType
	{
		Supporter,	// 우호자
		Legendary,	// 전설
		Normal,		// 일반
        Pet,        // 펫
		Remain,		// 불꽃/바람/번개/빛/어둠(레벨 100 캐릭터 필요한 소환)
	}
}
