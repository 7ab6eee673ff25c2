namespace Rs2
{
	/// <summary>
	/// 서비스 데이터 상태값 of an avatar or supporter (AvatarBase.state): Normal when free,
	/// Expedition while away on an expedition.
	/// </summary>
	public static class AvatarState
	{
		public enum Value
		{
			Normal = 0,
			Expedition = 1,
		}
	}
}
