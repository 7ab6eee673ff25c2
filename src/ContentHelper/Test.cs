using System.Collections.Generic;
using UnityEngine;
using Rs2;
using Protocol = Rs2.Protocol;

namespace ContentHelper
{
	/// <summary>
	/// Turns the account's PvP league number and league change into display strings and popup
	/// decisions; league numbers are used directly as lookup keys and sprite suffixes.
	/// </summary>
	public static class PvP
	{
		/// <summary>
		/// The sprite suffix is the league minus one, padded to two digits: league 1 gives
		/// "PVPGrade_00" and league 12 gives "PVPGrade_11".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string getGradeSpriteName(int league)
		{
			return string.Format("PVPGrade_{0:00}", league - 1);
		}

		// 티어 이름 
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string getGradeName(int league)
		{
			// The league number is the grade key of the PvP reward table. The display name is the
			// localized name of that row's reward code, not text stored on the row.
			PvPRewardTemplate template = BaseDataTable<PvPRewardTable, PvPRewardTemplate, DataCode.Value>.instance.getTemplateByGrade(league);
			return L10n.getDataCodeName(template.pvpRewardCode);
		}

		// 구간 바뀌었는지 
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool shouldShowChangedLeaguePopup()
		{
			// The popup decision reads only the rank info cached on the Account singleton, so it
			// reflects whatever that info was last set to; with no info yet, no popup is shown.
			Protocol.PvPMyInfo pvpMyInfo = Singleton<Account>.instance.pvpRankInfo;
			if (pvpMyInfo == null)
				return false;

			// No popup when the league did not change, when it rose by exactly one while the
			// league is 1 or lower, or when it fell by exactly one while the league is 6 or
			// higher. Any other change shows it: leagueChange 1 at league 3 gives true, and
			// leagueChange 2 at league 1 also gives true.
			if (pvpMyInfo.leagueChange == 0 ||
				(pvpMyInfo.leagueChange == 1 && 1 >= pvpMyInfo.league) || 
				(pvpMyInfo.leagueChange == -1 && 6 <= pvpMyInfo.league))
			{
				return false;
			}

			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static uint getPreviousLeague(uint currLeague, short leagueChange)
		{
			// Only the sign of leagueChange is used, so the result is always at most one step from
			// currLeague. For currLeague 4, a change of +1 or +3 gives 3, 0 gives 4, and -2 gives
			// 5.
			uint prevLeague = currLeague;
			if (leagueChange > 0)
				prevLeague--;
			else if (leagueChange == 0)
				prevLeague = currLeague;
			else
				prevLeague++;

			return prevLeague;
		}
	}

