/*
 * Loads game constants from a string-keyed table of property templates and exposes them as static
 * members. The constructor adds one PropertyTemplate per schema entry under its key, then calls
 * initialize, which reads most keys once into static auto-properties with private setters; the
 * remaining members are getters that look their key up again on every access. Every typed read
 * goes through getValue, which resolves the key through the shared instance and returns the raw
 * text; getUint32, getFloat, getDecimal and getDataCode then convert that text. Pet evolution
 * costs come from one slash-separated value, which getRequiredLightStone indexes by item grade.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Rs2
{
	/// <summary>
	/// 상수 데이터를 저장하는 데이터 테이블.
	/// </summary>
	[Beebyte.Obfuscator.Skip]
	public class PropertyTable : DataTableByString<PropertyTable, PropertyTemplate>
	{
		// key properties
		public const string PVP_CASH_COST 					= "cost.pvp.cash";
		/// <summary>
		/// Each constant is the exact text matched against an entry's key. Some are read by
		/// computed getters on every access and the rest once in initialize, so changing a string
		/// here changes which table row feeds the matching property.
		/// </summary>
		public const string PVP_SUBCASH_COST				= "cost.pvp.subcash";
		public const string REVIVE_MAX_COUNT				= "count.max.revival";
		public const string HP_POTION_CODE					= "code.hp_potion";
		public const string JOBCHANGE_CASH_COST				= "cost.jobchange.cash";
		public const string JOBCHANGE_SUBCASH_COST			= "cost.jobchange.subcash";
		public const string SKILLRESET_CASH_COST			= "cost.skillreset.cash";
		public const string SKILLRESET_SUBCASH_COST			= "cost.skillreset.subcash";
		public const string PREFIX_DETACH_COST				= "cost.prefix_detach";
		public const string CP_POTION_CODE					= "code.cp_potion";
		public const string GOLD_CODE						= "code.gold";
		public const string CASH_CODE						= "code.cash";
		public const string SUBCASH_CODE					= "code.subCash";
		/// <summary>
		/// fatigueCode is read from the key text "code.shoes"; the constant's name and its key
		/// differ, so match table rows by the key text, not the constant's name.
		/// </summary>
		public const string FATIGUE_CODE					= "code.shoes";
		public const string CASHPOINT_CODE					= "code.cashPoint";
		public const string MANASHARD_CODE					= "code.mana_shard";
		public const string WEAPONSHARD_CODE				= "code.weapon_shard";
		public const string ARMORSHARD_CODE					= "code.armor_shard";
		public const string ACCESSORYSHARD_CODE				= "code.accessory_shard";
		public const string RAIDTICKET_CODE					= "code.raid_ticket";
		public const string WATERINGPOT_CODE				= "code.wateringPot";
		public const string TOWER_ADMISSION_FEE_CASH		= "cost.tower_admission_fee.cash";
		public const string TOWER_ADMISSION_FEE_SUBCASH		= "cost.tower_admission_fee.subcash";
		public const string SUPPORTER_MAXREWARDSHARD_CODE	= "code.supporterMaxReward";
		public const string AVATAR_CREATE1_GOLD				= "cost.avatar.create1.gold";
		public const string AVATAR_CREATE2_CASH				= "cost.avatar.create2.cash";
		public const string AVATAR_CREATE2_SUBCASH			= "cost.avatar.create2.subcash";
		public const string AVATAR_CREATE3_CASH				= "cost.avatar.create3.cash";
		public const string AVATAR_CREATE3_SUBCASH			= "cost.avatar.create3.subcash";
		public const string AVATAR_CREATE4_CASH				= "cost.avatar.create4.cash";
		public const string AVATAR_CREATE4_SUBCASH			= "cost.avatar.create4.subcash";
		public const string AVATAR_CREATE5_CASH				= "cost.avatar.create5.cash";
		public const string AVATAR_CREATE5_SUBCASH			= "cost.avatar.create5.subcash";
		public const string AVATAR_CREATE6_CASH				= "cost.avatar.create6.cash";
		public const string AVATAR_CREATE6_SUBCASH			= "cost.avatar.create6.subcash";
		public const string AVATAR_CREATE7_CASH				= "cost.avatar.create7.cash";
		public const string AVATAR_CREATE7_SUBCASH			= "cost.avatar.create7.subcash";
		/// <summary>
		/// The mileage, summon, package and other "code." keys below are converted by getDataCode,
		/// so each row must hold a plain unsigned integer that is then cast to DataCode.Value.
		/// </summary>
		public const string NORMAL_MILEAGE_REWARD			= "code.normalMileageReward";
		public const string PREMIUM_MILEAGE_REWARD			= "code.premiumMileageReward";
		public const string OPEN_NORMAL_SUMMON_COUPON		= "code.freeNormalSupporterSummon";
		public const string OPEN_PREMIUM_SUMMON_COUPON		= "code.freePremiumSupporterSummon";
		public const string SUMMON_CARD_TANKER				= "code.summonCard.tanker";
		public const string SUMMON_CARD_DEALER				= "code.summonCard.dealer";
		public const string SUMMON_CARD_SUPPORTER			= "code.summonCard.supporter";
		public const string RECHARGEFATIGUE_CODE			= "code.rechargeFatigue";
		public const string LIGHTSTONE_CODE					= "code.lightstone";
		public const string CASHFIELDSSHOPITEM_CODE			= "code.cashFieldsShopItem";
		public const string CAMPFIRE_SMALLBUFF_CODE			= "code.campfire.smallbuff";
		public const string CAMPFIRE_BIGBUFF_CODE			= "code.campfire.bigbuff";
		public const string GUILD_COIN_CODE					= "code.guildCoin";
		public const string GUILD_POINT						= "code.guildPoint";
		/// <summary>
		/// Both pet coupon bounds are read through computed getters, and nothing here checks that
		/// the minimum is no greater than the maximum.
		/// </summary>
		public const string PET_COUPON_MIN_INDEX			= "code.pet.summon.coupon.min.index";
		public const string PET_COUPON_MAX_INDEX			= "code.pet.summon.coupon.max.index";
		/// <summary>
		/// The error-code keys are read as plain uint values, not as DataCode.Value, and are cached
		/// once in initialize.
		/// </summary>
		public const string ERROR_NOT_ENOUGH_BAGS			= "code.error.not_enough_bags";
		public const string ERROR_ALREADY_RECEIVED_ATTENDANCE_REWARD = "code.error.alreadyReceivedAttendanceReward";
		public const string ERROR_THERE_IS_NO_EVENT_ATTENDANCE	= "code.error.thereisNoEventAttendance";

		/// <summary>
		/// These package keys are converted by getDataCode in initialize, so they become
		/// DataCode.Value members rather than plain numbers.
		/// </summary>
		public const string LEVELUP_PACKAGE					= "code.leveluppackage";
		public const string ADVENTURE_PACKAGE				= "code.adventurepackage";

		/// <summary>
		/// Both exchange costs are read as unsigned integers and cached once by initialize.
		/// </summary>
		public const string EXPCHANGE_COST_EXCHANGE			= "cost.expchange.exchange";
		public const string EXPCHANGE_COST_MOVEMENT			= "cost.expchange.movement";

		// value properties
		public const string AVATAR_MAXCOUNT					= "count.max.Avatar";
		/// <summary>
		/// The keys in this block are converted to uint, int, float, bool or string depending on
		/// the property that reads them; the "count." or "cost." prefix does not decide the type.
		/// </summary>
		public const string INVENTORY_EQUIP_MAXCOUNT		= "count.max.inventory.equip.count";
		public const string EQUIPEXPAND_MAXCOUNT			= "count.max.equip.expand.count";
		public const string PETEXPAND_AMOUNT				= "cost.pet.first.expand";
		public const string PETEXPAND_MAXCOUNT				= "count.pet.inventory.expand.count";
		public const string EQUIPMENT_EXPAND_AMOUNT			= "count.max.equip.expand.amount";
		/// <summary>
		/// The expand ratios are read with getUint32, so the table can only hold whole-number
		/// ratios; a row such as "1.5" makes Convert.ToUInt32 throw a FormatException.
		/// </summary>
		public const string COST_EQUIP_EXPEND_RATIO			= "cost.equip.expand.ratio";
		public const string COST_PREFIX_EXPAND_RATIO		= "cost.prefix.expand.ratio";
		public const string COST_PETEXPAND_RATIO			= "cost.pet.expand.ratio";
		public const string MAX_CONSUMABLE_AMOUNT			= "count.max.consumable.amount";
		public const string DEFAULT_CASHFIELD_HARVEST_AMOUNT = "count.default.cash.field.harvest.amount";
		public const string MAX_DIALOGEVENT_REWARDCOUNT		= "count.max.dialog.event.reward.count";
		/// <summary>
		/// The camera values and the pet spawn rotation are parsed as floats with the invariant
		/// culture.
		/// </summary>
		public const string VALUE_FOLLOWCAMERA_SPEED		= "value.followcameraspeed";
		public const string VALUE_FOLLOWCAMERA_THRESHOLD	= "value.followcamerathreshold";
		public const string VALUE_PET_SPAWN_ROTATION		= "value.petspawnrotation";
		public const string COST_NPC_PROMOTION_MASTERPIECE_GOLD = "cost.npc.promotion.masterpiece.gold";
		public const string COST_NPC_PROMOTION_RELIC_GOLD	= "cost.npc.promotion.relic.gold";
		public const string COST_NPC_PROMOTION_LEGEND_GOLD	= "cost.npc.promotion.legend.gold";
		public const string COST_NPC_PROMOTION_MYTHIC_GOLD	= "cost.npc.promotion.mythic.gold";
		/// <summary>
		/// Each enable flag is stored as an integer: initialize maps "0" to false and any other
		/// number, for example "1" or "2", to true.
		/// </summary>
		public const string ENABLE_THIRDSKILL				= "value.enablethirdskill";
		public const string ENABLE_MYTHCONTENT				= "value.enablemythcontent";
		public const string ENABLE_PETCONTENT				= "value.enablepetcontent";
		public const string ENABLE_RAIDCONTENT				= "value.enableraidcontent";
		public const string ENABLE_GUILDCONTENT				= "value.enableguildcontent";
		public const string ENABLE_TOTALWARCONTENT			= "value.enabletotalwarcontent";
		public const string ENABLE_PVPCONTENT				= "value.enablepvpcontent";
		public const string ENABLE_COMPOSECONTENT			= "value.enablecomposecontent";
		public const string ENABLE_HELP_CONTROL				= "value.enable.help.control";
		/// <summary>
		/// The three guildhall manager asset keys are returned as raw strings by getValue with no
		/// conversion or trimming.
		/// </summary>
		public const string VALUE_ASSET_GUILDHALL_MANAGER_MODEL = "asset.guildhall.manager.model";
		public const string VALUE_ASSET_GUILDHALL_MANAGER_ATLAS = "asset.guildhall.manager.icon.atlas";
		public const string VALUE_ASSET_GUILDHALL_MANAGER_ICON_NAME = "asset.guildhall.manager.icon.name";

		public const string CODE_GROUP_RETURNER				= "code.group.returner";
		/// <summary>
		/// maxNationCount reads this key with getUint32 and then casts it to int.
		/// </summary>
		public const string MAX_NATION_COUNT				= "max.nation.count";
		public const string MAX_EXP_POTION_AMOUNT			= "count.max.useexppotion";
		public const string EXPAND_MAX_FATIGUE_SHOPCODE		= "expand.maxfatigue.shopcode";

		public const string COST_CAMPFIRE					= "cost.campfire";
		public const string COST_GUILD_CAMPFIRE				= "cost.guild.campfire.gold";
		public const string TUTORIAL_SCENE_CODE				= "code.tutorial_scene_code";
		/// <summary>
		/// limitContentPvPNewVersion reads this key on every access rather than caching it.
		/// </summary>
		public const string LIMIT_CONTENT_PVP_NEW_VERSION	= "time.limit.content.pvp.version.new";
		public const string MAX_SALES_POPUP					= "count.max.sales.popup";
		public const string MAX_TOWER_COUNT					= "max.tower.count";
		/// <summary>
		/// towerFloorResetTermSec reads this key on every access as an unsigned number.
		/// </summary>
		public const string TOWER_FLOOR_RESET_TERM_SEC		= "time.floor.reset.term.sec";
		public const string TOTALWAR_MAX_REFRESH_COUNT		= "count.totalwar.challenge.refresh.count";
		public const string TOTALWAR_MATCHING_REFRESH_COST	= "cost.totalwar.matching.refresh";
		public const string MAX_DAILY_DUNGEON_STAGE_COUNT	= "max.daily.dungeon.stage.count";
		public const string ERROR_ROULETTE_TIME				= "code.error.roulettetime";
		/// <summary>
		/// This key text is identical to PVP_EXACT_CALCULATION_END_TIME further down, so both
		/// constants address the same table row; initialize reads it through the later name.
		/// </summary>
		public const string TIME_END_TIME_PVP_EXACT_CALULATION	= "time.end.time.pvp.exact.calculation";
		public const string COST_GUILD_TOTALWAR_RETRY_CASH	= "cost.guild.totalwar.retry.cash";
		public const string COST_GUILD_TOTALWAR_RETRY_SUBCASH = "cost.guild.totalwar.retry.subcash";

		/// <summary>
		/// The reset hours are stored as uint and are read without any range check.
		/// </summary>
		public const string TIME_GUILD_COOP_REWARD_RESET_HOUR = "time.guild.coop.reward.reset.hour";
		public const string TIME_GUILD_COMPETE_REWARD_RESET_HOUR = "time.guild.compete.reward.reset.hour";

		/// <summary>
		/// The count.max values are cached once by initialize as unsigned integers.
		/// </summary>
		public const string COUNT_MAX_FATIGUE		= "count.max.fatigue";
		public const string COUNT_MAX_GOLD			= "count.max.gold";
		public const string COUNT_MAX_SUBCASH		= "count.max.subcash";
		public const string COUNT_MAX_CASH			= "count.max.cash";
		public const string COUNT_MAX_CASHPOINT		= "count.max.cashpoint";
		public const string COUNT_MAX_ADVENTURECOIN	= "count.max.adventurecoin";
		public const string COUNT_MAX_GUILDCOIN		= "count.max.guildcoin";
		public const string COUNT_MAX_GUILDPOINT	= "count.max.guildpoint";
		public const string COUNT_MAX_RAID_TICKET	= "count.max.raid.ticket";
		public const string COUNT_MAX_REFLECTINGSHARD = "count.max.reflectingshard";
		public const string COUNT_MAX_GUILD_TOTALWAR_TICKET = "count.max.guild.totalwar.ticket";
		/// <summary>
		/// Despite the "count." prefix, this key is read with getFloat, so it may hold a fractional
		/// value such as "20.5".
		/// </summary>
		public const string COUNT_FPS_LWM			= "count.fps.lwm";
		public const string PVP_EXACT_CALCULATION_END_TIME = "time.end.time.pvp.exact.calculation";

		/// <summary>
		/// The stat limits are floats and are parsed with the invariant culture.
		/// </summary>
		public const string RATE_AVATARSTAT_MAX_CRITICAL = "rate.avatarstat.maxcritical";
		/// <summary>
		/// Each rate is converted by getFloat in initialize, so a table value like "0.75" becomes
		/// 0.75f.
		/// </summary>
		public const string RATE_AVATARSTAT_MAX_BLOW		= "rate.avatarstat.maxblow";
		public const string RATE_AVATARSTAT_MAX_BLOCK		= "rate.avatarstat.maxblock";
		public const string RATE_AVATARSTAT_MAX_DODGE		= "rate.avatarstat.maxdodge";
		public const string RATE_AVATARSTAT_MAX_CIRICALRESIST = "rate.avatarstat.maxcriticalresist";
		public const string RATE_AVATARSTAT_MAX_MEZRESIST	= "rate.avatarstat.maxmezresist";
		public const string RATE_AVATARSTAT_MAX_COOLTIME	= "rate.avatarstat.maxcooltime";
		public const string RATE_AVATARSTAT_MAX_ABSORBBLOCK = "rate.avatarstat.maxabsorbblock";

		/// <summary>
		/// costItemLevelup reads this key once in initialize.
		/// </summary>
		public const string COST_ITEM_LEVELUP				= "cost.item.levelup";

		/// <summary>
		/// Both dialog timing keys are parsed as floats, so they may hold fractions.
		/// </summary>
		public const string TIME_DIALOGVOICE_OFFSET			= "time.dialogvoice.offset";
		public const string TIME_WAIT_MAX_DIALOGEVENT_EMPTYSOUND = "time.wait.max.dialogevent.emptysound";

		public const string COUNT_PET_FIRST_INVENTORY = "count.pet.first.inventory";
		/// <summary>
		/// This value is a slash-separated list of whole numbers, one per evolvable grade, parsed
		/// by readPetEvolutionStons; for example "3/5/10" yields three entries.
		/// </summary>
		public const string COUNT_PET_EVOLVE_MATERIAL = "count.pet.evolve.material";
		public const string TIME_PET_ACTIVEPOINT_CHARGETERM = "time.pet.activepoint.chargeterm";

		/// <summary>
		/// Registers one PropertyTemplate per schema entry and then fills the cached static
		/// properties. The capacity passed to the base constructor is the entry count, or 0 when
		/// the schema has no entry array.
		/// </summary>
		public PropertyTable(Schemas.property_table table)
			: base(table.property_template?.Length ?? 0)
		{
			// With no entries the constructor returns before initialize, so every cached static
			// property keeps the value it already had: its default on first construction, or
			// whatever a previous construction assigned.
			if (table.property_template == null)
				return;

			foreach (var entry in table.property_template)
			{
				// Each template is stored under its entry's own key; the constants above must
				// equal these keys for the lookups to find them.
				add(entry.key, new PropertyTemplate(entry));
			}

			// initialize runs only after the loop, so all entries are added before any key is
			// looked up. Any conversion failure inside it propagates out of this constructor.
			initialize();
		}

		/// <summary>
		/// This getter and the next three use literal key strings instead of the constants; the pvp
		/// and revival literals match PVP_CASH_COST, PVP_SUBCASH_COST and REVIVE_MAX_COUNT, while
		/// the auto-skill key has no constant.
		/// </summary>
		public static uint autoSkillCost
		{
			get { return getUint32("cost.autoskill.gold"); }
		}
		public static uint pvpCashCost
		{
			get { return getUint32("cost.pvp.cash"); }
		}
		public static uint pvpSubCashCost
		{
			get { return getUint32("cost.pvp.subcash"); }
		}
		public static uint reviveMaxCount
		{
			get { return getUint32("count.max.revival"); }
		}
		/// <summary>
		/// The auto-properties with private setters are written only by initialize, so until a
		/// table with entries has been constructed they hold their defaults, for example 0 cast to
		/// DataCode.Value.
		/// </summary>
		public static DataCode.Value hpPotionCode															{ get; private set; }
		public static DataCode.Value cpPotionCode															{ get; private set; }
		public static DataCode.Value goldCode																{ get; private set; }
		public static DataCode.Value cashCode																{ get; private set; }
		public static DataCode.Value subCashCode															{ get; private set; }
		public static DataCode.Value fatigueCode															{ get; private set; }
		public static DataCode.Value cashPointCode															{ get; private set; }
		public static DataCode.Value manaShardCode															{ get; private set; }
		public static DataCode.Value weaponShardCode														{ get; private set; }
		public static DataCode.Value armorShardCode															{ get; private set; }
		public static DataCode.Value accessoryShardCode														{ get; private set; }
		public static DataCode.Value raidTicketCode															{ get; private set; }
		public static DataCode.Value wateringPotCode														{ get; private set; }
		public static DataCode.Value supporterMaxRewardCode													{ get; private set; }
		/// <summary>
		/// Computed getters like these convert the stored text on each access, so a malformed value
		/// throws when the property is read, not while the table loads.
		/// </summary>
		public static uint jobChangeCashCost																{ get { return getUint32(JOBCHANGE_CASH_COST); } }
		public static uint jobChangeSubCashCost																{ get { return getUint32(JOBCHANGE_SUBCASH_COST); } }
		public static uint skillResetCashCost																{ get { return getUint32(SKILLRESET_CASH_COST); } }
		public static uint skillResetSubCashCost															{ get { return getUint32(SKILLRESET_SUBCASH_COST); } }
		public static uint prefixDetachCost																	{ get { return getUint32(PREFIX_DETACH_COST); } }
		public static uint towerAdmissionFeeCash															{ get { return getUint32(TOWER_ADMISSION_FEE_CASH); } }
		public static uint towerAdmissionFeeSubCash															{ get { return getUint32(TOWER_ADMISSION_FEE_SUBCASH); } }
		public static uint avatarCreate1Gold																{ get { return getUint32(AVATAR_CREATE1_GOLD); } }
		public static uint avatarCreate2Cash																{ get { return getUint32(AVATAR_CREATE2_CASH); } }
		public static uint avatarCreate2SubCash																{ get { return getUint32(AVATAR_CREATE2_SUBCASH); } }
		public static uint avatarCreate3Cash																{ get { return getUint32(AVATAR_CREATE3_CASH); } }
		public static uint avatarCreate3SubCash																{ get { return getUint32(AVATAR_CREATE3_SUBCASH); } }
		public static uint avatarCreate4Cash																{ get { return getUint32(AVATAR_CREATE4_CASH); } }
		public static uint avatarCreate4SubCash																{ get { return getUint32(AVATAR_CREATE4_SUBCASH); } }
		public static uint avatarCreate5Cash																{ get { return getUint32(AVATAR_CREATE5_CASH); } }
		public static uint avatarCreate5SubCash																{ get { return getUint32(AVATAR_CREATE5_SUBCASH); } }
		public static uint avatarCreate6Cash																{ get { return getUint32(AVATAR_CREATE6_CASH); } }
		public static uint avatarCreate6SubCash																{ get { return getUint32(AVATAR_CREATE6_SUBCASH); } }
		public static uint avatarCreate7Cash																{ get { return getUint32(AVATAR_CREATE7_CASH); } }
		public static uint avatarCreate7SubCash																{ get { return getUint32(AVATAR_CREATE7_SUBCASH); } }
		public static DataCode.Value normalMileageReward													{ get; private set; }
		public static DataCode.Value premiumMileageReward													{ get; private set; }
		public static DataCode.Value freeNormalSupporterSummon												{ get; private set; }
		public static DataCode.Value freePremiumSupporterSummon												{ get; private set; }
		public static DataCode.Value summonCardTanker														{ get; private set; }
		public static DataCode.Value summonCardDealer														{ get; private set; }
		public static DataCode.Value summonCardSupporter													{ get; private set; }
		public static DataCode.Value rechargeFatigue														{ get; private set; }
		public static DataCode.Value lightStoneCode															{ get; private set; }
		public static DataCode.Value cashFieldsShopItemCode													{ get; private set; }
		public static DataCode.Value campfireSmallbuff														{ get; private set; }
		public static DataCode.Value campfireBigbuff														{ get; private set; }
		public static DataCode.Value guildCoinCode															{ get; private set; }
		public static DataCode.Value guildPoint																{ get; private set; }
		/// <summary>
		/// The pet coupon bounds are read through computed getters like the costs above.
		/// </summary>
		public static uint petCouponMinIndex																{ get { return getUint32(PET_COUPON_MIN_INDEX); } }
		public static uint petCouponMaxIndex																{ get { return getUint32(PET_COUPON_MAX_INDEX); } }
		/// <summary>
		/// These error codes are cached as raw uint values by initialize, unlike the DataCode.Value
		/// members above.
		/// </summary>
		public static uint notEnoughBagsErrorCode															{ get; private set; }
		public static uint alreadyReceivedAttendanceReward													{ get; private set; }
		public static uint thereisNoEventAttendance															{ get; private set; }

		/// <summary>
		/// Unlike the other codes, tutorialSceneCode is not cached; each access repeats getDataCode
		/// on its key.
		/// </summary>
		public static DataCode.Value tutorialSceneCode														{ get { return getDataCode(TUTORIAL_SCENE_CODE); } }
		public static uint limitContentPvPNewVersion														{ get { return getUint32(LIMIT_CONTENT_PVP_NEW_VERSION); } }
		public static uint rouletteTimeError																{ get; private set; }
		public static uint maxTowerCount																	{ get { return getUint32(MAX_TOWER_COUNT); } }
		public static uint towerFloorResetTermSec															{ get { return getUint32(TOWER_FLOOR_RESET_TERM_SEC); } }
		/// <summary>
		/// From here down the auto-properties are all cached by initialize.
		/// </summary>
		public static uint maxAvatarCount																	{ get; private set; }
		public static uint inventoryEquipMaxCount															{ get; private set; }	// 캐릭터 인벤토리에 들고 있으면서 사용 가능한 장비의 최대 개수
		public static uint equiExpandMaxCount																{ get; private set; }	// 유저가 장비 확장 할 수 있는 최대 카운트
		public static uint equipExpandAmount																{ get; private set; }	// 장비 확장한 개수
		public static uint costEquipExpandRatio																{ get; private set; }	// 장비 확장 비용 증가 비율
		public static uint costPrefixExpandRatio															{ get; private set; }	// 접두사 확장 비용 증가 비율
		public static uint maxConsumableAmount																{ get; private set; }	// 소모품 한번에 들 수 있는 최대 개수
		public static uint defaultCashFieldHarvestAmount													{ get; private set; }	// 캐시작물 기본 수령 수
		public static uint maxDialogEventRewardCount														{ get; private set; }	// 대사식 이벤트 보상 최대개수
		public static uint costCampfire																		{ get; private set; }	// 작은 모닥불 하루 한번
		public static uint costGuildCampFire																{ get; private set; }	// 길드 모닥불 하루 한번
		/// <summary>
		/// ratioVATKRW and IsoCurrencyCodeKRW are read from literal keys that have no constant; the
		/// ratio is parsed as a decimal with the invariant culture and the currency code is kept as
		/// raw text.
		/// </summary>
		public static decimal ratioVATKRW																	{ get; private set; }
		public static string IsoCurrencyCodeKRW																{ get; private set; }
		public static uint codeGroupReturner																{ get; private set; }
		public static uint maxSalesPopup																	{ get; private set; }
		/// <summary>
		/// Both int values are produced by casting a uint; in the default unchecked context a
		/// stored value above int.MaxValue wraps to a negative number, for example 3000000000
		/// becomes -1294967296.
		/// </summary>
		public static int pvpExactCalculationEndTime														{ get; private set; }
		/// <summary>
		/// limitContentsRefreshTerm is read from the literal key
		/// "time.limit.contents.refresh.term.sec", which has no constant.
		/// </summary>
		public static int limitContentsRefreshTerm															{ get; private set; }

		public static uint countMaxRaidTicket																{ get; private set; }
		public static uint countMaxFatigue																	{ get; private set; }
		public static uint countMaxGold																		{ get; private set; }
		public static uint countMaxSubcash																	{ get; private set; }
		public static uint countMaxCash																		{ get; private set; }
		public static uint countMaxCashPoint																{ get; private set; }
		public static uint countMaxAdventureCoin															{ get; private set; }
		public static uint countMaxGuildCoin																{ get; private set; }
		public static uint countMaxGuildPoint																{ get; private set; }
		public static uint countMaxReflectingShard															{ get; private set; }
		/// <summary>
		/// fpsLowWaterMark is the one value in this group parsed as a float.
		/// </summary>
		public static float fpsLowWaterMark																	{ get; private set; }
		/// <summary>
		/// The total-war refresh count and cost are stored as int by casting the uint read in
		/// initialize.
		/// </summary>
		public static int totalWarMaxRefreshCount															{ get; private set; }
		public static int totalWarMatchingRefreshCost														{ get; private set; }
		public static uint countMaxGuildTotalWarTicket														{ get; private set; }
		public static uint costGuildTotalWarRetrySubcash													{ get; private set; }
		public static uint costGuildTotalWarRetryCash														{ get; private set; }
		public static uint timeGuildTotalWarCoopRewardResetHour												{ get; private set; }
		public static uint timeGuildTotalWarCompeteRewardResetHour											{ get; private set; }
		public static int maxNationCount																	{ get; private set; }
		/// <summary>
		/// maxAvatarLevel is read from the literal key "max.avatar.level" and cast to int.
		/// </summary>
		public static int maxAvatarLevel																	{ get; private set; }					// 캐릭터의 최대레벨
		public static uint costNpcPromotionMasterpiece														{ get; private set; }					// NPC 승진 명작급 비용
		public static uint costNpcPromotionRelic															{ get; private set; }					// NPC 승진 유적급 비용
		public static uint costNpcPromotionLegend															{ get; private set; }					// NPC 승진 전설급 비용
		public static uint costNpcPromotionMythic															{ get; private set; }					// NPC 승진 신화급 비용
		public static string assetGuildhallManagerModel														{ get; private set; }
		public static string assetGuildhallManagerAtlas														{ get; private set; }
		public static string assetGuildhallManagerSpriteName												{ get; private set; }
		public static int maxExpPotionAmount																{ get; private set; }
		/// <summary>
		/// The shop code is kept as an int produced by casting getUint32's result, not as a
		/// DataCode.Value.
		/// </summary>
		public static int expandMaxFatigueShopcode															{ get; private set; }					// 최대 피로도 확장 상점 아이템 코드.

		public static float rateAvatarStatMaxCritical														{ get; private set; }
		public static float rateAvatarStatMaxBlow															{ get; private set; }
		public static float rateAvatarStatMaxBlock															{ get; private set; }
		public static float rateAvatarStatMaxDodge															{ get; private set; }
		public static float rateAvatarStatMaxCriticalResist													{ get; private set; }
		public static float rateAvatarStatMaxMezResitst														{ get; private set; }
		public static float rateAvatarStatMaxCoolTime														{ get; private set; }
		public static float rateAvatarStatMaxAbsorbBlock													{ get; private set; }

		public static float valueFollowCameraSpeed															{ get; private set; }
		public static float valueFollowCameraThreshold														{ get; private set; }
		public static uint costItemLevelup																	{ get; private set; }
		public static float timeDialogVoiceOffset															{ get; private set; }
		public static float waitMaxDialogeventEmptysound													{ get; private set; }
		/// <summary>
		/// inventoryPetMaxCount is filled from COUNT_PET_FIRST_INVENTORY.
		/// </summary>
		public static uint inventoryPetMaxCount																{ get; private set; }
		public static uint petExpandMaxCount																{ get; private set; }					// 펫 최대 확장 개수
		public static uint petExpandAmount																	{ get; private set; }					// 펫 확장 개수
		public static uint costPetExpandRatio																{ get; private set; }	// 펫 확장 비용 증가 비율
		public static uint petActivePointChargeTerm															{ get; private set; }
		/// <summary>
		/// Filled by readPetEvolutionStons with one entry per slash-separated number;
		/// getRequiredLightStone reads entry grade minus one.
		/// </summary>
		public static uint[] petEvolveLightStones															{ get; private set; }
		public static float valuePetSpawnRotation															{ get; private set; }

		public static uint maxDailyDungeonStageCount														{ get; private set; }
		/// <summary>
		/// Each flag is true when its stored integer is nonzero.
		/// </summary>
		public static bool enableThirdSkill																	{ get; private set; }
		public static bool enableMythContent																{ get; private set; }
		public static bool enablePetContent																	{ get; private set; }
		public static bool enableRaidContent																{ get; private set; }
		public static bool enableGuildContent																{ get; private set; }
		public static bool enableTotalwarContent															{ get; private set; }
		public static bool enablePvPContent																	{ get; private set; }
		public static bool enableComposeContent																{ get; private set; }
		public static bool enableHelpControl																{ get; private set; }

		public static DataCode.Value levelupPackage															{ get; private set; }
		public static DataCode.Value adventurePackage														{ get; private set; }

		public static uint costExpchangeExchange															{ get; private set; }
		public static uint costExpchangeMovement															{ get; private set; }

		/// <summary>
		/// Reads each cached key once and stores the converted value in its static property.
		/// Assignments run top to bottom, so if one conversion throws, every property assigned
		/// after it keeps its previous value. Calling it again, through another construction,
		/// overwrites the whole shared static state.
		/// </summary>
		private void					initialize()
		{
			goldCode						= getDataCode(GOLD_CODE);
			hpPotionCode					= getDataCode(HP_POTION_CODE);
			cpPotionCode					= getDataCode(CP_POTION_CODE);
			cashCode						= getDataCode(CASH_CODE);
			subCashCode						= getDataCode(SUBCASH_CODE);
			fatigueCode						= getDataCode(FATIGUE_CODE);
			cashPointCode					= getDataCode(CASHPOINT_CODE);
			manaShardCode					= getDataCode(MANASHARD_CODE);
			weaponShardCode					= getDataCode(WEAPONSHARD_CODE);
			armorShardCode					= getDataCode(ARMORSHARD_CODE);
			accessoryShardCode				= getDataCode(ACCESSORYSHARD_CODE);
			raidTicketCode					= getDataCode(RAIDTICKET_CODE);
			wateringPotCode					= getDataCode(WATERINGPOT_CODE);
			supporterMaxRewardCode			= getDataCode(SUPPORTER_MAXREWARDSHARD_CODE);
			maxAvatarCount					= getUint32(AVATAR_MAXCOUNT);
			normalMileageReward				= getDataCode(NORMAL_MILEAGE_REWARD);
			premiumMileageReward			= getDataCode(PREMIUM_MILEAGE_REWARD);
			freeNormalSupporterSummon		= getDataCode(OPEN_NORMAL_SUMMON_COUPON);
			freePremiumSupporterSummon		= getDataCode(OPEN_PREMIUM_SUMMON_COUPON);
			summonCardTanker				= getDataCode(SUMMON_CARD_TANKER);
			summonCardDealer				= getDataCode(SUMMON_CARD_DEALER);
			summonCardSupporter				= getDataCode(SUMMON_CARD_SUPPORTER);
			rechargeFatigue					= getDataCode(RECHARGEFATIGUE_CODE);
			lightStoneCode					= getDataCode(LIGHTSTONE_CODE);
			cashFieldsShopItemCode			= getDataCode(CASHFIELDSSHOPITEM_CODE);
			campfireSmallbuff				= getDataCode(CAMPFIRE_SMALLBUFF_CODE);
			campfireBigbuff					= getDataCode(CAMPFIRE_BIGBUFF_CODE);
			guildCoinCode					= getDataCode(GUILD_COIN_CODE);
			guildPoint						= getDataCode(GUILD_POINT);
			notEnoughBagsErrorCode			= getUint32(ERROR_NOT_ENOUGH_BAGS);
			alreadyReceivedAttendanceReward	= getUint32(ERROR_ALREADY_RECEIVED_ATTENDANCE_REWARD);
			thereisNoEventAttendance		= getUint32(ERROR_THERE_IS_NO_EVENT_ATTENDANCE);
			rouletteTimeError				= getUint32(ERROR_ROULETTE_TIME);
			costItemLevelup					= getUint32(COST_ITEM_LEVELUP);
			equipExpandAmount				= getUint32(EQUIPMENT_EXPAND_AMOUNT);
			equiExpandMaxCount				= getUint32(EQUIPEXPAND_MAXCOUNT);
			costEquipExpandRatio			= getUint32(COST_EQUIP_EXPEND_RATIO);
			costPrefixExpandRatio			= getUint32(COST_PREFIX_EXPAND_RATIO);
			maxConsumableAmount				= getUint32(MAX_CONSUMABLE_AMOUNT);
			defaultCashFieldHarvestAmount	= getUint32(DEFAULT_CASHFIELD_HARVEST_AMOUNT);
			maxDialogEventRewardCount		= getUint32(MAX_DIALOGEVENT_REWARDCOUNT);
			costCampfire					= getUint32(COST_CAMPFIRE);
			costGuildCampFire				= getUint32(COST_GUILD_CAMPFIRE);
			// ratio.vat.krw is read with getDecimal, which keeps exact decimal digits, for example
			// "0.1" stays 0.1m.
			ratioVATKRW						= getDecimal("ratio.vat.krw");
			IsoCurrencyCodeKRW				= getValue("code.isoCurrencyCode.krw");
			maxSalesPopup					= getUint32(MAX_SALES_POPUP);
			inventoryEquipMaxCount			= getUint32(INVENTORY_EQUIP_MAXCOUNT);
			// The uint result is cast to int unchecked, so values above int.MaxValue wrap to
			// negative.
			pvpExactCalculationEndTime		= (int)getUint32(PVP_EXACT_CALCULATION_END_TIME);
			limitContentsRefreshTerm		= (int)getUint32("time.limit.contents.refresh.term.sec");

			codeGroupReturner				= getUint32(CODE_GROUP_RETURNER);
			countMaxRaidTicket				= getUint32(COUNT_MAX_RAID_TICKET);
			countMaxFatigue					= getUint32(COUNT_MAX_FATIGUE);
			countMaxGold					= getUint32(COUNT_MAX_GOLD);
			countMaxSubcash					= getUint32(COUNT_MAX_SUBCASH);
			countMaxCash					= getUint32(COUNT_MAX_CASH);
			countMaxCashPoint				= getUint32(COUNT_MAX_CASHPOINT);
			countMaxAdventureCoin			= getUint32(COUNT_MAX_ADVENTURECOIN);
			countMaxGuildCoin				= getUint32(COUNT_MAX_GUILDCOIN);
			countMaxGuildPoint				= getUint32(COUNT_MAX_GUILDPOINT);
			countMaxReflectingShard			= getUint32(COUNT_MAX_REFLECTINGSHARD);
			// getFloat parses with the invariant culture, so the table must use '.' as the decimal
			// separator whatever the device culture is. The same holds for
			// every getFloat and getDecimal call.
			fpsLowWaterMark					= getFloat(COUNT_FPS_LWM);
			// maxNationCount and maxAvatarLevel are cast from uint to int the same way, without a
			// range check.
			maxNationCount					= (int)getUint32(MAX_NATION_COUNT);
			maxAvatarLevel					= (int)getUint32("max.avatar.level");
			costNpcPromotionMasterpiece		= getUint32(COST_NPC_PROMOTION_MASTERPIECE_GOLD);
			costNpcPromotionRelic			= getUint32(COST_NPC_PROMOTION_RELIC_GOLD);
			costNpcPromotionLegend			= getUint32(COST_NPC_PROMOTION_LEGEND_GOLD);
			costNpcPromotionMythic			= getUint32(COST_NPC_PROMOTION_MYTHIC_GOLD);
			// maxExpPotionAmount is also cast from uint to int without a range check.
			maxExpPotionAmount				= (int)getUint32(MAX_EXP_POTION_AMOUNT);

			rateAvatarStatMaxCritical			= getFloat(RATE_AVATARSTAT_MAX_CRITICAL);
			rateAvatarStatMaxBlow				= getFloat(RATE_AVATARSTAT_MAX_BLOW);
			rateAvatarStatMaxBlock				= getFloat(RATE_AVATARSTAT_MAX_BLOCK);
			rateAvatarStatMaxDodge				= getFloat(RATE_AVATARSTAT_MAX_DODGE);
			rateAvatarStatMaxCriticalResist		= getFloat(RATE_AVATARSTAT_MAX_CIRICALRESIST);
			rateAvatarStatMaxMezResitst			= getFloat(RATE_AVATARSTAT_MAX_MEZRESIST);
			rateAvatarStatMaxCoolTime			= getFloat(RATE_AVATARSTAT_MAX_COOLTIME);
			rateAvatarStatMaxAbsorbBlock		= getFloat(RATE_AVATARSTAT_MAX_ABSORBBLOCK);

			valueFollowCameraSpeed				= getFloat(VALUE_FOLLOWCAMERA_SPEED);
			valueFollowCameraThreshold			= getFloat(VALUE_FOLLOWCAMERA_THRESHOLD);

			timeDialogVoiceOffset				= getFloat(TIME_DIALOGVOICE_OFFSET);
			waitMaxDialogeventEmptysound		= getFloat(TIME_WAIT_MAX_DIALOGEVENT_EMPTYSOUND);
			inventoryPetMaxCount				= getUint32(COUNT_PET_FIRST_INVENTORY);
			petExpandMaxCount					= getUint32(PETEXPAND_MAXCOUNT);
			petActivePointChargeTerm			= getUint32(TIME_PET_ACTIVEPOINT_CHARGETERM);
			petExpandAmount						= getUint32(PETEXPAND_AMOUNT);
			costPetExpandRatio					= getUint32(COST_PETEXPAND_RATIO);
			// The pet evolution list is parsed here, after the other pet counts; a bad value in it
			// throws and leaves every property assigned below unchanged.
			readPetEvolutionStons();

			valuePetSpawnRotation				= getFloat(VALUE_PET_SPAWN_ROTATION);

			maxDailyDungeonStageCount			= getUint32(MAX_DAILY_DUNGEON_STAGE_COUNT);

			// An integer flag becomes true for any nonzero value, so "0" is the only value that
			// disables content.
			enableThirdSkill					= (0 != getUint32(ENABLE_THIRDSKILL));
			enableMythContent					= (0 != getUint32(ENABLE_MYTHCONTENT));
			enablePetContent					= (0 != getUint32(ENABLE_PETCONTENT));
			enableRaidContent 					= (0 != getUint32(ENABLE_RAIDCONTENT));
			enableGuildContent 					= (0 != getUint32(ENABLE_GUILDCONTENT));
			enableTotalwarContent				= (0 != getUint32(ENABLE_TOTALWARCONTENT));
			enablePvPContent 					= (0 != getUint32(ENABLE_PVPCONTENT));
			enableComposeContent 				= (0 != getUint32(ENABLE_COMPOSECONTENT));
			enableHelpControl					= (0 != getUint32(ENABLE_HELP_CONTROL));

			// The package codes are cached as DataCode.Value by casting the stored unsigned
			// integer.
			levelupPackage						= getDataCode(LEVELUP_PACKAGE);
			adventurePackage					= getDataCode(ADVENTURE_PACKAGE);

			// The shop code is cast from uint to int.
			expandMaxFatigueShopcode			= (int)getUint32(EXPAND_MAX_FATIGUE_SHOPCODE);

			// The asset strings are taken as raw text, so surrounding spaces in the table stay in
			// the returned string.
			assetGuildhallManagerModel			= getValue(VALUE_ASSET_GUILDHALL_MANAGER_MODEL);
			assetGuildhallManagerAtlas			= getValue(VALUE_ASSET_GUILDHALL_MANAGER_ATLAS);
			assetGuildhallManagerSpriteName		= getValue(VALUE_ASSET_GUILDHALL_MANAGER_ICON_NAME);

			// The refresh count and cost are cast from uint to int.
			totalWarMaxRefreshCount				= (int)getUint32(TOTALWAR_MAX_REFRESH_COUNT);
			totalWarMatchingRefreshCost			= (int)getUint32(TOTALWAR_MATCHING_REFRESH_COST);
			countMaxGuildTotalWarTicket			= getUint32(COUNT_MAX_GUILD_TOTALWAR_TICKET);
			costGuildTotalWarRetrySubcash		= getUint32(COST_GUILD_TOTALWAR_RETRY_SUBCASH);
			costGuildTotalWarRetryCash			= getUint32(COST_GUILD_TOTALWAR_RETRY_CASH);
			// The reset hours are stored as read, with no check that they fall within a day.
			timeGuildTotalWarCoopRewardResetHour = getUint32(TIME_GUILD_COOP_REWARD_RESET_HOUR);
			timeGuildTotalWarCompeteRewardResetHour = getUint32(TIME_GUILD_COMPETE_REWARD_RESET_HOUR);

			costExpchangeExchange				= getUint32(EXPCHANGE_COST_EXCHANGE);
			costExpchangeMovement				= getUint32(EXPCHANGE_COST_MOVEMENT);
		}

		/// <summary>
		/// Splits the stored material count on '/' and converts each piece to an integer, in order.
		/// </summary>
		private void readPetEvolutionStons()
		{
			// If the key's value is null, calling Split throws a NullReferenceException. An empty
			// string yields one empty piece, which Convert.ToInt32 rejects with a FormatException.
			string[] needStoneNum = getValue(COUNT_PET_EVOLVE_MATERIAL).Split('/');
			// The array length equals the number of pieces, so "3/5/10" gives a length of 3.
			var len = needStoneNum.Length;
			petEvolveLightStones = new uint[len];
			for (int i = 0; i < len; i++)
			{
				// Each piece is parsed as an int and then cast to uint; "5" becomes 5u.
				petEvolveLightStones[i] = (uint)Convert.ToInt32(needStoneNum[i]);
			}
		}

		/// <summary>
		/// Reads the raw text of the template stored under key in the shared instance. Every typed
		/// getter below builds on this method.
		/// </summary>
		public static string getValue(string key)
		{
			return instance.getTemplate(key).value;
		}

		public static uint getUint32(string key)
		{
			// Convert.ToUInt32 returns 0 for a null string, throws a FormatException for
			// non-numeric text such as "12.5", and throws an OverflowException for values like
			// "-1" or "4294967296".
			return Convert.ToUInt32(getValue(key));
		}

		/// <summary>
		/// Parses the key's text as a decimal; a null string converts to 0.
		/// </summary>
		public static decimal getDecimal(string key)
		{
			// Convert.ToDecimal follows the invariant culture's number format, like getFloat.
			return Convert.ToDecimal(getValue(key), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Parses the key's text as a float; a null string converts to 0. Because the invariant
		/// culture treats ',' as a thousands separator, "0,5" parses as 5, not 0.5.
		/// </summary>
		public static float getFloat(string key)
		{
			// Convert.ToSingle follows the invariant culture's number format. This is why the
			// decimal separator in the table matters.
			return Convert.ToSingle(getValue(key), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The unsigned value is cast to DataCode.Value without checking that it is a defined
		/// member.
		/// </summary>
		public static DataCode.Value getDataCode(string key)
		{
			return (DataCode.Value)getUint32(key);
		}
		
		/// <summary>
		/// Returns how many light stones a pet of the given grade needs to evolve, read from the
		/// list that readPetEvolutionStons built.
		/// </summary>
		public static uint getRequiredLightStone(ItemGrade.Value currGrade)
		{
			// Grades at or below Invalid, or at or above Boundary, return 0 instead of indexing
			// the array.
			if (ItemGrade.Value.Invalid >= currGrade || ItemGrade.Value.Boundary <= currGrade)
			{
				return 0;
			}

			// The grade's numeric value minus one is the index; with the list "3/5/10", a grade
			// whose value is 2 returns 5. The list needs an entry for every grade between Invalid
			// and Boundary, or indexing throws an IndexOutOfRangeException; if initialize has not
			// run, the array is still null.
			return petEvolveLightStones[ (int)currGrade - 1 ];
		}
	}
}
