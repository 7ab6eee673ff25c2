// Stand-in for the game's servers: the in-memory state (accounts, avatars, their lists and currencies)
// that every reply is computed from.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	public sealed partial class World
	{
		// The client's RequestResultCode.shouldLogout: the session is unknown or has ended.
		public const int SessionEnded = 0x77;

		// Refusals are data codes of the client's Error code type (20) with an index.
		public static readonly int UnknownAccount = ErrorCode(1);
		public static readonly int UnknownAvatar = ErrorCode(2);
		public static readonly int EmptyName = ErrorCode(3);
		public static readonly int NameTaken = ErrorCode(4);
		public static readonly int NoFreeSlot = ErrorCode(5);
		public static readonly int EmptyToken = ErrorCode(7);

		// The refusals that the client knows by the codes of its property table
		// (code.error.alreadyReceivedAttendanceReward, code.error.thereisNoEventAttendance).
		public const int AlreadyReceived = 1002;
		public const int NoEvent = 1003;

		public readonly int Port;
		public readonly Dictionary<ulong, Account> Accounts = new Dictionary<ulong, Account>();
		public readonly Dictionary<string, ulong> Logins = new Dictionary<string, ulong>();
		public readonly Dictionary<string, ulong> Sessions = new Dictionary<string, ulong>();

		// The patch files: the current version and its bundles (none: the shipped data needs no download).
		public string PatchVersion = "1";
		public string BundleRelativePath = "AssetBundles/Android";
		public readonly List<object> Bundles = new List<object>();

		// The attendance event running (its group and dates), or null: the event group of the
		// attendance reward tables, for a week from the World's start.
		public AttendanceEventInfo AttendanceEvent = new AttendanceEventInfo { group = 2, startdateUTC = DateTime.UtcNow.Date, enddateUTC = DateTime.UtcNow.Date.AddDays(6) };

		// First day of the daily dungeons' weekly rotation.
		public DateTime DailyDungeonStartUTC = new DateTime(2017, 1, 2, 0, 0, 0, DateTimeKind.Utc);

		// Values a new account and a new avatar start with.
		public byte StartSlots = 1;
		public ushort StartFatigue = MaxFatigue(1);
		public uint StartGold = 30000;
		public uint StartCash = 3000;
		public int StartPvPTickets = 5;
		public short StartRaidTickets = 10;
		// The raid coins a new account starts with (none: the raids and their rank rewards give them).
		public uint StartRaidCoin;
		// The welcome gift a new account finds in its post box (item code, count: shoes, gems, health
		// potions, a supporter selection coupon), and the operator's welcome message.
		public List<KeyValuePair<uint, int>> StartPosts = new List<KeyValuePair<uint, int>>
		{
			new KeyValuePair<uint, int>(154664961, 5), new KeyValuePair<uint, int>(156237825, 100),
			new KeyValuePair<uint, int>(152043521, 5), new KeyValuePair<uint, int>(161480705, 1),
		};
		public string StartMessage = "Welcome! Your first gifts wait in the post box.";
		// What a new account's bag, items, prefix scrolls and costumes hold (by data code; a count of
		// equipment is that many items): a grade 2 bow and cap, a legend bow enchanted to the top,
		// two normal bows enchanted to the top, weapon shards, light stones, exp potions, neutral
		// essences and summon stones, six grade 1 attack prefix scrolls, the archer's costume.
		public readonly List<ItemRecord> StartItems = new List<ItemRecord>
		{
			new ItemRecord { itemCode = 33620020, itemCount = 1 },
			new ItemRecord { itemCode = 33816578, itemCount = 1, level = 5 },
			new ItemRecord { itemCode = 33620020, itemCount = 1, rarity = 4, enchant = 20 },
			new ItemRecord { itemCode = 33620019, itemCount = 2, enchant = 20 },
			new ItemRecord { itemCode = 151519233, itemCount = 100 },
			new ItemRecord { itemCode = 151519432, itemCount = 2 },
			new ItemRecord { itemCode = 153092097, itemCount = 3 },
			new ItemRecord { itemCode = 153616384, itemCount = 20 },
			new ItemRecord { itemCode = 153616585, itemCount = 10 },
			new ItemRecord { itemCode = 167772417, itemCount = 6 },
			new ItemRecord { itemCode = 419431681, itemCount = 1 },
		};
		// The guild coins a new account starts with, and the guild points a new guild starts with.
		public uint StartGuildCoin = 100;
		public long StartGuildPoint = 3000;

		private ulong _nextAccountId = 1;
		private ulong _nextAvatarId = 1;

		public World(int port)
		{
			Port = port;
		}

		// The chat server's port (Chat sets it once it listens).
		public int ChatPort;

		// Lists of the whole game (notices, events, limited contents, ...) by name.
		private readonly Dictionary<string, List<object>> _lists = new Dictionary<string, List<object>>();

		public List<object> List(string name)
		{
			List<object> list;
			if (!_lists.TryGetValue(name, out list))
			{
				_lists[name] = list = new List<object>();
			}
			return list;
		}

		public static int ErrorCode(int index)
		{
			return (20 << 24) | index;
		}

		/// <summary>
		/// The account of a platform user, made on its first login.
		/// </summary>
		public Account Login(string platformKey)
		{
			ulong id;
			if (!Logins.TryGetValue(platformKey, out id))
			{
				id = _nextAccountId++;
				Logins[platformKey] = id;
				Accounts[id] = new Account { Id = id, Slot = StartSlots, Gold = StartGold, Cash = StartCash, RaidTicket = StartRaidTickets, RaidCoin = StartRaidCoin, GuildCoin = StartGuildCoin };
				Welcome(Accounts[id]);
				GiveStartItems(Accounts[id]);
			}
			return Accounts[id];
		}

		public string OpenSession(Account account)
		{
			string session = Guid.NewGuid().ToString("N");
			Sessions[session] = account.Id;
			return session;
		}

		public Account FindAccount(ulong id)
		{
			Account account;
			if (!Accounts.TryGetValue(id, out account))
			{
				throw new Refused(UnknownAccount);
			}
			return account;
		}

		public Avatar FindAvatar(ulong avatarId)
		{
			foreach (Account account in Accounts.Values)
			{
				Avatar avatar = account.Avatars.Find(a => a.Id == avatarId);
				if (avatar != null)
				{
					return avatar;
				}
			}
			throw new Refused(UnknownAvatar);
		}

		public bool IsNameTaken(Func<Account, bool> test)
		{
			foreach (Account account in Accounts.Values)
			{
				if (test(account))
				{
					return true;
				}
			}
			return false;
		}

		public Avatar CreateAvatar(Account account, string name, uint playerCode)
		{
			Avatar avatar = new Avatar
			{
				Id = _nextAvatarId++,
				AccountId = account.Id,
				Name = name,
				PlayerCode = playerCode,
				Fatigue = StartFatigue,
				FatigueUpdateTimeUTC = DateTime.UtcNow,
			};
			GiveStartEquipment(avatar);
			account.Avatars.Add(avatar);
			return avatar;
		}
	}

	public sealed partial class Account
	{
		public ulong Id;
		public string Nickname = string.Empty;
		public bool Withdrawn;
		public List<int> LinkedPlatforms = new List<int>();
		public uint Gold;
		public uint Cash;
		public uint SubCash;
		public byte Slot;
		public ulong CurrentAvatar;
		public long Tutorial;
		public string Settings;
		public int PushOption = 3;
		public string PushToken;
		public string AdId;
		public DateTime LastAttendanceUTC;
		public short AttendanceDay;
		public DateTime LastAttendanceEventUTC;
		public short AttendanceEventGroup;
		public byte AttendanceEventDay;
		public uint RepresentSupporter;
		public int RepresentBattlePower;
		public readonly HashSet<int> EnquetesDone = new HashSet<int>();
		public readonly List<Avatar> Avatars = new List<Avatar>();

		// The account's lists (items, equipments, posts, supporters, ...) by the name of the reply field.
		private readonly Dictionary<string, List<object>> _lists = new Dictionary<string, List<object>>();

		public List<object> List(string name)
		{
			List<object> list;
			if (!_lists.TryGetValue(name, out list))
			{
				_lists[name] = list = new List<object>();
			}
			return list;
		}

		public Avatar FindAvatar(ulong avatarId)
		{
			Avatar avatar = Avatars.Find(a => a.Id == avatarId);
			if (avatar == null)
			{
				throw new Refused(World.UnknownAvatar);
			}
			return avatar;
		}
	}

	public sealed class AttendanceEventInfo
	{
		public short group;
		public DateTime startdateUTC;
		public DateTime enddateUTC;
	}

	public sealed partial class Avatar
	{
		public ulong Id;
		public ulong AccountId;
		public string Name;
		public uint PlayerCode;
		public ushort Level = 1;
		public ulong Experience;
		public ushort Fatigue;
		public DateTime FatigueUpdateTimeUTC;
		public uint LastPlayScene;
		public bool CompleteTutorial;
		public int BattlePower;
		// The scene code of the stage started and not yet cleared (0: none).
		public uint PlayingScene;

		// The avatar's lists (equipments, skills, cleared stages, quests, ...) by reply field name.
		private readonly Dictionary<string, List<object>> _lists = new Dictionary<string, List<object>>();

		public List<object> List(string name)
		{
			List<object> list;
			if (!_lists.TryGetValue(name, out list))
			{
				_lists[name] = list = new List<object>();
			}
			return list;
		}
	}

	// ---- Inventory: the bag, the worn equipment and their rules ----
	public sealed partial class World
	{
		// Refusals of the inventory.
		public static readonly int NoSuchItem = ErrorCode(5001);
		public static readonly int ItemLocked = ErrorCode(5002);
		public static readonly int CannotEquip = ErrorCode(5003);
		public static readonly int LevelTooLow = ErrorCode(5004);
		public static readonly int InventoryFull = ErrorCode(5005);
		public static readonly int MaxLevelReached = ErrorCode(5006);
		public static readonly int NotEnoughItems = ErrorCode(5007);
		public static readonly int NotEnoughSkillPoints = ErrorCode(5008);
		public static readonly int NoSuchSkill = ErrorCode(5009);
		public static readonly int CannotChangeJob = ErrorCode(5010);
		public static readonly int JobQuestNotCleared = ErrorCode(5011);
		public static readonly int CannotCompose = ErrorCode(5012);
		public static readonly int NoSupporterOfGrade = ErrorCode(5013);

		// EquipSlot of the client.
		public const int MainWeapon = 0;
		public const int SubWeapon = 1;
		public const int LeftRing = 8;
		public const int RightRing = 9;

		// ConsumableItemType of fatigue potions (shoes).
		public const int Shoes = 7;

		// Code types of prefix scrolls and costumes.
		public const int PrefixType = 10;
		public const int CostumeType = 25;

		/// <summary>
		/// A new avatar wears the main and sub weapons of its job (player table), level 1.
		/// </summary>
		public void GiveStartEquipment(Avatar avatar)
		{
			XElement player = GameData.Row("player_table", "player_code", avatar.PlayerCode.ToString());
			if (player == null)
			{
				return;
			}
			foreach (string weapon in new[] { "main_weapon_code", "sub_weapon_code" })
			{
				uint code = (uint?)player.Attribute(weapon) ?? 0;
				if (code != 0 && EquipRow(code) != null)
				{
					avatar.List("equipments").Add(new ItemRecord { uid = NewItemId(), itemCode = code, itemCount = 1, slot = (sbyte)EquipSlotOf(code) });
				}
			}
		}

		/// <summary>
		/// A new account's start items: prefix scrolls (code type 10) and costumes (25) join their
		/// lists one by one, the rest comes as the game grants it.
		/// </summary>
		public void GiveStartItems(Account account)
		{
			foreach (ItemRecord start in StartItems)
			{
				for (int i = 0; i < (Codes.Type(start.itemCode) == Codes.Consumable ? 1 : start.itemCount); i++)
				{
					if (Codes.Type(start.itemCode) == PrefixType)
					{
						account.List("prefixes").Add(new PrefixRecord { uid = NewItemId(), itemCode = start.itemCode, itemCount = 1 });
					}
					else if (Codes.Type(start.itemCode) == CostumeType)
					{
						account.List("costumeList").Add(new ItemRecord { uid = NewItemId(), itemCode = start.itemCode, itemCount = 1 });
					}
					else
					{
						ItemRecord given = Grant(account, start.itemCode, start.itemCount, start.level);
						ItemRecord item = account.Bag.FirstOrDefault(b => b.uid == given.uid);
						if (item != null)
						{
							item.rarity = start.rarity;
							item.enchant = start.enchant;
						}
					}
				}
			}
		}

		/// <summary>
		/// The equip shop price table's row of an item level (the client's getTemplateByLevel: the first
		/// row at or above it).
		/// </summary>
		public static XElement EquipShopPrice(int level)
		{
			return GameData.Rows("equipshop_price_table").FirstOrDefault(r => (int)r.Attribute("level") >= level);
		}

		// The summon stone's index among the element essences.
		public const int SummonStone = 201;

		/// <summary>
		/// The supporter compose table's row of a grade (its rows run from grade 1 up).
		/// </summary>
		public static XElement ComposeRow(int grade)
		{
			List<XElement> rows = GameData.Rows("supporter_compose_table");
			return grade >= 1 && grade <= rows.Count ? rows[grade - 1] : null;
		}

		/// <summary>
		/// A supporter's origin grade (the client's npcOriginGrade: the npc table's min_index / 5 + 1).
		/// </summary>
		public static int OriginGrade(uint npcCode)
		{
			return ((int?)GameData.Row("npc_table", "npc_code", npcCode.ToString())?.Attribute("min_index") ?? 0) / 5 + 1;
		}

		public static XElement CostumeRow(uint code)
		{
			return GameData.Row("costume_table", "costume_code", code.ToString());
		}

		/// <summary>
		/// A costume code's group (bits 8-23; the grade is the low byte).
		/// </summary>
		public static int CostumeGroup(uint code)
		{
			return (int)((code & 0x00FFFF00) >> 8);
		}

		/// <summary>
		/// The payment method of a currency's consumable code (gold, gems, sub gems).
		/// </summary>
		public static int PaymentOf(uint currency)
		{
			switch (Codes.ConsumableType(currency))
			{
				case Codes.Gold: return Codes.PayGold;
				case Codes.Cash: return Codes.PayCash;
				case Codes.SubCash: return Codes.PaySubCash;
			}
			return 0;
		}

		public static XElement EquipRow(uint code)
		{
			return GameData.Row("equip_table", "equip_code", code.ToString());
		}

		public static int PropertyNumber(string key)
		{
			string value = GameData.Property(key);
			return value == null ? 0 : int.Parse(value);
		}

		/// <summary>
		/// The item's grade (ItemGrade): its rarity, or the equip table's grade when it has none.
		/// </summary>
		public static int Grade(ItemRecord item)
		{
			return item.rarity != 0 ? item.rarity : (int?)EquipRow(item.itemCode)?.Attribute("item_grade") ?? 1;
		}

		public static int EquipType(uint code)
		{
			return (int?)EquipRow(code)?.Attribute("equip_type") ?? 0;
		}

		/// <summary>
		/// The slot of the equip type (the client's EquipSlot.getEquipSlot): weapons below 81 are main
		/// weapons, 81 to 100 sub weapons, then helmet, armor, gloves, shoes, earring, necklace; a ring
		/// is the left ring.
		/// </summary>
		public static int EquipSlotOf(uint code)
		{
			int type = EquipType(code);
			if (type <= 0)
			{
				return -1;
			}
			if (type < 81)
			{
				return MainWeapon;
			}
			if (type <= 100)
			{
				return SubWeapon;
			}
			switch (type)
			{
				case 101: return 2;
				case 102: return 3;
				case 103: return 4;
				case 104: return 5;
				case 121: return 6;
				case 122: return 7;
				case 123: return LeftRing;
			}
			return -1;
		}

		/// <summary>
		/// The part of an equip code (bits 16-23): 2 and 3 are weapons, 4 to 7 gear, 8 to 10 accessories;
		/// the category (CategoryType) and mana shard kind follow it: 1 weaponry, 2 defence, 3 accessories.
		/// </summary>
		public static int Category(uint code)
		{
			int part = (int)((code >> 16) & 0xFF);
			return part <= 3 ? 1 : part <= 7 ? 2 : 3;
		}

		/// <summary>
		/// The client's EquipmentItem.canEquip: armor and accessories fit anyone, a weapon fits the job
		/// whose main or sub weapon type it is.
		/// </summary>
		public static bool CanEquip(Avatar avatar, ItemRecord item)
		{
			int slot = EquipSlotOf(item.itemCode);
			if (item.level <= 0 || slot < 0)
			{
				return false;
			}
			if (slot > SubWeapon)
			{
				return true;
			}
			XElement player = GameData.Row("player_table", "player_code", avatar.PlayerCode.ToString());
			int type = EquipType(item.itemCode);
			return player != null && ((int?)player.Attribute("weapon_type") == type || (int?)player.Attribute("subweapon_type") == type);
		}

		/// <summary>
		/// The rounding of the client's Stats.toInteger: up, counting two decimals.
		/// </summary>
		public static int ToInteger(double value)
		{
			int rounded = (int)Math.Floor(value);
			if ((int)Math.Floor(value * 100) > rounded * 100)
			{
				rounded++;
			}
			return rounded;
		}

		/// <summary>
		/// The gold an item sells for (the client's Inventory.getSellGoldAmount): 10 a level, times the
		/// grade's factor.
		/// </summary>
		public static uint SellGold(int level, int grade)
		{
			double[] factor = { 0, 1, 1.2, 1.5, 3, 6 };
			return (uint)ToInteger(10f * level * (float)(grade < factor.Length ? factor[grade] : 0));
		}

		/// <summary>
		/// The mana shards an item breaks into (the client's Inventory.getDisassembleAmount).
		/// </summary>
		public static int DisassembleAmount(int level, int grade)
		{
			double[] factor = { 0, 0.1, 0.5, 1, 5, 10 };
			return ToInteger(level * (float)(grade < factor.Length ? factor[grade] : 0));
		}

		/// <summary>
		/// The mana shard of a category (weapon, armor or accessory shard of the property table).
		/// </summary>
		public static uint ShardCode(int category)
		{
			string[] keys = { "code.weapon_shard", "code.armor_shard", "code.accessory_shard" };
			return uint.Parse(GameData.Property(keys[category - 1]));
		}

		/// <summary>
		/// The equip enhance table's row of an enchant level.
		/// </summary>
		public static XElement EnhanceRow(int enchant)
		{
			return GameData.Row("equip_enhance_table", "index", enchant.ToString());
		}

		public static int MaxEnchant()
		{
			return GameData.Rows("equip_enhance_table").Select(r => (int)r.Attribute("index") % 100).DefaultIfEmpty(0).Max();
		}

		/// <summary>
		/// The cost of the enchant level (the client's ItemEnhanceCostRate): the gold base of the grade
		/// and the shard base, times the item's level.
		/// </summary>
		public static int EnchantGold(int enchant, int level, int grade)
		{
			string[] bases = { null, "gold_base_normal", "gold_base_masterpiece", "gold_base_artifact", "gold_base_legend", "gold_base_mythic" };
			XElement row = EnhanceRow(enchant);
			if (row == null || grade <= 0 || grade >= bases.Length)
			{
				return 0;
			}
			return ToInteger((float)((double?)row.Attribute(bases[grade]) ?? 0) * level);
		}

		public static int EnchantShards(int enchant, int level)
		{
			XElement row = EnhanceRow(enchant);
			return row == null ? 0 : ToInteger(level * (float)((double?)row.Attribute("shard_base") ?? 0));
		}

		/// <summary>
		/// Takes count of the account's consumable of that code, or refuses when it has fewer.
		/// </summary>
		public static ItemRecord Spend(Account account, uint code, int count, int refusal)
		{
			ItemRecord stack = account.Item(code);
			if (count > 0 && (stack == null || stack.itemCount < count))
			{
				throw new Refused(refusal);
			}
			if (stack != null)
			{
				stack.itemCount -= count;
			}
			return stack;
		}
	}

	public sealed partial class Account
	{
		// Bag and prefix bag expansions bought.
		public uint EquipExpansions;
		public uint PrefixExpansions;

		/// <summary>
		/// The equipment in the bag (worn equipment is the avatars').
		/// </summary>
		public IEnumerable<ItemRecord> Bag
		{
			get { return List("equipments").OfType<ItemRecord>(); }
		}

		public ItemRecord BagItem(ulong uid)
		{
			ItemRecord item = Bag.FirstOrDefault(i => i.uid == uid);
			if (item == null)
			{
				throw new Refused(World.NoSuchItem);
			}
			return item;
		}

		/// <summary>
		/// The bag's room (the client's Inventory.getEquipSlotCount).
		/// </summary>
		public int BagSize
		{
			get
			{
				return World.PropertyNumber("count.max.inventory.equip.count") + (int)EquipExpansions * World.PropertyNumber("count.max.equip.expand.amount");
			}
		}

		public bool BagFull
		{
			get { return Bag.Count() >= BagSize; }
		}

		/// <summary>
		/// The avatar wearing the item, or null.
		/// </summary>
		public Avatar WearerOf(ulong uid, out ItemRecord item)
		{
			foreach (Avatar avatar in Avatars)
			{
				item = avatar.Equipments().FirstOrDefault(i => i.uid == uid);
				if (item != null)
				{
					return avatar;
				}
			}
			item = null;
			return null;
		}

		/// <summary>
		/// An item of the bag or worn by an avatar of the account.
		/// </summary>
		public ItemRecord AnyEquipment(ulong uid)
		{
			ItemRecord item;
			if (WearerOf(uid, out item) != null)
			{
				return item;
			}
			return BagItem(uid);
		}

		/// <summary>
		/// Moves the worn item back to the bag.
		/// </summary>
		public void TakeOff(Avatar avatar, ItemRecord item)
		{
			avatar.List("equipments").Remove(item);
			item.slot = 0;
			List("equipments").Add(item);
		}
	}

	public sealed partial class Avatar
	{
		// The costume group worn (0: none) and whether the costume is hidden (1).
		public short CostumeGroup;
		public short CostumeView;
		// The job quests' state (the client's JobUnlockState: 1, 3, 5 once the first, second, third
		// job quest is taken, 2, 4, 6 once it is cleared).
		public int JobUnlock;

		// SkillCategory of the client.
		public const int ActiveSkill = 1;
		public const int PassiveSkill = 2;
		public const int TransformSkill = 3;
		public const int TransformActiveSkill = 4;

		public IEnumerable<SkillRecord> Skills
		{
			get { return List("skills").OfType<SkillRecord>(); }
		}

		/// <summary>
		/// The skill points left: one a level above the first, less what the skills took (a level of
		/// an active skill two, of a passive one); transform skills take the transform points.
		/// </summary>
		public int SkillPoint
		{
			get { return Level - 1 - Skills.Where(s => s.category != TransformActiveSkill).Sum(s => (s.level - 1) * SkillCost(s.category)); }
		}

		public int TransSkillPoint
		{
			get { return Level - 1 - Skills.Where(s => s.category == TransformActiveSkill).Sum(s => (s.level - 1) * SkillCost(s.category)); }
		}

		public static int SkillCost(int category)
		{
			return category == PassiveSkill ? 1 : 2;
		}

		/// <summary>
		/// The skills of the avatar's job (the player table's active_n, passive_n, t_active_n and
		/// transform), each at its level (the first one unless raised).
		/// </summary>
		public List<SkillRecord> SkillList()
		{
			List<SkillRecord> list = new List<SkillRecord>();
			XElement player = GameData.Row("player_table", "player_code", PlayerCode.ToString());
			if (player == null)
			{
				return list;
			}
			foreach (var (category, column, slots) in new[] { (ActiveSkill, "active_", 6), (PassiveSkill, "passive_", 16), (TransformActiveSkill, "t_active_", 6), (TransformSkill, "transform", 1) })
			{
				for (short slot = 0; slot < slots; slot++)
				{
					if (player.Attribute(category == TransformSkill ? column : column + (slot + 1)) == null)
					{
						continue;
					}
					SkillRecord raised = Skills.FirstOrDefault(s => s.category == category && s.slotIndex == slot);
					list.Add(new SkillRecord { category = (byte)category, slotIndex = slot, level = raised == null ? (byte)1 : raised.level });
				}
			}
			return list;
		}
	}

	/// <summary>
	/// A skill of an avatar above the first level, with the field names of the client's SkillInfo.
	/// </summary>
	public sealed class SkillRecord
	{
		public byte category;
		public short slotIndex;
		public byte level;
	}

	public static class AvatarItems
	{
		public static IEnumerable<ItemRecord> Equipments(this Avatar avatar)
		{
			return avatar.List("equipments").OfType<ItemRecord>();
		}
	}

	// ---- Shops: shops, summons, store purchases ----
	public sealed partial class World
	{
		// Refusals of the shops.
		public static readonly int NotEnoughGold = ErrorCode(3001);
		public static readonly int NotEnoughGems = ErrorCode(3002);
		public static readonly int NotEnoughSubCash = ErrorCode(3003);
		public static readonly int NotEnoughShards = ErrorCode(3004);
		public static readonly int WrongPrice = ErrorCode(3005);
		public static readonly int NotForSale = ErrorCode(3006);
		public static readonly int NoSuchPurchase = ErrorCode(3007);
		public static readonly int NoSuchPost = ErrorCode(3008);
		public static readonly int NoBait = ErrorCode(3009);
		public static readonly int NotEnoughFish = ErrorCode(3010);
		public static readonly int RouletteNotReady = ErrorCode(3011);
		public static readonly int BuyLimitReached = ErrorCode(3012);
		public static readonly int NotEnoughRaidCoins = ErrorCode(3013);
		public static readonly int NotEnoughCarrots = ErrorCode(3014);
		public static readonly int PetSlotsFull = ErrorCode(3015);
		public static readonly int FreeSummonNotReady = ErrorCode(3016);
		public static readonly int NoEventShop = ErrorCode(3017);
		public static readonly int NoSuchBundle = ErrorCode(3018);
		public static readonly int BundleReceivedToday = ErrorCode(3019);

		// The client's RequestResultCode.isUnrecoverablePurchase: a receipt that will never be accepted.
		public const int UnrecoverablePurchase = 0x7D9;

		// What a summon draws is chosen with this.
		public Random Dice = new Random();

		// Store transactions already granted (their receipts' ids).
		public readonly HashSet<string> Transactions = new HashSet<string>();

		// Days a post stays in the box.
		public int PostDays = 7;

		// The chance that a cast gets a bobber event (a chance the player may take).
		public double BobberChance = 0.5;

		// What the roulette gives: a play draws one of these with Dice; the plays of a week that earn
		// a weekly reward (posted), in order; free plays a day (their waits: time.free.gacha.term).
		public List<ItemRecord> RouletteGoods = new List<ItemRecord>
		{
			new ItemRecord { itemCode = 155713537, itemCount = 1000 },
			new ItemRecord { itemCode = 152043521, itemCount = 5 },
			new ItemRecord { itemCode = 152567809, itemCount = 5 },
			new ItemRecord { itemCode = 151519233, itemCount = 10 },
			new ItemRecord { itemCode = 156237825, itemCount = 10 },
			new ItemRecord { itemCode = 153092097, itemCount = 1 },
		};
		public List<KeyValuePair<int, ItemRecord>> RouletteWeekly = new List<KeyValuePair<int, ItemRecord>>
		{
			new KeyValuePair<int, ItemRecord>(5, new ItemRecord { itemCode = 156237825, itemCount = 50 }),
			new KeyValuePair<int, ItemRecord>(15, new ItemRecord { itemCode = 151519233, itemCount = 50 }),
			new KeyValuePair<int, ItemRecord>(30, new ItemRecord { itemCode = 156237825, itemCount = 300 }),
		};
		public int RouletteFreePlays = 5;

		// Minutes between the free summons of the shop (normal, premium).
		public int FreeNormalSummonMinutes = 1440;
		public int FreePremiumSummonMinutes = 2880;

		// The season events whose shop is open: each event group of the event shop table, for the
		// week from the World's start.
		public List<SeasonEventRecord> SeasonEventShops = GameData.Rows("event_shop_table")
			.Select(r => (int)(uint)r.Attribute("event_group_code")).Distinct()
			.Select(g => new SeasonEventRecord { eventGroup = g, startDateUTC = DateTime.UtcNow.Date, endDateUTC = DateTime.UtcNow.Date.AddDays(7) }).ToList();

		private ulong _nextItemId = 1;
		private int _nextCast = 1;
		private long _nextPurchase = 1;
		private ulong _nextPost = 1;

		/// <summary>
		/// A post with an attachment into the account's post box (PostMessageType: 1 custom message,
		/// 2 a message of the post message table by its code, 3 a package by its name).
		/// </summary>
		public PostRecord SendPost(Account account, uint itemCode, int itemCount, string sender, int messageType, int messageIdx, string message)
		{
			PostRecord post = new PostRecord
			{
				id = _nextPost++,
				senderName = sender,
				sendTime = DateTime.UtcNow,
				expireTime = DateTime.UtcNow.AddDays(PostDays),
				messageType = messageType,
				messageIdx = messageIdx,
				message = message,
				itemCode = itemCode,
				itemCount = itemCount,
			};
			account.List("posts").Add(post);
			return post;
		}

		public ulong NewItemId()
		{
			return _nextItemId++;
		}

		public long NewPurchaseIdx()
		{
			return _nextPurchase++;
		}

		/// <summary>
		/// Gives the account count of the item of that code, as the client's inventory takes it:
		/// gold, gems, sub gems and guild coins go to the account's balance, guild points to its guild's,
		/// an equipment is a new item, a supporter card joins the supporters, any other consumable stacks
		/// on the account's one item of that code. The record of what was given (the stack's id, the code,
		/// the count given).
		/// </summary>
		public ItemRecord Grant(Account account, uint code, int count, ushort level = 1)
		{
			ItemRecord given = new ItemRecord { uid = NewItemId(), itemCode = code, itemCount = count, level = level };
			switch (Codes.Type(code))
			{
				case Codes.Consumable:
					int type = Codes.ConsumableType(code);
					if (type == Codes.Gold && Codes.Index(code) == 1)
					{
						account.Gold += (uint)count;
					}
					else if (type == Codes.Cash)
					{
						account.Cash += (uint)count;
					}
					else if (type == Codes.SubCash)
					{
						account.SubCash += (uint)count;
					}
					else if (type == Codes.Gold && Codes.Index(code) == Codes.GuildCoin)
					{
						account.GuildCoin += (uint)count;
					}
					else if (type == Codes.Gold && Codes.Index(code) == Codes.GuildPoint)
					{
						GuildRecord guild;
						if (Guilds.TryGetValue((int)account.GuildId, out guild))
						{
							guild.Point += count;
						}
					}
					else
					{
						ItemRecord stack = account.Item(code);
						if (stack == null)
						{
							stack = new ItemRecord { uid = given.uid, itemCode = code };
							account.List("items").Add(stack);
						}
						stack.itemCount += count;
						given.uid = stack.uid;
						break;
					}
					// A balance is no item of the inventory: its record has no id (the client adds
					// the amount once, from the reward it shows).
					given.uid = 0;
					break;
				case Codes.Equipment:
					given.itemCount = 1;
					account.List("equipments").Add(new ItemRecord { uid = given.uid, itemCode = code, itemCount = 1, level = level });
					break;
				case Codes.Npc:
					account.AddSupporter(code);
					break;
				case Codes.SeasonBundle:
					// A season bundle: its item every day, for its days (season bundle table).
					XElement bundle = GameData.Row("season_bundle_table", "season_bundle_code", code.ToString());
					account.List("seasonBundles").RemoveAll(b => ((SeasonBundleRecord)b).bundleId == (int)code);
					account.List("seasonBundles").Add(new SeasonBundleRecord
					{
						bundleId = (int)code,
						itemCode = (int)(uint)bundle.Attribute("bundle_item_code"),
						itemCount = (int)bundle.Attribute("bundle_item_count"),
						startTime = DateTime.UtcNow,
						endTime = DateTime.UtcNow.AddDays((int)bundle.Attribute("bundle_duration")),
					});
					break;
			}
			return given;
		}

		/// <summary>
		/// The items of a package group (package table): a season bundle starts running, the others
		/// go to the post under the name of the shop item bought.
		/// </summary>
		public void GivePackage(Account account, uint group, uint shopItemCode)
		{
			foreach (XElement item in GameData.Rows("package_table").Where(r => (int)r.Attribute("package_group") == Codes.Index(group)))
			{
				uint code = (uint)item.Attribute("package_item_code");
				if (Codes.Type(code) == Codes.SeasonBundle)
				{
					Grant(account, code, 1);
					continue;
				}
				SendPost(account, code, (int)item.Attribute("package_item_count"), "Shop", 3, (int)shopItemCode, string.Empty);
			}
		}

		/// <summary>
		/// A supporter card summoned with a coupon of the consumable item table: the coupon's
		/// effect_code_1 names the role it summons (RoleType 1 to 3; any other value, any role); the
		/// card is one of the supporters of the npc table (npc_type 2) of that role, at the first grade
		/// of its group, drawn with Dice. It joins the account's supporters.
		/// </summary>
		public ItemRecord Summon(Account account, uint coupon)
		{
			XElement couponRow = GameData.Row("consumable_item_table", "consumable_item_code", coupon.ToString());
			int role;
			if (couponRow == null || !int.TryParse((string)couponRow.Attribute("effect_code_1"), out role) || role < 1 || role > 3)
			{
				role = 0;
			}
			List<uint> cards = GameData.Rows("npc_table")
				.Where(r => (int?)r.Attribute("npc_type") == 2 && (role == 0 || (int?)r.Attribute("role_type") == role))
				.Select(r => (uint)r.Attribute("npc_code")).GroupBy(Codes.NpcGroup).Select(g => g.Min()).ToList();
			if (cards.Count == 0)
			{
				throw new Refused(NotForSale);
			}
			uint card = cards[Dice.Next(cards.Count)];
			account.AddSupporter(card);
			return new ItemRecord { itemCode = card, itemCount = 1 };
		}

		/// <summary>
		/// The casts a bait bought gives (count.fish.bait), each with a bobber event or not.
		/// </summary>
		public List<FishCast> NewCasts(Account account)
		{
			for (int i = PropertyNumber("count.fish.bait"); i > 0; i--)
			{
				account.Casts.Add(new FishCast { fishId = _nextCast++, bobberEvent = Dice.NextDouble() < BobberChance, endTimeUTC = DateTime.UtcNow.AddSeconds(10) });
			}
			return account.Casts;
		}

		/// <summary>
		/// What a cast of the account hooks: a fish of the fish table drawn with Dice, each grade half
		/// as likely as the one below; a bobber event's chance taken leaves the lowest grade out. The
		/// fish goes to the bowl; its record there.
		/// </summary>
		public FishRecord Hook(Account account, int fishId, bool chance)
		{
			FishCast cast = account.Casts.Find(f => f.fishId == fishId);
			if (cast == null)
			{
				throw new Refused(NoBait);
			}
			account.Casts.Remove(cast);
			List<XElement> fish = GameData.Rows("fish_table");
			int lowest = fish.Min(r => (int)r.Attribute("grade"));
			if (cast.bobberEvent && chance && fish.Any(r => (int)r.Attribute("grade") > lowest))
			{
				fish = fish.Where(r => (int)r.Attribute("grade") > lowest).ToList();
			}
			int top = fish.Max(r => (int)r.Attribute("grade"));
			int draw = Dice.Next(fish.Sum(r => 1 << (top - (int)r.Attribute("grade"))));
			XElement caught = fish.First(r => (draw -= 1 << (top - (int)r.Attribute("grade"))) < 0);
			FishRecord kept = account.Fish(Codes.FishKind((uint)caught.Attribute("fish_code")));
			kept.value++;
			return kept;
		}

		/// <summary>
		/// The account's roulette, its day's free plays and its week's plays started over when a new
		/// day or week (from Monday, UTC) began.
		/// </summary>
		public RouletteRecord Roulette(Account account)
		{
			RouletteRecord r = account.Roulette;
			DateTime now = DateTime.UtcNow;
			if (r.DayUTC != now.Date)
			{
				r.DayUTC = now.Date;
				r.UseCount = 0;
				r.ConnectUTC = now;
				r.ConnectMinute = 0;
			}
			if (now >= r.WeekEndUTC)
			{
				r.WeeklyUseCount = 0;
				r.WeeklyRewardCount = 0;
				r.WeekEndUTC = now.Date.AddDays(7 - ((int)now.DayOfWeek + 6) % 7);
			}
			return r;
		}

		/// <summary>
		/// A play of the roulette: one of the goods, drawn with Dice, goes to the post; the week's plays
		/// count up and a weekly reward reached goes to the post too (RouletteReward of the client).
		/// </summary>
		public object PlayRoulette(Account account, int cashCost)
		{
			RouletteRecord r = Roulette(account);
			ItemRecord goods = RouletteGoods[Dice.Next(RouletteGoods.Count)];
			SendPost(account, goods.itemCode, goods.itemCount, "Roulette", 1, 0, "The roulette's reward.");
			r.WeeklyUseCount++;
			ItemRecord weekly = RouletteWeekly.Where(m => m.Key == r.WeeklyUseCount).Select(m => m.Value).FirstOrDefault();
			if (weekly != null)
			{
				r.WeeklyRewardCount++;
				SendPost(account, weekly.itemCode, weekly.itemCount, "Roulette", 1, 0, "The roulette's weekly reward.");
			}
			return new
			{
				item = new { itemCode = goods.itemCode, itemCount = goods.itemCount },
				cashCost,
				leftCount = RouletteFreePlays - r.UseCount,
				weeklyUseCount = r.WeeklyUseCount,
				weeklyRewardItem = weekly == null ? null : new { itemCode = weekly.itemCode, itemCount = weekly.itemCount },
			};
		}

		/// <summary>
		/// The minutes of the account's connection a free play of the day needs (time.free.gacha.term,
		/// one wait a play); false when the day's free plays are used.
		/// </summary>
		public bool FreePlayReady(RouletteRecord r)
		{
			string[] waits = GameData.Property("time.free.gacha.term").Split('/');
			if (r.UseCount >= RouletteFreePlays)
			{
				return false;
			}
			double minutes = r.ConnectMinute + (DateTime.UtcNow - r.ConnectUTC).TotalMinutes;
			return minutes > int.Parse(waits[Math.Min(r.UseCount, waits.Length - 1)]);
		}

		/// <summary>
		/// A summon coupon counts toward its mileage (premium: not paid in gold); at the client's
		/// mileage maximum (100) the mileage reward (code.normal/premiumMileageReward) goes to the
		/// post and the count starts over. 1 when it did.
		/// </summary>
		public int CountMileage(Account account, bool premium, int summons)
		{
			int[] mileage = account.Mileage;
			mileage[premium ? 1 : 0] += summons;
			if (mileage[premium ? 1 : 0] < 100)
			{
				return 0;
			}
			mileage[premium ? 1 : 0] = 0;
			SendPost(account, uint.Parse(GameData.Property(premium ? "code.premiumMileageReward" : "code.normalMileageReward")), 1, "Shop", 1, 0, "The summons' mileage reward.");
			return 1;
		}

		/// <summary>
		/// A pet summoned with a pet coupon: one of the pet table's groups, drawn with Dice, at its
		/// first grade. It joins the account's pets, unless the pet bag is full.
		/// </summary>
		public PetRecord SummonPet(Account account)
		{
			if (account.List("pets").Count >= account.PetBagSize)
			{
				throw new Refused(PetSlotsFull);
			}
			List<uint> pets = GameData.Rows("pet_table").Select(r => (uint)r.Attribute("pet_code")).GroupBy(Codes.NpcGroup).Select(g => g.Min()).ToList();
			uint code = pets[Dice.Next(pets.Count)];
			PetRecord pet = new PetRecord { petId = NewItemId(), petCode = (uint)Codes.NpcGroup(code), grade = (byte)(code & 0xFF), partyNo = -1, slot = -1, skillLevel = 1, lastUseAPTime = DateTime.UtcNow };
			account.List("pets").Add(pet);
			return pet;
		}

		/// <summary>
		/// Takes the price from the account's balance, or refuses when it falls short.
		/// </summary>
		public void Charge(Account account, int paymentMethod, uint cost)
		{
			switch (paymentMethod)
			{
				case Codes.PayGold:
					if (account.Gold < cost) throw new Refused(NotEnoughGold);
					account.Gold -= cost;
					break;
				case Codes.PayCash:
					if (account.Cash < cost) throw new Refused(NotEnoughGems);
					account.Cash -= cost;
					break;
				case Codes.PaySubCash:
					if (account.SubCash < cost) throw new Refused(NotEnoughSubCash);
					account.SubCash -= cost;
					break;
				case Codes.PayWeaponShard:
				case Codes.PayArmorShard:
				case Codes.PayAccessoryShard:
					// The mana shards of the consumable item table (type ManaShard, index 1 to 3).
					ItemRecord shards = account.Item(Codes.Consumable << 24 | (uint)Codes.ManaShard << 19 | (uint)(paymentMethod - Codes.PayWeaponShard + 1));
					if (shards == null || shards.itemCount < cost) throw new Refused(NotEnoughShards);
					shards.itemCount -= (int)cost;
					break;
				case Codes.PayRaidCoin:
					if (account.RaidCoin < cost) throw new Refused(NotEnoughRaidCoins);
					account.RaidCoin -= cost;
					break;
				default:
					if (paymentMethod > Codes.PayFish && paymentMethod < Codes.PayFishEnd)
					{
						// Fish of the bowl (the fish of that kind).
						FishRecord fish = account.Fish(paymentMethod);
						if (fish.value < cost) throw new Refused(NotEnoughFish);
						fish.value -= (int)cost;
						break;
					}
					// Real money goes through the store's purchase; other means are no shop's price.
					throw new Refused(WrongPrice);
			}
		}
	}

	public sealed partial class Account
	{
		/// <summary>
		/// Store purchases opened by this account, by their index.
		/// </summary>
		public readonly Dictionary<long, Purchase> Purchases = new Dictionary<long, Purchase>();

		// The casts of the bait bought and not yet fished.
		public readonly List<FishCast> Casts = new List<FishCast>();

		public readonly RouletteRecord Roulette = new RouletteRecord();
		// Summons toward the normal and the premium mileage.
		public readonly int[] Mileage = new int[2];
		// When the account last took the free summon of a shop item, by its code.
		public readonly Dictionary<uint, DateTime> FreeSummons = new Dictionary<uint, DateTime>();
		// Shop items bought, by shop item code (for buy limits).
		public readonly Dictionary<uint, short> ShopBuys = new Dictionary<uint, short>();
		public byte PetSlots = 1;
		// Carrot points exchanged today (steps of the subcash reward table), and the day.
		public byte CashPointUsed;
		public DateTime CashPointDayUTC;

		/// <summary>
		/// The bowl's fish of a kind (its payment method), a new empty one if there is none.
		/// </summary>
		public FishRecord Fish(int kind)
		{
			FishRecord fish = List("fish").OfType<FishRecord>().FirstOrDefault(f => f.type == kind);
			if (fish == null)
			{
				fish = new FishRecord { type = kind };
				List("fish").Add(fish);
			}
			return fish;
		}

		/// <summary>
		/// The account's item of that code (consumables stack on one item).
		/// </summary>
		public ItemRecord Item(uint code)
		{
			return List("items").OfType<ItemRecord>().FirstOrDefault(i => i.itemCode == code);
		}

		public IEnumerable<PostRecord> Posts
		{
			get { return List("posts").OfType<PostRecord>(); }
		}

		public IEnumerable<SupporterRecord> Supporters
		{
			get { return List("supporters").OfType<SupporterRecord>(); }
		}

		/// <summary>
		/// A supporter card: a supporter of a group the account has counts as one more card of it.
		/// </summary>
		public void AddSupporter(uint npcCode)
		{
			SupporterRecord same = Supporters.FirstOrDefault(s => Codes.NpcGroup(s.npcCode) == Codes.NpcGroup(npcCode));
			if (same != null)
			{
				same.cardCount++;
				return;
			}
			List("supporters").Add(new SupporterRecord { npcCode = npcCode, level = 1, skillLevel = 0 });
		}
	}

	/// <summary>
	/// An item of an account, with the field names of the client's ItemInfo.
	/// </summary>
	public sealed class ItemRecord
	{
		public ulong uid;
		public uint itemCode;
		public int itemCount;
		public sbyte slot;
		public ushort level = 1;
		public byte lockState;
		public uint prefixCode1;
		public uint prefixCode2;
		public uint optionCode1;
		public uint optionCode2;
		public uint optionCode3;
		public uint enchant;
		public byte rarity;
		public short levelup_count;
		public byte blessed1;
		public byte blessed2;
		public uint mythOption;
	}

	/// <summary>
	/// A supporter of an account, with the field names of the client's SupporterInfo.
	/// </summary>
	public sealed class SupporterRecord
	{
		public uint npcCode;
		public ushort level;
		public ulong experience;
		public ushort skillLevel;
		public List<ItemRecord> equipments = new List<ItemRecord>();
		public int state;
		public ushort cardCount;
	}

	/// <summary>
	/// A post in an account's post box, with the field names of the client's PostData.
	/// </summary>
	public sealed class PostRecord
	{
		public ulong id;
		public string senderName;
		public DateTime sendTime;
		public DateTime expireTime;
		public int messageType;
		public int messageIdx;
		public string message;
		public uint itemCode;
		public int itemCount;
		public int categoryType;
	}

	/// <summary>
	/// A season bundle bought, with the field names of the client's SeasonBundleInfo.
	/// </summary>
	public sealed class SeasonBundleRecord
	{
		public int bundleType;
		public int bundleId;
		public int itemCode;
		public int itemCount;
		public short receivecount;
		public DateTime startTime;
		public DateTime endTime;
		public DateTime receiptTime;
	}

	/// <summary>
	/// An account's roulette: the day's free plays and connection, the week's plays.
	/// </summary>
	public sealed class RouletteRecord
	{
		public DateTime DayUTC;
		public int UseCount;
		public DateTime ConnectUTC;
		public int ConnectMinute;
		public int WeeklyUseCount;
		public int WeeklyRewardCount;
		public DateTime WeekEndUTC;
	}

	/// <summary>
	/// A season event running, with the field names of the client's SeasonEventCommonInfo.
	/// </summary>
	public sealed class SeasonEventRecord
	{
		public int eventGroup;
		public DateTime startDateUTC;
		public DateTime endDateUTC;
	}

	/// <summary>
	/// A pet of an account, with the field names of the client's PetInfo (its code is its group).
	/// </summary>
	public sealed class PetRecord
	{
		public ulong petId;
		public uint petCode;
		public byte grade;
		public byte lockState;
		public sbyte partyNo;
		public sbyte slot;
		public uint activeSkill;
		public byte skillLevel;
		public ushort activePoint;
		public DateTime lastUseAPTime;
	}

	/// <summary>
	/// A kind of fish in a bowl and how many (the client's Fish: the kind is its payment method).
	/// </summary>
	public sealed class FishRecord
	{
		public int type;
		public int value;
	}

	/// <summary>
	/// A cast of the rod, with the field names of the client's FishInfo.
	/// </summary>
	public sealed class FishCast
	{
		public int fishId;
		public bool bobberEvent;
		public DateTime endTimeUTC;
	}

	/// <summary>
	/// A store purchase the client opened (purchase/new), granted once its receipt checks out.
	/// </summary>
	public sealed class Purchase
	{
		public long Idx;
		public uint ShopItemCode;
		public string ProductId;
		public DateTime StartUTC;
		public string TransactionId;
	}

	/// <summary>
	/// The parts of the client's data codes the server reads: the code type in the top byte; a
	/// consumable's type in bits 19-23 and its index below; an npc's group in bits 8-23.
	/// </summary>
	public static class Codes
	{
		public const int Npc = 4;
		public const int Consumable = 9;
		public const int Equipment = 2;
		public const int PackageGroup = 72;
		public const int SeasonBundle = 74;

		// ConsumableItemType.
		public const int ManaShard = 0x01;
		public const int Shoes = 0x07;
		public const int RaidTicket = 0x08;
		public const int CashPoint = 0x13;
		public const int Gold = 0x09;
		public const int Cash = 0x0A;
		public const int SubCash = 0x0B;
		public const int ItemCoupon = 0x0C;
		public const int ItemCoupon10 = 0x0D;
		// Indexes of the gold type: guild coins, guild points.
		public const int GuildCoin = 101;
		public const int GuildPoint = 102;

		// PaymentMethod.
		public const int PayGold = 1;
		public const int PayCash = 2;
		public const int PaySubCash = 3;
		public const int PayRealMoney = 5;
		public const int PayWeaponShard = 6;
		public const int PayArmorShard = 7;
		public const int PayAccessoryShard = 8;
		public const int PayRaidCoin = 11;
		// Fish are paid with the kinds between these (a fish's kind is its index).
		public const int PayFish = 100;
		public const int PayFishEnd = 500;

		public static int Type(uint code)
		{
			return (int)(code >> 24);
		}

		public static int ConsumableType(uint code)
		{
			return Type(code) == Consumable ? (int)((code & 0x00FF0000) >> 19) : 0;
		}

		public static int Index(uint code)
		{
			return (int)(code & 0x0007FFFF);
		}

		/// <summary>
		/// The kind of a fish (its index, which is the payment method it pays as).
		/// </summary>
		public static int FishKind(uint code)
		{
			return (int)(code & 0x00FFFFFF);
		}

		public static int NpcGroup(uint code)
		{
			return (int)((code & 0xFFFF00) >> 8);
		}
	}

	/// <summary>
	/// The rows of the shipped data tables (Resources/tables/*.xml), as the client loads them.
	/// </summary>
	public static class GameData
	{
		private static readonly Dictionary<string, List<XElement>> _tables = new Dictionary<string, List<XElement>>();

		public static List<XElement> Rows(string table)
		{
			lock (_tables)
			{
				List<XElement> rows;
				if (!_tables.TryGetValue(table, out rows))
				{
					string file = Path.Combine(Folder(), table + ".xml");
					rows = File.Exists(file) ? XDocument.Load(file).Root.Elements().ToList() : new List<XElement>();
					_tables[table] = rows;
				}
				return rows;
			}
		}

		/// <summary>
		/// The row whose attribute key holds value.
		/// </summary>
		public static XElement Row(string table, string key, string value)
		{
			return Rows(table).FirstOrDefault(r => (string)r.Attribute(key) == value);
		}

		public static string Property(string key)
		{
			XElement row = Row("property_table", "key", key);
			return row == null ? null : (string)row.Attribute("value");
		}

		/// <summary>
		/// The tables beside the program (the tests' output) or in the checkout it runs from.
		/// </summary>
		private static string Folder()
		{
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			{
				for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					string folder = Path.Combine(dir.FullName, "Resources", "tables");
					if (Directory.Exists(folder)) return folder;
				}
			}
			return Path.Combine(AppContext.BaseDirectory, "Resources", "tables");
		}
	}

	// ---- Social: friends, post ----
	public sealed partial class World
	{
		// Refusals of the social contents.
		public static readonly int NoSuchPlayer = ErrorCode(2001);
		public static readonly int AlreadyFriends = ErrorCode(2002);
		public static readonly int FriendListFull = ErrorCode(2003);
		public static readonly int AlreadyRequested = ErrorCode(2004);
		public static readonly int NoFriendRequest = ErrorCode(2005);
		public static readonly int NotFriend = ErrorCode(2006);
		public static readonly int AlreadySent = ErrorCode(2007);
		public static readonly int NoSuchCoupon = ErrorCode(2008);
		public static readonly int CouponUsed = ErrorCode(2009);
		public static readonly int NoSuchQuest = ErrorCode(2010);
		public static readonly int QuestTaken = ErrorCode(2011);
		public static readonly int QuestNotTaken = ErrorCode(2012);
		public static readonly int QuestNotDone = ErrorCode(2013);
		public static readonly int NoSuchAchievement = ErrorCode(2014);
		public static readonly int AchievementNotDone = ErrorCode(2015);
		public static readonly int AchievementRewarded = ErrorCode(2016);
		public static readonly int NoSuchBond = ErrorCode(2017);
		public static readonly int BondActive = ErrorCode(2018);
		public static readonly int BondIncomplete = ErrorCode(2019);
		public static readonly int NoSuchEventQuest = ErrorCode(2020);
		public static readonly int EventQuestNotDone = ErrorCode(2021);
		public static readonly int EventQuestRewarded = ErrorCode(2022);
		public static readonly int NoSuchWorldReward = ErrorCode(2023);
		public static readonly int WorldRewardNotReached = ErrorCode(2024);
		public static readonly int WorldRewardTaken = ErrorCode(2025);
		public static readonly int NoSuchPackage = ErrorCode(2026);
		public static readonly int PackageNotBought = ErrorCode(2027);
		public static readonly int PackageNotReached = ErrorCode(2028);
		public static readonly int PackageRewarded = ErrorCode(2029);

		// QuestType and QuestTargetType of the client.
		public const byte TownQuest = 1;
		public const byte ChallengeQuest = 2;
		public const byte JobQuest1 = 4;
		public const byte JobQuest3 = 6;
		public const short TransformCount = 220;
		public const short CharacterReachLevel = 200;
		public const short OwnGoldAmount = 250;
		public const short JobChangeOwnGoldAmount = 99;

		// How many town quests are on offer at a time.
		public int TownQuests = 3;

		// The service coupons (a code of 16 characters: the gift it sends by post, item code and
		// count), each usable once by an account.
		public Dictionary<string, KeyValuePair<uint, int>> Coupons = new Dictionary<string, KeyValuePair<uint, int>>
		{
			{ "WELCOMEGIFT00001", new KeyValuePair<uint, int>(156237825, 300) },
		};

		// The event quests the World runs, for a week from its start: a supporter of Lyra's group
		// raised to level 1, for 50 gems.
		public List<EventQuestRecord> EventQuests = new List<EventQuestRecord>
		{
			new EventQuestRecord { quest_code = 1, target_type = SupporterLevel, target_value = 1, condition_value1 = 102, itemCode = 156237825, itemCount = 50,
				s_timeUTC = DateTime.UtcNow.Date, e_timeUTC = DateTime.UtcNow.Date.AddDays(7) },
		};

		// The client's EventQuestType that the server counts.
		public const int SupporterLevel = 202;

		/// <summary>
		/// An event quest's count for the account (up to its target): for a supporter's quest, the
		/// highest level of the account's supporters of its group.
		/// </summary>
		public static int EventQuestCount(Account account, EventQuestRecord quest)
		{
			int count = quest.target_type == SupporterLevel
				? account.Supporters.Where(s => Codes.NpcGroup(s.npcCode) == quest.condition_value1).Select(s => (int)s.level).DefaultIfEmpty(0).Max() : 0;
			return Math.Min(count, quest.target_value);
		}

		/// <summary>
		/// An event quest's progress for the account, as the client's EventQuestInfo.
		/// </summary>
		public static object EventQuestProgress(Account account, EventQuestRecord quest)
		{
			return new
			{
				accountId = account.Id, quest_code = quest.quest_code, target_type = quest.target_type, target_value = quest.target_value,
				currentCount = EventQuestCount(account, quest), is_cleared = (byte)(account.EventQuestsRewarded.Contains(quest.quest_code) ? 1 : 0),
				s_timeUTC = quest.s_timeUTC, e_timeUTC = quest.e_timeUTC,
			};
		}

		public IEnumerable<EventQuestRecord> RunningEventQuests
		{
			get { return EventQuests.Where(q => q.s_timeUTC <= DateTime.UtcNow && DateTime.UtcNow < q.e_timeUTC); }
		}

		// The limits of the property table (count.max.friend.count, count.max.propose.friend.count,
		// count.max.proposed.friend.count) and the cash points a gift to a friend earns.
		public int MaxFriends = int.Parse(GameData.Property("count.max.friend.count"));
		public int MaxProposes = int.Parse(GameData.Property("count.max.propose.friend.count"));
		public int MaxProposed = int.Parse(GameData.Property("count.max.proposed.friend.count"));
		public int FriendGiftPoint = 1;

		public Account FindAccountByNickname(string nickname)
		{
			Account account = Accounts.Values.FirstOrDefault(a => a.Nickname == nickname && a.Avatars.Count > 0);
			if (account == null)
			{
				throw new Refused(NoSuchPlayer);
			}
			return account;
		}

		/// <summary>
		/// The accounts that asked this one to be friends.
		/// </summary>
		public IEnumerable<Account> FriendRequestsTo(Account account)
		{
			return Accounts.Values.Where(a => a.FriendRequests.ContainsKey(account.Id));
		}

		public void RequestFriend(Account from, Account to)
		{
			if (from == to || to.Avatars.Count == 0)
			{
				throw new Refused(NoSuchPlayer);
			}
			if (from.Friends.ContainsKey(to.Id))
			{
				throw new Refused(AlreadyFriends);
			}
			if (from.FriendRequests.ContainsKey(to.Id))
			{
				throw new Refused(AlreadyRequested);
			}
			if (from.FriendRequests.Count >= MaxProposes || FriendRequestsTo(to).Count() >= MaxProposed)
			{
				throw new Refused(FriendListFull);
			}
			from.FriendRequests[to.Id] = DateTime.UtcNow;
		}

		/// <summary>
		/// The request of from to me becomes a friendship of both; a request of mine to from goes too.
		/// </summary>
		public void AcceptFriend(Account me, Account from)
		{
			if (!from.FriendRequests.ContainsKey(me.Id))
			{
				throw new Refused(NoFriendRequest);
			}
			if (me.Friends.Count >= MaxFriends || from.Friends.Count >= MaxFriends)
			{
				throw new Refused(FriendListFull);
			}
			from.FriendRequests.Remove(me.Id);
			me.FriendRequests.Remove(from.Id);
			DateTime now = DateTime.UtcNow;
			me.Friends[from.Id] = new Friendship { SinceUTC = now };
			from.Friends[me.Id] = new Friendship { SinceUTC = now };
		}

		public void RemoveFriend(Account me, Account friend)
		{
			if (!me.Friends.Remove(friend.Id))
			{
				throw new Refused(NotFriend);
			}
			friend.Friends.Remove(me.Id);
		}

		/// <summary>
		/// A gift to a friend, once a day each; the points it earns the sender.
		/// </summary>
		public int SendFriendGift(Account me, Account friend)
		{
			Friendship friendship;
			if (!me.Friends.TryGetValue(friend.Id, out friendship))
			{
				throw new Refused(NotFriend);
			}
			if (DateTime.UtcNow - friendship.SentUTC < TimeSpan.FromDays(1))
			{
				throw new Refused(AlreadySent);
			}
			friendship.SentUTC = DateTime.UtcNow;
			return FriendGiftPoint;
		}

		private ulong _nextMessage = 1;

		/// <summary>
		/// A new account's welcome gift (a post each) and the operator's welcome message.
		/// </summary>
		public void Welcome(Account account)
		{
			foreach (KeyValuePair<uint, int> gift in StartPosts)
			{
				SendPost(account, gift.Key, gift.Value, "GM", 1, 0, "Welcome gift");
			}
			SendGmMessage(account, "GM", "Welcome", StartMessage);
		}

		public GmMessageRecord SendGmMessage(Account account, string sender, string title, string contents)
		{
			GmMessageRecord message = new GmMessageRecord
			{
				messageId = _nextMessage++,
				accountId = account.Id,
				senderName = sender,
				title = title,
				contents = contents,
				expireDateUTC = DateTime.UtcNow.AddDays(PostDays),
			};
			account.List("messages").Add(message);
			return message;
		}

		/// <summary>
		/// The quests on offer to the avatar (quest table, up to its level): town quests, renewed at
		/// the hour those not taken end, the first challenge of each line, and the job quest of the
		/// step after the last cleared.
		/// </summary>
		public void OfferQuests(Account account, Avatar avatar)
		{
			avatar.List("quests").RemoveAll(q => q is QuestRecord && ((QuestRecord)q).quest_type == TownQuest && ((QuestRecord)q).is_accepted == 0
				&& ((QuestRecord)q).end_Time <= DateTime.UtcNow);
			List<XElement> rows = GameData.Rows("quest_table").Where(r => (int)r.Attribute("quest_level") <= avatar.Level).ToList();
			HashSet<uint> following = new HashSet<uint>(GameData.Rows("quest_table").Select(r => (uint?)r.Attribute("next_quest") ?? 0));
			foreach (XElement row in rows.Where(r => (int)r.Attribute("quest_type") == TownQuest))
			{
				if (avatar.Quests().Count(q => q.quest_type == TownQuest && q.is_cleared == 0) >= TownQuests)
				{
					break;
				}
				Offer(avatar, (uint)row.Attribute("quest_code"));
			}
			foreach (XElement row in rows.Where(r => (int)r.Attribute("quest_type") == ChallengeQuest && !following.Contains((uint)r.Attribute("quest_code"))
				|| (int)r.Attribute("quest_type") == JobQuest1 + avatar.JobUnlock / 2))
			{
				Offer(avatar, (uint)row.Attribute("quest_code"));
			}
		}

		/// <summary>
		/// A quest of the table on offer to the avatar, unless it has it already; a town quest is
		/// offered until the next hour.
		/// </summary>
		public void Offer(Avatar avatar, uint code)
		{
			XElement row = GameData.Row("quest_table", "quest_code", code.ToString());
			if (row == null || avatar.Quests().Any(q => q.quest_code == code))
			{
				return;
			}
			DateTime now = DateTime.UtcNow;
			avatar.List("quests").Add(new QuestRecord
			{
				quest_code = code,
				quest_type = (byte)(int)row.Attribute("quest_type"),
				target_type = (short)(int)row.Attribute("target_type"),
				target_value = (uint)row.Attribute("target_value"),
				reward_item_1 = (uint?)row.Attribute("reward_item_1") ?? 0,
				reward_amount_1 = (uint?)row.Attribute("reward_amount_1") ?? 0,
				reward_item_2 = (uint?)row.Attribute("reward_item_2") ?? 0,
				reward_amount_2 = (uint?)row.Attribute("reward_amount_2") ?? 0,
				end_Time = (int)row.Attribute("quest_type") == TownQuest ? new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0, DateTimeKind.Utc).AddHours(1) : DateTime.MaxValue,
			});
		}

		/// <summary>
		/// A taken quest's progress: what the account holds for gold and level quests, else what was
		/// counted since it was taken (up to its target).
		/// </summary>
		public static uint QuestCount(Account account, Avatar avatar, QuestRecord quest)
		{
			switch (quest.target_type)
			{
				case OwnGoldAmount:
				case JobChangeOwnGoldAmount:
					return account.Gold;
				case CharacterReachLevel:
					return avatar.Level;
			}
			return quest.currentCount;
		}

		/// <summary>
		/// Counts for the avatar's taken quests of a target type.
		/// </summary>
		public static void QuestProgress(Avatar avatar, short targetType, uint count)
		{
			foreach (QuestRecord quest in avatar.Quests().Where(q => q.is_accepted != 0 && q.is_cleared == 0 && q.target_type == targetType))
			{
				quest.currentCount = Math.Min(quest.target_value, quest.currentCount + count);
			}
		}

		/// <summary>
		/// A reward: cash points at once, anything else by post; the record of what was given.
		/// </summary>
		public ItemRecord SendReward(Account account, uint code, int count)
		{
			if (Codes.ConsumableType(code) == Codes.CashPoint)
			{
				account.CashPoint += (uint)count;
			}
			else
			{
				SendPost(account, code, count, "GM", 2, RewardMessage, string.Empty);
			}
			return new ItemRecord { itemCode = code, itemCount = count };
		}

		/// <summary>
		/// The client's AccountAchievementRecord of what the server counts: the stages the avatars
		/// cleared, and whether the account is in a guild.
		/// </summary>
		public static object AchievementRecord(Account account)
		{
			return new
			{
				stage = account.Avatars.Sum(v => v.List("stages").Count),
				guildJoin = account.GuildId != 0 ? 1 : 0,
			};
		}

		/// <summary>
		/// Whether the account did what the achievement (its row of the achievement table) asks: a
		/// count of the record reaches its value, or so many characters (check_value2) reach its level.
		/// </summary>
		public static bool AchievementDone(Account account, XElement row)
		{
			uint value = (uint?)row.Attribute("check_value1") ?? 0;
			switch ((int)row.Attribute("target_type"))
			{
				case StageClearCount:
					return account.Avatars.Sum(v => v.List("stages").Count) >= value;
				case GuildJoin:
					return account.GuildId != 0;
				case AvatarsLevelCount:
				case AvatarLevelTowerFreeKey:
					return account.Avatars.Count(v => v.Level >= value) >= ((uint?)row.Attribute("check_value2") ?? 0);
			}
			return false;
		}

		// AchievementTargetType of the client (those the server counts).
		public const int StageClearCount = 1;
		public const int AvatarsLevelCount = 5;
		public const int GuildJoin = 8;
		public const int AvatarLevelTowerFreeKey = 10;

		/// <summary>
		/// What a world clear reward (its row of the world reward table) counts for the avatar: the
		/// stages of its nation cleared on very hard (triple stars: 1), those of them with the SSS
		/// rank (triple S: 2), or all those cleared (clear stars: 3).
		/// </summary>
		public static int WorldClearCount(Avatar avatar, XElement row)
		{
			int type = (int)row.Attribute("rewardType");
			return avatar.List("stages").OfType<StageClear>().Count(s => ((s.sceneCode >> 16) & 0xFF) == (int)row.Attribute("nation")
				&& (type == 3 || ((s.sceneCode >> 4) & 0xF) == VeryHard) && (type != 2 || s.clearRank == SSSRank));
		}

		// The client's StageDifficulty.VeryHard and ClearRank SSS.
		public const int VeryHard = 3;
		public const int SSSRank = 6;

		// The group of the attendance reward tables that every account attends (the event's group
		// is the running event's).
		public const short AttendanceGroup = 1;

		// The post message (post message table) of a reward.
		public const int RewardMessage = 771751937;

		/// <summary>
		/// The days of an attendance group (its row of the group table, code of day 0).
		/// </summary>
		public static int AttendanceDays(int group)
		{
			XElement row = GameData.Row("attendance_reward_group_table", "attendance_reward_group_code", AttendanceRewardCode(group, 0).ToString());
			return row == null ? 0 : (int)row.Attribute("total_days");
		}

		public static uint AttendanceRewardCode(int group, int day)
		{
			return (uint)(553648128 + group * 256 + day);
		}

		/// <summary>
		/// The reward of the group's day (attendance reward table) is sent to the account's post box.
		/// </summary>
		public void SendAttendanceReward(Account account, int group, int day)
		{
			XElement row = GameData.Row("attendance_reward_table", "attendance_reward_code", AttendanceRewardCode(group, day).ToString());
			if (row != null)
			{
				SendPost(account, (uint)row.Attribute("item_code"), (int)row.Attribute("item_count"), "GM", 2, RewardMessage, string.Empty);
			}
		}
	}

	public sealed partial class Account
	{
		public DateTime LastLoginUTC;
		// The guild the account belongs to (0: none).
		public ulong GuildId;
		// Cash points (the points friends' gifts earn).
		public uint CashPoint;

		// Friends by account id, and the accounts this one asked to be friends (with when).
		public readonly Dictionary<ulong, Friendship> Friends = new Dictionary<ulong, Friendship>();
		public readonly Dictionary<ulong, DateTime> FriendRequests = new Dictionary<ulong, DateTime>();

		// The service coupons the account used.
		public readonly HashSet<string> UsedCoupons = new HashSet<string>();

		// The event quests whose reward the account took.
		public readonly HashSet<int> EventQuestsRewarded = new HashSet<int>();

		// When the client last fetched its whole friend list and its whole list of requests to it
		// (the "new" lists hold what came after).
		public DateTime FriendsFetchedUTC;
		public DateTime FriendRequestsFetchedUTC;
	}

	/// <summary>
	/// A message of the operator to an account, with the field names of the client's GmMessageData.
	/// </summary>
	public sealed class GmMessageRecord
	{
		public ulong messageId;
		public ulong accountId;
		public string senderName;
		public string title;
		public string contents;
		public byte isRead;
		public DateTime expireDateUTC;
	}

	/// <summary>
	/// A quest of an avatar, with the field names of the client's QuestData.
	/// </summary>
	public sealed class QuestRecord
	{
		public uint quest_code;
		public byte quest_type;
		public short target_type;
		public uint target_value;
		public uint reward_item_1;
		public uint reward_amount_1;
		public uint reward_item_2;
		public uint reward_amount_2;
		public uint currentCount;
		public byte is_accepted;
		public byte is_cleared;
		public DateTime end_Time;
	}

	public static class AvatarQuests
	{
		public static IEnumerable<QuestRecord> Quests(this Avatar avatar)
		{
			return avatar.List("quests").OfType<QuestRecord>();
		}
	}

	/// <summary>
	/// A bond of supporters the account made active, with the field name of the client's Relationship.
	/// </summary>
	public sealed class BondRecord
	{
		public int relationshipCode;
	}

	/// <summary>
	/// An event quest of the World, with the field names of the client's CommonEventQuestInfo (those
	/// of a supporter's quest: its group is the first condition).
	/// </summary>
	public sealed class EventQuestRecord
	{
		public int quest_code;
		public int target_type;
		public int target_value;
		public int condition_value1;
		public int itemCode;
		public int itemCount;
		public DateTime s_timeUTC;
		public DateTime e_timeUTC;
	}

	/// <summary>
	/// A world clear reward an avatar took, with the field name of the client's WorldClearRewardInfo.
	/// </summary>
	public sealed class WorldClearRecord
	{
		public int worldRewardCode;
	}

	public sealed class Friendship
	{
		public DateTime SinceUTC;
		// When the account last sent this friend a gift.
		public DateTime SentUTC;
	}

	// ---- Guild: guilds, guild hall, campfires ----
	public sealed partial class World
	{
		// Refusals of the guilds.
		public static readonly int NoSuchGuild = ErrorCode(4001);
		public static readonly int GuildNameTaken = ErrorCode(4002);
		public static readonly int AlreadyInGuild = ErrorCode(4003);
		public static readonly int NotGuildMember = ErrorCode(4004);
		public static readonly int NotGuildManager = ErrorCode(4005);
		public static readonly int GuildFull = ErrorCode(4006);
		public static readonly int AlreadyApplied = ErrorCode(4007);
		public static readonly int NoSuchApplicant = ErrorCode(4008);
		public static readonly int NotEnoughGuildPoint = ErrorCode(4009);
		public static readonly int NotEnoughGuildCoin = ErrorCode(4010);
		public static readonly int UpgradeRunning = ErrorCode(4011);
		public static readonly int SoldOut = ErrorCode(4012);
		public static readonly int CampfireBurning = ErrorCode(4013);
		public static readonly int AlreadyRewarded = ErrorCode(4014);
		public static readonly int NotAttended = ErrorCode(4015);
		public static readonly int MasterCannotLeave = ErrorCode(4016);
		public static readonly int NoUpgradeRunning = ErrorCode(4017);
		public static readonly int UpgradeNotFinished = ErrorCode(4018);
		public static readonly int AtHighestLevel = ErrorCode(4019);
		public static readonly int NoMoreRefreshes = ErrorCode(4020);
		public static readonly int NoCampfireBurning = ErrorCode(4021);
		public static readonly int GuildShopLocked = ErrorCode(4022);
		public static readonly int NoGuildTotalWarReward = ErrorCode(4023);

		// How long a campfire burns, and the chance that a fire of the square is a big one.
		public TimeSpan CampfireDuration = TimeSpan.FromHours(1);
		public double BigCampfireChance = 0.1;

		public readonly Dictionary<int, GuildRecord> Guilds = new Dictionary<int, GuildRecord>();

		// The square's campfires by channel and slot.
		public readonly Dictionary<int, Dictionary<byte, SquareCampfire>> Campfires = new Dictionary<int, Dictionary<byte, SquareCampfire>>();

		private int _nextGuildId = 1;

		public GuildRecord FindGuild(int guildId)
		{
			GuildRecord guild;
			if (!Guilds.TryGetValue(guildId, out guild))
			{
				throw new Refused(NoSuchGuild);
			}
			return guild;
		}

		/// <summary>
		/// The guild of the account, which must be a member of it.
		/// </summary>
		public GuildRecord GuildOf(Account account, int guildId)
		{
			GuildRecord guild = FindGuild(guildId);
			if (!guild.Members.ContainsKey(account.Id))
			{
				throw new Refused(NotGuildMember);
			}
			return guild;
		}

		public GuildRecord MakeGuild(Account master, string name, string emblem, string introduction)
		{
			if (master.GuildId != 0)
			{
				throw new Refused(AlreadyInGuild);
			}
			CheckGuildName(name);
			GuildRecord guild = new GuildRecord
			{
				Id = _nextGuildId++,
				Name = name,
				Emblem = emblem ?? string.Empty,
				Introduction = introduction ?? string.Empty,
				Master = master.Id,
				Point = StartGuildPoint,
				RegUTC = DateTime.UtcNow,
				TotalWarWeekUTC = TotalWarWeek(DateTime.UtcNow),
			};
			// Every object of the guild hall stands at level 1.
			for (int type = 1; type <= 7; type++)
			{
				guild.Objects[type] = 1;
			}
			Guilds[guild.Id] = guild;
			Join(guild, master);
			return guild;
		}

		public void CheckGuildName(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				throw new Refused(EmptyName);
			}
			if (Guilds.Values.Any(g => g.Name == name))
			{
				throw new Refused(GuildNameTaken);
			}
		}

		public void Join(GuildRecord guild, Account account)
		{
			if (account.GuildId != 0)
			{
				throw new Refused(AlreadyInGuild);
			}
			if (guild.Members.Count >= guild.MaxMember)
			{
				throw new Refused(GuildFull);
			}
			// Joining counts as the day's attendance (the client marks the day attended).
			guild.Members[account.Id] = DateTime.UtcNow;
			guild.Attendance[account.Id] = DateTime.UtcNow;
			account.GuildId = (ulong)guild.Id;
			// Joining ends the account's applications everywhere.
			foreach (GuildRecord other in Guilds.Values)
			{
				other.Applicants.Remove(account.Id);
			}
			guild.AddHistory(GuildRecord.Join, account);
		}

		/// <summary>
		/// The account leaves the guild (by itself, or sent away: history type Leave or Deport).
		/// </summary>
		public void Leave(GuildRecord guild, Account account, int historyType)
		{
			guild.Members.Remove(account.Id);
			guild.Attendance.Remove(account.Id);
			account.GuildId = 0;
			if (guild.SubMaster == account.Id)
			{
				guild.SubMaster = 0;
			}
			guild.AddHistory(historyType, account);
		}

		public void Disband(GuildRecord guild)
		{
			foreach (ulong member in guild.Members.Keys.ToList())
			{
				FindAccount(member).GuildId = 0;
			}
			Guilds.Remove(guild.Id);
		}

		public void Apply(GuildRecord guild, Account account)
		{
			if (account.GuildId != 0)
			{
				throw new Refused(AlreadyInGuild);
			}
			if (guild.Applicants.Contains(account.Id))
			{
				throw new Refused(AlreadyApplied);
			}
			if (Guilds.Values.Count(g => g.Applicants.Contains(account.Id)) >= int.Parse(GameData.Property("count.guild.max.subscription")))
			{
				throw new Refused(GuildFull);
			}
			guild.Applicants.Add(account.Id);
		}

		/// <summary>
		/// Only the master and the sub master manage the guild.
		/// </summary>
		public static void CheckManager(GuildRecord guild, Account account)
		{
			if (guild.Master != account.Id && guild.SubMaster != account.Id)
			{
				throw new Refused(NotGuildManager);
			}
		}

		/// <summary>
		/// The guild hall table's row of an object type at a level.
		/// </summary>
		public static XElement GuildHallRow(int objectType, int level)
		{
			return GameData.Rows("guildhall_table").FirstOrDefault(r => (int)r.Attribute("object_type") == objectType && (int)r.Attribute("object_level") == level);
		}

		/// <summary>
		/// The buff (by the buff table's label) a guild hall row gives.
		/// </summary>
		public static int BuffCode(XElement guildHallRow)
		{
			XElement buff = GameData.Row("buff_table", "label", (string)guildHallRow.Attribute("guildhall_buff1"));
			return buff == null ? 0 : (int)(uint)buff.Attribute("code");
		}

		/// <summary>
		/// A campfire's buff for the account until the fire's end, in place of the same buff and of
		/// the ended ones.
		/// </summary>
		public void GiveBuff(Account account, ulong avatarId, int buffCode, DateTime endUTC)
		{
			account.List("buffs").RemoveAll(b => b is BuffRecord r && (r.buffCode == buffCode || r.endTimeUTC <= DateTime.UtcNow));
			account.List("buffs").Add(new BuffRecord { avatarId = avatarId, buffCode = buffCode, startTimeUTC = DateTime.UtcNow, endTimeUTC = endUTC });
		}

		/// <summary>
		/// The Monday (0:00) that begins the guild total war's week of the time.
		/// </summary>
		public static DateTime TotalWarWeek(DateTime utc)
		{
			return utc.Date.AddDays(-(((int)utc.DayOfWeek + 6) % 7));
		}

		/// <summary>
		/// The guilds by their guild total war damage of the week, the most first (those that fought).
		/// </summary>
		public List<GuildRecord> TotalWarRanking()
		{
			EndTotalWarWeek();
			return Guilds.Values.Where(g => g.TotalWarWeekDamage > 0).OrderByDescending(g => g.TotalWarWeekDamage).ThenBy(g => g.Id).ToList();
		}

		/// <summary>
		/// A new week of the guild total war: the guilds that fought in the week before keep their rank
		/// and damage of it, and the damage starts again.
		/// </summary>
		public void EndTotalWarWeek()
		{
			DateTime week = TotalWarWeek(DateTime.UtcNow);
			List<GuildRecord> ended = Guilds.Values.Where(g => g.TotalWarWeekUTC < week).ToList();
			if (ended.Count == 0)
			{
				return;
			}
			List<GuildRecord> ranked = ended.Where(g => g.TotalWarWeekUTC == week.AddDays(-7) && g.TotalWarWeekDamage > 0)
				.OrderByDescending(g => g.TotalWarWeekDamage).ThenBy(g => g.Id).ToList();
			foreach (GuildRecord guild in ended)
			{
				guild.TotalWarPrevRank = ranked.IndexOf(guild) + 1;
				guild.TotalWarPrevDamage = guild.TotalWarPrevRank == 0 ? 0 : guild.TotalWarWeekDamage;
				guild.TotalWarDamage.Clear();
				guild.TotalWarWeekUTC = week;
			}
		}

		public Dictionary<byte, SquareCampfire> ChannelCampfires(int channel)
		{
			Dictionary<byte, SquareCampfire> fires;
			if (!Campfires.TryGetValue(channel, out fires))
			{
				Campfires[channel] = fires = new Dictionary<byte, SquareCampfire>();
			}
			foreach (byte slot in fires.Where(f => f.Value.EndUTC <= DateTime.UtcNow).Select(f => f.Key).ToList())
			{
				fires.Remove(slot);
			}
			return fires;
		}
	}

	public sealed partial class Account
	{
		public uint GuildCoin;
		public short GuildShopRefreshCount;
		public DateTime GuildShopRefreshUTC;
		// Guild shop items bought today, by shop item code (with the day).
		public readonly Dictionary<uint, ShopBuys> GuildShopBuys = new Dictionary<uint, ShopBuys>();
		// The guild total war's rewards: the cooperation's boxes taken today (and the day), when the
		// competition's reward was taken last.
		public int GuildTotalWarCoopRewards;
		public DateTime GuildTotalWarCoopRewardDayUTC;
		public DateTime GuildTotalWarCompetRewardUTC;
	}

	/// <summary>
	/// The client's BuffInfo: a buff of the account (its List("buffs")) and when it ends.
	/// </summary>
	public sealed class BuffRecord
	{
		public ulong avatarId;
		public int buffCode;
		public DateTime startTimeUTC;
		public DateTime endTimeUTC;
	}

	public sealed class ShopBuys
	{
		public short Count;
		public DateTime DayUTC;
	}

	public sealed partial class GuildRecord
	{
		// The client's GuildHistory.HistoryType.
		public const int Join = 1;
		public const int Leave = 2;
		public const int Deport = 3;
		public const int AppointManager = 4;
		public const int AppointSubManager = 5;
		public const int ReleaseSubManager = 6;
		public const int ChangeNotice = 7;
		public const int ChangeIntroduction = 8;
		public const int ChangeEmblem = 9;
		public const int ChangeApplyType = 10;
		public const int ChangePoint = 11;
		// upgradeGuildHallComplete .. upgradeShopComplete follow for object types 1 to 7.
		public const int UpgradeComplete = 11;

		public int Id;
		public string Name;
		public string Emblem;
		public string Introduction;
		public string Notice = string.Empty;
		public ulong Master;
		public ulong SubMaster;
		// 1: who applies joins at once; 0: the managers accept.
		public byte ApplyType;
		public short Level = 1;
		public long Point;
		public byte MaxMember = byte.Parse(GameData.Property("count.guild.max.member"));
		public DateTime RegUTC;

		// Members with when they joined; applicants; the day each member attended last and took
		// the attendance reward last.
		public readonly Dictionary<ulong, DateTime> Members = new Dictionary<ulong, DateTime>();
		public readonly List<ulong> Applicants = new List<ulong>();
		public readonly Dictionary<ulong, DateTime> Attendance = new Dictionary<ulong, DateTime>();
		public readonly Dictionary<ulong, DateTime> RewardReceived = new Dictionary<ulong, DateTime>();
		public readonly List<GuildHistoryEntry> History = new List<GuildHistoryEntry>();

		// The guild hall's objects (GuildHallItemType) by level, the one being upgraded and when it
		// ends.
		public readonly Dictionary<int, byte> Objects = new Dictionary<int, byte>();
		public byte UpgradingObject;
		public DateTime UpgradeEndUTC;
		public long UpgradeCost;

		// The guild total war's week (its Monday), and the rank and damage of the week before.
		public DateTime TotalWarWeekUTC;
		public int TotalWarPrevRank;
		public long TotalWarPrevDamage;

		public long TotalWarWeekDamage
		{
			get { return TotalWarDamage.Values.Sum(); }
		}

		// The campfire of the guild hall.
		public string CampfireNickname;
		public int CampfireBuff;
		public DateTime CampfireEndUTC;

		private long _nextHistory = 1;

		public void AddHistory(int type, Account account, int value = 0)
		{
			Avatar avatar = account.Avatars.Find(a => a.Id == account.CurrentAvatar) ?? account.Avatars.FirstOrDefault();
			History.Add(new GuildHistoryEntry
			{
				idx = _nextHistory++,
				historyType = type,
				nickname = account.Nickname,
				playerCode = avatar == null ? 0 : avatar.PlayerCode,
				user_id = account.Id.ToString(),
				visible = 1,
				value = value,
				regtimeUTC = DateTime.UtcNow,
			});
		}
	}

	/// <summary>
	/// The client's GuildHistory.
	/// </summary>
	public sealed class GuildHistoryEntry
	{
		public long idx;
		public int historyType;
		public string nickname;
		public uint playerCode;
		public string user_id;
		public byte visible;
		public int value;
		public DateTime regtimeUTC;
	}

	public sealed class SquareCampfire
	{
		public byte Slot;
		public string Nickname;
		public byte Size;
		public DateTime EndUTC;
	}

	// ---- Battle: stages ----
	public sealed partial class World
	{
		public static readonly int UnknownScene = ErrorCode(6001);
		public static readonly int NotEnoughFatigue = ErrorCode(6002);
		public static readonly int StageNotStarted = ErrorCode(6003);
		// The client's code of an expired hidden stage (the property table's code.error.expired.hidden.stage).
		public const int HiddenStageExpired = 1005;

		// The chance that a mission stage's clear opens its region's hidden stage (when none is open).
		public double HiddenStageChance = 0.2;

		// Minutes a point of fatigue takes to come back (the client's updateFatigue counts the same).
		public const int FatigueRechargeMinutes = 10;

		/// <summary>
		/// The most fatigue an avatar holds at a level (the exp table's max_fatigue).
		/// </summary>
		public static ushort MaxFatigue(int level)
		{
			XElement row = GameData.Row("exp_table", "level", level.ToString());
			return (ushort)((int?)row?.Attribute("max_fatigue") ?? 0);
		}

		/// <summary>
		/// Gives the avatar back a point of fatigue for each FatigueRechargeMinutes since its last
		/// change, up to its level's maximum; the seconds until the next point (0 at the maximum).
		/// </summary>
		public static int RechargeFatigue(Avatar avatar)
		{
			ushort max = MaxFatigue(avatar.Level);
			TimeSpan period = TimeSpan.FromMinutes(FatigueRechargeMinutes);
			DateTime now = DateTime.UtcNow;
			if (avatar.Fatigue >= max)
			{
				avatar.FatigueUpdateTimeUTC = now;
				return 0;
			}
			int points = (int)((now - avatar.FatigueUpdateTimeUTC).Ticks / period.Ticks);
			if (avatar.Fatigue + points >= max)
			{
				avatar.Fatigue = max;
				avatar.FatigueUpdateTimeUTC = now;
				return 0;
			}
			avatar.Fatigue += (ushort)points;
			avatar.FatigueUpdateTimeUTC += TimeSpan.FromTicks(period.Ticks * points);
			return (int)Math.Ceiling((avatar.FatigueUpdateTimeUTC + period - now).TotalSeconds);
		}
	}

	/// <summary>
	/// An avatar's open hidden stage, with the field names of the client's HiddenStageInfo: the hidden
	/// stage's scene, its index among the region's hidden stages and when it closes.
	/// </summary>
	public sealed class HiddenStage
	{
		public uint fromSceneCode;
		public byte hiddenType;
		public DateTime expireTimeUTC;
	}

	// ---- Modes: daily and event dungeons, towers, tutorial, expedition, total war, guild total war ----
	public sealed partial class World
	{
		// Refusals of the battle modes.
		public static readonly int UnknownDungeon = ErrorCode(8001);
		public static readonly int NotTodaysDungeon = ErrorCode(8002);
		public static readonly int UnknownTower = ErrorCode(8003);
		public static readonly int FloorLocked = ErrorCode(8004);
		public static readonly int FloorCleared = ErrorCode(8005);
		public static readonly int NoTowerKey = ErrorCode(8006);
		public static readonly int TowerNotStarted = ErrorCode(8007);
		public static readonly int TowerResetTooSoon = ErrorCode(8008);
		public static readonly int NothingToReset = ErrorCode(8009);
		public static readonly int UnknownExpedition = ErrorCode(8010);
		public static readonly int NoExpeditionMember = ErrorCode(8011);
		public static readonly int AlreadyOnExpedition = ErrorCode(8012);
		public static readonly int RegionLocked = ErrorCode(8013);
		public static readonly int TooManyExpeditions = ErrorCode(8014);
		public static readonly int ExpeditionRunning = ErrorCode(8015);
		public static readonly int NoSuchEvent = ErrorCode(8016);
		public static readonly int EventNotRunning = ErrorCode(8017);
		public static readonly int NoTotalWarTicket = ErrorCode(8018);
		public static readonly int NoMoreRefresh = ErrorCode(8019);
		public static readonly int TeamIncomplete = ErrorCode(8020);
		public static readonly int NotATarget = ErrorCode(8021);
		public static readonly int TotalWarNotStarted = ErrorCode(8022);
		public static readonly int NotEnoughAdventureCoins = ErrorCode(8023);
		public static readonly int NoGuildTotalWarTicket = ErrorCode(8024);
		public static readonly int TutorialDone = ErrorCode(8025);

		// TutorialCategory.Basic: the tutorial stage's bit of the account's tutorials.
		public const int BasicTutorial = 1;

		// Total war: the free plays a day, the targets offered, the members of a team; the
		// adventure coin (the consumable the target table pays in).
		public const int TotalWarCharges = 10;
		public const int TotalWarTargets = 10;
		public const int TotalWarTeamSize = 5;
		public const uint AdventureCoin = 160432129;

		// Expeditions an account may have at once (the client's register dialog counts to 10).
		public const int MaxExpeditions = 10;

		/// <summary>
		/// The season events running: the events whose shop is open and the events of the event
		/// dungeon table, for the week from the World's start.
		/// </summary>
		public List<SeasonEventRecord> SeasonEvents
		{
			get
			{
				return SeasonEventShops.Concat(GameData.Rows("event_dungeon_table").Select(r => (int)(uint)r.Attribute("evnet_group_code"))
					.Where(g => !SeasonEventShops.Any(e => e.eventGroup == g)).Distinct()
					.Select(g => new SeasonEventRecord { eventGroup = g, startDateUTC = SeasonEventShops.Select(e => e.startDateUTC).DefaultIfEmpty(DateTime.UtcNow.Date).First(),
						endDateUTC = SeasonEventShops.Select(e => e.endDateUTC).DefaultIfEmpty(DateTime.UtcNow.Date.AddDays(7)).First() })).ToList();
			}
		}

		// The free (red) tower keys: at most this many, one more each recharge time of the property
		// table while fewer (a new account has them all).
		public const byte MaxTowerKeys = 3;

		// The charged (blue) tower keys are the account's consumable of this code (bought in the
		// shops).
		public const uint TowerKeyItem = 155189250;

		/// <summary>
		/// The element (ElementType) of the daily dungeon open on a day: one step a day and one more
		/// a week since the rotation's first day (the client's DailyDungeonData.elementType).
		/// </summary>
		public int DailyDungeonElement(DateTime dayUTC)
		{
			int days = Math.Abs((dayUTC.Date - DailyDungeonStartUTC).Days);
			return (days / 7 + days % 7) % 7;
		}
	}

	public sealed partial class Account
	{
		// Free tower keys and when the last one was counted (DateTime.MinValue: never, so all).
		public byte TowerKeys;
		public DateTime TowerKeysUTC;

		/// <summary>
		/// The free tower keys, counting the ones recharged since they were last counted.
		/// </summary>
		public byte TowerKeyCount()
		{
			double recharge = World.PropertyNumber("tower.free.ticket.recharge.time.seconds");
			if (TowerKeys >= World.MaxTowerKeys || TowerKeysUTC == DateTime.MinValue || recharge <= 0)
			{
				TowerKeys = Math.Max(TowerKeys, World.MaxTowerKeys);
				TowerKeysUTC = DateTime.UtcNow;
				return TowerKeys;
			}
			int recharged = (int)((DateTime.UtcNow - TowerKeysUTC).TotalSeconds / recharge);
			TowerKeys = (byte)Math.Min(World.MaxTowerKeys, TowerKeys + recharged);
			TowerKeysUTC = TowerKeys >= World.MaxTowerKeys ? DateTime.UtcNow : TowerKeysUTC.AddSeconds(recharged * recharge);
			return TowerKeys;
		}

		/// <summary>
		/// The charged tower keys (the account's key items).
		/// </summary>
		public int ChargedTowerKeys
		{
			get { return Item(World.TowerKeyItem) == null ? 0 : Item(World.TowerKeyItem).itemCount; }
		}
	}

	public sealed partial class Account
	{
		private int _nextExpeditionKey = 1;

		public IEnumerable<ExpeditionRecord> Expeditions
		{
			get { return List("expeditions").OfType<ExpeditionRecord>(); }
		}

		public ExpeditionRecord Expedition(int key)
		{
			ExpeditionRecord expedition = Expeditions.FirstOrDefault(e => e.Key == key);
			if (expedition == null)
			{
				throw new Refused(World.UnknownExpedition);
			}
			return expedition;
		}

		public int NewExpeditionKey()
		{
			return _nextExpeditionKey++;
		}

		/// <summary>
		/// The last region whose last stage (index 7) an avatar of the account cleared, as the client
		/// counts it (Account.updateClearedRegion: nation * 256 + region).
		/// </summary>
		public int ClearedRegion
		{
			get
			{
				return Avatars.SelectMany(a => a.List("stages").OfType<StageClear>()).Where(s => (s.sceneCode & 0xF) >= 7)
					.Select(s => (int)((s.sceneCode >> 16) & 0xFF) * 256 + (int)((s.sceneCode >> 8) & 0xFF)).DefaultIfEmpty(0).Max();
			}
		}
	}

	public sealed partial class Account
	{
		// Total war: the three teams (supporter group ids), the targets offered (account ids; 0 a
		// bot of the slot's difficulty), the target fought, the free plays and refreshes used on a
		// day, the shop's buys since its refresh.
		public readonly List<int>[] TotalWarTeams = { new List<int>(), new List<int>(), new List<int>() };
		public readonly List<ulong> TotalWarTargets = new List<ulong>();
		public ulong TotalWarPlaying = ulong.MaxValue;
		public uint TotalWarTickets;
		public short TotalWarChargesUsed;
		public DateTime TotalWarChargeDayUTC;
		public short TotalWarRefreshes;
		public DateTime TotalWarRefreshDayUTC;
		public short TotalWarShopRefreshes;
		public DateTime TotalWarShopRefreshDayUTC;
		public readonly Dictionary<uint, int> TotalWarShopBuys = new Dictionary<uint, int>();

		// Guild total war: the battles fought today, and the day; the battle being played.
		public int GuildTotalWarPlays;
		public DateTime GuildTotalWarDayUTC;
		public uint GuildTotalWarPlaying;

		public uint AdventureCoins
		{
			get { return Item(World.AdventureCoin) == null ? 0 : (uint)Item(World.AdventureCoin).itemCount; }
		}

		public bool TotalWarReady
		{
			get { return TotalWarTeams.All(t => t.Count == World.TotalWarTeamSize); }
		}
	}

	public sealed partial class GuildRecord
	{
		// The guild total war: each member's best damage, and the play time of its battles.
		public readonly Dictionary<ulong, long> TotalWarDamage = new Dictionary<ulong, long>();
		public int TotalWarPlayTime;
	}

	/// <summary>
	/// An expedition of an account: its region, its member (an avatar or a supporter), its three
	/// event slots (ExpeditionEventType; Unknown until the server draws it after its time) and its
	/// time on the server clock.
	/// </summary>
	public sealed class ExpeditionRecord
	{
		public int Key;
		public uint Code;
		public ulong AvatarId;
		public uint NpcCode;
		public int Level;
		public readonly byte[] Events = new byte[3];
		public readonly DateTime[] EventTimesUTC = new DateTime[3];
		public DateTime StartUTC;
		public DateTime EndUTC;

		/// <summary>
		/// The client's ExpeditionInfo.
		/// </summary>
		public object Info()
		{
			return new
			{
				expeditionCode = (int)Code,
				expeditionKey = Key,
				avatarId = AvatarId,
				npcCode = (int)NpcCode,
				event1 = Events[0],
				event1Time = EventTimesUTC[0],
				event2 = Events[1],
				event2Time = EventTimesUTC[1],
				event3 = Events[2],
				event3Time = EventTimesUTC[2],
				startTime = StartUTC,
				endTime = EndUTC,
			};
		}
	}

	public sealed partial class Avatar
	{
		// The highest cleared floor of each tower (by tower id), when the floors were last reset,
		// and the tower floor being played (0: none).
		public readonly Dictionary<int, int> TowerFloors = new Dictionary<int, int>();
		public DateTime TowerResetUTC;
		public uint PlayingTower;
	}

	// ---- Multiplayer: PvP records and seasons, raid records, raid parties ----
	public sealed partial class World
	{
		// Refusals of PvP and the raid.
		public static readonly int NoPvPTicket = ErrorCode(9001);
		public static readonly int NoPvPReward = ErrorCode(9002);
		public static readonly int NoWinStreakToReturn = ErrorCode(9003);
		public static readonly int WinRewardNotReached = ErrorCode(9004);
		public static readonly int NoRaidTicket = ErrorCode(9005);
		public static readonly int NoRaidReward = ErrorCode(9006);
		public static readonly int NotOwnSupporter = ErrorCode(9007);
		public static readonly int UnknownRaid = ErrorCode(9008);
		public static readonly int NoSuchLobby = ErrorCode(9009);
		public static readonly int LobbyFull = ErrorCode(9010);
		public static readonly int NotLobbyMaster = ErrorCode(9011);
		public static readonly int AlreadyMatching = ErrorCode(9012);
		public static readonly int NoSuchSlot = ErrorCode(9013);

		// The client's PvP rules: at most 5 tickets, one back every 30 minutes; the win bonus after
		// 5 wins. A win adds PvPWinPoints to the score and the league's clear gold (the tables give
		// no per-match points).
		public const int MaxPvPTickets = 5;
		public static readonly TimeSpan PvPTicketTime = TimeSpan.FromMinutes(30);
		public const int PvPWinRewardWins = 5;
		public uint PvPWinPoints = 10;

		// Each avatar's PvP record; the season the records count for (PvP and raid seasons end on
		// Monday 0:00 of the server's time, as the client's TimeManager.isValidPvPTime shows).
		public readonly Dictionary<ulong, PvPRecord> PvP = new Dictionary<ulong, PvPRecord>();
		public DateTime SeasonStartUTC = SeasonOf(DateTime.UtcNow);

		public static DateTime SeasonOf(DateTime utc)
		{
			DateTime local = utc.ToLocalTime().Date;
			return local.AddDays(-(((int)local.DayOfWeek + 6) % 7)).ToUniversalTime();
		}

		/// <summary>
		/// The avatar's PvP record, with the tickets refilled by the time passed; a season that
		/// ended is settled first.
		/// </summary>
		public PvPRecord PvPOf(Avatar avatar)
		{
			Settle();
			PvPRecord record;
			if (!PvP.TryGetValue(avatar.Id, out record))
			{
				PvP[avatar.Id] = record = new PvPRecord { AvatarId = avatar.Id, AccountId = avatar.AccountId, Tickets = StartPvPTickets, TicketUpdateUTC = DateTime.UtcNow };
			}
			while (record.Tickets < MaxPvPTickets && DateTime.UtcNow - record.TicketUpdateUTC >= PvPTicketTime)
			{
				record.Tickets++;
				record.TicketUpdateUTC += PvPTicketTime;
			}
			return record;
		}

		/// <summary>
		/// A ticket for a match; the refill time starts when the tickets were full.
		/// </summary>
		public void SpendPvPTicket(PvPRecord record)
		{
			if (record.Tickets <= 0)
			{
				throw new Refused(NoPvPTicket);
			}
			if (record.Tickets == MaxPvPTickets)
			{
				record.TicketUpdateUTC = DateTime.UtcNow;
			}
			record.Tickets--;
		}

		/// <summary>
		/// The records of a league ranked by score (the first is rank 1).
		/// </summary>
		public List<PvPRecord> LeagueRanking(uint league)
		{
			return PvP.Values.Where(r => r.League == league).OrderByDescending(r => r.Score).ThenBy(r => r.AvatarId).ToList();
		}

		/// <summary>
		/// A win or a loss of a ranked match: the winner gets the points and the gold of the PvP
		/// scene's clear, and the win bonus at its count; a loss ends the streak (kept to be bought
		/// back). Returns gold and points.
		/// </summary>
		public (uint gold, uint points) RecordPvP(PvPRecord record, bool win, XElement scene)
		{
			if (!win)
			{
				record.Lose++;
				record.LostWinContinue = record.WinContinue;
				record.WinContinue = 0;
				return (0, 0);
			}
			record.Win++;
			record.WinContinue++;
			// The win bonus goes to the post box at its count of wins, and the count starts again.
			if (++record.WinRewardCount >= PvPWinRewardWins)
			{
				KeyValuePair<uint, int> bonus = Routes.WinReward(record);
				SendPost(FindAccount(record.AccountId), bonus.Key, bonus.Value, "PvP", 0, 0, string.Empty);
				record.WinRewardCount = 0;
			}
			record.Score += PvPWinPoints;
			uint gold = (uint)Dice.Next((int)scene.Attribute("clear_gold_min"), (int)scene.Attribute("clear_gold_max") + 1);
			FindAccount(record.AccountId).Gold += gold;
			return (gold, PvPWinPoints);
		}

		/// <summary>
		/// The end of a season: each league is ranked; the rank bands of pvp_reward_table give the
		/// ranking reward, the property table's ratios move the top up and the bottom down; the
		/// scores start again. The raid's season ends with it.
		/// </summary>
		public void Settle()
		{
			DateTime season = SeasonOf(DateTime.UtcNow);
			if (season <= SeasonStartUTC)
			{
				return;
			}
			int upBronze = int.Parse(GameData.Property("ratio.pvp.up.league.bronze"));
			int change = int.Parse(GameData.Property("ratio.pvp.change.league.rest.grades"));
			int downTop = int.Parse(GameData.Property("ratio.pvp.down.league.grandmaster"));
			uint topLeague = GameData.Rows("pvp_reward_table").Max(r => (uint)r.Attribute("league"));
			foreach (uint league in PvP.Values.Select(r => r.League).Distinct().ToList())
			{
				List<PvPRecord> ranking = LeagueRanking(league).Where(r => r.Win + r.Lose > 0).ToList();
				int up = league == topLeague ? 0 : ranking.Count * (league == 1 ? upBronze : change) / 100;
				int down = league == 1 ? 0 : ranking.Count * (league == topLeague ? downTop : change) / 100;
				for (int i = 0; i < ranking.Count; i++)
				{
					PvPRecord record = ranking[i];
					XElement band = GameData.Rows("pvp_reward_table").FirstOrDefault(r => (uint)r.Attribute("league") == league && (int)r.Attribute("type") == 1
						&& (int)r.Attribute("start_rank") <= i + 1 && i + 1 <= (int)r.Attribute("end_rank"));
					record.Reward = band;
					record.RewardRank = (uint)(i + 1);
					record.RewardLeague = league;
					record.LeagueChange = (short)(i < up ? 1 : i >= ranking.Count - down ? -1 : 0);
					record.League = (uint)(league + record.LeagueChange);
				}
			}
			foreach (PvPRecord record in PvP.Values)
			{
				record.Score = 0;
				record.Win = record.Lose = 0;
			}
			foreach (Account account in Accounts.Values.Where(a => a.RaidScore > 0).OrderByDescending(a => a.RaidScore).ToList())
			{
				account.RaidRewardRank = RaidRanking().IndexOf(account) + 1;
			}
			foreach (Account account in Accounts.Values)
			{
				account.RaidScore = 0;
				account.RaidBattles = 0;
			}
			SeasonStartUTC = season;
		}

		/// <summary>
		/// A raid won by an avatar: the raid's tickets are spent; it gets the raid's points and coins
		/// (raid_table), the scene's experience, gold and one of its attainable rewards.
		/// </summary>
		public RaidGain RecordRaid(Avatar avatar, XElement raid, XElement scene, uint gold)
		{
			Settle();
			Account account = FindAccount(avatar.AccountId);
			account.RaidTicket = (short)Math.Max(0, account.RaidTicket - (int)raid.Attribute("ticket_count"));
			RaidGain gain = new RaidGain
			{
				Points = (int)raid.Attribute("point"),
				Coin = Dice.Next((int)raid.Attribute("coin_min"), (int)raid.Attribute("coin_max") + 1),
				Exp = (long)scene.Attribute("clear_exp"),
			};
			account.RaidScore += gain.Points;
			account.RaidBattles++;
			account.RaidCoin += (uint)gain.Coin;
			account.Gold += gold;
			avatar.Experience += (ulong)gain.Exp;
			avatar.Level = Routes.LevelOf(avatar.Experience);
			List<uint> rewards = scene.Attributes().Where(a => a.Name.LocalName.StartsWith("attainable_reward_") && a.Name.LocalName != "attainable_reward_level")
				.Select(a => (uint)a).ToList();
			if (rewards.Count > 0)
			{
				gain.Item = Grant(account, rewards[Dice.Next(rewards.Count)], 1);
			}
			return gain;
		}

		/// <summary>
		/// The accounts that fought a raid this season, ranked by their points.
		/// </summary>
		public List<Account> RaidRanking()
		{
			return Accounts.Values.Where(a => a.RaidBattles > 0).OrderByDescending(a => a.RaidScore).ThenBy(a => a.Id).ToList();
		}

		/// <summary>
		/// The raid coins of a rank by raid_rank_reward_table's bands (a band without an end
		/// reaches to the last rank).
		/// </summary>
		public static int RaidRankCoins(int rank)
		{
			XElement band = GameData.Rows("raid_rank_reward_table").FirstOrDefault(r => (int)r.Attribute("start_rank") <= rank
				&& (r.Attribute("end_rank") == null || rank <= (int)r.Attribute("end_rank")));
			return band == null ? 0 : (int)band.Attribute("coin_count");
		}

		/// <summary>
		/// What the match and the game room tell the players of an avatar, with the field names of
		/// the client's MultiPlayUserInfo: the account's nickname, the avatar and what it wears.
		/// </summary>
		public UserInfo UserInfoOf(Avatar avatar)
		{
			Account account = FindAccount(avatar.AccountId);
			return new UserInfo
			{
				nickname = account.Nickname,
				avatarInfo = new UserInfo.Avatar
				{
					name = avatar.Name,
					avatarId = avatar.Id,
					accountId = avatar.AccountId,
					playerCode = avatar.PlayerCode,
					level = avatar.Level,
					experience = avatar.Experience,
					equipments = avatar.Equipments().ToList(),
					skills = avatar.List("skills"),
				},
				representSupporter = (int)account.RepresentSupporter,
				level = (short)avatar.Level,
				user_id = account.Id.ToString(),
				visible = 1,
			};
		}
	}

	public sealed partial class Account
	{
		public short RaidTicket;
		// The raid's points and battles of this season, and the rank of the last one while its
		// reward is not taken (0: none).
		public int RaidScore;
		public int RaidBattles;
		public int RaidRewardRank;
		public uint RaidCoin;
		// The raid parties (setNumber 1 to 3), ten supporter slots each (0: empty).
		public readonly Dictionary<int, int[]> RaidParties = new Dictionary<int, int[]>();

		public int[] RaidParty(int setNumber)
		{
			int[] party;
			if (!RaidParties.TryGetValue(setNumber, out party))
			{
				RaidParties[setNumber] = party = new int[10];
			}
			return party;
		}
	}

	/// <summary>
	/// An avatar's PvP: the league (PvPGrades, 1 bronze) and score of the season, tickets, the
	/// winning streak and the win bonus; the ranking reward of the last season while not taken.
	/// </summary>
	public sealed class PvPRecord
	{
		public ulong AvatarId;
		public ulong AccountId;
		public uint League = 1;
		public uint Score;
		public short LeagueChange;
		public int Tickets;
		public DateTime TicketUpdateUTC;
		public int Win;
		public int Lose;
		public int WinContinue;
		public int LostWinContinue;
		public int WinRewardCount;
		public XElement Reward;
		public uint RewardRank;
		public uint RewardLeague;
	}

	/// <summary>
	/// The client's MultiPlayUserInfo (its JSON form; the game room writes it in sne's layout).
	/// </summary>
	public sealed class UserInfo
	{
		public string nickname;
		public Avatar avatarInfo;
		public bool isValidSupporter1;
		public bool isValidSupporter2;
		public bool isCostumeVisible;
		public bool isBot;
		public int representSupporter;
		public short level;
		public string user_id;
		public byte visible;

		public sealed class Avatar
		{
			public string name;
			public ulong avatarId;
			public ulong accountId;
			public uint playerCode;
			public ushort level;
			public ulong experience;
			public List<ItemRecord> equipments;
			public List<object> skills;
		}
	}

	// ---- Supporters: supporters and parties, the representative supporter, the catalog, pets ----
	public sealed partial class World
	{
		// Refusals of the supporters and pets.
		public static readonly int NoSuchSupporter = ErrorCode(7001);
		public static readonly int NotEnoughCards = ErrorCode(7002);
		public static readonly int WrongGrade = ErrorCode(7003);
		public static readonly int TopGrade = ErrorCode(7004);
		public static readonly int NotEvolved = ErrorCode(7005);
		public static readonly int NotEnoughEssence = ErrorCode(7006);
		public static readonly int NoSuchParty = ErrorCode(7007);
		public static readonly int NotInCatalog = ErrorCode(7008);
		public static readonly int CatalogRewardReceived = ErrorCode(7009);
		public static readonly int NoSuchPet = ErrorCode(7010);
		public static readonly int PetLocked = ErrorCode(7011);
		public static readonly int PetEquipped = ErrorCode(7012);
		public static readonly int PetSlotClosed = ErrorCode(7013);
		public static readonly int TopPetGrade = ErrorCode(7014);
		public static readonly int NotEnoughLightStones = ErrorCode(7015);
		public static readonly int PetBagAtMost = ErrorCode(7016);

		// The client's ConsumableItemType.ElementEssence: essences by element type, joker cards from
		// index 301 (three roles a grade).
		public const int ElementEssence = 0x05;

		public static XElement NpcRow(uint code)
		{
			return GameData.Row("npc_table", "npc_code", code.ToString());
		}

		/// <summary>
		/// The cards a supporter of that npc code spends to rise a grade (the npc table's supporter_up).
		/// </summary>
		public static int CardsToRise(uint code)
		{
			return (int?)NpcRow(code)?.Attribute("supporter_up") ?? 0;
		}

		/// <summary>
		/// The ItemGrade of an npc's grade (its group index): five grades to each.
		/// </summary>
		public static int NpcGrade(uint code)
		{
			return ((int)(code & 0xFF) - 1) / 5 + 1;
		}

		/// <summary>
		/// The lowest npc code of the supporter's group (its first grade).
		/// </summary>
		public static uint BaseNpc(uint code)
		{
			return GameData.Rows("npc_table").Select(r => (uint)r.Attribute("npc_code")).Where(n => Codes.NpcGroup(n) == Codes.NpcGroup(code)).Min();
		}

		// The light stones a pet is given for and evolves with (the mana shard of index 200).
		public static readonly uint LightStone = Consumable(Codes.ManaShard, 200);

		/// <summary>
		/// A value of a "1/2/3" list of the property table, by the pet's grade (from 1).
		/// </summary>
		public static int ByGrade(string key, int grade)
		{
			string[] values = GameData.Property(key).Split('/');
			return grade >= 1 && grade <= values.Length ? int.Parse(values[grade - 1]) : 0;
		}

		/// <summary>
		/// A passive skill for a pet: an option of the equip option table, drawn with Dice.
		/// </summary>
		public uint PetOption()
		{
			List<XElement> options = GameData.Rows("equip_option_table");
			return (uint)options[Dice.Next(options.Count)].Attribute("equip_option_code");
		}

		public static uint Consumable(int type, int index)
		{
			return (uint)(Codes.Consumable << 24 | type << 19 | index);
		}

		/// <summary>
		/// The joker card that stands in for a card of a supporter of that grade and role.
		/// </summary>
		public static uint JokerCard(uint code)
		{
			return Consumable(ElementEssence, 301 + (NpcGrade(BaseNpc(code)) - 1) * 3 + ((int?)NpcRow(code).Attribute("role_type") ?? 1) - 1);
		}

		/// <summary>
		/// The essence of the supporter's element (the npc table's monster_element_type).
		/// </summary>
		public static uint Essence(uint code)
		{
			return Consumable(ElementEssence, (int?)NpcRow(code).Attribute("monster_element_type") ?? 0);
		}

		/// <summary>
		/// Spends count cards of the supporter, joker cards of its grade and role making up what its own
		/// cards lack; the own cards spent.
		/// </summary>
		public static int SpendCards(Account account, SupporterRecord supporter, int count)
		{
			int own = Math.Min((int)supporter.cardCount, count);
			Spend(account, JokerCard(supporter.npcCode), count - own, NotEnoughCards);
			supporter.cardCount -= (ushort)own;
			return own;
		}
	}

	public sealed partial class Account
	{
		// The catalog: the equipment codes and supporter ids (npc groups) the account has met, each
		// with whether its reward is still to be received (1) or was received (0).
		public readonly Dictionary<uint, byte> Catalog = new Dictionary<uint, byte>();

		/// <summary>
		/// The catalog with what the account holds now (the bag's and worn equipment, its supporters)
		/// met, a new entry's reward to be received.
		/// </summary>
		public Dictionary<uint, byte> MetCatalog()
		{
			IEnumerable<uint> held = Bag.Select(i => i.itemCode).Concat(Avatars.SelectMany(a => a.Equipments()).Select(i => i.itemCode))
				.Concat(Supporters.SelectMany(s => s.equipments).Select(i => i.itemCode)).Concat(Supporters.Select(s => (uint)Codes.NpcGroup(s.npcCode)));
			foreach (uint entry in held.Where(e => !Catalog.ContainsKey(e)).ToList())
			{
				Catalog[entry] = 1;
			}
			return Catalog;
		}

		// Pet bag expansions bought.
		public byte PetExpansions;

		/// <summary>
		/// The pets the bag holds (the client's PetInventory.getMaxInvenSlotCount).
		/// </summary>
		public int PetBagSize
		{
			get { return World.PropertyNumber("count.pet.first.inventory") + PetExpansions * World.PropertyNumber("cost.pet.first.expand"); }
		}

		public IEnumerable<PetRecord> Pets
		{
			get { return List("pets").OfType<PetRecord>(); }
		}

		public PetRecord Pet(string id)
		{
			PetRecord pet = Pets.FirstOrDefault(p => p.petId.ToString() == id);
			if (pet == null)
			{
				throw new Refused(World.NoSuchPet);
			}
			return pet;
		}

		/// <summary>
		/// The passive skills of a pet (the client's PetPassiveSkill: slot 1 to 5).
		/// </summary>
		public List<PetSkillRecord> PetSkills(PetRecord pet)
		{
			return List("petSkills").OfType<PetSkillRecord>().Where(s => s.petId == pet.petId).ToList();
		}

		/// <summary>
		/// A pet given up for another (the material of a growth): neither locked nor with the avatar.
		/// </summary>
		public PetRecord Material(string id)
		{
			PetRecord pet = Pet(id);
			if (pet.lockState != 0)
			{
				throw new Refused(World.PetLocked);
			}
			if (pet.slot > 0)
			{
				throw new Refused(World.PetEquipped);
			}
			List("pets").Remove(pet);
			List("petSkills").RemoveAll(s => ((PetSkillRecord)s).petId == pet.petId);
			return pet;
		}

		// The parties by the client's PartyType: the supporter id (npc group) in each slot, 0 when empty.
		public readonly Dictionary<int, int[]> Parties = new Dictionary<int, int[]>();

		/// <summary>
		/// The supporter named by its npc code or its supporter id (npc group).
		/// </summary>
		public SupporterRecord Supporter(string id)
		{
			uint code;
			SupporterRecord supporter = uint.TryParse(id, out code) ? Supporters.FirstOrDefault(s => s.npcCode == code || Codes.NpcGroup(s.npcCode) == code) : null;
			if (supporter == null)
			{
				throw new Refused(World.NoSuchSupporter);
			}
			return supporter;
		}
	}

	public sealed class PetSkillRecord
	{
		public ulong petId;
		public byte slot;
		public uint skillCode;
	}
}
