using System;

namespace Rs2.Protocol
{
	/// <summary>
	/// Values rise by one for each accept or clear step, so a later state has a larger number.
	/// </summary>
	[Serializable]
	public enum JobUnlockState : int
	{
		/// <summary>
		/// 아직 퀘스트를 받지 않은 상태
		/// </summary>
		NotAccepted = 0,

		/// <summary>
		/// 처음 승급 퀘스트를 수락(생성)한 상태
		/// </summary>
		AcceptFirst = 1,

		/// <summary>
		/// 처음 승급을 진행 중
		/// </summary>
		ClearFirst = 2,

		/// <summary>
		/// 두번째 승급 퀘스트를 수락(생성)한 상태
		/// </summary>
		AcceptSecond = 3,

		/// <summary>
		/// 두번째 승급을 진행 중
		/// </summary>
		ClearSecond = 4,

		/// <summary>
		/// 세번째 승급 퀘스트를 수락(생성)한 상태
		/// </summary>
		AcceptThird = 5,

		/// <summary>
		/// 세번째 승급을 진행 중(3차 승급은 직업이 매핑되지 않음, AcceptThird 상태에서 진행 중을 바로 ClearThird로 했음)
		/// </summary>
		ClearThird = 6,
	}
}
