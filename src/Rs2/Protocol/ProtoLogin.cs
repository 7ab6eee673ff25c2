using System;
using System.Collections.Generic;

// 로그인 관련 프로토콜

namespace Rs2.Protocol
{
	[Serializable]
	public class CreateItemResult
	{
		public uint			unique;
		public DataCode.Value itemCode;
		public uint		   	itemCount;
	}

	[Serializable]
	public class CreateEquipmentResult
	{
		public uint			unique;
		public DataCode.Value 	itemCode;
		public ushort 		prefixIndex1;
		public byte 		prefixLevel1;
		public ushort 		prefixIndex2;
		public byte 		prefixLevel2;
	}

	[Serializable]
	public class JobChangeResult
	{
		public ulong				avatarId;
		public DataCode.Value       playerCode;
		public List<ItemInfo>		supplyItems;// 지급 아이템
	}

	[Serializable]
	public class SkillLevelupResult
	{
		public List<SkillInfo> list;
	}

	[Serializable]
	public class AvatarContinuousInfo
	{ 
		public ushort		continuousBattleCount; 	// 연속전투 횟수 
		public DateTime		continuousBattleUseTimeUTC;	
		public DateTime continuousBattleUseTime
		{
			// A zero tick count means the time was never set, and it is returned unchanged so it
			// stays detectable instead of being shifted by the local offset.
			get { return continuousBattleUseTimeUTC.Ticks != 0 ? continuousBattleUseTimeUTC.ToLocalTime() : continuousBattleUseTimeUTC; }
		}
	}

	[Serializable]
	public class ClearedStageInfo
	{
		public DataCode.Value sceneCode;// 완료한 스테이지 코드
		public byte       clearRank;	// 완료 별
	
		/// <summary>
		/// Nation, region, stage index and difficulty are all derived from sceneCode, so the code
		/// alone identifies the stage.
		/// </summary>
		public StageNation getNation()
		{
			return SceneCode.getNation(sceneCode);
		}
		public byte getRegion()
		{
			return SceneCode.getRegion(sceneCode);
		}
		public byte getStage()
		{
			return SceneCode.getIndex(sceneCode);
		}
		public StageDifficulty getDifficulty()
		{
			return SceneCode.getDifficulty(sceneCode);
		}
	}


	[Serializable]
	public class StageClearListFromServer
	{
		public List<ClearedStageInfo> list;
	}

	/// <summary>
	///  스테이지 시작 결과 
	/// </summary>
	[Serializable]
	public class StageStartResult
	{
		public DataCode.Value	 sceneCode;
		public DateTime lastUseTimeUTC;
		public List<PetInfo> pet;

		public DateTime lastUseTime
		{
			get { return lastUseTimeUTC.ToLocalTime(); }
			set { lastUseTimeUTC = value.ToUniversalTime(); }
		}
	}	
	/// <summary>
	/// 전투 종료 결과
	/// </summary>
    [Serializable]
	public class BaseClearResult
	{
        public ulong      stage_exp;	// 스테이지 경험치					0으로 표기 
		public ulong	combo_exp; 		// 콤보 경험치					0으로 표기
		public ulong	overkill_exp;	// 오버킬 경험치					플레이 타임 경험치로 사용
		public ulong	etc_exp;		// 기타 경험치						연속전투 만족에 따른 +@ 추가 경험치 표기 
        /// <summary>
        /// Per the field notes, add_exp is the sum of stage, combo, overkill and etc experience.
        /// </summary>
        public ulong      add_exp;	// 전체 스테이지 클리어 경험치		combo + overkill + stage + etc
		public ulong	total_exp;		// 최종 획득 경험치					
        public uint      gold;		// 최종 획득 골드
        public ItemInfo      item;

		public DataCode.Value itemDataCode
		{
			// Throws when item is null, so check item before reading this on rewards that carry no
			// item.
			get { return item.itemDataCode; }
		}
		public float rewardRate
		{
			// The share of experience coming from bonuses beyond the base stage experience. With
			// add_exp 200 and stage_exp 50 it is 0.75. If add_exp is zero the float division gives
			// NaN, and if stage_exp exceeds add_exp the unsigned subtraction wraps around.
			get { return (float)(add_exp - stage_exp) / (float)add_exp; }
		}
	};
}
