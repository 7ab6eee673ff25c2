namespace Rs2
{
	/// <summary>
	/// Stored as short; the values are sparse groups, such as stage 1 to 10 and PvP 30 to 31.
	/// </summary>
	public enum QuestTargetType : short
	{
        /// <summary>
        /// Start shares the value 1 with StageClearCount, so both names refer to one value.
        /// </summary>
        Start									= 1,	// 계산용 스타트 번호

		// 스테이지
		StageClearCount 						= 1,	// 스테이지 n회 클리어
		CertainStageClearCount					= 2,	// 특정 스테이지 n 회 클리어
		DailyDungeonClearCount					= 3,	// 일일 던전 n회 클리어
		HiddenBossKillCount						= 10,	// 히든 보스 n회 처치

		// 원정
		ClearExpeditionCount					= 11,	// 원정 n회 클리어 count

		// 레이드
		RaidWinCount							= 20,	// 레이드 n회 승리

		// PVP
		PvPCompleteCount						= 30,   // PvP 경기 n판
        PvPWinPointCount                        = 31,   // PvP 승점 n점


		// 타워
		TowerClearCount							= 40,	// 8층을 n회 클리어
        GoTowerFloor                            = 41,   // 특정층을 n번째 방문(클리어는 안해도됨)

		// 대회전
		TotalwarCompeleteCount					= 50,	// 대회전 n회 달성

		// 낚시
		FishCount								= 60,	// 낚시 n회
        FishNormalCount                         = 61,   // 낚시(노멀등급) n회
        FishMasterpieceCount                    = 62,   // 낚시(마스터피스) n회
        FishArtifactCount                       = 63,   // 낚시(아티팩트) n회
        FishLegendCount                         = 64,   // 낚시(레전드) n회
        FishMythicCount                         = 65,   // 낚시(미스릴) n회

        // 직업전업관 퀘스트 수행
        JobChange_OwnGoldAmount					= 99,	// 인벤토리를 (보유 가능한 인벤토리 최대치)만큼 저장하고 있는 상태에서 금화 (n G) 이상 보유하는 것이 조건

		// 편지
		SendFriendGiftCount						= 100,	// 우편을 n회 보냄

        // 접미사
        CompositPrefixCount						= 110,	// 접미사를 n회 합성
		ExtractPrefixCount						= 111,	// 접미사를 n회 추출

		// 캠프파이어
		CampfireCount							= 120,	// 캠프파이어 n회
        CampfireBigCount                        = 121,  // 빅 캠프파이어 n회

		// 서포터
		EvoluteSupporterCount					= 130,	// 서포터 n회 진화 (진화 단계 무관)
		CatalogSupporterCount					= 131,	// 서포터 카달로그 완성 n개(누적)

		// 매점
		OperateVendingMachineCount				= 140,	// 판매기 n회 이용(누적)

		// 아이템 소환
		SummonEquipCount						= 150,	// 장비 n회 소환(누적)

		// 아이템 제작
		CatalogEquipCount						= 151,	// 장비 제작 n개(누적)

		// 캐릭터 레벨
		CharacterReachLevel						= 200,	// 0레벨의 캐릭터가 n레벨 달성(최초1회)
		CharacterReachLevel_Multi				= 201,	// 1다수의 캐릭터가 m레벨 달성(1명 이상)

		// 아이템 사용
		HpPotionUseCount						= 210,	// 체력 포션 n개 사용(1+1 일때는 2개로 계산)
		CpPotionUseCount						= 211,	// 마나 포션 n개 사용(1+1 일때는 2개로 계산)

		// 변신
		TransformCount							= 220,	// 변신 기술 n회 사용(누적)

		// 소지 금액
		OwnGoldAmount							= 250,	// 보유 금액 n달란트 보유

        /// <summary>
        /// Boundary is 251, one past OwnGoldAmount (250); looping from Start to Boundary also
        /// reaches numbers with no named member.
        /// </summary>
        Boundary								= 251,
	}
}
