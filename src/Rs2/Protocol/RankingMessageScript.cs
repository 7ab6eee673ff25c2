using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Rs2.Protocol
{
	/// <summary>
	/// 総力戦貢献ランキング情報(サーバーから受け取る貢献ランキングの人を一人分として定義しておきます)
	/// レスポンスデータ定義もかねて
	/// </summary>
	[Serializable]
	public class GuildTotalWarDamageInfo
	{
		/// <summary>
		/// One entry per contributing account, keyed by accountId; entries are in whatever order
		/// the server sends them.
		/// </summary>
		public long accountId; // long型のIDを持っているユーザーの識別子
		public long totalDamage; // total damage

	}
	
	/// <summary>
	/// 総力戦情報 
	/// レスポンスデータ定義もかねて
	/// </summary>
	[Serializable]
	public class GuildTotalWarInfo
	{
		public DataCode.Value guildTotalWarCode;
		public int rewardCount; // 報酬受け取りカウントの値
		public int ticket; // 現在の受け取れるチケットの数 
		/// <summary>
		/// Read as an int flag rather than a bool, so any non-zero value must be treated by callers
		/// as true.
		/// </summary>
		public int hasPrevBattle; // 前回の総力戦バトルの可否を判定するフラグ
	}

	/// <summary>
	/// 総力戦共闘時の他のユーザーのダメージ貢献ランキング
	/// レスポンスデータ定義もかねて
	/// </summary>
	[Serializable]
	public class GuildTotalWarCoopDamageList
	{
		/// <summary>
		/// Null when the reply omits the field, so check before iterating.
		/// </summary>
		public List<GuildTotalWarDamageInfo> totalDamageList;
	}

	/// <summary>
	/// 総力戦競推用情報
	/// </summary>
	[Serializable]
	public class GuildTotalWarCompetInfo
	{
		public long totalDamage; // total damage
		public int rank; // ランク
		public long guildId; // ギルドID
		public string guildName; // ギルド名
		/// <summary>
		/// Carried as a string key or path; this class does not load the image.
		/// </summary>
		public string guildEmblem; // ギルドアイコン
	}

	[System.Serializable]
	public class Relationship{
		public int relationshipCode;
	}
	
	[System.Serializable]
	public class RelationshipList
	{
		/// <summary>
		/// Left null if the reply has no list field.
		/// </summary>
		public List<Relationship> list;
	}
}
