/*
 * Wraps two small enums in classes that add range checks, decodes buff data codes into a group
 * field and an index field, and holds shared gameplay, UI and guild constants in Common. Each
 * isValid compares against a Boundary member that sits just after the last real value, so values
 * below the first member or at Boundary and above are rejected. BuffCode first asks
 * DataCode.getCodeType whether a code is a buff and only then masks its bits, so non-buff codes
 * yield false or 0. Common holds only constants and two static string arrays and has no methods.
 */
#define UNITY_ENGINE
#define PF_CLIENT

using System;


namespace Rs2
{
// @EnumType.cs_BEGIN

  /// <summary>
  /// BuffActTarget 열거형
  /// 사용 : BuffActTarget.Value type
  /// </summary>
	public class BuffActTarget
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BuffActTarget()
		{

		}

		/// <summary>
		/// 열거형 값이 범위 내에 있는지 있는지 검사
		/// 사용 : BuffActTarget.isValid(BuffActTarget) 메서드 이용
		/// </summary>
		public enum Value
		{
			/// <summary>
			/// Owner and ActTarget take 0 and 1 from declaration order, and Boundary becomes 2 and
			/// marks the end of the valid range.
			/// </summary>
			Owner,
			ActTarget,
			Boundary,
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isValid(Value type)
		{
			// Enum values are plain ints, so a cast such as (Value)(-1) or (Value)5 can arrive
			// here; both fail this check, while 0 and 1 pass and Boundary itself is rejected.
			if (type < Value.Owner || Value.Boundary <= type)
			{
				return false;
			}
			return true;
		}
	}

/// <summary>
/// BuffActTargetType 열거형
/// 사용 : BuffActTargetType.Value type
/// </summary>
	public class BuffActTargetType
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BuffActTargetType()
		{

		}

		/// <summary>
		/// 열거형 값이 범위 내에 있는지 있는지 검사
		/// 사용 : BuffActTargetType.isValid(BuffActTargetType) 메서드 이용
		/// </summary>
		public enum Value
		{
			/// <summary>
			/// Values are explicit and leave a gap from 4 to 9 between Healder and Boss, so
			/// renumbering a member changes which member any existing int converts to.
			/// </summary>
			All = 0,
			Tanker = 1,
			Dealder = 2,
			Healder = 3,
			Boss = 10,
			Swordsman = 11,
			Mercenary = 12,
			Magician = 13,
			Priest = 14,
			Archer = 15,
			Fighter = 16,
			Bard = 17,
			Secretary = 18,
			/// <summary>
			/// Boundary is fixed at 19, one past Secretary; a member added after Secretary needs
			/// Boundary raised as well, or isValid will reject it.
			/// </summary>
			Boundary = 19,
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isValid(Value type)
		{
			// Only the range is checked, so every number from 0 to 18 passes, including 4 to 9,
			// which name no member; negatives and 19 or more fail.
			if (type < Value.All || Value.Boundary <= type)
			{
				return false;
			}
			return true;
		}
	}



