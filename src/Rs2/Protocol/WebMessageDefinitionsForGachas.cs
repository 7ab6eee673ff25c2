/*
 * Serializable guild total war competition data: a lobby entry adds the previous rank, and a list
 * type carries plain competition entries.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Rs2.Protocol
{
	[System.Serializable]
	public class GuildTotalWarCompetLobbyInfo : GuildTotalWarCompetInfo
	{
		public int prevRank;
	}

	/// <summary>
	/// 総力戦競推時の他グループ情報
	/// </summary>
	[System.Serializable]
	public class GuildTotalWarCompetList {
		public List<GuildTotalWarCompetInfo> list;
	}
}
