using UnityEngine;

namespace Rs2
{
	/// <summary>
	/// 상점의 탭 버튼에 붙는 상태 아이콘의 설정 데이터
	/// </summary>
	public enum ShopState
	{
		/// <summary>
		/// Normal is 0, so a default-initialized value means no icon state.
		/// </summary>
		Normal,
		Event,
		Hot,
	}
}
