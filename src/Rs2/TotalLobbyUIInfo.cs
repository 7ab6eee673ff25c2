using System;
using UnityEngine;

namespace Rs2
{
	/// <summary>
	/// Serializable field group for the lobby labels.
	/// </summary>
	[Serializable]
	public struct TotalLobbyUIInfo
	{
		/// <summary>
		/// 계정 이름
		/// </summary>
		public UILabel accountName;

		/// <summary>
		/// 대회전 보유 G
		/// </summary>
		public UILabel adventureCoin;

		/// <summary>
		/// 입장 가능 횟수
		/// </summary>
		public UILabel entryCount;

		/// <summary>
		/// 티켓으로 입장이 가능한지
		/// </summary>
		public UILabel totalWarChargeCount;

		/// <summary>
		/// 보유 티켓 갯수
		/// </summary>
		public UILabel totalWarTicketCount;

		/// <summary>
		/// 갱신 가능 횟수
		/// </summary>
		public UILabel totalWarRefreshCount;
	}
}