  // @EnumType.cs_END

public static class BuffCode
{
	/// <summary>
	/// Returns true exactly when DataCode.getCodeType classifies the code as a buff; no bit fields
	/// are inspected.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static bool isValid(DataCode.Value value)
	{
		if (DataCode.getCodeType(value) != CodeType.Value.Buff)
		{
			return false;
		}
		return true;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int getBuffGroup(DataCode.Value value)
	{
		if (DataCode.getCodeType(value) != CodeType.Value.Buff)
		{
			// A non-buff code returns 0, the same result as a buff whose group field is 0, so a
			// caller that must tell them apart should call isValid first.
			return 0;
		}

		// Keeps bits 8 to 23 and shifts them down: for 0x12345678 the mask gives 0x00345600 and
		// the shift gives 0x3456, so the top byte never affects the group.
		return ((int)value & 0x00FFFF00) >> 8;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static int getBuffIndex(DataCode.Value value)
	{
		if (DataCode.getCodeType(value) != CodeType.Value.Buff)
		{
			// As with the group, 0 here can mean either a non-buff code or a buff whose low byte
			// is 0.
			return 0;
		}

		// Keeps only the lowest 8 bits, so the index ranges from 0 to 255; for 0x12345678 it is
		// 0x78, or 120.
		return ((int)value & 0xFF);
	}
}

/// <summary>
/// The const members are compiled into callers as literal values, so changing one requires
/// rebuilding its callers; the two arrays are static fields read at run time.
/// </summary>
public static class Common
{
  public const string buffPrefix = "buff_";
  /// <summary>
  /// Twenty entries with None at index 0, each name enclosed in /t markers; the upgrade completions
  /// follow the facility order guild hall, campfire, firewood, orb, flag, weapon holder, shop.
  /// </summary>
  public static string[] guildGUIMessages = new string[]
  {
    "/tNone/t",
    "/tGuildJoin/t",
    "/tGuildLeave/t",
    "/tGuildDeport/t",
    "/tGuildAppointManager/t",
    "/tGuildAppointSubManager/t",
    "/tGuildReleaseSubManager/t",
    "/tGuildChangeNotice/t",
    "/tGuildChangeIntroduction/t",
    "/tGuildChangeEmblem/t",
    "/tGuildChangeApplyType/t",
    "/tGuildChangePoint/t",
    "/tGuildUpgradeGuildHallComplete/t",
    "/tGuildUpgradeCampfireComplete/t",
    "/tGuildUpgradeFirewoodComplete/t",
    "/tGuildUpgradeOrbComplete/t",
    "/tGuildUpgradeFlagComplete/t",
    "/tGuildUpgradeWeaponHolderComplete/t",
    "/tGuildUpgradeShopComplete/t",
    "/tDissolution/t",
  };
  /// <summary>
  /// Seventeen entries with None at index 0: seven upgrade starts, then seven cancels in the same
  /// facility order as the completions in guildGUIMessages, then two campfire entries.
  /// </summary>
  public static string[] guildGUIMessagesNonHistoryType = new string[]
  {
    "/tNone/t",
    "/tGuildUpgradeGuildHallStart/t",
    "/tGuildUpgradeCampfireStart/t",
    "/tGuildUpgradeFirewoodStart/t",
    "/tGuildUpgradeOrbStart/t",
    "/tGuildUpgradeFlagStart/t",
    "/tGuildUpgradeWeaponHolderStart/t",
    "/tGuildUpgradeShopStart/t",
    "/tGuildUpgradeGuildHallCancel/t",
    "/tGuildUpgradeCampfireCancel/t",
    "/tGuildUpgradeFirewoodCancel/t",
    "/tGuildUpgradeOrbCancel/t",
    "/tGuildUpgradeFlagCancel/t",
    "/tGuildUpgradeWeaponHolderCancel/t",
    "/tGuildUpgradeShopCancel/t",
    "/tMakeGuildCampfire/t",
    "/tShowGuildCampfireMsg/t",
  };

    public const int     minUserIdLength = 3;
    public const int     maxAccountNicknameLength = 8;

    /// <summary>
    /// The per-tier active limits add up to this total: 2 + 2 + 1 + 1 = 6.
    /// </summary>
    public const int     maxActiveSkillCount = 6;
    public const int     maxBaseActiveSkillCount = 2;
    public const int     maxFirstActiveSkillCount = 2;
    public const int     maxSecondActiveSkillCount = 1;
    public const int     maxThirdActiveSkillCount = 1;

    /// <summary>
    /// The per-tier passive limits add up to this total: 6 + 6 + 3 + 1 = 16.
    /// </summary>
    public const int     maxPassiveSkillCount = 16;
    public const int     maxBasePassiveSkillCount = 6;
    public const int     maxFirstPassiveSkillCount = 6;
    public const int     maxSecondPassiveSkillCount = 3;
    public const int     maxThirdPassiveSkillCount = 1;

    public const int     maxTransformActiveSkillCount = 6;

    public const int     maxSkillNumber = 6;
    public const int     grabSkillNumber = 10;
    public const int     transformSkillNumber = 20;

    public const int     maxComboStep = 5;
    public const float   comboInterval = 0.2f;

    public const int     supporterIdleCooldownTime = 3;

    /// <summary>
    /// This is a squared distance; because 1 squared is 1, the threshold distance is also 1, while
    /// a threshold distance of 2 would need the value 4 here.
    /// </summary>
    public const float   moveByTouchMinDistanceSq = 1.0f;

    public const float   dashDuration = 1.0f;

    public const int maxPlayers = 9;
    public const int maxTeamMembers = 4;

    public const float keepDistanceToTarget = 2.0f;

    public const float parryThreshold = 0.3f;
    public const float damageAbsorbRateByBlock = 0.7f;
    public const int blowDamageMultiplier = 2;
    public const float counterDamageRate = 0.1f;

    public const float invincibleDurationAfterRevive = 5.0f;

    public const float trapDotInterval = 1.0f;

    public const float shoveDotInterval = 0.15f;
    public const float damageInterval = 0.15f;

    public const int exitSeconds = 5;
    public const float grabAnglePerSecond = -720f;
    public const float grabAcceleration = 0.7f;
    public const float grabMaxTime = 2f;
    public const float grabBaseThrowSpeed = 6.0f;

    public const float supporterKeepDistanceToLeader = 2.5f;
    public const float partySupporterKeepDistanceToLeader = 3f;
    public const float summoneeKeepDistanceToSummoner = 3.5f;
    public const float supporterTeleportTimeout = 2.5f;
    public const float boSensingDistance = 15.0f;

    /// <summary>
    /// These limits are declared as bytes, so each must stay within 0 to 255.
    /// </summary>
    public const byte MAX_REGION_COUNT = 5;
    public const byte MAX_STAGE_COUNT = 7;
    public const byte MAX_HIDDEN_STAGE_COUNT = 2;
    public const byte MAX_TOWER_MONSTER_COUNT = 3;
    public const byte MAX_TOWER_TICKET_COUNT = 5;
    public const int TOWER_TICKET_UPDATE_TERM = 30;
    /// <summary>
    /// MAX_SKILL_LEVEL and maxActiveSkillLevel share the value 20 but are separate constants, so
    /// changing one leaves the other as it is.
    /// </summary>
    public const int MAX_SKILL_LEVEL = 20;

    public const int maxActiveSkillLevel = 20;
    public const int maxPassiveSkillLevel = 10;
    public const int maxTransActiveSkillLevel = 20;

    /// <summary>
    /// Active and transform skills each cost 2, and passive skills cost 1.
    /// </summary>
    public const int activeSkillSp = 2;
    public const int passiveSkillSp = 1;
    public const int transActiveSkillSp = 2;

    public const int supporterGradeMax = 25;
    public const int supporterStarCount = 5;

    public const int jobChangeLevelFirst = 20;
    public const int jobChangeLevelSecond = 50;
    public const int jobChangeLevelThird = 200;

    public const int FATIGUE_UPDATE_TERM = 10; // 분 단위
    public const int SEND_FATIGUE_COUNT_PER_FRIEND = 1;

    public const int maxUsableTransformStockCount = 5;

    /// <summary>
    /// These scene codes are ints cast to DataCode.Value, so they can be compared directly with
    /// other data codes without a conversion.
    /// </summary>
    public const DataCode.Value firstScenarioSceneCode  = (DataCode.Value)838926609;
    public const DataCode.Value secondScenarioSceneCode = (DataCode.Value)838926610;
    public const DataCode.Value fifthScenarioSceneCode  = (DataCode.Value)838926613;
    public const DataCode.Value seventhScenarioSceneCode = (DataCode.Value)838926615;

    public const DataCode.Value totalWarSceneCode       = (DataCode.Value)852623633;

    public const int prefixMaxLevel = 10;
    public const int maxAttendanceDay = 28;
    public const int normalMileageMax   = 100;
    public const int premiumMileageMax  = 100;

    /// <summary>
    /// 1280 by 720 gives a 16:9 reference size.
    /// </summary>
    public const int uiWidth = 1280;
    public const int uiHeight = 720;

    /// <summary>
    /// Declared as sbyte, so the value must stay within -128 to 127.
    /// </summary>
    public const sbyte maxRouletteDayCount = 5;
    public const int rouletteCoolTime = 600;

    public const int rouletteEndAnimationOffsetX = 3000;
    public const float rouletteWaitingTime = 7f;

    public const int MAX_CONTINUOUS_BATTLE_COUNT = 200;

    public const int maxChatMessageWidth = 400;

    //대륙 채팅 
    public const float lobbyOneLineMessageLifetime = 10.0f;

    /// <summary>
    /// The two ratios sit the same distance, 0.3, above and below 1.
    /// </summary>
    public const float elementalAdvantageRatio = 1.3f;
    public const float elementalDisadvantageRatio = 0.7f;

    public const int MAX_CASH_POINT_USE_COUNT = 5; // 하루에 캐쉬포인트를 사용 할 수 있는 횟수

    public const float waitTimeToSitInLobby = 10.0f;

    public const float waitTimeToSitInBonfire = 0.5f;
    public const float chargeTimeInBonfire = 10f;

    public const int pvpEnteranceMinLevel = 15;

    public const float multiPlayRaidIdleTimeout = 10f;

    public const int MAX_PVP_WIN_REWARD_COUNT = 5;
    public const int MAX_PVP_TICKET_COUNT = 5;
    public const int PVP_TICKET_UPDATE_TERM = 30;  // 분당 1개 채워짐
    public const int maxPotionCount = 5;
    public const int couponCodeLetterLength = 16;

    public const float pvpMatchingTimeout = 20f;

    // 채팅 공지
    public const int chatNoticeCount = 3;
    public const int minimumWaitableChatNoticeEndTime = 300; // 5분
    public const int maximumWaitableChatNoticeEndTime = 3600; // 1시간
    public const int maxWhisperTargetCount = 7;
    public const float checkWhisperTargetTimeout = 2.0f;

    // 임시 CBT 설문조사 인덱스
    public const int TEMP_CBT_SURVEY_INDEX = 1;

    public const int MAX_EXPEDITION_REGIST_COUNT = 10; // 탐색대 최대 등록 개수
                      
    public const float inventoryAvatarCardScale = 0.62f;
    public const float partyManagementAvatarCardScale = 1.0f;
    public const float partyManagementSupporterListPressedScale = 1.4f;
    public const float partyManagemnetNormalPartyCardScale = 1.0f;
    public const float partyManagementRaidPartyCardScale = 1.0f;
    public const float partyManagementTotarWarPartyCardScale = 1.0f;

    // 스테이지에서의 아이템의 크기
    public const Int32 itemSize = 92;

    //코스튬 에셋의 기본 가로세로 사이즈
    public const Int32 costumeWidth = 90;
    public const Int32 costumeHeight = 110;

    /// <summary>
    /// Cast to DataCode.Value in the same way as the scene codes above.
    /// </summary>
    public const DataCode.Value basicStallCode = (DataCode.Value)436207617;

    // 연마레벨 업
    public const UInt32 maxItemLevelUpCount = 10u;

    // 연속 출석 보상 bootProb
    public const int useRessurectionRate        = 35;
    public const int supporterDiedRate          = 25;
    public const int clearLowRankRate           = 20;
    public const int clearHighRankRate          = 15;
    public const int useNoSkillRate             = 10;
    public const int transformedRate            = 10;
    public const int didNotTransformRate        = 10;

    // 포인트 조각, 성 조각
    public const UInt32 mainAttendanceGroup = 4000u;
    public const UInt32 continuousAttendanceGroup = 5000u;

    // 당근 씨앗
    public const int carrotSeeds = 771751947;
    public const float victoryMaxWaitTime = 5f;
    public const int fishMaxCount = 99999;
    public const float   raidInviationTimeout = 60f;
    public const float   friendlyDualInviationTimeout = 60f;
    public const float   friendlyDualMatchTimeout = 20f;

    // 길드 최대 이름 길이
    public const int max_guild_name = 8;
    // 길드 최대 소개 길이
    public const int max_guild_introduction = 24;
    // 길드 최대 공지 길이
    public const int max_guild_notice = 48;
    //공용 낚시 리스폰 엔티티 command
    public const string respawnOtherPlayerEntity = @"/trespawn/t";
    public const string fishingIdle = @"/tfishingIdle/t";
    public const string fishingup = @"/tfishingUp/t";
    public const string fishingBroadcast = "/tfishingBroadcast/t";
    // damage meter open command
    public const string openDamageMeter = @"/dmeter";
    public const int totalWarChargeMaxCount = 10;
    /// <summary>
    /// Declared as uint, unlike the int charge count on the line above, so comparing it with int
    /// counts needs a cast.
    /// </summary>
    public const uint totalWarTicketMaxCount = 999999;
    public const int relationshipMaxNpcCount = 5;
    // 초상화 버프 FX GUI이름
    public const string PortraitBuffFxGUI = "PortraitEffect";

    #region Pet
    public const int maxPetPassiveSkillCount = 5;
    public const int maxPetSkillMixingLockCount = 2;
    public const int maxMasterpiecePetSkillMixingLockCount = 1;
    public const int maxPetSlotCount = 2;
    public const int petCautionAP = 3;
    public const int petActivePointCheckTime = 30;
    #endregion
}
}
