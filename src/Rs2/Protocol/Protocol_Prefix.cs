using UnityEngine;
using System.Collections.Generic;
using System;

namespace Rs2.Protocol
{
	/// <summary>
	/// 접미사 장착 코스튬 장착 결과
	/// </summary>
	[System.Serializable]
	public class PrefixAttachCostumeResult
	{
		/// <summary>
		/// 결과 접미사 uid
		/// </summary>
		public ulong prefix_uid;
		
		/// <summary>
		/// 장비 코스튬 uid
		/// </summary>
		public DataCode.Value costume_code;
		
		/// <summary>
		/// 결과 슬롯
		/// </summary>
		public PrefixSlot slot;
	}

	/// <summary>
	/// 소환에 장착된 코스튬을 해제한다
	/// </summary>
	[System.Serializable]
	public class PrefixDetachCostumeResult
	{
		/// <summary>
		/// 장비 코스튬 uid
		/// </summary>
		public DataCode.Value costume_code;
		
		/// <summary>
		/// 슬롯
		/// </summary>
		public sbyte slot;
		
		/// <summary>
		/// 접미사 정보
		/// </summary>
		public PrefixScroll prefix;
		
		/// <summary>
		/// 캐쉬 소비결과
		/// </summary>
		public int cash;
	}
	
	/// <summary>
	/// 접미사 강화 작업 결과
	/// </summary>
	[System.Serializable]
	public class PrefixEnchantResult
	{
		/// <summary>
		/// 소비된 uid 목록
		/// </summary>
		public List<ulong> spendPrefixList;
		
		/// <summary>
		/// 골드 소비 결과
		/// </summary>
		public uint gold;
		
		/// <summary>
		/// 변경된 데이터
		/// </summary>
		public PrefixScroll prefix;
	}
	
	/// <summary>
	/// 소환에 장착된 접미사 강화에 대한 응답 데이터
	/// </summary>
	[System.Serializable]
	public class AttachedPrefixEnchantResult
	{
		/// <summary>
		/// 소비된 uid 목록
		/// </summary>
		public List<ulong> spendPrefixList;
		
		/// <summary>
		/// 접미사가 장착되어 있던 장비 uid
		/// </summary>
		public ulong equip_uid;
		
		/// <summary>
		/// 접미사 소켓 슬릇 1~5
		/// </summary>
		public PrefixSlot slot;
		
		/// <summary>
		/// 강화 후 접미사 등급
		/// </summary>
		public byte level;
		
		/// <summary>
		/// 획득 경험치
		/// </summary>
		public uint addExp;
		
		/// <summary>
		/// 다음 레벨업을 위해 필요한 경험치
		/// </summary>
		public uint targetExp;
		
		/// <summary>
		/// 차감된 골드
		/// </summary>
		public uint gold;
	}
	
	/// <summary>
	/// 접미사 승급 작업 결과
	/// </summary>
	[System.Serializable]
	public class PrefixRankupResult
	{
		/// <summary>
		/// 차감된 골드
		/// </summary>
		public int gold;
		
		/// <summary>
		/// 변경된 데이터
		/// </summary>
		public PrefixScroll prefix;
	}
	
	/// <summary>
	/// 소환에 장착된 접미사 승급에 대한 응답 데이터
	/// </summary>
	[System.Serializable]
	public class AttachedPrefixRankupResult
	{
		/// <summary>
		/// 차감된 골드
		/// </summary>
		public int gold;
		
		/// <summary>
		/// 접미사가 장착되어 있던 장비 uid
		/// </summary>
		public ulong equip_uid;
		
		/// <summary>
		/// 접미사 소켓 슬릇 1~5
		/// </summary>
		public PrefixSlot slot;
		
		/// <summary>
		/// 변경된 코드
		/// </summary>
		public DataCode.Value changeCode;
	}
	
	/// <summary>
	/// 접미사 리롤 작업 결과
	/// </summary>
	[System.Serializable]
	public class PrefixRerollResult
	{
		/// <summary>
		/// 차감된 캐쉬
		/// </summary>
		public int subCash;
		
		/// <summary>
		/// 변경된 데이터
		/// </summary>
		public PrefixScroll prefix;
	}
	
	/// <summary>
	/// 소환에 장착된 접미사 리롤에 대한 응답 데이터
	/// </summary>
	[System.Serializable]
	public class AttachedPrefixRerollResult
	{
		/// <summary>
		/// 차감된 캐쉬
		/// </summary>
		public int subCash;
		
		/// <summary>
		/// 접미사가 장착되어 있던 장비 uid
		/// </summary>
		public ulong equip_uid;
		
		/// <summary>
		/// 접미사 소켓 슬릇 1~5
		/// </summary>
		public PrefixSlot slot;
		
		/// <summary>
		/// 변경된 코드
		/// </summary>
		public DataCode.Value changeCode;
	}
	
	/// <summary>
	/// 접미사 승급 작업 적용 결과
	/// </summary>
	[System.Serializable]
	public class PrefixRankupConfirmResult
	{
		/// <summary>
		/// uid
		/// </summary>
		public ulong uid;
	}
	
	/// <summary>
	/// 소환에 장착된 접미사 승급 적용에 대한 응답 데이터
	/// </summary>
	[System.Serializable]
	public class AttachedPrefixRankupConfirmResult
	{
		/// <summary>
		/// 접미사가 장착되어 있던 장비 uid
		/// </summary>
		public ulong uid;
		
		/// <summary>
		/// 접미사 소켓 슬릇 1~5
		/// </summary>
		public PrefixSlot slot;
	}

	/// <summary>
	/// 접미사 판매 결과
	/// </summary>
	[System.Serializable]
	public class PrefixSellResult
	{
		/// <summary>
		/// uid
		/// </summary>
		public int uid;
		
		/// <summary>
		/// 획득 골드
		/// </summary>
		public int gold;
	}
}
