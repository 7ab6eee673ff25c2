/*
 * Score and rank data for raids. rankRatio gives the rank as a percentage of the total, so rank 25
 * of 200 gives 12.5; a zero total falls back to the stored ratio.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Rs2.Protocol
{
	/// <summary>
	/// 레이드 점수정보
	/// </summary>
	[System.Serializable]
	public class RaidScoreInfo
	{
		public byte hasReward;
		public int score;
		public long rank;
		public long total;
		public float ratio;
		
		public float rankRatio
		{
			get 
			{ 
				if( total != 0 ) return ((float)rank / (float)total) * 100f;
				else return ratio; 
			}
		}
		
		public long totalPage
		{
			// Integer division gives 250 → 3 and 0 → 1. An exact multiple such as 200 still yields
			// 3.
			get { return total / 100 + 1; }
		}
		
		public bool isReward
		{
			get { return (hasReward == 1); }
		}
	}
	
	/// <summary>
	/// 레이드 랭킹 데이터
	/// </summary>
	[System.Serializable]
	public class RaidScoreData
	{
		public long accountId;
		public string nickname;
		public int score;
		public int battleCount;
		public System.DateTime updateTime;
	}
	
	/// <summary>
	/// 이달의 레이드 랭킹
	/// </summary>
	[System.Serializable]
	public class RaidRankerList
	{
		/// <summary>
		/// {1, 100, 200...}
		/// </summary>
		public int start_rank;
		public List<RaidScoreData> list;
	}
	
	/// <summary>
	/// 이달의 레이드 랭킹 보상
	/// </summary>
	[System.Serializable]
	public class RaidRankReward
	{
		public int score;
		public long rank;
		public long total;
		public float ratio;
		public int coin;
		
		public float rankRatio
		{
			get 
			{ 
				if( total != 0 ) return ((float)rank / (float)total) * 100f;
				else return ratio; 
			}
		}
	}
}
