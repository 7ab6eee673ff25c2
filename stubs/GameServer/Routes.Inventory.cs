// Stand-in for the game's servers: the routes of the inventory and equipment (equip, unequip, sell,
// disassemble, bag expansion, enchant, level up, lock), answering with the JSON of the client's protocol
// classes (EquipResult, ItemBase, UnEquipAllResult, SoldItemResult, RecycleItemResult,
// SoldItemByGradeResult, RecycleItemsResult, ExpandInventoryResult, EnchantEquipmentResult,
// EquipmentLevelUpResult, LockResult), computed from the request, the World and the data tables: the
// server checks the item, its owner and the price itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Routes
	{
		static void RegisterInventory(Server server)
		{
			var (_, put, _, delete) = Verbs(server);
			RegisterPrefix(server);
			RegisterCostume(server);
			RegisterSkills(server);
			RegisterCompose(server);

			put("/game/accounts/{account}/avatars/{avatar}/equipments/equip", Equip);
			put("/game/accounts/{account}/equipments/{item}/unequip", c =>
			{
				Account account = c.Account;
				ItemRecord item;
				Avatar avatar = account.WearerOf(c.Id("item"), out item);
				if (avatar == null)
				{
					throw new Refused(World.NoSuchItem);
				}
				if (account.BagFull)
				{
					throw new Refused(World.InventoryFull);
				}
				account.TakeOff(avatar, item);
				return new { uid = item.uid, itemCode = item.itemCode, itemCount = item.itemCount };
			});
			put("/game/accounts/{account}/equipments/unequip/all", c =>
			{
				// A supporter's equipment is the supporter's (isSupporter 1, targetId its supporter id: its npc
				// group).
				Account account = c.Account;
				List<ItemRecord> worn;
				Action<ItemRecord> takeOff;
				if (c.IntField("isSupporter") != 0)
				{
					SupporterRecord supporter = account.Supporters.FirstOrDefault(s => Codes.NpcGroup(s.npcCode) == c.IntField("targetId"));
					if (supporter == null)
					{
						throw new Refused(World.NoSuchItem);
					}
					worn = supporter.equipments.ToList();
					takeOff = i => { supporter.equipments.Remove(i); i.slot = 0; account.List("equipments").Add(i); };
				}
				else
				{
					Avatar avatar = account.FindAvatar(ulong.Parse(c.Field("targetId")));
					worn = avatar.Equipments().ToList();
					takeOff = i => account.TakeOff(avatar, i);
				}
				if (account.Bag.Count() + worn.Count > account.BagSize)
				{
					throw new Refused(World.InventoryFull);
				}
				worn.ForEach(takeOff);
				return new { unequips = worn.Select(i => new { uid = i.uid }).ToList() };
			});

			// Selling and disassembling take equipment out of the bag (not worn, not locked).
			delete("/game/accounts/{account}/equipments/{item}/sell", c =>
			{
				Account account = c.Account;
				ItemRecord item = TakeFromBag(account, c.Id("item"));
				account.Gold += World.SellGold(item.level, World.Grade(item));
				// The gold after the sale.
				return new { uid = item.uid, gold = account.Gold };
			});
			delete("/game/accounts/{account}/equipments/{item}/recycle", c =>
			{
				Account account = c.Account;
				ItemRecord item = TakeFromBag(account, c.Id("item"));
				ItemRecord shards = Disassemble(c.World, account, item);
				return new
				{
					recycleItem = new { uid = item.uid, itemCode = item.itemCode, itemCount = item.itemCount },
					createdItem = AddedItem(shards, World.DisassembleAmount(item.level, World.Grade(item))),
				};
			});
			delete("/game/accounts/{account}/equipments/sellByGrade", c =>
			{
				Account account = c.Account;
				List<ItemRecord> items = Bundle(c, account);
				uint gold = 0;
				foreach (ItemRecord item in items)
				{
					account.List("equipments").Remove(item);
					gold += World.SellGold(item.level, World.Grade(item));
				}
				account.Gold += gold;
				// The gold the sale brought.
				return new
				{
					gradeList = c.Fields("rarities").Select(int.Parse).ToList(),
					sellItemList = items.Select(i => new { uid = i.uid }).ToList(),
					gold,
				};
			});
			delete("/game/accounts/{account}/equipments/recycles", c =>
			{
				Account account = c.Account;
				List<ItemRecord> items = Bundle(c, account);
				Dictionary<ItemRecord, int> created = new Dictionary<ItemRecord, int>();
				foreach (ItemRecord item in items)
				{
					account.List("equipments").Remove(item);
					ItemRecord shards = Disassemble(c.World, account, item);
					int count;
					created.TryGetValue(shards, out count);
					created[shards] = count + World.DisassembleAmount(item.level, World.Grade(item));
				}
				return new
				{
					recycleTypeList = items.Select(i => new { type = World.Category(i.itemCode), rarity = World.Grade(i) }).Distinct().ToList(),
					recycleItemList = items.Select(i => new { uid = i.uid }).ToList(),
					createdItems = created.Select(p => AddedItem(p.Key, p.Value)).ToList(),
				};
			});

			// More room in the bag, for gems: the cost ratio times the expansion's number.
			put("/game/accounts/{account}/equipments/expand", c =>
			{
				Account account = c.Account;
				if (account.EquipExpansions >= World.PropertyNumber("count.max.equip.expand.count"))
				{
					throw new Refused(World.MaxLevelReached);
				}
				uint cost = (uint)World.PropertyNumber("cost.equip.expand.ratio") * (account.EquipExpansions + 1);
				c.World.Charge(account, Codes.PayCash, cost);
				account.EquipExpansions++;
				return new { cost = cost * (uint)World.PropertyNumber("count.max.equip.expand.amount") };
			});

			// Enchanting to a level (one step, or as many as the client worked out for max_enchant):
			// the gold and mana shards of every step.
			put("/game/accounts/{account}/equipments/{item}/enchant", Enchant);
			put("/game/accounts/{account}/equipments/{item}/max_enchant", Enchant);

			// A level up for gems (the exp table's cost of the item's level, 10 more, and the property
			// table's cost for every earlier level up) or for a level up coupon; the enchant starts over.
			put("/game/accounts/{account}/equipments/{item}/levelUp", c =>
			{
				Account account = c.Account;
				ItemRecord item = account.AnyEquipment(c.Id("item"));
				if (item.level >= World.PropertyNumber("max.avatar.level"))
				{
					throw new Refused(World.MaxLevelReached);
				}
				uint cost = 0;
				if (c.Field("use_coupon") == "1")
				{
					World.Spend(account, uint.Parse(c.Field("coupon_code")), 1, World.NotEnoughItems);
				}
				else
				{
					XElement exp = GameData.Row("exp_table", "level", item.level.ToString());
					cost = ((uint?)exp?.Attribute("equipment_levelup_cost") ?? 0) + 10 + (uint)item.levelup_count * (uint)World.PropertyNumber("cost.item.levelup");
					c.World.Charge(account, Codes.PayCash, cost);
				}
				item.level++;
				item.levelup_count++;
				item.enchant = 0;
				return new { uid = item.uid, cost, level = (int)item.level };
			});
			// Exp potions drunk: the experience of the consumable table's row (effect_code_2)
			// for each, up to the level cap.
			put("/game/accounts/{account}/items/use_exp", c =>
			{
				// Drunk by an avatar, or by a supporter (supporter_id: its npc group).
				Account account = c.Account;
				SupporterRecord supporter = c.Field("supporter_id") == null ? null : account.Supporter(c.Field("supporter_id"));
				Avatar avatar = supporter == null ? account.FindAvatar(ulong.Parse(c.Field("avatar_id"))) : null;
				if ((supporter?.level ?? avatar.Level) >= World.PropertyNumber("max.avatar.level"))
				{
					throw new Refused(World.MaxLevelReached);
				}
				List<string> uids = c.Fields("uid_list[]");
				List<string> counts = c.Fields("quantity_list[]");
				List<object> used = new List<object>();
				long added = 0;
				for (int i = 0; i < uids.Count; i++)
				{
					ItemRecord stack = account.List("items").OfType<ItemRecord>().FirstOrDefault(s => s.uid == ulong.Parse(uids[i]));
					int count = int.Parse(counts[i]);
					XElement row = stack == null ? null : GameData.Row("consumable_item_table", "consumable_item_code", stack.itemCode.ToString());
					if (row == null || row.Attribute("effect_code_2") == null || count <= 0)
					{
						throw new Refused(World.NoSuchItem);
					}
					World.Spend(account, stack.itemCode, count, World.NotEnoughItems);
					added += (long)(int)row.Attribute("effect_code_2") * count;
					used.Add(new { uid = stack.uid, use = count });
				}
				if (supporter != null)
				{
					supporter.experience += (ulong)added;
					supporter.level = LevelOf(supporter.experience);
					return new { avatarId = 0L, supporterId = Codes.NpcGroup(supporter.npcCode), useList = used, level = (int)supporter.level, addExp = added, resultExp = (long)supporter.experience };
				}
				avatar.Experience += (ulong)added;
				avatar.Level = LevelOf(avatar.Experience);
				return new { avatarId = (long)avatar.Id, supporterId = 0, useList = used, level = (int)avatar.Level, addExp = added, resultExp = (long)avatar.Experience };
			});
			// Myth: a legend item enchanted to the top becomes mythic with a myth option of its kind
			// (the myth option table's options without addition rate), for the exp table's materials
			// and gold of its level; the gold after it.
			put("/game/accounts/{account}/equipments/{item}/myth", c =>
			{
				Account account = c.Account;
				ItemRecord item = account.AnyEquipment(c.Id("item"));
				XElement option = MythOption(c.IntField("option"));
				if (World.Grade(item) != 4 || item.enchant < World.MaxEnchant() || option == null
					|| (int)option.Attribute("addition_rate") != 0 || (int)option.Attribute("equip_category") != World.Category(item.itemCode))
				{
					throw new Refused(World.CannotEquip);
				}
				XElement exp = GameData.Row("exp_table", "level", item.level.ToString());
				PayMyth(c.World, account, option, (int?)exp?.Attribute("gear_myth_material1_count") ?? 0, (int?)exp?.Attribute("gear_myth_material2_count") ?? 0,
					(uint?)exp?.Attribute("gear_myth_gold") ?? 0, Codes.PayGold);
				item.rarity = 5;
				item.mythOption = (uint)option.Attribute("info_equip_option_code");
				item.enchant = 0;
				return new { result = (int)account.Gold };
			});
			// Another option of the same kind, for gems (property table) and the option's materials:
			// what is left of each material.
			put("/game/accounts/{account}/equipments/{item}/myth/change_option", c =>
			{
				Account account = c.Account;
				ItemRecord item = account.AnyEquipment(c.Id("item"));
				XElement option = MythOption(c.IntField("option"));
				if (World.Grade(item) != 5 || option == null || (int)option.Attribute("equip_category") != World.Category(item.itemCode))
				{
					throw new Refused(World.CannotEquip);
				}
				PayMyth(c.World, account, option, (int)option.Attribute("material_amount1"), (int)option.Attribute("material_amount2"),
					(uint)World.PropertyNumber("cost.gear.transcend.option.change.cash"), Codes.PayCash);
				item.mythOption = (uint)option.Attribute("info_equip_option_code");
				return MythResult(account, option, new { option = (int)item.mythOption, cash = (ulong)account.Cash });
			});
			// The next option of the group, for its materials and gold; it takes with the chance of the
			// myth option enhance table's step (a failure keeps the option).
			put("/game/accounts/{account}/equipments/{item}/myth/amplification", c =>
			{
				Account account = c.Account;
				ItemRecord item = account.AnyEquipment(c.Id("item"));
				XElement current = MythOption((int)item.mythOption);
				List<XElement> group = current == null ? new List<XElement>() : GameData.Rows("item_myth_option_table").Where(r => (string)r.Attribute("group_id") == (string)current.Attribute("group_id")).ToList();
				int step = group.IndexOf(current) + 1;
				if (World.Grade(item) != 5 || current == null || step >= group.Count)
				{
					throw new Refused(World.MaxLevelReached);
				}
				XElement next = group[step];
				PayMyth(c.World, account, next, (int)next.Attribute("material_amount1"), (int)next.Attribute("material_amount2"), (uint)next.Attribute("gold_cost"), Codes.PayGold);
				XElement chance = GameData.Row("myth_option_enhance_table", "info_enhance_lv", step.ToString());
				bool taken = c.World.Dice.Next(100) < ((int?)chance?.Attribute("info_enhance_rate") ?? 100);
				if (taken)
				{
					item.mythOption = (uint)next.Attribute("info_equip_option_code");
				}
				return MythResult(account, next, new { result = (byte)(taken ? 1 : 0), option = (int)item.mythOption, point = (byte)0, gold = (ulong)account.Gold, blessCode = 0, blessCount = 0 });
			});
			// Two bag items of a grade below legend, of one kind (main weapons, sub weapons, gear or
			// accessories), both enchanted to the top, make an item of the next grade of one of their
			// equip types (drawn with Dice) at the lower level, for the compose price of the equip shop
			// price table's row of that level and the shards of each item's row and kind.
			put("/game/accounts/{account}/equipments/compose", c =>
			{
				Account account = c.Account;
				ItemRecord first = account.BagItem(ulong.Parse(c.Field("uid1")));
				ItemRecord second = account.BagItem(ulong.Parse(c.Field("uid2")));
				if (first == second || first.lockState != 0 || second.lockState != 0)
				{
					throw new Refused(first == second ? World.NoSuchItem : World.ItemLocked);
				}
				int grade = World.Grade(first);
				if (grade != World.Grade(second) || grade >= 4 || ComposeKind(first.itemCode) != ComposeKind(second.itemCode)
					|| first.enchant < World.MaxEnchant() || second.enchant < World.MaxEnchant())
				{
					throw new Refused(World.CannotCompose);
				}
				string[] columns = { null, "master", "relic", "legend" };
				ushort level = Math.Min(first.level, second.level);
				int[] types = { World.EquipType(first.itemCode), World.EquipType(second.itemCode) };
				List<XElement> results = GameData.Rows("equip_table").Where(r => (int)r.Attribute("item_grade") == grade + 1 && types.Contains((int)r.Attribute("equip_type"))).ToList();
				if (results.Count == 0)
				{
					throw new Refused(World.CannotCompose);
				}
				Dictionary<uint, int> shards = new Dictionary<uint, int>();
				foreach (ItemRecord item in new[] { first, second })
				{
					uint shard = World.ShardCode(World.Category(item.itemCode));
					int count;
					shards.TryGetValue(shard, out count);
					shards[shard] = count + (int)World.EquipShopPrice(item.level).Attribute("shard_" + columns[grade] + "_compose");
				}
				if (shards.Any(p => (account.Item(p.Key)?.itemCount ?? 0) < p.Value))
				{
					throw new Refused(World.NotEnoughShards);
				}
				c.World.Charge(account, Codes.PayGold, (uint)World.EquipShopPrice(level).Attribute("price_" + columns[grade] + "_compose"));
				foreach (KeyValuePair<uint, int> shard in shards)
				{
					World.Spend(account, shard.Key, shard.Value, World.NotEnoughShards);
				}
				account.List("equipments").Remove(first);
				account.List("equipments").Remove(second);
				ItemRecord made = account.BagItem(c.World.Grant(account, (uint)results[c.World.Dice.Next(results.Count)].Attribute("equip_code"), 1, level).uid);
				List<ItemRecord> stacks = shards.Keys.Select(account.Item).ToList();
				return new { shard1 = stacks[0], shard2 = stacks[stacks.Count - 1], reward = made, cost = (int)account.Gold };
			});
			// Shoes (consumable type 7) used by the account's avatar in play: its fatigue grows by the
			// exp table's max fatigue of its level.
			put("/game/accounts/{account}/items/{item}/use", c =>
			{
				Account account = c.Account;
				if (c.Field("pet_id") != null)
				{
					return FeedPet(c);
				}
				ItemRecord stack = account.List("items").OfType<ItemRecord>().FirstOrDefault(i => i.uid == c.Id("item"));
				if (stack == null || Codes.ConsumableType(stack.itemCode) != World.Shoes)
				{
					throw new Refused(World.NoSuchItem);
				}
				Avatar avatar = account.FindAvatar(account.CurrentAvatar);
				World.Spend(account, stack.itemCode, 1, World.NotEnoughItems);
				avatar.Fatigue += (ushort)((int?)GameData.Row("exp_table", "level", avatar.Level.ToString())?.Attribute("max_fatigue") ?? 0);
				return new { result = (int)avatar.Fatigue };
			});
			put("/game/accounts/{account}/equipments/{item}/lock", c =>
			{
				ItemRecord item = c.Account.AnyEquipment(c.Id("item"));
				item.lockState = (byte)(c.IntField("lockState") != 0 ? 1 : 0);
				return new { uid = item.uid, lockState = item.lockState };
			});
		}

		/// <summary>
		/// Each request puts a bag item on the avatar at a slot of its kind (a ring at either ring
		/// slot); what the slot held goes back to the bag.
		/// </summary>
		private static object Equip(Call c)
		{
			Account account = c.Account;
			Avatar avatar = c.Avatar;
			List<object> equips = new List<object>();
			List<ulong> unequips = new List<ulong>();
			foreach (string request in c.Fields("requests"))
			{
				JsonElement json = JsonDocument.Parse(request).RootElement;
				ItemRecord item = account.BagItem(json.GetProperty("uid").GetUInt64());
				int slot = json.GetProperty("slot").GetInt32();
				int own = World.EquipSlotOf(item.itemCode);
				if (!World.CanEquip(avatar, item) || !(slot == own || own == World.LeftRing && slot == World.RightRing))
				{
					throw new Refused(World.CannotEquip);
				}
				if (item.level > avatar.Level)
				{
					throw new Refused(World.LevelTooLow);
				}
				ItemRecord old = avatar.Equipments().FirstOrDefault(i => i.slot == slot);
				if (old != null)
				{
					account.TakeOff(avatar, old);
					unequips.Add(old.uid);
				}
				account.List("equipments").Remove(item);
				item.slot = (sbyte)slot;
				avatar.List("equipments").Add(item);
				equips.Add(new { uid = (uint)item.uid, slot = item.slot });
			}
			return new { equips, unequips };
		}

		/// <summary>
		/// The compose kind of an item (the compose tabs): 1 main weapons, 2 sub weapons, 3 gear, 4
		/// accessories.
		/// </summary>
		private static int ComposeKind(uint code)
		{
			int slot = World.EquipSlotOf(code);
			return slot == World.MainWeapon ? 1 : slot == World.SubWeapon ? 2 : World.Category(code) == 2 ? 3 : 4;
		}

		private static XElement MythOption(int code)
		{
			return GameData.Row("item_myth_option_table", "info_equip_option_code", ((uint)code).ToString());
		}

		/// <summary>
		/// Takes the two materials of the myth option (their counts) and the price, or refuses when
		/// one falls short.
		/// </summary>
		private static void PayMyth(World world, Account account, XElement option, int count1, int count2, uint price, int payment)
		{
			uint material1 = (uint)option.Attribute("addition_material1");
			uint material2 = (uint)option.Attribute("addition_material2");
			if ((account.Item(material1)?.itemCount ?? 0) < count1 || (account.Item(material2)?.itemCount ?? 0) < count2)
			{
				throw new Refused(World.NotEnoughItems);
			}
			world.Charge(account, payment, price);
			World.Spend(account, material1, count1, World.NotEnoughItems);
			World.Spend(account, material2, count2, World.NotEnoughItems);
		}

		/// <summary>
		/// The reply's fields and the option's materials with what is left of each.
		/// </summary>
		private static Dictionary<string, object> MythResult(Account account, XElement option, object fields)
		{
			Dictionary<string, object> reply = fields.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(fields));
			uint material1 = (uint)option.Attribute("addition_material1");
			uint material2 = (uint)option.Attribute("addition_material2");
			reply["materialCode1"] = (int)material1;
			reply["materialCount1"] = account.Item(material1)?.itemCount ?? 0;
			reply["materialCode2"] = (int)material2;
			reply["materialCount2"] = account.Item(material2)?.itemCount ?? 0;
			return reply;
		}

		private static ItemRecord TakeFromBag(Account account, ulong uid)
		{
			ItemRecord item = account.BagItem(uid);
			if (item.lockState != 0)
			{
				throw new Refused(World.ItemLocked);
			}
			account.List("equipments").Remove(item);
			return item;
		}

		/// <summary>
		/// The mana shards of the item's kind that it breaks into join the account's stack.
		/// </summary>
		private static ItemRecord Disassemble(World world, Account account, ItemRecord item)
		{
			uint code = World.ShardCode(World.Category(item.itemCode));
			world.Grant(account, code, World.DisassembleAmount(item.level, World.Grade(item)));
			return account.Item(code);
		}

		private static object AddedItem(ItemRecord stack, int count)
		{
			return new { uid = (uint)stack.uid, itemCode = stack.itemCode, itemCount = count, totalCount = stack.itemCount };
		}

		/// <summary>
		/// The unlocked bag equipment that the bundle's filters pick: its grades (rarities), its kinds
		/// (equipTypes: 1 weapons, 2 armor, 3 accessories) and, unless includePrefix, none with a prefix.
		/// </summary>
		private static List<ItemRecord> Bundle(Call c, Account account)
		{
			List<int> grades = c.Fields("rarities").Select(int.Parse).ToList();
			List<int> kinds = c.Fields("equipTypes").Select(int.Parse).ToList();
			bool withPrefix = c.IntField("includePrefix") != 0;
			return account.Bag.Where(i => i.lockState == 0 && grades.Contains(World.Grade(i)) && kinds.Contains(World.Category(i.itemCode))
				&& (withPrefix || i.prefixCode1 == 0 && i.prefixCode2 == 0)).ToList();
		}

		private static object Enchant(Call c)
		{
			Account account = c.Account;
			ItemRecord item = account.AnyEquipment(c.Id("item"));
			int target = c.IntField("enchant_level");
			if (target <= item.enchant || target > World.MaxEnchant())
			{
				throw new Refused(World.MaxLevelReached);
			}
			int grade = World.Grade(item);
			int gold = 0;
			int shards = 0;
			for (int level = (int)item.enchant + 1; level <= target; level++)
			{
				gold += World.EnchantGold(level, item.level, grade);
				shards += World.EnchantShards(level, item.level);
			}
			uint shardCode = World.ShardCode(World.Category(item.itemCode));
			ItemRecord stack = account.Item(shardCode);
			if (stack == null || stack.itemCount < shards)
			{
				throw new Refused(World.NotEnoughShards);
			}
			c.World.Charge(account, Codes.PayGold, (uint)gold);
			stack.itemCount -= shards;
			item.enchant = (uint)target;
			return new { uid = item.uid, shardId = stack.uid, shard_cost = (uint)shards, gold_cost = (uint)gold };
		}
	}

	public static partial class Routes
	{
		static void RegisterPrefix(Server server)
		{
			var (get, put, _, delete) = Verbs(server);

			// A scroll on an empty prefix slot of an equipment of the account.
			put("/game/accounts/{account}/prefixes/{prefix}/attach", c =>
			{
				Account account = c.Account;
				PrefixRecord scroll = account.Prefix(c.Id("prefix"));
				ItemRecord item = account.AnyEquipment(ulong.Parse(c.Field("equip_uid")));
				int slot = c.IntField("slot");
				AttachPrefix(account, scroll, item, slot);
				return new { prefix_uid = scroll.uid, equip_uid = item.uid, slot };
			});

			// The prefix back to the scrolls, for the sub gems or gems of its grade (property table):
			// the price paid.
			put("/game/accounts/{account}/prefixes/detach", c =>
			{
				Account account = c.Account;
				ItemRecord item = account.AnyEquipment(ulong.Parse(c.Field("equip_uid")));
				int slot = c.IntField("slot");
				uint cost;
				PrefixRecord scroll = DetachPrefix(c, account, item, slot, out cost);
				return new { equip_uid = (int)item.uid, slot = (sbyte)slot, prefix = scroll, cash = (int)cost };
			});

			get("/game/accounts/{account}/prefixes/{prefix}", c => c.Account.Prefix(c.Id("prefix")));

			// More room for scrolls, for gems: the cost ratio times the expansion's number (as many
			// expansions as the bag's); the cost times the bag's expansion amount.
			put("/game/accounts/{account}/prefixes/expand", c =>
			{
				Account account = c.Account;
				if (account.PrefixExpansions >= World.PropertyNumber("count.max.equip.expand.count"))
				{
					throw new Refused(World.MaxLevelReached);
				}
				uint cost = (uint)World.PropertyNumber("cost.prefix.expand.ratio") * (account.PrefixExpansions + 1);
				c.World.Charge(account, Codes.PayCash, cost);
				account.PrefixExpansions++;
				return new { cost = cost * (uint)World.PropertyNumber("count.max.equip.expand.amount") };
			});

			// Selling a scroll: the price of its grade (the gold gained).
			delete("/game/accounts/{account}/prefixes/{prefix}", c =>
			{
				Account account = c.Account;
				PrefixRecord scroll = account.Prefix(c.Id("prefix"));
				account.List("prefixes").Remove(scroll);
				int[] prices = { 0, 100, 200, 500, 1000 };
				int grade = PrefixGrade(scroll.itemCode);
				int gold = grade < prices.Length ? prices[grade] : 0;
				account.Gold += (uint)gold;
				return new { uid = (int)scroll.uid, gold };
			});

			// Five scrolls of a grade make one scroll of the next grade (a prefix of the prefix table
			// of that grade), for the promote price of the grade: the gold taken.
			put("/game/accounts/{account}/prefixes/rankup", c =>
			{
				Account account = c.Account;
				int grade = c.IntField("target_rank");
				List<PrefixRecord> spent = c.Fields("spend_list").Select(ulong.Parse).Distinct().Select(account.Prefix).ToList();
				List<XElement> promoted = GameData.Rows("prefix_table").Where(r => (int)r.Attribute("prefix_grade") == grade + 1).ToList();
				if (spent.Count != 5 || spent.Any(s => PrefixGrade(s.itemCode) != grade) || promoted.Count == 0)
				{
					throw new Refused(World.NotEnoughItems);
				}
				// The price of a scroll of the grade (5000 times the grade's rate) for each of the five.
				double[] rates = { 0, 0.5, 2, 8, 20 };
				int gold = grade < rates.Length ? (int)(5000 * rates[grade] * 5) : 0;
				c.World.Charge(account, Codes.PayGold, (uint)gold);
				spent.ForEach(s => account.List("prefixes").Remove(s));
				PrefixRecord scroll = new PrefixRecord { uid = c.World.NewItemId(), itemCode = (uint)promoted[c.World.Dice.Next(promoted.Count)].Attribute("prefix_code"), itemCount = 1 };
				account.List("prefixes").Add(scroll);
				return new { gold, prefix = scroll };
			});
			put("/game/accounts/{account}/prefixes/{prefix}/rankupConfirm", c => new { uid = (long)c.Account.Prefix(c.Id("prefix")).uid });

			// Another prefix of the same grade for the reroll price of the grade (property table), in
			// gems: the gems taken.
			put("/game/accounts/{account}/prefixes/{prefix}/reroll", c =>
			{
				Account account = c.Account;
				PrefixRecord scroll = account.Prefix(c.Id("prefix"));
				int grade = PrefixGrade(scroll.itemCode);
				List<XElement> others = GameData.Rows("prefix_table").Where(r => (int)r.Attribute("prefix_grade") == grade && (uint)r.Attribute("prefix_code") != scroll.itemCode).ToList();
				if (others.Count == 0)
				{
					throw new Refused(World.NotEnoughItems);
				}
				uint cost = (uint)World.PropertyNumber("cost.prefix_reroll_" + grade);
				c.World.Charge(account, Codes.PayCash, cost);
				scroll.itemCode = (uint)others[c.World.Dice.Next(others.Count)].Attribute("prefix_code");
				return new { subCash = (int)cost, prefix = scroll };
			});
		}

		/// <summary>
		/// The scroll on the empty prefix slot (0 or 1) of the equipment or costume.
		/// </summary>
		private static void AttachPrefix(Account account, PrefixRecord scroll, ItemRecord item, int slot)
		{
			if (slot < 0 || slot > 1 || (slot == 0 ? item.prefixCode1 : item.prefixCode2) != 0)
			{
				throw new Refused(World.CannotEquip);
			}
			account.List("prefixes").Remove(scroll);
			if (slot == 0)
			{
				item.prefixCode1 = scroll.itemCode;
				item.blessed1 = scroll.blessed;
			}
			else
			{
				item.prefixCode2 = scroll.itemCode;
				item.blessed2 = scroll.blessed;
			}
		}

		/// <summary>
		/// The prefix of the slot back to the scrolls, for the sub gems or gems of its grade (the
		/// request's payment_method).
		/// </summary>
		private static PrefixRecord DetachPrefix(Call c, Account account, ItemRecord item, int slot, out uint cost)
		{
			uint code = slot == 0 ? item.prefixCode1 : slot == 1 ? item.prefixCode2 : 0;
			if (code == 0)
			{
				throw new Refused(World.NoSuchItem);
			}
			int payment = c.IntField("payment_method") == Codes.PayCash ? Codes.PayCash : Codes.PaySubCash;
			cost = (uint)World.PropertyNumber("cost.prefix_detach_" + (payment == Codes.PayCash ? "cash" : "subcash") + "_" + PrefixGrade(code));
			c.World.Charge(account, payment, cost);
			PrefixRecord scroll = new PrefixRecord { uid = c.World.NewItemId(), itemCode = code, itemCount = 1, blessed = slot == 0 ? item.blessed1 : item.blessed2 };
			account.List("prefixes").Add(scroll);
			if (slot == 0)
			{
				item.prefixCode1 = 0;
				item.blessed1 = 0;
			}
			else
			{
				item.prefixCode2 = 0;
				item.blessed2 = 0;
			}
			return scroll;
		}

		/// <summary>
		/// The grade of a prefix (the prefix table's prefix_grade).
		/// </summary>
		private static int PrefixGrade(uint code)
		{
			return (int?)GameData.Row("prefix_table", "prefix_code", code.ToString())?.Attribute("prefix_grade") ?? 0;
		}
	}

	public static partial class Routes
	{
		static void RegisterCostume(Server server)
		{
			var (_, put, _, _) = Verbs(server);

			// An owned costume of the avatar's job (the costume table's job_type, the player code's
			// job) is worn; the code worn.
			put("/game/accounts/{account}/avatars/{avatar}/costumes/equip", c =>
			{
				ItemRecord costume = c.Account.Costume(uint.Parse(c.Field("costume_code")));
				Avatar avatar = c.Avatar;
				if ((int?)World.CostumeRow(costume.itemCode)?.Attribute("job_type") != (int)((avatar.PlayerCode >> 16) & 0xFF))
				{
					throw new Refused(World.CannotEquip);
				}
				avatar.CostumeGroup = (short)World.CostumeGroup(costume.itemCode);
				return new { costume_code = costume.itemCode };
			});
			put("/game/accounts/{account}/avatars/{avatar}/costumes/unequip", c =>
			{
				c.Avatar.CostumeGroup = 0;
				return new { result = 1 };
			});
			put("/game/accounts/{account}/costumes/costume_view", c =>
			{
				Avatar avatar = c.Account.FindAvatar(ulong.Parse(c.Field("avatar_id")));
				avatar.CostumeView = (short)c.IntField("costume_view");
				return new { result = (int)avatar.CostumeView };
			});

			// The next grade of the costume (the costume table's next row of its group) for the first
			// upgrade price of its row.
			put("/game/accounts/{account}/costumes/upgrade", c =>
			{
				Account account = c.Account;
				ItemRecord costume = account.Costume(uint.Parse(c.Field("costume_code")));
				XElement row = World.CostumeRow(costume.itemCode);
				if (World.CostumeRow(costume.itemCode + 1) == null)
				{
					throw new Refused(World.MaxLevelReached);
				}
				c.World.Charge(account, World.PaymentOf((uint)row.Attribute("upgrade_payment_method_1")), (uint)row.Attribute("upgrade_cost_1"));
				costume.itemCode++;
				return new { result = (int)costume.itemCode };
			});

			// A scroll on an empty prefix slot of an owned costume.
			put("/game/accounts/{account}/prefixes/{prefix}/attach_costume", c =>
			{
				Account account = c.Account;
				PrefixRecord scroll = account.Prefix(c.Id("prefix"));
				ItemRecord costume = account.Costume(uint.Parse(c.Field("costume_code")));
				int slot = c.IntField("slot");
				AttachPrefix(account, scroll, costume, slot);
				return new { prefix_uid = scroll.uid, costume_code = costume.itemCode, slot };
			});
			put("/game/accounts/{account}/prefixes/detach_costume", c =>
			{
				Account account = c.Account;
				ItemRecord costume = account.Costume(uint.Parse(c.Field("costume_code")));
				int slot = c.IntField("slot");
				uint cost;
				PrefixRecord scroll = DetachPrefix(c, account, costume, slot, out cost);
				return new { costume_code = costume.itemCode, slot = (sbyte)slot, prefix = scroll, cash = (int)cost };
			});
		}
	}

	public static partial class Routes
	{
		static void RegisterSkills(Server server)
		{
			var (_, put, _, _) = Verbs(server);

			// Each "category/slot/level" of skill_list raises a skill of the avatar's job (the player
			// table's active_n, passive_n) to the level, for its points (an active or transform level
			// two, a passive one; up to 20, passives 10); the skills raised with the points they took.
			put("/game/accounts/{account}/avatars/{avatar}/skills/levelup", c =>
			{
				Avatar avatar = c.Avatar;
				XElement player = GameData.Row("player_table", "player_code", avatar.PlayerCode.ToString());
				List<SkillRecord> raised = new List<SkillRecord>();
				List<int> costs = new List<int>();
				int points = avatar.SkillPoint;
				int transformPoints = avatar.TransSkillPoint;
				foreach (string entry in c.Fields("skill_list"))
				{
					string[] parts = entry.Split('/');
					int category = int.Parse(parts[0]) == Avatar.TransformSkill ? Avatar.TransformActiveSkill : int.Parse(parts[0]);
					short slot = short.Parse(parts[1]);
					int level = int.Parse(parts[2]);
					string column = category == Avatar.ActiveSkill ? "active_" : category == Avatar.PassiveSkill ? "passive_" : "t_active_";
					if (player == null || slot < 0 || player.Attribute(column + (slot + 1)) == null)
					{
						throw new Refused(World.NoSuchSkill);
					}
					SkillRecord skill = avatar.Skills.FirstOrDefault(s => s.category == category && s.slotIndex == slot)
						?? new SkillRecord { category = (byte)category, slotIndex = slot, level = 1 };
					if (level <= skill.level || level > (category == Avatar.PassiveSkill ? 10 : 20))
					{
						throw new Refused(World.MaxLevelReached);
					}
					int cost = (level - skill.level) * Avatar.SkillCost(category);
					if (category == Avatar.TransformActiveSkill ? (transformPoints -= cost) < 0 : (points -= cost) < 0)
					{
						throw new Refused(World.NotEnoughSkillPoints);
					}
					raised.Add(new SkillRecord { category = skill.category, slotIndex = slot, level = (byte)level });
					costs.Add(cost);
				}
				foreach (SkillRecord skill in raised)
				{
					avatar.List("skills").RemoveAll(s => s is SkillRecord r && r.category == skill.category && r.slotIndex == skill.slotIndex);
					avatar.List("skills").Add(skill);
				}
				return new { list = raised.Select((s, i) => new { s.category, s.slotIndex, s.level, usePoint = (byte)costs[i] }).ToList() };
			});

			// All skills back to the first level, for the sub gems or gems of the property table.
			put("/game/accounts/{account}/avatars/{avatar}/skill_reset", c =>
			{
				Avatar avatar = c.Avatar;
				bool cash = c.Field("payment_type") == "1";
				c.World.Charge(c.Account, cash ? Codes.PayCash : Codes.PaySubCash, (uint)World.PropertyNumber(cash ? "cost.skillreset.cash" : "cost.skillreset.subcash"));
				avatar.List("skills").Clear();
				return new { result = 1 };
			});

			// The next job of the player table (job_change_code_a or _b of the avatar's job), from the
			// job step's level (20, 50, 200) once its job quest is cleared. The worn weapons go to the
			// bag, and the new job's start weapons come to it.
			put("/game/accounts/{account}/avatars/{avatar}/jobs/change", c =>
			{
				Account account = c.Account;
				Avatar avatar = c.Avatar;
				uint target = uint.Parse(c.Field("player_code"));
				XElement player = GameData.Row("player_table", "player_code", avatar.PlayerCode.ToString());
				if (player == null || ((uint?)player.Attribute("job_change_code_a") != target && (uint?)player.Attribute("job_change_code_b") != target))
				{
					throw new Refused(World.CannotChangeJob);
				}
				// The step of a job code (its low byte: 1 and 2 the first, 3 and 4 the second, 5 and 6
				// the third).
				int step = ((int)(target & 0xFF) + 1) / 2;
				int[] levels = { 0, 20, 50, 200 };
				if (step >= levels.Length || avatar.Level < levels[step])
				{
					throw new Refused(World.LevelTooLow);
				}
				if (avatar.JobUnlock < step * 2)
				{
					throw new Refused(World.JobQuestNotCleared);
				}
				List<ItemRecord> supplied = ChangeJob(c.World, account, avatar, target);
				return new { avatarId = avatar.Id, playerCode = target, supplyItems = supplied };
			});

			// Back to the job's first step, for the sub gems or gems of the property table; the skills
			// start over.
			put("/game/accounts/{account}/avatars/{avatar}/jobs/initialize", c =>
			{
				Account account = c.Account;
				Avatar avatar = c.Avatar;
				uint basic = avatar.PlayerCode & 0xFFFFFF00;
				if (basic == avatar.PlayerCode)
				{
					throw new Refused(World.CannotChangeJob);
				}
				bool cash = c.Field("payment_type") == "1";
				c.World.Charge(account, cash ? Codes.PayCash : Codes.PaySubCash, (uint)World.PropertyNumber(cash ? "cost.jobchange.cash" : "cost.jobchange.subcash"));
				avatar.List("skills").Clear();
				ChangeJob(c.World, account, avatar, basic);
				return new { avatarId = avatar.Id, playerCode = basic, supplyItems = new List<ItemRecord>() };
			});
		}

		/// <summary>
		/// The avatar takes the job: its worn weapons go to the bag; a job change (not a reset) gives
		/// the bag the new job's weapons of the player table, which are returned.
		/// </summary>
		private static List<ItemRecord> ChangeJob(World world, Account account, Avatar avatar, uint playerCode)
		{
			foreach (ItemRecord weapon in avatar.Equipments().Where(i => i.slot == World.MainWeapon || i.slot == World.SubWeapon).ToList())
			{
				account.TakeOff(avatar, weapon);
			}
			List<ItemRecord> supplied = new List<ItemRecord>();
			XElement row = GameData.Row("player_table", "player_code", playerCode.ToString());
			if (row != null && playerCode != (avatar.PlayerCode & 0xFFFFFF00))
			{
				foreach (string weapon in new[] { "main_weapon_code", "sub_weapon_code" })
				{
					uint code = (uint?)row.Attribute(weapon) ?? 0;
					if (code != 0 && World.EquipRow(code) != null)
					{
						ItemRecord given = world.Grant(account, code, 1);
						supplied.Add(account.BagItem(given.uid));
					}
				}
			}
			avatar.PlayerCode = playerCode;
			return supplied;
		}
	}

	public static partial class Routes
	{
		static void RegisterCompose(Server server)
		{
			var (_, put, _, _) = Verbs(server);

			// Cards of supporters of a grade (their npc table origin grade: min_index / 5 + 1) go to
			// that grade's compose stack, up to the supporter compose table's cards of the grade, for
			// its gold a card and its essences of each card's element (npc table); the gold and the
			// stack after it.
			put("/game/accounts/{account}/supporters/compose", c =>
			{
				Account account = c.Account;
				int grade = c.IntField("grade");
				XElement row = World.ComposeRow(grade);
				ComposePointRecord stack = account.ComposeStack(grade);
				List<(SupporterRecord supporter, int count)> cards = new List<(SupporterRecord, int)>();
				foreach (string material in c.Fields("material_list[]"))
				{
					JsonElement json = JsonDocument.Parse(material).RootElement;
					uint code = json.GetProperty("npc_code").GetUInt32();
					int count = json.GetProperty("value").GetInt32();
					SupporterRecord supporter = account.Supporters.FirstOrDefault(s => Codes.NpcGroup(s.npcCode) == Codes.NpcGroup(code));
					if (supporter == null || count <= 0 || supporter.cardCount < count || World.OriginGrade(supporter.npcCode) != grade)
					{
						throw new Refused(World.NotEnoughItems);
					}
					cards.Add((supporter, count));
				}
				int total = cards.Sum(p => p.count);
				if (row == null || total == 0 || stack.point + total > (int)row.Attribute("need_supporter_card"))
				{
					throw new Refused(World.CannotCompose);
				}
				Dictionary<uint, int> essences = cards.GroupBy(p => World.Essence(p.supporter.npcCode))
					.ToDictionary(g => g.Key, g => g.Sum(p => p.count) * (int)row.Attribute("need_attribute"));
				if (essences.Any(e => (account.Item(e.Key)?.itemCount ?? 0) < e.Value))
				{
					throw new Refused(World.NotEnoughItems);
				}
				c.World.Charge(account, Codes.PayGold, (uint)(total * (int)row.Attribute("price_for_one_card")));
				foreach (KeyValuePair<uint, int> essence in essences)
				{
					World.Spend(account, essence.Key, essence.Value, World.NotEnoughItems);
				}
				cards.ForEach(p => p.supporter.cardCount -= (ushort)p.count);
				stack.point += total;
				return new { gold = (long)account.Gold, point = stack.point, compose_event = (byte)0 };
			});

			// A full stack of a grade and the compose table's summon stones summon a supporter of the
			// next grade (one of the npc table's supporters of that origin grade, drawn with Dice); the
			// stack starts over; the stones left and the card.
			put("/game/accounts/{account}/supporters/summon", c =>
			{
				Account account = c.Account;
				int grade = c.IntField("grade");
				XElement row = World.ComposeRow(grade);
				ComposePointRecord stack = account.ComposeStack(grade);
				if (row == null || stack.point < (int)row.Attribute("need_supporter_card"))
				{
					throw new Refused(World.CannotCompose);
				}
				List<uint> cards = GameData.Rows("npc_table").Where(r => (int?)r.Attribute("npc_type") == 2).Select(r => (uint)r.Attribute("npc_code"))
					.Where(code => World.OriginGrade(code) == grade + 1).GroupBy(Codes.NpcGroup).Select(g => g.Min()).ToList();
				if (cards.Count == 0)
				{
					throw new Refused(World.NoSupporterOfGrade);
				}
				uint stone = World.Consumable(World.ElementEssence, World.SummonStone);
				World.Spend(account, stone, (int)row.Attribute("need_summons_stone"), World.NotEnoughItems);
				uint card = cards[c.World.Dice.Next(cards.Count)];
				account.AddSupporter(card);
				stack.point = 0;
				return new { summonStone = account.Item(stone)?.itemCount ?? 0, itemCode = (int)card, itemCount = 1 };
			});
		}
	}

	public sealed partial class Account
	{
		/// <summary>
		/// The account's compose stack of a supporter grade.
		/// </summary>
		public ComposePointRecord ComposeStack(int grade)
		{
			ComposePointRecord stack = List("composePoints").OfType<ComposePointRecord>().FirstOrDefault(p => p.grade == grade);
			if (stack == null)
			{
				stack = new ComposePointRecord { grade = grade };
				List("composePoints").Add(stack);
			}
			return stack;
		}

		/// <summary>
		/// The account's costume of that code.
		/// </summary>
		public ItemRecord Costume(uint code)
		{
			ItemRecord costume = List("costumeList").OfType<ItemRecord>().FirstOrDefault(i => i.itemCode == code);
			if (costume == null)
			{
				throw new Refused(World.NoSuchItem);
			}
			return costume;
		}

		public PrefixRecord Prefix(ulong uid)
		{
			PrefixRecord scroll = List("prefixes").OfType<PrefixRecord>().FirstOrDefault(p => p.uid == uid);
			if (scroll == null)
			{
				throw new Refused(World.NoSuchItem);
			}
			return scroll;
		}
	}

	/// <summary>
	/// The cards composed of a supporter grade, with the field names of the client's ComposePoint.
	/// </summary>
	public sealed class ComposePointRecord
	{
		public int grade;
		public int point;
	}

	/// <summary>
	/// A prefix scroll of an account, with the field names of the client's PrefixScroll.
	/// </summary>
	public sealed class PrefixRecord
	{
		public ulong uid;
		public uint itemCode;
		public int itemCount;
		public byte blessed;
	}
}
