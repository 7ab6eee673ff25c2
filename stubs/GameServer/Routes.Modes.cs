// Stand-in for the game's servers: the routes of the other battle modes (daily and event dungeons, towers, tutorial, expedition, total war, guild total war, wave defense), answering with the JSON of the
// client's protocol classes, computed from the request and the World.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Routes
	{
		static void RegisterModes(Server server)
		{
			var (get, put, post, delete) = Verbs(server);

			// The daily dungeons: only the dungeon of today's element opens; it is played as its
			// scene (entry fatigue, then the scene's clear reward).
			put("/game/accounts/{account}/avatars/{avatar}/daily_dungeon/{code}/start", c =>
			{
				XElement scene = SceneRow((string)DailyDungeonRow(c).Attribute("scene_code"));
				StartStage(c.World, c.Avatar, scene);
				return new { sceneCode = (uint)scene.Attribute("scene_code"), lastUseTimeUTC = DateTime.UtcNow, pet = new object[0] };
			});
			put("/game/accounts/{account}/avatars/{avatar}/daily_dungeon/{code}/clear", c =>
			{
				XElement scene = SceneRow((string)DailyDungeonRow(c).Attribute("scene_code"));
				return ClearModeStage(c, scene);
			});

			// The event dungeons: a dungeon of a season event running, played as its scene.
			put("/game/accounts/{account}/avatars/{avatar}/event/{scene}/start", c =>
			{
				XElement scene = EventDungeonScene(c);
				StartStage(c.World, c.Avatar, scene);
				return new { raidCode = 0, sceneCode = (int)(uint)scene.Attribute("scene_code"), pet = new object[0] };
			});
			put("/game/accounts/{account}/avatars/{avatar}/event/{scene}/clear", c => new { reward = ClearModeStage(c, EventDungeonScene(c)), supporter = new object[0] });

			// The tutorial: the stage's end gives the tutorial scene's clear reward once; a skip only
			// marks it done; each other tutorial (by its category) is done once.
			put("/game/accounts/{account}/avatars/{avatar}/tutorial/end", c =>
			{
				Avatar avatar = c.Avatar;
				if (avatar.CompleteTutorial)
				{
					throw new Refused(World.TutorialDone);
				}
				XElement scene = SceneRow(GameData.Property("code.tutorial_scene_code"));
				avatar.PlayingScene = (uint)scene.Attribute("scene_code");
				object reward = ClearModeStage(c, scene);
				avatar.CompleteTutorial = true;
				c.Account.Tutorial |= 1L << World.BasicTutorial;
				return reward;
			});
			put("/game/accounts/{account}/avatars/{avatar}/tutorial/skip", c =>
			{
				c.Avatar.CompleteTutorial = true;
				c.Account.Tutorial |= 1L << World.BasicTutorial;
				return new { result = 1, changedBalls = 0 };
			});
			put("/game/accounts/{account}/tutorial/{category}/end", c =>
			{
				Account account = c.Account;
				long bit = 1L << int.Parse(c["category"]);
				if ((account.Tutorial & bit) != 0)
				{
					throw new Refused(World.TutorialDone);
				}
				account.Tutorial |= bit;
				return new { result = 1, rewards = new { } };
			});

			// The towers: keys (free ones recharging on the server clock, then charged ones), the
			// avatar's cleared floors, a floor started with a key, cleared (the next floor opens and
			// the floor's reward is given) or retired, and a tower's floors reset once a term.
			get("/game/accounts/{account}/towers/key", c => TowerKey(c.Account));
			get("/game/accounts/{account}/avatars/{avatar}/towers/floor", c => TowerFloors(c.Avatar));
			put("/game/accounts/{account}/avatars/{avatar}/towers/{code}/start", c =>
			{
				Account account = c.Account;
				Avatar avatar = c.Avatar;
				XElement row = TowerRow(c["code"]);
				uint code = (uint)row.Attribute("tower_code");
				int floor = (int)(code & 0xFF);
				int cleared = avatar.TowerFloors.TryGetValue(TowerId(code), out cleared) ? cleared : 0;
				if (avatar.Level < ((int?)row.Attribute("level_limit") ?? 0))
				{
					throw new Refused(World.LevelTooLow);
				}
				if (floor > cleared + 1)
				{
					throw new Refused(World.FloorLocked);
				}
				if (floor <= cleared)
				{
					throw new Refused(World.FloorCleared);
				}
				if (account.TowerKeyCount() > 0)
				{
					account.TowerKeys--;
				}
				else
				{
					World.Spend(account, World.TowerKeyItem, 1, World.NoTowerKey);
				}
				avatar.PlayingTower = code;
				return new { keyInfo = TowerKey(account), lastUseTimeUTC = DateTime.UtcNow, pet = new object[0] };
			});
			put("/game/accounts/{account}/avatars/{avatar}/towers/{code}/clear", c =>
			{
				Avatar avatar = c.Avatar;
				XElement row = PlayingTowerRow(c);
				uint code = (uint)row.Attribute("tower_code");
				avatar.TowerFloors[TowerId(code)] = (int)(code & 0xFF);
				int min = (int?)row.Attribute("reward_value_min") ?? 0;
				c.World.Grant(c.Account, (uint)row.Attribute("reward_code"), c.World.Dice.Next(min, Math.Max(min, (int?)row.Attribute("reward_value_max") ?? 0) + 1));
				return new { towerCode = (int)code, sceneCode = (int)(uint)row.Attribute("scene_code") };
			});
			put("/game/accounts/{account}/avatars/{avatar}/towers/{code}/retire", c =>
			{
				PlayingTowerRow(c);
				return new { result = 1, changedBalls = 0 };
			});
			post("/game/accounts/{account}/towers/reset", c =>
			{
				Avatar avatar = c.Account.FindAvatar(c.Account.CurrentAvatar);
				int tower = c.IntField("tower_no");
				int cleared;
				if (!avatar.TowerFloors.TryGetValue(tower, out cleared) || cleared <= 1)
				{
					throw new Refused(World.NothingToReset);
				}
				if (DateTime.UtcNow < avatar.TowerResetUTC.AddSeconds(World.PropertyNumber("time.floor.reset.term.sec")))
				{
					throw new Refused(World.TowerResetTooSoon);
				}
				avatar.TowerFloors[tower] = 0;
				avatar.TowerResetUTC = DateTime.UtcNow;
				return new { result = 1, changedBalls = 0 };
			});

			// Total war: the account's three teams, the targets (accounts with three full teams, or
			// the bots of the totalwar bot tables by the slot's difficulty), the day's free plays and
			// then tickets, the end's adventure coins and experience by the target table, the target
			// list's refreshes for gold, the shop for adventure coins.
			get("/game/accounts/{account}/totalwar", c => new { result = 0, info = TotalWarInfo(c.Account) });
			get("/game/accounts/{account}/totalwar/enemy", c =>
			{
				Account account = c.Account;
				ulong target = ulong.Parse(c.Field("targetId") ?? "0");
				if (target == 0 || !account.TotalWarTargets.Contains(target))
				{
					throw new Refused(World.NotATarget);
				}
				return TotalWarInfo(c.World.FindAccount(target));
			});
			get("/game/accounts/{account}/totalwar/list", c => new { totalwarList = TotalWarTargets(c.World, c.Account, false) });
			get("/game/accounts/{account}/totalwar/refresh", c =>
			{
				Account account = c.Account;
				int max = World.PropertyNumber("count.totalwar.challenge.refresh.count");
				if (account.TotalWarRefreshDayUTC.Date != DateTime.UtcNow.Date)
				{
					account.TotalWarRefreshes = 0;
				}
				if (account.TotalWarRefreshes >= max)
				{
					throw new Refused(World.NoMoreRefresh);
				}
				uint cost = (uint)(World.PropertyNumber("cost.totalwar.matching.refresh") * (account.TotalWarRefreshes + 1));
				c.World.Charge(account, Codes.PayGold, cost);
				account.TotalWarRefreshes++;
				account.TotalWarRefreshDayUTC = DateTime.UtcNow;
				return new { cost = (int)cost, remainCount = max - account.TotalWarRefreshes, list = TotalWarTargets(c.World, account, true) };
			});
			post("/game/accounts/{account}/totalwar/save", c =>
			{
				Account account = c.Account;
				List<int>[] teams = Enumerable.Range(1, 3).Select(i => c.Fields("team" + i + "[]").Select(int.Parse).ToList()).ToArray();
				List<int> all = teams.SelectMany(t => t).ToList();
				if (teams.Any(t => t.Count != World.TotalWarTeamSize) || all.Distinct().Count() != all.Count)
				{
					throw new Refused(World.TeamIncomplete);
				}
				if (all.Any(id => !account.Supporters.Any(s => Codes.NpcGroup(s.npcCode) == id)))
				{
					throw new Refused(World.NotOwnSupporter);
				}
				for (int i = 0; i < 3; i++)
				{
					account.TotalWarTeams[i].Clear();
					account.TotalWarTeams[i].AddRange(teams[i]);
				}
				return new { result = 1, changedBalls = 0 };
			});
			put("/game/accounts/{account}/totalwar/start", c =>
			{
				Account account = c.Account;
				ulong target = ulong.Parse(c.Field("targetId") ?? "0");
				int slot = account.TotalWarTargets.IndexOf(target);
				// A bot is named by its slot's difficulty plus one.
				if (slot < 0 && (target == 0 || target > World.TotalWarTargets || account.TotalWarTargets[(int)target - 1] != 0))
				{
					throw new Refused(World.NotATarget);
				}
				if (!account.TotalWarReady)
				{
					throw new Refused(World.TeamIncomplete);
				}
				if (account.TotalWarChargeDayUTC.Date != DateTime.UtcNow.Date)
				{
					account.TotalWarChargesUsed = 0;
				}
				if (account.TotalWarChargesUsed < World.TotalWarCharges)
				{
					account.TotalWarChargesUsed++;
				}
				else if (account.TotalWarTickets > 0)
				{
					account.TotalWarTickets--;
				}
				else
				{
					throw new Refused(World.NoTotalWarTicket);
				}
				account.TotalWarChargeDayUTC = DateTime.UtcNow;
				account.TotalWarPlaying = target;
				return new { result = 1, changedBalls = 0 };
			});
			put("/game/accounts/{account}/totalwar/end", c =>
			{
				Account account = c.Account;
				if (account.TotalWarPlaying == ulong.MaxValue)
				{
					throw new Refused(World.TotalWarNotStarted);
				}
				account.TotalWarPlaying = ulong.MaxValue;
				bool win = c.IntField("is_win") == 1;
				// The target table's row of the target's grade (its slot in the list, as the client's
				// TotalWarTargetCode.makeCode counts it).
				XElement row = TableRow("totalwar_target_table", "totalwar_target_code", (0x4C000000 + c.IntField("target_grade")).ToString(), World.NotATarget);
				int exp = (int?)row.Attribute(win ? "win_exp" : "defeat_exp") ?? 0;
				c.World.Grant(account, (uint)row.Attribute(win ? "win_reward_type" : "defeat_reward_type"), (int?)row.Attribute(win ? "win_reward_amount" : "defeat_reward_amount") ?? 0);
				List<object> supporters = new List<object>();
				foreach (SupporterRecord supporter in account.Supporters.Where(s => account.TotalWarTeams.Any(t => t.Contains(Codes.NpcGroup(s.npcCode)))))
				{
					supporter.experience += (ulong)exp;
					supporters.Add(new { supporterId = Codes.NpcGroup(supporter.npcCode), exp = (long)supporter.experience });
				}
				List<object> targets = TotalWarTargets(c.World, account, win);
				return new { coin = (int)account.AdventureCoins, exp, next_list = targets, totalwarList = targets, supporters };
			});
			put("/game/accounts/{account}/totalwar/shop/refresh", c =>
			{
				Account account = c.Account;
				if (account.TotalWarShopRefreshDayUTC.Date != DateTime.UtcNow.Date)
				{
					account.TotalWarShopRefreshes = 0;
				}
				if (account.TotalWarShopRefreshes >= World.PropertyNumber("count.max.totalwar.store.refresh"))
				{
					throw new Refused(World.NoMoreRefresh);
				}
				// Each refresh of the day costs twice the one before; the reply holds the refreshes of
				// the day (DialogTotalwarShop counts from both).
				int method = c.IntField("payment_method");
				c.World.Charge(account, method, (uint)World.PropertyNumber(method == Codes.PaySubCash ? "cost.totalwar.shop.refresh.subcash" : "cost.totalwar.shop.refresh.cash") << account.TotalWarShopRefreshes);
				account.TotalWarShopRefreshes++;
				account.TotalWarShopRefreshDayUTC = DateTime.UtcNow;
				account.TotalWarShopBuys.Clear();
				return new { result = (int)account.TotalWarShopRefreshes, changedBalls = 0 };
			});
			put("/game/accounts/{account}/totalwar/shop/buy", c =>
			{
				Account account = c.Account;
				XElement row = TableRow("totalwar_shop_table", "totalwar_shopitem_code", c.Field("shopitem_code"), World.NotForSale);
				uint code = (uint)row.Attribute("totalwar_shopitem_code");
				int bought = account.TotalWarShopBuys.TryGetValue(code, out bought) ? bought : 0;
				if (bought >= ((int?)row.Attribute("shopitem_sell_count") ?? 0))
				{
					throw new Refused(World.SoldOut);
				}
				World.Spend(account, World.AdventureCoin, (int?)row.Attribute("shopitem_price") ?? 0, World.NotEnoughAdventureCoins);
				ItemRecord item = c.World.Grant(account, (uint)row.Attribute("shopitem_target_index"), (int?)row.Attribute("shopitem_amount") ?? 1);
				account.TotalWarShopBuys[code] = bought + 1;
				return new { adventureCoin = (int)account.AdventureCoins, itemCode = item.itemCode, itemCount = item.itemCount, buycount = (uint)(bought + 1) };
			});

			// The guild total war's battle: a guild member plays the day's battle of the guild total
			// war table (its day_type the server's weekday) with a ticket of the day; the clear
			// records the damage and gives the battle's rewards.
			put("/game/accounts/{account}/avatars/{avatar}/guild_totalwar/battle/{code}/start", c =>
			{
				Account account = c.Account;
				XElement row = GuildTotalWarRow(c);
				if (account.GuildTotalWarDayUTC.Date != DateTime.UtcNow.Date)
				{
					account.GuildTotalWarPlays = 0;
				}
				int tickets = World.PropertyNumber("count.max.guild.totalwar.ticket");
				if (account.GuildTotalWarPlays >= tickets)
				{
					throw new Refused(World.NoGuildTotalWarTicket);
				}
				account.GuildTotalWarPlays++;
				account.GuildTotalWarDayUTC = DateTime.UtcNow;
				account.GuildTotalWarPlaying = (uint)row.Attribute("guild_totalwar_code");
				return new { sceneCode = (int)(uint)row.Attribute("scene_code"), leftTicket = tickets - account.GuildTotalWarPlays, pet = new object[0] };
			});
			put("/game/accounts/{account}/avatars/{avatar}/guild_totalwar/battle/{code}/clear", c =>
			{
				Account account = c.Account;
				XElement row = GuildTotalWarRow(c);
				uint code = (uint)row.Attribute("guild_totalwar_code");
				if (account.GuildTotalWarPlaying != code)
				{
					throw new Refused(World.StageNotStarted);
				}
				account.GuildTotalWarPlaying = 0;
				GuildRecord guild = c.World.GuildOf(account, (int)account.GuildId);
				long damage = long.Parse(c.Field("damage") ?? "0");
				long best;
				bool record = !guild.TotalWarDamage.TryGetValue(account.Id, out best) || damage > best;
				if (record)
				{
					guild.TotalWarDamage[account.Id] = damage;
				}
				guild.TotalWarPlayTime += c.IntField("playtime");
				return new { guildTotalWarCode = (int)code, newRecord = record ? 1 : 0, rewards = Rewards(c.World, account, row), currentGuildInfo = GuildInfo(c.World, guild) };
			});

			// Expeditions: an avatar or a supporter sent to an opened region for the region's time on
			// the server clock; its events drawn when their time comes and taken (a battle event is
			// fought as the region's stage); cleared once the time is over (success by the member's
			// level against the region's), retired, or finished at once for gems.
			get("/game/accounts/{account}/expeditions", c => new { expeditions = c.Account.Expeditions.Select(e => e.Info()).ToList() });
			get("/game/accounts/{account}/expeditions/{key}", c => c.Account.Expedition(int.Parse(c["key"])).Info());
			post("/game/accounts/{account}/expeditions/{code}", StartExpedition);
			delete("/game/accounts/{account}/expeditions/{key}", c =>
			{
				ExpeditionRecord expedition = c.Account.Expedition(int.Parse(c["key"]));
				c.Account.List("expeditions").Remove(expedition);
				return new { expeditionKey = expedition.Key, avatarId = expedition.AvatarId, npcCode = (int)expedition.NpcCode };
			});
			put("/game/accounts/{account}/expeditions/{key}", ClearExpedition);
			put("/game/accounts/{account}/expeditions/{key}/immediate_commit", c =>
			{
				ExpeditionRecord expedition = c.Account.Expedition(int.Parse(c["key"]));
				if (expedition.EndUTC > DateTime.UtcNow)
				{
					c.World.Charge(c.Account, Codes.PayCash, (uint?)ExpeditionRow(expedition.Code.ToString()).Attribute("cost") ?? 0);
					expedition.EndUTC = DateTime.UtcNow;
				}
				return expedition.Info();
			});
			get("/game/accounts/{account}/expeditions/{key}/events/{event}", c =>
			{
				ExpeditionRecord expedition = c.Account.Expedition(int.Parse(c["key"]));
				int slot = ExpeditionEventSlot(c, expedition);
				if (expedition.Events[slot] == Unknown && expedition.EventTimesUTC[slot] <= DateTime.UtcNow)
				{
					expedition.Events[slot] = DrawExpeditionEvent(c.World, ExpeditionRow(expedition.Code.ToString()));
				}
				return new
				{
					type = expedition.Events[slot],
					eventTimeUTC = expedition.EventTimesUTC[slot],
					addTime = Math.Max(0, (int)(expedition.EventTimesUTC[slot] - DateTime.UtcNow).TotalSeconds),
					isRequest = false,
				};
			});
			put("/game/accounts/{account}/expeditions/{key}/events/{event}", c =>
			{
				ExpeditionRecord expedition = c.Account.Expedition(int.Parse(c["key"]));
				int slot = ExpeditionEventSlot(c, expedition);
				byte type = expedition.Events[slot];
				if (type < Battle1 || type > Material || type <= Battle3)
				{
					throw new Refused(World.NoSuchEvent);
				}
				XElement row = ExpeditionRow(expedition.Code.ToString());
				uint gold = 0;
				if (type >= Goldbox1 && type <= Goldbox3)
				{
					string n = (type - Goldbox1 + 1).ToString();
					int min = (int?)row.Attribute("gold_box_min_" + n) ?? 0;
					gold = (uint)c.World.Dice.Next(min, Math.Max(min, (int?)row.Attribute("gold_box_max_" + n) ?? 0) + 1);
					c.Account.Gold += gold;
				}
				expedition.Events[slot] = (byte)(type + EventEnded);
				return new { expeditionCode = (int)expedition.Code, expeditionKey = expedition.Key, eventNumber = (sbyte)(slot + 1), eventType = type, gold, item = new { }, prefix = new { } };
			});
			put("/game/accounts/{account}/expeditions/{key}/events/{event}/avatars/{avatar}/start_battle", c =>
			{
				ExpeditionRecord expedition = c.Account.Expedition(int.Parse(c["key"]));
				int slot = ExpeditionEventSlot(c, expedition);
				XElement scene = ExpeditionBattleScene(expedition, slot);
				StartStage(c.World, c.Avatar, scene);
				return new
				{
					avatarId = c.Avatar.Id,
					sceneCode = (int)(uint)scene.Attribute("scene_code"),
					expeditionCode = (int)expedition.Code,
					expeditionKey = expedition.Key,
					eventType = expedition.Events[slot],
					eventNumber = (sbyte)(slot + 1),
					pet = new object[0],
				};
			});
			put("/game/accounts/{account}/expeditions/{key}/events/{event}/avatars/{avatar}/clear_battle", c =>
			{
				ExpeditionRecord expedition = c.Account.Expedition(int.Parse(c["key"]));
				int slot = ExpeditionEventSlot(c, expedition);
				object reward = ClearModeStage(c, ExpeditionBattleScene(expedition, slot));
				expedition.Events[slot] += EventEnded;
				return new { reward, supporter = new object[0] };
			});
		}

		// ExpeditionEventType: no event, the battles, ..., the material; not drawn yet; a taken event
		// is its type plus EventEnded.
		private const byte Battle1 = 1, Battle3 = 3, Goldbox1 = 6, Goldbox3 = 8, Material = 12, Unknown = 15, EventEnded = 16;

		private static XElement ExpeditionRow(string code)
		{
			return TableRow("expedition_table", "expedition_code", code, World.UnknownExpedition);
		}

		/// <summary>
		/// The row of a data table whose key holds code, or the refusal.
		/// </summary>
		private static XElement TableRow(string table, string key, string code, int refusal)
		{
			XElement row = GameData.Row(table, key, code);
			if (row == null)
			{
				throw new Refused(refusal);
			}
			return row;
		}

		/// <summary>
		/// A start of an expedition to {code} (startExpeditionAvatar, startExpeditionSupporter): the
		/// member must be the account's, not on another expedition, and the region opened by the
		/// account's clears; each of its three events comes with the region's event ratio at a time
		/// within the expedition.
		/// </summary>
		private static object StartExpedition(Call c)
		{
			Account account = c.Account;
			XElement row = ExpeditionRow(c["code"]);
			uint code = (uint)row.Attribute("expedition_code");
			ExpeditionRecord expedition = new ExpeditionRecord { Code = code };
			if (c.Field("avatar_id") != null && c.Field("avatar_id") != "0")
			{
				Avatar avatar = account.FindAvatar(ulong.Parse(c.Field("avatar_id")));
				expedition.AvatarId = avatar.Id;
				expedition.Level = avatar.Level;
			}
			else if (c.Field("npc_code") != null && c.Field("npc_code") != "0")
			{
				SupporterRecord supporter = account.Supporters.FirstOrDefault(s => Codes.NpcGroup(s.npcCode) == Codes.NpcGroup(uint.Parse(c.Field("npc_code"))));
				if (supporter == null)
				{
					throw new Refused(World.NotOwnSupporter);
				}
				expedition.NpcCode = supporter.npcCode;
				expedition.Level = supporter.level;
			}
			else
			{
				throw new Refused(World.NoExpeditionMember);
			}
			if (account.Expeditions.Any(e => expedition.AvatarId != 0 ? e.AvatarId == expedition.AvatarId : e.NpcCode != 0 && Codes.NpcGroup(e.NpcCode) == Codes.NpcGroup(expedition.NpcCode)))
			{
				throw new Refused(World.AlreadyOnExpedition);
			}
			if ((code & 0xFFFF) > account.ClearedRegion)
			{
				throw new Refused(World.RegionLocked);
			}
			if (account.Expeditions.Count() >= World.MaxExpeditions)
			{
				throw new Refused(World.TooManyExpeditions);
			}
			int time = (int?)row.Attribute("time") ?? 0;
			double ratio = (double?)row.Attribute("event_ratio") ?? 0;
			expedition.Key = account.NewExpeditionKey();
			expedition.StartUTC = DateTime.UtcNow;
			expedition.EndUTC = expedition.StartUTC.AddSeconds(time);
			for (int i = 0; i < 3; i++)
			{
				if (c.World.Dice.NextDouble() < ratio)
				{
					expedition.Events[i] = Unknown;
					expedition.EventTimesUTC[i] = expedition.StartUTC.AddSeconds(time * (i + 1) / 4);
				}
			}
			account.List("expeditions").Add(expedition);
			return new { expedition = expedition.Info() };
		}

		/// <summary>
		/// The event slot {event} (1 to 3) of an expedition, which must hold an event.
		/// </summary>
		private static int ExpeditionEventSlot(Call c, ExpeditionRecord expedition)
		{
			int slot = int.Parse(c["event"]) - 1;
			if (slot < 0 || slot > 2 || expedition.Events[slot] == 0)
			{
				throw new Refused(World.NoSuchEvent);
			}
			return slot;
		}

		/// <summary>
		/// An event's type, drawn by the region's ratios of each kind.
		/// </summary>
		private static byte DrawExpeditionEvent(World world, XElement row)
		{
			string[] ratios = { "stage_ratio_1", "stage_ratio_2", "stage_ratio_3", "prefix_ratio", "supporter_ratio", "gold_box_ratio_1", "gold_box_ratio_2",
				"gold_box_ratio_3", "temple_ratio_1", "temple_ratio_2", "element_essence_ratio", "material_ratio" };
			double total = ratios.Sum(r => (double?)row.Attribute(r) ?? 0);
			double roll = world.Dice.NextDouble() * total;
			for (int i = 0; i < ratios.Length; i++)
			{
				roll -= (double?)row.Attribute(ratios[i]) ?? 0;
				if (roll < 0)
				{
					return (byte)(Battle1 + i);
				}
			}
			return Battle1;
		}

		/// <summary>
		/// The stage of a battle event (the region's stage_1 to stage_3).
		/// </summary>
		private static XElement ExpeditionBattleScene(ExpeditionRecord expedition, int slot)
		{
			byte type = expedition.Events[slot];
			if (type < Battle1 || type > Battle3)
			{
				throw new Refused(World.NoSuchEvent);
			}
			return SceneRow((string)ExpeditionRow(expedition.Code.ToString()).Attribute("stage_" + type));
		}

		/// <summary>
		/// The clear of an expedition whose time is over: it succeeds by the chance the client shows
		/// (100 % less 3 points a level below the region's, 5 % at the least); a success gives the
		/// region's clear experience (to the avatar or the supporter; the reply holds the member's
		/// experience after it), its gold and a treasure.
		/// </summary>
		private static object ClearExpedition(Call c)
		{
			Account account = c.Account;
			ExpeditionRecord expedition = account.Expedition(int.Parse(c["key"]));
			if (expedition.EndUTC > DateTime.UtcNow)
			{
				throw new Refused(World.ExpeditionRunning);
			}
			XElement row = ExpeditionRow(expedition.Code.ToString());
			double rate = Math.Max(0.05, Math.Min(1, 1 - (((int?)row.Attribute("level") ?? 0) - expedition.Level) * 0.03));
			bool success = c.World.Dice.NextDouble() < rate;
			ulong exp = success ? (ulong)((long?)row.Attribute("clear_exp") ?? 0) : 0;
			uint gold = success ? (uint?)row.Attribute("clear_gold") ?? 0 : 0;
			account.Gold += gold;
			ulong total;
			if (expedition.AvatarId != 0)
			{
				Avatar avatar = account.FindAvatar(expedition.AvatarId);
				avatar.Experience += exp;
				avatar.Level = LevelOf(avatar.Experience);
				total = avatar.Experience;
			}
			else
			{
				SupporterRecord supporter = account.Supporters.First(s => s.npcCode == expedition.NpcCode);
				supporter.experience += exp;
				total = supporter.experience;
			}
			// A success also brings one of the treasures of the region's first stage (its attainable
			// rewards, at a level of their range).
			ItemRecord item = null;
			XElement scene = GameData.Row("scene_table", "scene_code", (string)row.Attribute("stage_1"));
			uint[] treasures = scene == null ? new uint[0] : Enumerable.Range(1, 5).Select(i => (uint?)scene.Attribute("attainable_reward_" + i) ?? 0).Where(t => t != 0).ToArray();
			if (success && treasures.Length > 0)
			{
				string[] levels = ((string)scene.Attribute("attainable_reward_level") ?? "1/1").Split('/');
				item = c.World.Grant(account, treasures[c.World.Dice.Next(treasures.Length)], 1, (ushort)c.World.Dice.Next(int.Parse(levels[0]), int.Parse(levels[levels.Length - 1]) + 1));
			}
			account.List("expeditions").Remove(expedition);
			return new
			{
				success = success ? 1 : 0,
				expeditionCode = (int)expedition.Code,
				expeditionKey = expedition.Key,
				avatarId = expedition.AvatarId,
				npcCode = (int)expedition.NpcCode,
				exp = total,
				gold,
				item = item == null ? new object() : new { uid = item.uid, itemCode = item.itemCode, itemCount = (uint)item.itemCount, level = item.level },
			};
		}

		/// <summary>
		/// The client's TotalwarInfo of an account: its three teams (each member's group, grade,
		/// level and skill level).
		/// </summary>
		private static object TotalWarInfo(Account account)
		{
			return new
			{
				accountId = account.Id,
				supporters = account.TotalWarTeams.Select(t => new
				{
					teamInfo = t.Select(id => account.Supporters.First(s => Codes.NpcGroup(s.npcCode) == id)).Select(s => new
					{
						supporterId = Codes.NpcGroup(s.npcCode),
						grade = (int)(s.npcCode & 0xFF),
						lv = (int)s.level,
						skillLevel = (short)s.skillLevel,
					}).ToList(),
				}).ToList(),
				equip = new object[0],
			};
		}

		/// <summary>
		/// The account's total war targets (the client's TotalwarAccountInfo, null for a bot): kept
		/// until a new list is asked for, which draws other accounts ready for total war into random
		/// slots, the other slots bots.
		/// </summary>
		private static List<object> TotalWarTargets(World world, Account account, bool renew)
		{
			if (renew || account.TotalWarTargets.Count == 0)
			{
				List<ulong> others = world.Accounts.Values.Where(a => a != account && a.TotalWarReady).Select(a => a.Id).OrderBy(id => world.Dice.Next()).ToList();
				account.TotalWarTargets.Clear();
				account.TotalWarTargets.AddRange(Enumerable.Repeat(0UL, World.TotalWarTargets));
				foreach (ulong other in others.Take(World.TotalWarTargets))
				{
					int slot;
					while (account.TotalWarTargets[slot = world.Dice.Next(World.TotalWarTargets)] != 0)
					{
					}
					account.TotalWarTargets[slot] = other;
				}
			}
			return account.TotalWarTargets.Select(id => id == 0 ? null : (object)new { accountId = (int)id, nickname = world.FindAccount(id).Nickname }).ToList();
		}

		/// <summary>
		/// The guild total war table's row of {code}, the battle of the server's weekday.
		/// </summary>
		private static XElement GuildTotalWarRow(Call c)
		{
			XElement row = TableRow("guild_totalwar_table", "guild_totalwar_code", c["code"], World.UnknownScene);
			if ((int?)row.Attribute("day_type") != (int)DateTime.UtcNow.DayOfWeek)
			{
				throw new Refused(World.UnknownScene);
			}
			return row;
		}

		/// <summary>
		/// The scene {scene} of a dungeon of the event event_group, which must be running.
		/// </summary>
		private static XElement EventDungeonScene(Call c)
		{
			if (!c.World.SeasonEvents.Any(e => e.eventGroup.ToString() == c.Field("event_group") && e.startDateUTC <= DateTime.UtcNow && DateTime.UtcNow <= e.endDateUTC))
			{
				throw new Refused(World.EventNotRunning);
			}
			if (!GameData.Rows("event_dungeon_table").Any(r => (string)r.Attribute("scene_code") == c["scene"] && (string)r.Attribute("evnet_group_code") == c.Field("event_group")))
			{
				throw new Refused(World.UnknownDungeon);
			}
			return SceneRow(c["scene"]);
		}

		private static int TowerId(uint code)
		{
			return (int)((code & 0xFFFF00) >> 10);
		}

		private static XElement TowerRow(string code)
		{
			return TableRow("tower_table", "tower_code", code, World.UnknownTower);
		}

		/// <summary>
		/// The tower floor of {code}, which the avatar must be playing; it is played no more.
		/// </summary>
		private static XElement PlayingTowerRow(Call c)
		{
			Avatar avatar = c.Avatar;
			XElement row = TowerRow(c["code"]);
			if (avatar.PlayingTower != (uint)row.Attribute("tower_code"))
			{
				throw new Refused(World.TowerNotStarted);
			}
			avatar.PlayingTower = 0;
			return row;
		}

		private static object TowerKey(Account account)
		{
			return new
			{
				redKey = account.TowerKeyCount(),
				maxRedKey = World.MaxTowerKeys,
				blueKey = account.ChargedTowerKeys,
				redKeyUpdateTimeUTC = account.TowerKeysUTC,
			};
		}

		private static object TowerFloors(Avatar avatar)
		{
			Func<int, byte> floor = id => (byte)(avatar.TowerFloors.TryGetValue(id, out int f) ? f : 0);
			return new
			{
				towerFloor1 = floor(1),
				towerFloor2 = floor(2),
				towerFloor3 = floor(3),
				towerFloor4 = floor(4),
				towerFloor5 = floor(5),
				reset_tower_timeUTC = avatar.TowerResetUTC,
			};
		}

		/// <summary>
		/// The daily dungeon table's row of {code}, which must be today's element.
		/// </summary>
		private static XElement DailyDungeonRow(Call c)
		{
			XElement row = TableRow("daily_dungeon_table", "daily_dungeon_code", c["code"], World.UnknownDungeon);
			if ((int)((uint)row.Attribute("daily_dungeon_code") >> 8 & 0xFFFF) != c.World.DailyDungeonElement(DateTime.UtcNow))
			{
				throw new Refused(World.NotTodaysDungeon);
			}
			return row;
		}

		/// <summary>
		/// The clear of a mode's scene that the avatar started: the scene's reward (ClearStage), with
		/// neither the world map's clears nor the avatar's last played stage changed by it.
		/// </summary>
		private static object ClearModeStage(Call c, XElement scene)
		{
			Avatar avatar = c.Avatar;
			uint lastScene = avatar.LastPlayScene;
			int cleared = avatar.List("stages").Count;
			object reward = ClearStage(c, c.Account, avatar, scene);
			avatar.LastPlayScene = lastScene;
			avatar.List("stages").RemoveRange(cleared, avatar.List("stages").Count - cleared);
			return reward;
		}
	}
}
