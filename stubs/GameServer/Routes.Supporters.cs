// Stand-in for the game's servers: the routes of supporters and parties, pets, the catalog, the representative supporter, answering with the JSON of the
// client's protocol classes (SupporterInfoList, SupporterUpgradeResult, SupporterMaxRewardResult,
// SupporterGradeInitializationdResult, PartyInfoAll, PartyInfo, PublicResult, ...), computed from the request, the World
// and the npc and property tables: the server checks the cards, the grade and the price itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Routes
	{
		static void RegisterSupporters(Server server)
		{
			var (get, put, _, _) = Verbs(server);

			get("/game/accounts/{account}/supporters", c => new { list = c.Account.List("supporters") });
			get("/game/accounts/{account}/supporters/{supporter}", c => c.Account.Supporter(c["supporter"]));

			// A grade up: the supporter of that grade spends its npc's supporter_up cards (joker cards
			// make up what it lacks) and becomes the next npc of its group; every fifth grade is a class
			// up, which costs the gold of the property table too.
			put("/game/accounts/{account}/supporters/{supporter}/upgrade/{grade}", c =>
			{
				Account account = c.Account;
				SupporterRecord supporter = account.Supporter(c["supporter"]);
				uint next = supporter.npcCode + 1;
				if ((supporter.npcCode & 0xFF) != uint.Parse(c["grade"]))
				{
					throw new Refused(World.WrongGrade);
				}
				if (World.NpcRow(next) == null)
				{
					throw new Refused(World.TopGrade);
				}
				bool classUp = (supporter.npcCode & 0xFF) % 5 == 0;
				if (classUp != (c.IntField("isClassUp") != 0))
				{
					throw new Refused(World.WrongGrade);
				}
				string[] promotions = { null, "masterpiece", "relic", "legend", "mythic" };
				int grade = World.NpcGrade(supporter.npcCode);
				uint cost = classUp && grade < promotions.Length ? (uint)World.PropertyNumber("cost.npc.promotion." + promotions[grade] + ".gold") : 0;
				int need = World.CardsToRise(supporter.npcCode);
				if (supporter.cardCount + (account.Item(World.JokerCard(supporter.npcCode))?.itemCount ?? 0) < need)
				{
					throw new Refused(World.NotEnoughCards);
				}
				c.World.Charge(account, Codes.PayGold, cost);
				int spent = World.SpendCards(account, supporter, need);
				supporter.npcCode = next;
				return new { cost = (int)cost, npcCode = (int)next, consumption = (ushort)spent };
			});

			// The top grade's reward: the supporter spends its cards once more, and the reward goes to
			// the post box.
			put("/game/accounts/{account}/supporters/{supporter}/max_reward", c =>
			{
				Account account = c.Account;
				SupporterRecord supporter = account.Supporter(c["supporter"]);
				if (World.NpcRow(supporter.npcCode + 1) != null)
				{
					throw new Refused(World.WrongGrade);
				}
				int spent = World.SpendCards(account, supporter, World.CardsToRise(supporter.npcCode));
				c.World.SendPost(account, uint.Parse(GameData.Property("code.supporterMaxReward")), 1, string.Empty, 1, 0, string.Empty);
				return new { consumptionCount = (ushort)spent };
			});

			// Back to the first grade of the group: the cards spent on the grades below come back, for the
			// revert gold of the supporter's grade.
			put("/game/accounts/{account}/supporters/{supporter}/initialize_grade", c =>
			{
				Account account = c.Account;
				SupporterRecord supporter = account.Supporter(c["supporter"]);
				uint first = World.BaseNpc(supporter.npcCode);
				if (first == supporter.npcCode)
				{
					throw new Refused(World.NotEvolved);
				}
				string[] grades = { null, "normal", "masterpiece", "artifact", "legend", "mythic" };
				uint cost = (uint)World.PropertyNumber("cost.supporter.evolve.revert." + grades[World.NpcGrade(supporter.npcCode)] + ".gold");
				c.World.Charge(account, Codes.PayGold, cost);
				int cards = 0;
				for (uint code = first; code < supporter.npcCode; code++)
				{
					cards += World.CardsToRise(code);
				}
				supporter.cardCount += (ushort)cards;
				supporter.npcCode = first;
				return new { cost = (int)cost, card = cards };
			});

			// Cards given up for the essence of the supporter's element: the property table's amount for
			// the grade of its group's first npc, a card.
			put("/game/accounts/{account}/supporters/{supporter}/extract_element_essence", c =>
			{
				Account account = c.Account;
				SupporterRecord supporter = account.Supporter(c["supporter"]);
				int cards = c.IntField("card_count");
				if (cards <= 0 || cards > supporter.cardCount)
				{
					throw new Refused(World.NotEnoughCards);
				}
				string[] grades = { null, "normal", "masterpiece", "artifact", "legend", "mythic" };
				int added = World.PropertyNumber("count.supporter.card.essence.amount." + grades[World.NpcGrade(World.BaseNpc(supporter.npcCode))]) * cards;
				ItemRecord essence = c.World.Grant(account, World.Essence(supporter.npcCode), added);
				supporter.cardCount -= (ushort)cards;
				return new { cost = 0, addCount = added, item = essence, leftCard = supporter.cardCount };
			});

			// The active skill levelled up from its level now to the level wanted, for the essence of
			// the supporter skill table's levels on the way.
			put("/game/accounts/{account}/supporters/{supporter}/skill/levelup", c =>
			{
				Account account = c.Account;
				SupporterRecord supporter = account.Supporter(c["supporter"]);
				int origin = c.IntField("origin_level"), target = c.IntField("target_level");
				List<XElement> levels = GameData.Rows("supporter_skill_table");
				if (origin != supporter.skillLevel || target <= origin || target > levels.Count)
				{
					throw new Refused(World.WrongGrade);
				}
				int essence = levels.Where(r => (int)r.Attribute("skill_level") > origin && (int)r.Attribute("skill_level") <= target).Sum(r => (int)r.Attribute("value"));
				World.Spend(account, World.Essence(supporter.npcCode), essence, World.NotEnoughEssence);
				supporter.skillLevel = (ushort)target;
				return new { consumptionCount = essence, level = target };
			});

			// Bag equipment worn by a supporter, each at the slot of its kind (a ring at either ring
			// slot) and not above the supporter's level; what the slot held goes back to the bag.
			put("/game/accounts/{account}/supporters/{supporter}/equip", c =>
			{
				Account account = c.Account;
				SupporterRecord supporter = account.Supporter(c["supporter"]);
				List<object> equips = new List<object>();
				List<ulong> unequips = new List<ulong>();
				foreach (string request in c.Fields("requests"))
				{
					System.Text.Json.JsonElement json = System.Text.Json.JsonDocument.Parse(request).RootElement;
					ItemRecord item = account.BagItem(json.GetProperty("uid").GetUInt64());
					int slot = json.GetProperty("slot").GetInt32();
					int own = World.EquipSlotOf(item.itemCode);
					if (!(slot == own || own == World.LeftRing && slot == World.RightRing))
					{
						throw new Refused(World.CannotEquip);
					}
					if (item.level > supporter.level)
					{
						throw new Refused(World.LevelTooLow);
					}
					ItemRecord old = supporter.equipments.FirstOrDefault(i => i.slot == slot);
					if (old != null)
					{
						supporter.equipments.Remove(old);
						account.List("equipments").Add(old);
						unequips.Add(old.uid);
					}
					account.List("equipments").Remove(item);
					item.slot = (sbyte)slot;
					supporter.equipments.Add(item);
					equips.Add(new { uid = (uint)item.uid, slot = item.slot });
				}
				return new { equips, unequips };
			});

			// What a supporter of an account (another user's too) wears.
			get("/game/accounts/{account}/supporters/{supporter}/equipments", c =>
			{
				SupporterRecord supporter = c.Account.Supporter(c["supporter"]);
				return new { npcCode = supporter.npcCode, equipments = supporter.equipments };
			});

			// The experience of two supporters (supporter_id and target_id: their npc groups) exchanged,
			// or all of the first's moved to the second (up to the exp table's top), for the property
			// table's gems or an exp exchange (mana shard 401) or movement (402) potion.
			put("/game/accounts/{account}/supporters/change_exp", c => ChangeExp(c, true));
			put("/game/accounts/{account}/supporters/metastasize_exp", c => ChangeExp(c, false));

			// The catalog: the entries the account has met, and each one's reward once (to the post box):
			// an equipment's is the equip table's catalog reward, a supporter's that of the property table
			// for its first grade.
			get("/game/accounts/{account}/catalogs", c => new { list = c.Account.MetCatalog().Select(e => new { catalog_idx = e.Key, hasReward = e.Value }).ToList() });
			put("/game/accounts/{account}/catalogs/{entry}/reward", c =>
			{
				Account account = c.Account;
				uint entry = uint.Parse(c["entry"]);
				byte reward;
				if (!account.MetCatalog().TryGetValue(entry, out reward))
				{
					throw new Refused(World.NotInCatalog);
				}
				if (reward == 0)
				{
					throw new Refused(World.CatalogRewardReceived);
				}
				uint code;
				int count;
				if (Codes.Type(entry) == Codes.Equipment)
				{
					XElement equip = World.EquipRow(entry);
					code = (uint?)equip.Attribute("catalog_reward") ?? 0;
					count = (int?)equip.Attribute("catalog_reward_value") ?? 0;
				}
				else
				{
					string[] grades = { null, "normal", "masterpiece", "artifact", "legend", "mythic" };
					string grade = grades[World.NpcGrade(World.BaseNpc(0x4000000u | entry << 8))];
					code = uint.Parse(GameData.Property("code.catalog.supporter.reward." + grade));
					count = World.PropertyNumber("count.catalog.supporter.reward." + grade);
				}
				account.Catalog[entry] = 0;
				c.World.SendPost(account, code, count, string.Empty, 1, 0, string.Empty);
				return new { item = new ItemRecord { itemCode = code, itemCount = count } };
			});

			// Pets: the list, a pet with the avatar (slot 1 main, 2 sub, -1 none) in an open slot, locked,
			// given up for light stones, evolved with light stones (a new passive skill), grown with
			// another pet (its passive skills drawn anew, or its skill a level up by the table's
			// chance); the slots and the bag bought.
			get("/game/accounts/{account}/pet", c => new { pet_list = c.Account.Pets.ToList(), skills = c.Account.List("petSkills") });
			put("/game/accounts/{account}/pet/equip/{pet}", c =>
			{
				Account account = c.Account;
				PetRecord pet = account.Pet(c["pet"]);
				int slot = c.IntField("slot");
				if (slot != -1 && (slot < 1 || slot > 2 || slot > account.PetSlots))
				{
					throw new Refused(World.PetSlotClosed);
				}
				foreach (PetRecord other in account.Pets.Where(p => slot > 0 && p.slot == slot))
				{
					other.slot = -1;
				}
				pet.slot = (sbyte)slot;
				return new { result = 1 };
			});
			put("/game/accounts/{account}/pet/lock/{pet}", c => { c.Account.Pet(c["pet"]).lockState = (byte)c.IntField("lockState"); return new { result = 1 }; });
			put("/game/accounts/{account}/pet/farewell/{pet}", c =>
			{
				Account account = c.Account;
				PetRecord pet = account.Material(c["pet"]);
				ItemRecord stones = c.World.Grant(account, World.LightStone, World.ByGrade("count.pet.delete.get.material", pet.grade));
				return new { uid = stones.uid, itemCode = stones.itemCode, itemCount = account.Item(World.LightStone).itemCount };
			});
			put("/game/accounts/{account}/pet/evolution", c =>
			{
				Account account = c.Account;
				PetRecord pet = account.Pet(c.Field("pet_id"));
				if (pet.grade != c.IntField("grade"))
				{
					throw new Refused(World.WrongGrade);
				}
				if (GameData.Row("pet_table", "pet_code", (0x16000000u | pet.petCode << 8 | (uint)pet.grade + 1).ToString()) == null)
				{
					throw new Refused(World.TopPetGrade);
				}
				World.Spend(account, World.LightStone, World.ByGrade("count.pet.evolve.material", pet.grade), World.NotEnoughLightStones);
				pet.grade++;
				List<PetSkillRecord> skills = account.PetSkills(pet);
				uint option = c.World.PetOption();
				if (skills.Count < 5)
				{
					account.List("petSkills").Add(new PetSkillRecord { petId = pet.petId, slot = (byte)(Enumerable.Range(1, 5).First(i => skills.All(s => s.slot != i))), skillCode = option });
				}
				return new { skillCode = (int)option, brightener = 0 };
			});
			put("/game/accounts/{account}/pet/combine_skill", c =>
			{
				Account account = c.Account;
				PetRecord pet = account.Pet(c.Field("pet_id"));
				uint[] locks = { uint.Parse(c.Field("lock_skill1") ?? "0"), uint.Parse(c.Field("lock_skill2") ?? "0") };
				int lockCount = locks.Count(l => l != 0);
				XElement price = GameData.Rows("pet_skill_combine_table").FirstOrDefault(r => (int)r.Attribute("LockCount") == lockCount && (int)r.Attribute("PetGrade") == pet.grade);
				if (pet.petId.ToString() == c.Field("target_id"))
				{
					throw new Refused(World.NoSuchPet);
				}
				c.World.Charge(account, Codes.PayGold, (uint?)price?.Attribute("LockPrice") ?? 0);
				account.Material(c.Field("target_id"));
				foreach (PetSkillRecord skill in account.PetSkills(pet).Where(s => !locks.Contains(s.skillCode)))
				{
					skill.skillCode = c.World.PetOption();
				}
				return new { gold = (long)account.Gold, skills = account.PetSkills(pet) };
			});
			put("/game/accounts/{account}/pet/level_up_skill", c =>
			{
				Account account = c.Account;
				PetRecord pet = account.Pet(c.Field("pet_id"));
				if (pet.skillLevel != c.IntField("skill_level") || pet.petId.ToString() == c.Field("target_id"))
				{
					throw new Refused(World.WrongGrade);
				}
				PetRecord material = account.Material(c.Field("target_id"));
				XElement chance = GameData.Rows("pet_skill_lvup_table").FirstOrDefault(r => (int)r.Attribute("PetGrade") == material.grade && (int)r.Attribute("FromLevel") == pet.skillLevel);
				bool success = c.World.Dice.NextDouble() < ((double?)chance?.Attribute("success_prob") ?? 0);
				if (success)
				{
					pet.skillLevel++;
				}
				return new { result = success ? 1 : 0 };
			});
			put("/game/accounts/{account}/pet/buy_slot", c =>
			{
				// The first slot for gold, the second for gems or sub gems.
				Account account = c.Account;
				if (account.PetSlots >= 2)
				{
					throw new Refused(World.PetSlotClosed);
				}
				if (account.PetSlots == 0)
				{
					c.World.Charge(account, Codes.PayGold, (uint)World.PropertyNumber("cost.pet.first.slot.open.gold"));
				}
				else if (c.IntField("payment_type") == 1)
				{
					c.World.Charge(account, Codes.PayCash, (uint)World.PropertyNumber("cost.pet.slot.open.cash"));
				}
				else
				{
					c.World.Charge(account, Codes.PaySubCash, (uint)World.PropertyNumber("cost.pet.slot.open.subcash"));
				}
				account.PetSlots++;
				return new { result = (int)account.PetSlots };
			});
			put("/game/accounts/{account}/pet/inventory_expand", c =>
			{
				// Gems, more for each expansion.
				Account account = c.Account;
				if (account.PetExpansions >= World.PropertyNumber("count.pet.inventory.expand.count"))
				{
					throw new Refused(World.PetBagAtMost);
				}
				uint cost = (uint)(World.PropertyNumber("cost.pet.expand.ratio") * (account.PetExpansions + 1));
				c.World.Charge(account, Codes.PayCash, cost);
				account.PetExpansions++;
				return new { cost };
			});

			// The parties: all of them, one, and a party's members set (one, two or five of them).
			get("/game/accounts/{account}/parties", c => new { list = Parties(c.Account) });
			get("/game/accounts/{account}/parties/{type}/{num}", c => Parties(c.Account).First(p => p.type == int.Parse(c["type"]) && p.partyNum == int.Parse(c["num"])));
			put("/game/accounts/{account}/parties/one/{type}/{num}", c => SetParty(c, new[] { Member(c, "slot", "supporterId", "grade") }));
			put("/game/accounts/{account}/parties/two/{type}/{num}", c => SetParty(c, new[] { Member(c, "slot1", "supporterId1", "grade1"), Member(c, "slot2", "supporterId2", "grade2") }));
			put("/game/accounts/{account}/parties/five/{type}/{num}", c =>
			{
				// Members in slot order, each {supporterId, grade} (quoted or not).
				List<string> members = c.Fields("memberList[]");
				return SetParty(c, members.Select((m, i) => (i + 1, Number(m, "supporterId"), Number(m, "grade"))).ToArray());
			});
		}

		private static object ChangeExp(Call c, bool exchange)
		{
			Account account = c.Account;
			SupporterRecord from = account.Supporter(c.Field("supporter_id")), to = account.Supporter(c.Field("target_id"));
			if (from == to)
			{
				throw new Refused(World.NoSuchSupporter);
			}
			if (c.IntField("payment_method") == Codes.PayCash)
			{
				c.World.Charge(account, Codes.PayCash, (uint)World.PropertyNumber(exchange ? "cost.expchange.exchange" : "cost.expchange.movement"));
			}
			else
			{
				World.Spend(account, World.Consumable(Codes.ManaShard, exchange ? 401 : 402), 1, World.NotEnoughItems);
			}
			ulong top = GameData.Rows("exp_table").Max(r => (ulong?)(long?)r.Attribute("min_exp") ?? 0);
			ulong moved = exchange ? to.experience : Math.Min(top, from.experience + to.experience) - to.experience;
			to.experience = exchange ? from.experience : to.experience + moved;
			from.experience = exchange ? moved : from.experience - moved;
			from.level = LevelOf(from.experience);
			to.level = LevelOf(to.experience);
			var list = new[] { from, to }.Select(s => new { supporterId = Codes.NpcGroup(s.npcCode), exp = (long)s.experience }).ToList();
			return new { goods = (long)account.Cash, list };
		}

		/// <summary>
		/// A brightener (shoes of index 101) given to a pet: its energy grows by the pet table's max_ap.
		/// </summary>
		internal static object FeedPet(Call c)
		{
			Account account = c.Account;
			PetRecord pet = account.Pet(c.Field("pet_id"));
			ItemRecord stack = account.List("items").OfType<ItemRecord>().FirstOrDefault(i => i.uid == c.Id("item"));
			if (stack == null || stack.itemCode != World.Consumable(World.Shoes, 101))
			{
				throw new Refused(World.NoSuchItem);
			}
			World.Spend(account, stack.itemCode, 1, World.NotEnoughItems);
			XElement row = GameData.Row("pet_table", "pet_code", (0x16000000u | pet.petCode << 8 | pet.grade).ToString());
			pet.activePoint += (ushort)((int?)row?.Attribute("max_ap") ?? 0);
			return new { result = (int)pet.activePoint };
		}

		/// <summary>
		/// The account's parties (PartyInfo): normal parties 1 to 9, raid parties 11 to 19, the guild total
		/// war's teams 201 to 203; each member with its slot (from 1), its supporter id and the grade it
		/// has now.
		/// </summary>
		private static List<PartyReply> Parties(Account account)
		{
			List<PartyReply> parties = new List<PartyReply>();
			foreach (int partyType in Enumerable.Range(1, 9).Concat(Enumerable.Range(11, 9)).Concat(Enumerable.Range(201, 3)))
			{
				int[] members;
				account.Parties.TryGetValue(partyType, out members);
				parties.Add(new PartyReply
				{
					type = (byte)(partyType / 10 + 1),
					partyNum = (byte)(partyType % 10),
					supporters = (members ?? new int[0]).Select((id, i) => new { slot = (byte)(i + 1), supporterId = (short)id, grade = (byte)(id == 0 ? 0 : account.Supporter(id.ToString()).npcCode & 0xFF) })
						.Where(m => m.supporterId != 0).ToList<object>(),
				});
			}
			return parties;
		}

		private sealed class PartyReply
		{
			public byte type;
			public byte partyNum;
			public List<object> supporters;
		}

		private static (int, int, int) Member(Call c, string slot, string supporterId, string grade)
		{
			return (c.IntField(slot), c.IntField(supporterId), c.IntField(grade));
		}

		private static int Number(string json, string key)
		{
			var m = Regex.Match(json, "\"?" + key + "\"?\\s*:\\s*\"?(\\d+)");
			return m.Success ? int.Parse(m.Groups[1].Value) : 0;
		}

		/// <summary>
		/// Sets the members (slot from 1, supporter id, grade; id 0 empties the slot) of the path's party:
		/// a normal party holds two, a raid party five, each a supporter of the account at the grade it
		/// has, once.
		/// </summary>
		private static object SetParty(Call c, (int slot, int id, int grade)[] members)
		{
			Account account = c.Account;
			int partyType = (int.Parse(c["type"]) - 1) * 10 + int.Parse(c["num"]);
			int size = partyType >= 1 && partyType <= 9 ? 2 : partyType >= 11 && partyType <= 19 ? 5 : 0;
			if (size == 0)
			{
				throw new Refused(World.NoSuchParty);
			}
			int[] party;
			if (!account.Parties.TryGetValue(partyType, out party))
			{
				account.Parties[partyType] = party = new int[size];
			}
			int[] changed = (int[])party.Clone();
			foreach (var (slot, id, grade) in members)
			{
				if (slot < 1 || slot > size)
				{
					throw new Refused(World.NoSuchParty);
				}
				if (id != 0 && (account.Supporter(id.ToString()).npcCode & 0xFF) != grade)
				{
					throw new Refused(World.WrongGrade);
				}
				changed[slot - 1] = id;
			}
			account.Parties[partyType] = changed;
			return new { result = 1 };
		}
	}
}