	/// <summary>
	/// Fish codes and payment methods map one to one: a fish code is the first Fish code plus the
	/// payment method's number. Grade and grade text are then read through that code.
	/// </summary>
	public static class Fish
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DataCode.Value getFishCode(PaymentMethod payMethod)
		{
			// Fish is code type 27, so the base is 0x1B000000; a payment method numbered 2 gives
			// fish code 0x1B000002.
			return (DataCode.Value)(DataCode.getMinDataCode(Rs2.CodeType.Value.Fish) + (int)payMethod);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static PaymentMethod getPaymentMethod(DataCode.Value fishCode)
		{
			// This is the inverse of getFishCode: 0x1B000002 minus 0x1B000000 gives payment method
			// 2. A code of another type gives an unrelated number.
			return (PaymentMethod)(fishCode - DataCode.getMinDataCode(Rs2.CodeType.Value.Fish));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static ItemGrade.Value getGrade(PaymentMethod paymentMethod)
		{
			// The fish table is keyed by the fish code built from the payment method. A method
			// with no row gives ItemGrade Invalid rather than failing.
			FishTemplate template = BaseDataTable<FishTable, FishTemplate, DataCode.Value>.instance.getTemplate(getFishCode(paymentMethod));
			if(template == null)
				return ItemGrade.Value.Invalid;

			return (ItemGrade.Value)template.grade;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string getFishGradeName(PaymentMethod paymentMethod)
		{
			ItemGrade.Value gradeValue = getGrade(paymentMethod);
			// For the five listed grades, the localized grade word fills the fishing grade-name
			// format, and the whole text is wrapped in that grade's NGUI color.
			switch (gradeValue)
			{
				case ItemGrade.Value.Normal:
					return Rs2.Colors.makeColorNGUIText(string.Format(L10n.getText("txt_ui_fishing_grade_name"), L10n.getText("txt_itemgrade_normal")), Rs2.Colors.getGradeColor(gradeValue));
				case ItemGrade.Value.Masterpiece:
					return Rs2.Colors.makeColorNGUIText(string.Format(L10n.getText("txt_ui_fishing_grade_name"), L10n.getText("txt_itemgrade_masterpiece")), Rs2.Colors.getGradeColor(gradeValue));
				case ItemGrade.Value.Artifact:
					return Rs2.Colors.makeColorNGUIText(string.Format(L10n.getText("txt_ui_fishing_grade_name"), L10n.getText("txt_itemgrade_artifact")), Rs2.Colors.getGradeColor(gradeValue));
				case ItemGrade.Value.Legend:
					return Rs2.Colors.makeColorNGUIText(string.Format(L10n.getText("txt_ui_fishing_grade_name"), L10n.getText("txt_itemgrade_legend")), Rs2.Colors.getGradeColor(gradeValue));
				case ItemGrade.Value.Mythic:
					return Rs2.Colors.makeColorNGUIText(string.Format(L10n.getText("txt_ui_fishing_grade_name"), L10n.getText("txt_itemgrade_mythic")), Rs2.Colors.getGradeColor(gradeValue));
			}
			// Invalid and any grade not listed above give an empty string, so callers show no
			// label.
			return string.Empty;
		}
	}

	public static class Essence
	{
		/// <summary>
		/// Indexed directly by the numeric value of ElementType, so position k must hold the icon
		/// for the element numbered k. A value outside 0 to 6 throws IndexOutOfRangeException.
		/// </summary>
		static string[] essenceIconNames = { "Essence_Physics",
											 "Essence_Fire",
											 "Essence_Water",
											 "Essence_Wind",
											 "Essence_Earth",
											 "Essence_Light",
											 "Essence_Dark" };

		/// <summary>
		/// Indexed by the numeric grade value. Slot 0 holds a placeholder key, so the five property
		/// keys line up only if grades count upward from 1 in this order.
		/// </summary>
		static string[] essenceExchangeNames = { "Invalid",
												 "count.supporter.card.essence.amount.normal",
												 "count.supporter.card.essence.amount.masterpiece",
												 "count.supporter.card.essence.amount.artifact",
												 "count.supporter.card.essence.amount.legend",
												 "count.supporter.card.essence.amount.mythic", };

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string getEssenceIconName(ElementType type)
		{
			return essenceIconNames[(int)type];
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int getEssenceExchangeAmount(ItemGrade.Value grade)
		{
			// The exchange amount is a uint property read by key from PropertyTable and cast to
			// int. A grade past the array's end throws before any lookup.
			return (int)PropertyTable.getUint32(essenceExchangeNames[(int)grade]);
		}
	}

	/// <summary>
	/// Maps each single special-recruitment shop code to its consecutive-summon code. All of these
	/// are ShopItem codes (type 0x46) in category 0x0B.
	/// </summary>
	public static class ConsecutionSummon
	{
		const DataCode.Value SpecialRecruitmentNormalLayer3 = (DataCode.Value)0x460B0002;
		const DataCode.Value SpecialRecruitmentMasterpieceLayer3 = (DataCode.Value)0x460B0003;
		const DataCode.Value SpecialRecruitmentArtifactLayer3 = (DataCode.Value)0x460B0004;
		const DataCode.Value SpecialRecruitmentLegendLayer3 = (DataCode.Value)0x460B0005;
		const DataCode.Value SpecialRecruitmentMythicLayer3 = (DataCode.Value)0x460B0006;
		/// <summary>
		/// The consecution codes are not in grade order: Normal maps to 0x08, Masterpiece to 0x07,
		/// Mythic to 0x09, Artifact to 0x0A and Legend to 0x0B. Each pair must be matched by name,
		/// not by arithmetic.
		/// </summary>
		const DataCode.Value SpecialRecruitmentNormalLayer3Consecution = (DataCode.Value)0x460B0008;
		const DataCode.Value SpecialRecruitmentMasterpieceLayer3Consecution = (DataCode.Value)0x460B0007;
		const DataCode.Value SpecialRecruitmentArtifactLayer3Consecution = (DataCode.Value)0x460B000A;
		const DataCode.Value SpecialRecruitmentLegendLayer3Consecution = (DataCode.Value)0x460B000B;
		const DataCode.Value SpecialRecruitmentMythicLayer3Consecution = (DataCode.Value)0x460B0009;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DataCode.Value getConsecutionSummonCode(DataCode.Value shopcode)
		{
			switch (shopcode)
			{
				case SpecialRecruitmentNormalLayer3:
					return SpecialRecruitmentNormalLayer3Consecution;
				case SpecialRecruitmentMasterpieceLayer3:
					return SpecialRecruitmentMasterpieceLayer3Consecution;
				case SpecialRecruitmentArtifactLayer3:
					return SpecialRecruitmentArtifactLayer3Consecution;
				case SpecialRecruitmentLegendLayer3:
					return SpecialRecruitmentLegendLayer3Consecution;
				case SpecialRecruitmentMythicLayer3:
					return SpecialRecruitmentMythicLayer3Consecution;
				default:
					break;
			}
			// Any shop code other than the five listed comes back unchanged, so callers can pass
			// any shop code through.
			return shopcode;
		}
	}

	public static class Pet
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string getPetName(PetData petData)
		{
			// The pet's name is the localized name of its NPC code, colored by the pet's grade
			// number read as an item grade.
			Rs2.ItemGrade.Value grade = (Rs2.ItemGrade.Value)petData.grade;
			return Rs2.Colors.makeColorNGUIText(L10n.getDataCodeName(petData.getNpcCode()), Rs2.Colors.getGradeColor(grade));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string getPetGradeName(int grade)
		{
			Rs2.ItemGrade.Value itemGrade = (Rs2.ItemGrade.Value)grade;
			// Builds "<grade text> <pet word>" with a space between, then colors the whole string
			// with the grade color.
			return Rs2.Colors.makeColorNGUIText(string.Format("{0} {1}", Rs2.ItemGrade.getText(itemGrade), L10n.getText("txt_ui_pet")), Rs2.Colors.getGradeColor(itemGrade));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string petDefaltOption(Rs2.ItemGrade.Value grade)
		{
			// The color is looked up before the switch. For an unlisted grade it is computed but
			// unused, because that case wraps nothing.
			UnityEngine.Color color = Rs2.Colors.getGradeColor(grade);

			string petGradeOption;

			switch (grade)
			{
				case ItemGrade.Value.Normal:
					petGradeOption = Rs2.Colors.makeColorNGUIText(L10n.getText("txt_itemgrade_normal"), color);
					break;
				case ItemGrade.Value.Masterpiece:
					petGradeOption = Rs2.Colors.makeColorNGUIText(L10n.getText("txt_itemgrade_masterpiece"), color);
					break;
				case ItemGrade.Value.Artifact:
					petGradeOption = Rs2.Colors.makeColorNGUIText(L10n.getText("txt_itemgrade_artifact"), color);
					break;
				case ItemGrade.Value.Legend:
					petGradeOption = Rs2.Colors.makeColorNGUIText(L10n.getText("txt_itemgrade_legend"), color);
					break;
				case ItemGrade.Value.Mythic:
					petGradeOption = Rs2.Colors.makeColorNGUIText(L10n.getText("txt_itemgrade_mythic"), color);
					break;
				default:
					petGradeOption = string.Empty;
					break;
			}

			// The colored grade word fills the pet open-grade format. For an unlisted grade the
			// slot gets an empty string, so the format's other text still shows.
			return string.Format(L10n.getText("txt_ui_pet_opengrade"), petGradeOption);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string getPetGradeSpriteName(PetData petData)
		{
			if (petData == null)
				return string.Empty;

			// The "0" is literal text, not padding: grade 3 gives "C_ItemGrade03", while grade 10
			// would give "C_ItemGrade010".
			return "C_ItemGrade0" + petData.grade;
		}
	}

	public static class Compose
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int getGradeMaxStack(Rs2.ItemGrade.Value grade)
		{
			// The compose table is keyed by grade, and the row's needCard count is the grade's
			// maximum stack. A grade with no row gives 0.
			SupporterComposeTemplate template = BaseDataTable<SupporterComposeTable, SupporterComposeTemplate, Rs2.ItemGrade.Value>.instance.getTemplate(grade);
			if (template != null)
				return template.needCard;

			return 0;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string getCardIconName(Rs2.ItemGrade.Value grade)
		{
			// Card icon names are looked up one grade value higher than the grade passed in; enum
			// arithmetic turns grade value n into n + 1.
			return Rs2.NpcCode.getCardNameGrade(grade + 1);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string getPaymentIcon(bool overStack)
		{
			// Chooses the cost sprite name: "Summonstone" when over the stack limit, otherwise
			// "Gold".
			return overStack ? "Summonstone" : "Gold";
		}
	}
}

namespace Rs2
{
	/// <summary>
	/// Daily dungeon codes pack the DailyDungeon type (54, 0x36) in the top byte, the element in
	/// bits 8 to 23 and the stage index in the low byte.
	/// </summary>
	public static class DailyDungeonCode
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isValid(DataCode.Value value)
		{
			// Only the type byte is checked. Code 0 maps to type Invalid and so is rejected.
			if (DataCode.getCodeType(value) != CodeType.Value.DailyDungeon)
				return false;

			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static ElementType getType(DataCode.Value value)
		{
			if (!isValid(value))
				return ElementType.none;

			// Bits 8 to 23 give the element: 0x36000205 gives element 2. A code of another type
			// gives ElementType none.
			return (ElementType)(((uint)value & 0xFFFF00) >> 8);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static byte getIndex(DataCode.Value value)
		{
			if (!isValid(value))
				return 0;

			// The low byte gives the stage: 0x36000205 gives index 5. Other code types give 0,
			// which the caller cannot tell apart from a real index 0.
			return (byte)((uint)value & 0xFF);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DataCode.Value make(int elementType, int stageIndex)
		{
			// The parts are added, not masked, so stageIndex must stay within 0 to 255 or it
			// carries into the element bits. make(2, 5) gives 0x36000205, which getType and
			// getIndex split back into 2 and 5.
			return (DataCode.Value)((uint)DataCode.getMinDataCode(CodeType.Value.DailyDungeon) + (elementType << 8) + stageIndex);
		}
	}

	public static class CodeType
	{
		/// <summary>
		/// A code type is the top byte of a DataCode, read as a signed byte. Members without an
		/// explicit number follow the previous one, and numbers without a member, such as 14 or 24,
		/// are left unused.
		/// </summary>
		public enum Value : sbyte
		{
			Invalid							= -1,
			SkillGroup,
			Player,
			Equipment,
			Skill,
			Npc,
			DropItem,
			Breakable,
			PickupItem,
			Trap,
			ConsumableItem,
			PrefixItem,
			PrefixIGroup,
			StageEvent,
			Expedition,
			SkillStep						= 15,
			Buff,
			ReelationShip,
			Mission,
			Achievement,
			Error,
			Drone,
			Pet,
			Costume							= 25,
			Stall,
			Fish,
			EquipOption,
			EquipOptionGroup,
			RewardItem,
			RewardSubGroup,
			RewardClassGroup,
			AttendanceReward,
			PvPreward,
			Quest,
			SubCashReward,
			QuestDialog,
			Selection,
			EquipSelection,
			PlatformAchievement             = 41,
			PlatformLeaderboard,
			PostMessage                     = 46,
			HiddenStage                     = 49,
			Scene,
			Raid,
			Tower,
			Tutorial,
			DailyDungeon,
			RaidRankReward					= 58,
			WorldMapReward,
			StageEventWords,
			ShopItem                        = 70,
			Package,
			PackageGroup,
			SeasonBundle                    = 74,
			TotalWarTarget                  = 76,
			TotalwarShop,
			TotalwarBotGroup,
			TotalwarBotSupporter,
			LoadingTip                      = 81,
			GuildTotalWar,
			GuildTotalWarCoopReward,
			GuildTotalWarCompeteReward,
			GuildShop,
			GuildHall,
			EventDungeon                    = 89,
			EventGroup,
			EventShop,
			AttainmentPackage,
			EffectScript                    = 100,
            EffectGroup                     = 111,
			Word							= 126,
			/// <summary>
			/// Boundary marks the end of the range: isValid excludes 127 as well as Invalid.
			/// </summary>
			Boundary                        = 127,

			/// <summary>
			/// Keys of the avatar battle power table: the code type each row scores. Myth options
			/// are equip option codes too, so Mythoption takes a number of its own (23) that no
			/// code type uses.
			/// </summary>
			Prefix							= PrefixItem,
			Option							= EquipOption,
			Mythoption						= 23,

			/// <summary>
			/// Each l10n table is registered under the code type of the codes it names, because
			/// L10n looks a code's text up by DataCode.getCodeType(code).
			/// </summary>
			LangSkillGroupTable				= SkillGroup,
			LangPlayerTable					= Player,
			LangEquipmentItemTable			= Equipment,
			LangNpcTable					= Npc,
			LangConsumableItemTable			= ConsumableItem,
			LangPrefixTable					= PrefixItem,
			LangExpeditionTable				= Expedition,
			LangBuffTable					= Buff,
			LangRelationshipTable			= ReelationShip,
			LangAchievementTable			= Achievement,
			LangErrorTable					= Error,
			LangCostumeTable				= Costume,
			LangStallTable					= Stall,
			LangFishTable					= Fish,
			LangAttendanceRewardGroupTable	= AttendanceReward,
			LangPvPTable					= PvPreward,
			LangQuestTable					= Quest,
			LangQuestDialogTable			= QuestDialog,
			LangEquipSelectionTable			= EquipSelection,
			LangPostMessageTable			= PostMessage,
			LangHiddenStageTable			= HiddenStage,
			LangSceneTable					= Scene,
			LangRaidTable					= Raid,
			LangTowerTable					= Tower,
			LangTutorialTable				= Tutorial,
			LangDailyDungeonTable			= DailyDungeon,
			LangRaidRankRewardTable			= RaidRankReward,
			LangMessageTable				= StageEventWords,
			LangShopItemTable				= ShopItem,
			LangSeasonbundleTable			= SeasonBundle,
			LangTotalWarBotGroupTable		= TotalwarBotGroup,
			LangLoadingTipTable				= LoadingTip,
			LangGuildTotalwarCoopRewardTable	= GuildTotalWarCoopReward,
			LangGuildhallTable				= GuildHall,
			LangEventDungeonTable			= EventDungeon,
			LangEventGroupTable				= EventGroup,
			LangAttainmentTable				= AttainmentPackage,
			LangWordTable					= Word,
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isValid(CodeType.Value value)
		{
			// Accepts 0 to 126 without checking that a member exists, so an unused number such as
			// 14 also counts as valid.
			return -1 < (sbyte)value && (sbyte)value < 127;
		}
	}


	/// <summary>
	/// A DataCode is a 32-bit int: the code type in the top byte and the type's own index in the
	/// low 24 bits. Code 0 means no code.
	/// </summary>
	public static class DataCode
	{
		public enum Value : int
		{
			Invalid							= 0,
			/// <summary>
			/// Any has the same value 0 as Invalid, so masking with Any adds no bits.
			/// </summary>
			Any								= 0,
			/// <summary>
			/// None, NONE, none, Null, null_ and invaid are further names of Invalid: no code.
			/// </summary>
			None							= Invalid,
			NONE							= Invalid,
			none							= Invalid,
			Null							= Invalid,
			null_							= Invalid,
			invaid							= Invalid,

			// Fixed codes the game names, each type << 24 | index.
			/// <summary>
			/// The player type's first code (CodeType Player = 1): the player himself, no
			/// supporter.
			/// </summary>
			Player							= 0x01000000,
			/// <summary>
			/// Buff (16) group 1 index 1: the buff of the mercenary's fury transform skill.
			/// </summary>
			MERCENARY_FURY_TRANSFORM		= 0x10000101,
			/// <summary>
			/// PvPreward (34) index 1: the normal PvP mode.
			/// </summary>
			PvP_Normal						= 0x22000001,
			/// <summary>
			/// Scene (50) nation 1 region 1 stage 2, normal difficulty: stage 1-2, as
			/// SceneCode.makeSceneCode(StageNation.First, 1, 2) makes it.
			/// </summary>
			SceneCode_1_2					= 0x32010112,
			/// <summary>
			/// ShopItem (70) in the Supporter category (11), index 1: ten supporter summons in a
			/// row for cash.
			/// </summary>
			SHOP_SUPPORTER_GACHACONSECUTIONION_SUMMONx10	= 0x460B0001,
		}

		/// <summary>
		/// No code; the same value as Value.Invalid.
		/// </summary>
		public const DataCode.Value NONE = DataCode.Value.Invalid;
		/// <summary>
		/// Another name for the zero code.
		/// </summary>
		public const DataCode.Value InvalidValue = DataCode.Value.Invalid;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isValid(DataCode.Value value)
		{
			// Only 0 is invalid. A code whose top bit is set is still valid here, even though its
			// type byte reads as negative.
			return value != DataCode.Value.Invalid;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool compareType(DataCode.Value value, CodeType.Value type)
		{
			if (!isValid(value) || type == CodeType.Value.Invalid)
				return false;

			return getCodeType(value) == type;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DataCode.Value getMinDataCode(CodeType.Value codeType)
		{
			// Shifting the type into the top byte gives the first code of that type: ShopItem 70
			// gives 0x46000000. Invalid, which is -1, gives 0xFF000000.
			return (DataCode.Value)(((sbyte)codeType) << 24);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DataCode.Value getMaxDataCode(CodeType.Value codeType)
		{
			// The last code of a type fills all 24 index bits: Fish gives 0x1BFFFFFF.
			return (DataCode.Value)((uint)getMinDataCode(codeType) + 0xFFFFFF);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static CodeType.Value getCodeType(DataCode.Value dc)
		{
			if (!isValid(dc))
				return CodeType.Value.Invalid;
			// The zero check must come first. Otherwise code 0 would shift to type 0, SkillGroup,
			// and read as a real code.
			return (CodeType.Value)((sbyte)((uint)dc >> 24));
		}

		/// <summary>
		/// The code that Value names with this key; a key that no Value names gives Invalid.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DataCode.Value get(string name)
		{
			DataCode.Value value;
			// Matching is case-sensitive. TryParse also accepts numeric strings and comma-joined
			// names, and IsDefined then rejects any result that no member has, so "5" gives
			// Invalid.
			if (System.Enum.TryParse(name, false, out value) && System.Enum.IsDefined(typeof(DataCode.Value), value))
				return value;

			return DataCode.Value.Invalid;
		}
	}

	/// <summary>
	/// An equality comparer for collections keyed by DataCode: equality and hashing follow the
	/// underlying int.
	/// </summary>
	public class DataCodeComparer : IEqualityComparer<DataCode.Value>
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public DataCodeComparer()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual bool Equals(DataCode.Value x, DataCode.Value y)
		{
			return x == y;
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual int GetHashCode(DataCode.Value obj)
		{
			return obj.GetHashCode();
		}
	}

	/// <summary>
	/// The same kind of comparer for CodeType keys: equality and hashing follow the enum value.
	/// </summary>
	public class CodeTypeComparer : IEqualityComparer<CodeType.Value>
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CodeTypeComparer()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual bool Equals(CodeType.Value x, CodeType.Value y)
		{
			return x == y;
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual int GetHashCode(CodeType.Value obj)
		{
			return obj.GetHashCode();
		}
	}

	/// <summary>
	/// Splits and builds StageEvent (12) dialog codes, with the group id in bits 8 to 23 and the
	/// order in the low byte.
	/// </summary>
	public class DialogEventCode
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public DialogEventCode()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DataCode.Value getGroupId(DataCode.Value value)
		{
			// The group id comes back as a bare number inside a DataCode.Value with no type byte:
			// 0x0C001203 gives 0x12.
			return (DataCode.Value)(((int)value & 0xFFFF00) >> 8);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int getOrder(DataCode.Value value)
		{
			// Since Any is 0, the mask is just 0xFF: 0x0C001203 gives order 3.
			return (int)(value & (DataCode.Value.Any | (DataCode.Value)0xFF));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DataCode.Value makeDialogGroupCode(ushort groupId, byte order)
		{
			DataCode.Value dialogCode = DataCode.getMinDataCode(CodeType.Value.StageEvent);
			// groupId is shifted into bits 8–23 below the StageEvent type byte (12).
			// makeDialogGroupCode(0x12, 3) = 0x0C001203. Any ushort groupId fits without
			// reaching the type byte.
			return (DataCode.Value)((uint)dialogCode + (groupId << 8) + order);
		}
	}

	/// <summary>
	/// Drone codes have type 21 (0x15); the index is the whole low 24 bits.
	/// </summary>
	public static class DroneCode
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isValid(DataCode.Value value)
		{
			if (DataCode.getCodeType(value) != CodeType.Value.Drone)
				return false;

			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int getIndex(DataCode.Value value)
		{
			if (DataCode.getCodeType(value) != CodeType.Value.Drone)
				return -1;

			// 0x15000007 gives 7. Any other type, including code 0, gives -1, so callers can tell
			// a missing drone from index 0.
			return 0xFFFFFF & ((int)value);
		}
	}

	public static class DropItemType
	{
		/// <summary>
		/// Boundary is one past the last real drop type, so adding a new type before it widens
		/// isValid's range automatically.
		/// </summary>
		public enum Value : byte
		{
			Invalid = 0,
			Coin = 1,
			InstantItem = 2,
			Boundary
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isValid(DropItemType.Value value)
		{
			// Only Coin (1) and InstantItem (2) pass; Invalid and Boundary are excluded.
			return DropItemType.Value.Invalid < value && value < DropItemType.Value.Boundary;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isCoin(DropItemType.Value value)
		{
			return value == DropItemType.Value.Coin;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isInstantItem(DropItemType.Value value)
		{
			return value == DropItemType.Value.InstantItem;
		}
	}

	public static class DropItemCode
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DropItemType.Value getDropItemType(DataCode.Value value)
		{
			if (DataCode.getCodeType(value) != CodeType.Value.DropItem)
				return DropItemType.Value.Invalid;

			// Bits 16 to 23 of a DropItem code (type 5) hold the drop type: 0x05010000 gives Coin.
			// Codes of other types give Invalid.
			return (DropItemType.Value)(byte)((((uint)value & 0xFF0000) >> 16));
		}
	}

	public static class EffectGroupCode
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isValid(DataCode.Value value)
		{
			// Valid means the type byte is EffectGroup (111, 0x6F); the index is not checked.
			return DataCode.getCodeType(value) == CodeType.Value.EffectGroup;
		}
	}

	public static class EffectScriptCode
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool isValid(string value)
		{
			// Effect scripts are named by strings, and only the exact text "0" is rejected.
			return value != "0";
		}
	}
}
