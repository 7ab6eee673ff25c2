namespace Rs2
{
	/// <summary>
	/// All is 0, so a default-initialized value means shown to everyone.
	/// </summary>
	public enum ShopDisplayType
	{
		All,		// 전체 공개
		Returner,	// 복귀유저용
		Private,	// 비공개 (결제 시도는 하지 않지만, 존재만 하는 상품)
	}
}
