// Stand-in for the game's servers: the routes of the guilds (make, join, manage, attendance, shop,
// guild hall objects and campfire), of the square's campfires and of guild total war's lobby,
// answering with the JSON of the client's protocol classes, computed from the request and the World.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Routes
	{
		static void RegisterGuild(Server server)
		{
			var (get, put, post, delete) = Verbs(server);

			// The account's guild (MyGuildInfoResult; guildId 0: none), guilds to join, names.
			get("/game/accounts/{account}/guild", c =>
			{
				Account account = c.Account;
				GuildRecord guild;
				if (account.GuildId == 0 || !c.World.Guilds.TryGetValue((int)account.GuildId, out guild))
				{
					return new { guildId = 0, memberList = new object[0], history = new object[0], attendance = new object[0] };
				}
				return new { guildId = guild.Id, info = GuildInfo(c.World, guild), memberList = Members(c.World, guild.Members.Keys), history = guild.History, attendance = Attendance(guild) };
			});
			put("/game/accounts/{account}/guild/duplication", c =>
			{
				c.World.CheckGuildName(c.Field("guild_name"));
				return new { result = 1 };
			});
			// Guilds with room that the account is not in, the ones joining at once first.
			get("/game/accounts/{account}/guild/recommend", c => new
			{
				list = c.World.Guilds.Values.Where(g => g.Id != (int)c.Account.GuildId && g.Members.Count < g.MaxMember)
					.OrderByDescending(g => g.ApplyType).Take(10).Select(g => SimpleInfo(c.World, g)).ToList(),
			});
			get("/game/accounts/{account}/guild/find", c =>
			{
				GuildRecord guild = c.World.Guilds.Values.FirstOrDefault(g => g.Name == c.Field("guild_name"));
				if (guild == null)
				{
					throw new Refused(World.NoSuchGuild);
				}
				return SimpleInfo(c.World, guild);
			});
			// The guilds the account applied to.
			get("/game/accounts/{account}/guild/apply/list", c => new
			{
				list = c.World.Guilds.Values.Where(g => g.Applicants.Contains(c.Account.Id)).Select(g => SimpleInfo(c.World, g)).ToList(),
			});
			// Making a guild costs the gold of cost.guild.establish.gold; the reply holds the gold left.
			post("/game/accounts/{account}/guild/make", c =>
			{
				Account account = c.Account;
				if (account.GuildId != 0)
				{
					throw new Refused(World.AlreadyInGuild);
				}
				c.World.CheckGuildName(c.Field("guildName"));
				c.World.Charge(account, Codes.PayGold, uint.Parse(GameData.Property("cost.guild.establish.gold")));
				GuildRecord guild = c.World.MakeGuild(account, c.Field("guildName"), c.Field("emblem"), c.Field("introduction"));
				return new { gold = account.Gold, guildId = guild.Id };
			});
			get("/game/accounts/{account}/guild/{guild}", c =>
			{
				GuildRecord guild = c.World.FindGuild(int.Parse(c["guild"]));
				List<GuildRecord> ranked = c.World.Guilds.Values.OrderByDescending(g => g.Point).ThenBy(g => g.Id).ToList();
				return new
				{
					info = GuildInfo(c.World, guild),
					memberList = Members(c.World, guild.Members.Keys),
					history = guild.History,
					attendance = Attendance(guild),
					rank = ranked.IndexOf(guild) + 1,
				};
			});
			get("/game/accounts/{account}/guild/{guild}/member", c => new { memberList = Members(c.World, c.World.GuildOf(c.Account, int.Parse(c["guild"])).Members.Keys) });
			// The entries after the one the client holds last.
			get("/game/accounts/{account}/guild/{guild}/history", c =>
			{
				long after;
				long.TryParse(c.Field("historyId"), out after);
				return new { history = c.World.GuildOf(c.Account, int.Parse(c["guild"])).History.Where(h => h.idx > after).ToList() };
			});
			get("/game/accounts/{account}/guild/{guild}/apply/list", c => new { memberList = Members(c.World, c.World.GuildOf(c.Account, int.Parse(c["guild"])).Applicants) });

			// Joining: a guild that takes everyone takes the account at once (applyType 1).
			put("/game/accounts/{account}/guild/{guild}/apply", c =>
			{
				Account account = c.Account;
				GuildRecord guild = c.World.FindGuild(int.Parse(c["guild"]));
				if (guild.ApplyType == 1)
				{
					c.World.Join(guild, account);
				}
				else
				{
					c.World.Apply(guild, account);
				}
				return new { guildId = guild.Id, applyType = (sbyte)guild.ApplyType };
			});
			put("/game/accounts/{account}/guild/{guild}/apply/cancel", c =>
			{
				if (!c.World.FindGuild(int.Parse(c["guild"])).Applicants.Remove(c.Account.Id))
				{
					throw new Refused(World.NoSuchApplicant);
				}
				return new { result = 1 };
			});
			put("/game/accounts/{account}/guild/{guild}/accept", c =>
			{
				GuildRecord guild = ManagedGuild(c);
				Account applicant = c.World.FindAccount(ulong.Parse(c.Field("targetId")));
				if (!guild.Applicants.Contains(applicant.Id))
				{
					throw new Refused(World.NoSuchApplicant);
				}
				c.World.Join(guild, applicant);
				return Member(c.World, applicant.Id);
			});
			put("/game/accounts/{account}/guild/{guild}/refuse", c =>
			{
				if (!ManagedGuild(c).Applicants.Remove(ulong.Parse(c.Field("targetId"))))
				{
					throw new Refused(World.NoSuchApplicant);
				}
				return new { result = 1 };
			});

			// Leaving: a member leaves, a manager sends one away (not the master), the master disbands.
			delete("/game/accounts/{account}/guild/{guild}/leave", c =>
			{
				Account account = c.Account;
				GuildRecord guild = c.World.GuildOf(account, int.Parse(c["guild"]));
				if (guild.Master == account.Id)
				{
					throw new Refused(World.MasterCannotLeave);
				}
				c.World.Leave(guild, account, GuildRecord.Leave);
				return new { result = 1 };
			});
			delete("/game/accounts/{account}/guild/{guild}/banish", c =>
			{
				GuildRecord guild = ManagedGuild(c);
				Account target = c.World.FindAccount(ulong.Parse(c.Field("targetId")));
				if (!guild.Members.ContainsKey(target.Id) || target.Id == guild.Master || target.Id == c.Account.Id)
				{
					throw new Refused(World.NotGuildMember);
				}
				c.World.Leave(guild, target, GuildRecord.Deport);
				return new { result = 1 };
			});
			delete("/game/accounts/{account}/guild/{guild}/disband", c =>
			{
				GuildRecord guild = MasteredGuild(c);
				c.World.Disband(guild);
				return new { result = 1 };
			});

			// Managing. Handing the guild over costs the gems of cost.guild.delegation.manager.cash.
			put("/game/accounts/{account}/guild/{guild}/delegate/master", c =>
			{
				GuildRecord guild = MasteredGuild(c);
				Account target = Member(c, guild);
				c.World.Charge(c.Account, Codes.PayCash, uint.Parse(GameData.Property("cost.guild.delegation.manager.cash")));
				guild.Master = target.Id;
				if (guild.SubMaster == target.Id)
				{
					guild.SubMaster = 0;
				}
				guild.AddHistory(GuildRecord.AppointManager, target);
				return new { result = 1 };
			});
			// delegateState 1 appoints the sub master, 0 releases it.
			put("/game/accounts/{account}/guild/{guild}/delegate/submaster", c =>
			{
				GuildRecord guild = MasteredGuild(c);
				Account target = Member(c, guild);
				bool appoint = c.IntField("delegateState") == 1;
				guild.SubMaster = appoint ? target.Id : 0;
				guild.AddHistory(appoint ? GuildRecord.AppointSubManager : GuildRecord.ReleaseSubManager, target);
				return new { result = 1 };
			});
			// A new emblem costs the gems of cost.guild.change.mark.cash.
			put("/game/accounts/{account}/guild/{guild}/change/emblem", c =>
			{
				GuildRecord guild = ManagedGuild(c);
				c.World.Charge(c.Account, Codes.PayCash, uint.Parse(GameData.Property("cost.guild.change.mark.cash")));
				guild.Emblem = c.Field("emblem") ?? string.Empty;
				guild.AddHistory(GuildRecord.ChangeEmblem, c.Account);
				return new { result = 1 };
			});
			put("/game/accounts/{account}/guild/{guild}/change/notice", c =>
			{
				GuildRecord guild = ManagedGuild(c);
				guild.Notice = c.Field("notice") ?? string.Empty;
				guild.AddHistory(GuildRecord.ChangeNotice, c.Account);
				return new { result = 1 };
			});
			put("/game/accounts/{account}/guild/{guild}/change/introduction", c =>
			{
				GuildRecord guild = ManagedGuild(c);
				guild.Introduction = c.Field("introduction") ?? string.Empty;
				guild.AddHistory(GuildRecord.ChangeIntroduction, c.Account);
				return new { result = 1 };
			});
			put("/game/accounts/{account}/guild/{guild}/change/apply_type", c =>
			{
				GuildRecord guild = ManagedGuild(c);
				guild.ApplyType = (byte)c.IntField("apply_type");
				guild.AddHistory(GuildRecord.ChangeApplyType, c.Account, guild.ApplyType);
				return new { result = 1 };
			});

			// Attendance: once a day each member; the reward once a day after attending: guild coins
			// for the member, guild points for the guild (the amounts of the property table). The
			// reply holds the guild's points.
			get("/game/accounts/{account}/guild/{guild}/attendance/list", c => new
			{
				list = c.World.GuildOf(c.Account, int.Parse(c["guild"])).Attendance.Where(a => a.Value.Date == DateTime.UtcNow.Date).Select(a => new { accountId = a.Key }).ToList(),
			});
			put("/game/accounts/{account}/guild/{guild}/attendance", c =>
			{
				GuildRecord guild = c.World.GuildOf(c.Account, int.Parse(c["guild"]));
				guild.Attendance[c.Account.Id] = DateTime.UtcNow;
				return new { result = 1 };
			});
			post("/game/accounts/{account}/guild/{guild}/attendance/reward", c =>
			{
				Account account = c.Account;
				GuildRecord guild = c.World.GuildOf(account, int.Parse(c["guild"]));
				DateTime attended, received;
				if (!guild.Attendance.TryGetValue(account.Id, out attended) || attended.Date != DateTime.UtcNow.Date)
				{
					throw new Refused(World.NotAttended);
				}
				if (guild.RewardReceived.TryGetValue(account.Id, out received) && received.Date == DateTime.UtcNow.Date)
				{
					throw new Refused(World.AlreadyRewarded);
				}
				guild.RewardReceived[account.Id] = DateTime.UtcNow;
				// The flag's level raises both by its buff's percent, rounded up.
				int raise = (int)World.GuildHallRow(5, guild.Objects[5]).Attribute("guildhall_buff1_value");
				Func<string, int> amount = key => { int n = int.Parse(GameData.Property(key)); return n + (n * raise + 99) / 100; };
				account.GuildCoin = Math.Min(account.GuildCoin + (uint)amount("amount.guild.attendance.reward.1"), uint.Parse(GameData.Property("count.max.guildcoin")));
				guild.Point = Math.Min(guild.Point + amount("amount.guild.attendance.reward.2"), long.Parse(GameData.Property("count.max.guildpoint")));
				return new { result = (int)guild.Point };
			});

			// The guild shop: the items of the guild shop table that the guild shop's level allows, each
			// up to its count a day, paid with guild coins.
			put("/game/accounts/{account}/guild/{guild}/shop/buy", c =>
			{
				Account account = c.Account;
				GuildRecord guild = c.World.GuildOf(account, int.Parse(c["guild"]));
				XElement row = GameData.Row("guild_shop_table", "guild_shopitem_code", c.Field("shopitem_code"));
				if (row == null || (int)row.Attribute("shopitem_guild_level") > guild.Objects[7])
				{
					throw new Refused(World.GuildShopLocked);
				}
				uint code = (uint)row.Attribute("guild_shopitem_code");
				ShopBuys buys;
				if (!account.GuildShopBuys.TryGetValue(code, out buys) || buys.DayUTC != DateTime.UtcNow.Date)
				{
					account.GuildShopBuys[code] = buys = new ShopBuys { DayUTC = DateTime.UtcNow.Date };
				}
				if (buys.Count >= (int)row.Attribute("shopitem_sell_count"))
				{
					throw new Refused(World.SoldOut);
				}
				uint price = (uint)row.Attribute("shopitem_price");
				if (account.GuildCoin < price)
				{
					throw new Refused(World.NotEnoughGuildCoin);
				}
				account.GuildCoin -= price;
				buys.Count++;
				ItemRecord item = c.World.Grant(account, (uint)row.Attribute("shopitem_target_index"), (int)row.Attribute("shopitem_amount"));
				return new { guildCoin = (int)account.GuildCoin, itemCode = item.itemCode, itemCount = item.itemCount, buycount = (uint)buys.Count };
			});
			// A refresh of the shop's counts, up to count.max.guild.store.refresh a day, each costing
			// twice the one before; the reply holds the refreshes of the day.
			put("/game/accounts/{account}/guild/shop/refresh", c =>
			{
				Account account = c.Account;
				if (account.GuildShopRefreshUTC.Date != DateTime.UtcNow.Date)
				{
					account.GuildShopRefreshCount = 0;
				}
				if (account.GuildShopRefreshCount >= int.Parse(GameData.Property("count.max.guild.store.refresh")))
				{
					throw new Refused(World.NoMoreRefreshes);
				}
				int method = c.IntField("payment_method");
				uint cost = uint.Parse(GameData.Property(method == Codes.PaySubCash ? "cost.guild.shop.refresh.subcash" : "cost.guild.shop.refresh.cash"));
				c.World.Charge(account, method, cost << account.GuildShopRefreshCount);
				account.GuildShopRefreshCount++;
				account.GuildShopRefreshUTC = DateTime.UtcNow;
				account.GuildShopBuys.Clear();
				return new { result = (int)account.GuildShopRefreshCount };
			});

			// The guild hall's objects: an upgrade to the next level costs the guild points of the
			// guild hall table's row and takes its time (minutes); one at a time.
			get("/game/accounts/{account}/guild/{guild}/object", c => new
			{
				list = c.World.GuildOf(c.Account, int.Parse(c["guild"])).Objects.Select(o => new { objectId = o.Key, lv = o.Value }).ToList(),
			});
			put("/game/accounts/{account}/guild/{guild}/object/upgrade", c =>
			{
				GuildRecord guild = ManagedGuild(c);
				int type = c.IntField("object_type");
				byte level;
				if (guild.UpgradingObject != 0)
				{
					throw new Refused(World.UpgradeRunning);
				}
				if (!guild.Objects.TryGetValue(type, out level) || World.GuildHallRow(type, level + 1) == null)
				{
					throw new Refused(World.AtHighestLevel);
				}
				XElement row = World.GuildHallRow(type, level);
				long cost = (long)row.Attribute("levelup_cost");
				if (guild.Point < cost)
				{
					throw new Refused(World.NotEnoughGuildPoint);
				}
				guild.Point -= cost;
				guild.UpgradeCost = cost;
				guild.UpgradingObject = (byte)type;
				guild.UpgradeEndUTC = DateTime.UtcNow.AddMinutes((int)row.Attribute("levelup_time"));
				return new { cost = (int)cost, point = guild.Point, upgradeEndTimeUTC = guild.UpgradeEndUTC };
			});
			// A cancelled upgrade gives its points back.
			put("/game/accounts/{account}/guild/{guild}/object/cancel", c =>
			{
				GuildRecord guild = ManagedGuild(c);
				if (guild.UpgradingObject == 0)
				{
					throw new Refused(World.NoUpgradeRunning);
				}
				guild.Point += guild.UpgradeCost;
				guild.UpgradingObject = 0;
				return new { cost = (int)guild.UpgradeCost, point = guild.Point };
			});
			put("/game/accounts/{account}/guild/{guild}/object/complete", c =>
			{
				GuildRecord guild = c.World.GuildOf(c.Account, int.Parse(c["guild"]));
				if (guild.UpgradingObject == 0 || guild.UpgradeEndUTC > DateTime.UtcNow)
				{
					throw new Refused(World.UpgradeNotFinished);
				}
				byte type = guild.UpgradingObject;
				guild.Objects[type]++;
				if (type == 1)
				{
					guild.Level = guild.Objects[type];
				}
				guild.UpgradingObject = 0;
				guild.AddHistory(GuildRecord.UpgradeComplete + type, c.Account, guild.Objects[type]);
				return new { objectType = type, lv = guild.Objects[type] };
			});

			// The guild hall's campfire: a member lights it for the gold of cost.guild.campfire.gold
			// (less the orb's discount) while none burns; it gives the buff of the bonfire's level to
			// who takes it.
			get("/game/accounts/{account}/guild/{guild}/campfire", c => GuildCampfire(c.World.GuildOf(c.Account, int.Parse(c["guild"]))));
			put("/game/accounts/{account}/guild/{guild}/campfire/make", c =>
			{
				Account account = c.Account;
				GuildRecord guild = c.World.GuildOf(account, int.Parse(c["guild"]));
				if (guild.CampfireEndUTC > DateTime.UtcNow)
				{
					throw new Refused(World.CampfireBurning);
				}
				// The orb's level takes its buff's percent off the price.
				int discount = (int)World.GuildHallRow(4, guild.Objects[4]).Attribute("guildhall_buff1_value");
				c.World.Charge(account, Codes.PayGold, uint.Parse(GameData.Property("cost.guild.campfire.gold")) * (uint)(100 - discount) / 100);
				guild.CampfireNickname = account.Nickname;
				guild.CampfireBuff = World.BuffCode(World.GuildHallRow(2, guild.Objects[2]));
				guild.CampfireEndUTC = DateTime.UtcNow + c.World.CampfireDuration;
				return GuildCampfire(guild);
			});
			put("/game/accounts/{account}/guild/{guild}/campfire/recv", c =>
			{
				GuildRecord guild = c.World.GuildOf(c.Account, int.Parse(c["guild"]));
				if (guild.CampfireEndUTC <= DateTime.UtcNow)
				{
					throw new Refused(World.NoCampfireBurning);
				}
				c.World.GiveBuff(c.Account, c.Account.CurrentAvatar, guild.CampfireBuff, guild.CampfireEndUTC);
				return new { buffCode = guild.CampfireBuff, endTimeUTC = guild.CampfireEndUTC };
			});

			// The square's campfires, by channel and slot: lit for the gold of cost.campfire, some big.
			get("/game/accounts/{account}/campfires", c =>
			{
				Dictionary<byte, SquareCampfire> fires = c.World.ChannelCampfires(c.IntField("channel"));
				string slot = c.Field("slot");
				return new { list = fires.Values.Where(f => slot == null || f.Slot.ToString() == slot).Select(SquareFire).ToList() };
			});
			post("/game/accounts/{account}/campfires", c =>
			{
				Account account = c.Account;
				Dictionary<byte, SquareCampfire> fires = c.World.ChannelCampfires(c.IntField("channel"));
				byte slot = (byte)c.IntField("slot");
				if (fires.ContainsKey(slot))
				{
					throw new Refused(World.CampfireBurning);
				}
				c.World.Charge(account, Codes.PayGold, uint.Parse(GameData.Property("cost.campfire")));
				SquareCampfire fire = new SquareCampfire
				{
					Slot = slot,
					Nickname = account.Nickname,
					Size = (byte)(c.World.Dice.NextDouble() < c.World.BigCampfireChance ? 1 : 0),
					EndUTC = DateTime.UtcNow + c.World.CampfireDuration,
				};
				fires[slot] = fire;
				return SquareFire(fire);
			});
			// Warming at a burning fire gives the small fire's buff, and a big fire's too.
			put("/game/accounts/{account}/avatars/{avatar}/campfires", c =>
			{
				SquareCampfire fire;
				if (!c.World.ChannelCampfires(c.IntField("channel")).TryGetValue((byte)c.IntField("slot"), out fire))
				{
					return new { isValid = false, buffCode1 = 0U, buffCode2 = 0U };
				}
				uint small = uint.Parse(GameData.Property("code.campfire.smallbuff"));
				uint big = fire.Size == 1 ? uint.Parse(GameData.Property("code.campfire.bigbuff")) : 0U;
				c.World.GiveBuff(c.Account, ulong.Parse(c["avatar"]), (int)small, fire.EndUTC);
				if (big != 0)
				{
					c.World.GiveBuff(c.Account, ulong.Parse(c["avatar"]), (int)big, fire.EndUTC);
				}
				return new { isValid = true, buffCode1 = small, buffCode2 = big };
			});

			// The guild total war's lobby (its battle is the modes'): the day's battle, the boxes of
			// the cooperation taken today, the tickets left today, whether the guild fought last week.
			get("/game/accounts/{account}/guild_totalwar/info", c =>
			{
				Account account = c.Account;
				GuildRecord guild = c.World.GuildOf(account, (int)account.GuildId);
				c.World.EndTotalWarWeek();
				int played = account.GuildTotalWarDayUTC.Date == DateTime.UtcNow.Date ? account.GuildTotalWarPlays : 0;
				return new
				{
					guildTotalWarCode = (int)(uint)GameData.Rows("guild_totalwar_table").First(r => (int)r.Attribute("day_type") == (int)DateTime.UtcNow.DayOfWeek).Attribute("guild_totalwar_code"),
					rewardCount = CoopRewardsToday(account),
					ticket = World.PropertyNumber("count.max.guild.totalwar.ticket") - played,
					hasPrevBattle = guild.TotalWarPrevRank > 0 ? 1 : 0,
				};
			});
			// The cooperation: the members' damage of the week.
			get("/game/accounts/{account}/guild_totalwar/coop", c => new
			{
				totalDamageList = c.World.GuildOf(c.Account, (int)c.Account.GuildId).TotalWarDamage.Select(d => new { accountId = d.Key, totalDamage = d.Value }).ToList(),
			});
			// The competition: the guilds ranked by their damage of the week, or of the week before.
			get("/game/accounts/{account}/guild_totalwar/compet/info", c =>
			{
				GuildRecord g = c.World.GuildOf(c.Account, (int)c.Account.GuildId);
				int rank = c.World.TotalWarRanking().IndexOf(g) + 1;
				return new { rank, totalDamage = g.TotalWarWeekDamage, guildId = g.Id, guildName = g.Name, guildEmblem = g.Emblem, prevRank = g.TotalWarPrevRank };
			});
			get("/game/accounts/{account}/guild_totalwar/compet/list", c =>
			{
				bool prev = c.Field("isPrev") == "1";
				List<GuildRecord> ranked = c.World.TotalWarRanking();
				if (prev)
				{
					ranked = c.World.Guilds.Values.Where(g => g.TotalWarPrevRank > 0).OrderBy(g => g.TotalWarPrevRank).ToList();
				}
				return new
				{
					list = ranked.Select((g, i) => new { totalDamage = prev ? g.TotalWarPrevDamage : g.TotalWarWeekDamage, rank = prev ? g.TotalWarPrevRank : i + 1,
						guildId = g.Id, guildName = g.Name, guildEmblem = g.Emblem }).ToList(),
				};
			});
			// The three teams (parties 201 to 203) of five: each member {supporterId, grade, slot},
			// a supporter of the account at the grade it has, in one team only.
			put("/game/accounts/{account}/parties/guild_totalwar/{party}", c =>
			{
				Account account = c.Account;
				int[][] teams = new int[3][];
				for (int t = 0; t < 3; t++)
				{
					teams[t] = new int[5];
					foreach (string member in c.Fields("team" + (t + 1) + "[]"))
					{
						int slot = Number(member, "slot"), id = Number(member, "supporterId");
						if (slot < 1 || slot > 5)
						{
							throw new Refused(World.NoSuchParty);
						}
						if ((account.Supporter(id.ToString()).npcCode & 0xFF) != Number(member, "grade"))
						{
							throw new Refused(World.WrongGrade);
						}
						teams[t][slot - 1] = id;
					}
				}
				List<int> all = teams.SelectMany(t => t).Where(id => id != 0).ToList();
				if (all.Distinct().Count() != all.Count)
				{
					throw new Refused(World.NoSuchParty);
				}
				for (int t = 0; t < 3; t++)
				{
					account.Parties[201 + t] = teams[t];
				}
				return new { result = 1 };
			});
			// A ticket more for today, for the gems or the sub gems of cost.guild.totalwar.retry.
			put("/game/accounts/{account}/guild_totalwar/buy_ticket", c =>
			{
				Account account = c.Account;
				c.World.GuildOf(account, (int)account.GuildId);
				int method = c.IntField("paymentMethod");
				c.World.Charge(account, method, (uint)World.PropertyNumber(method == Codes.PaySubCash ? "cost.guild.totalwar.retry.subcash" : "cost.guild.totalwar.retry.cash"));
				if (account.GuildTotalWarDayUTC.Date != DateTime.UtcNow.Date)
				{
					account.GuildTotalWarPlays = 0;
					account.GuildTotalWarDayUTC = DateTime.UtcNow;
				}
				account.GuildTotalWarPlays--;
				return new { result = 1 };
			});
			// The cooperation's boxes (the rows of its reward table), taken in order once a day each,
			// when the guild's damage of the week reaches the box's: the n-th, or the start-th to the
			// end-th.
			put("/game/accounts/{account}/guild_totalwar/reward/coop/{count}", c => CoopRewards(c, int.Parse(c["count"]), int.Parse(c["count"])));
			put("/game/accounts/{account}/guild_totalwar/reward/coop_all", c => CoopRewards(c, c.IntField("start"), c.IntField("end")));
			// The competition's reward: the reward table's row of the guild's rank of last week, once a
			// week.
			put("/game/accounts/{account}/guild_totalwar/reward/compet", c =>
			{
				Account account = c.Account;
				GuildRecord guild = c.World.GuildOf(account, (int)account.GuildId);
				c.World.EndTotalWarWeek();
				XElement row = GameData.Rows("guild_totalwar_compete_reward_table").FirstOrDefault(r => (int)r.Attribute("rank_min") <= guild.TotalWarPrevRank
					&& ((int?)r.Attribute("rank_max") ?? int.MaxValue) >= guild.TotalWarPrevRank);
				if (guild.TotalWarPrevRank == 0 || row == null || account.GuildTotalWarCompetRewardUTC >= World.TotalWarWeek(DateTime.UtcNow))
				{
					throw new Refused(World.NoGuildTotalWarReward);
				}
				account.GuildTotalWarCompetRewardUTC = DateTime.UtcNow;
				return new { recvDate = account.GuildTotalWarCompetRewardUTC, rank = guild.TotalWarPrevRank, rewards = Rewards(c.World, account, row) };
			});
		}

		private static int CoopRewardsToday(Account account)
		{
			return account.GuildTotalWarCoopRewardDayUTC.Date == DateTime.UtcNow.Date ? account.GuildTotalWarCoopRewards : 0;
		}

		private static object CoopRewards(Call c, int start, int end)
		{
			Account account = c.Account;
			GuildRecord guild = c.World.GuildOf(account, (int)account.GuildId);
			List<XElement> boxes = GameData.Rows("guild_totalwar_coop_reward_table");
			if (start != CoopRewardsToday(account) + 1 || end < start || end > boxes.Count || (long)boxes[end - 1].Attribute("total_damage") > guild.TotalWarWeekDamage)
			{
				throw new Refused(World.NoGuildTotalWarReward);
			}
			List<object> rewards = boxes.Skip(start - 1).Take(end - start + 1).SelectMany(row => Rewards(c.World, account, row)).ToList();
			account.GuildTotalWarCoopRewards = end;
			account.GuildTotalWarCoopRewardDayUTC = DateTime.UtcNow;
			return new { recvDate = DateTime.UtcNow, rewardCount = end, rewards };
		}

		/// <summary>
		/// The rewards of a reward table's row (reward1 to reward3), given to the account, as ItemInfo.
		/// </summary>
		private static List<object> Rewards(World world, Account account, XElement row)
		{
			List<object> rewards = new List<object>();
			for (int i = 1; i <= 3; i++)
			{
				uint code = (uint?)row.Attribute("reward" + i + "_type") ?? 0;
				if (code != 0)
				{
					ItemRecord item = world.Grant(account, code, (int?)row.Attribute("reward" + i + "_amount") ?? 1);
					rewards.Add(new { uid = item.uid, itemCode = item.itemCode, itemCount = (uint)item.itemCount, level = item.level });
				}
			}
			return rewards;
		}

		/// <summary>
		/// The guild the account belongs to, or null.
		/// </summary>
		private static GuildRecord GuildOf(World world, Account account)
		{
			GuildRecord guild;
			return account.GuildId != 0 && world.Guilds.TryGetValue((int)account.GuildId, out guild) ? guild : null;
		}

		private static GuildRecord ManagedGuild(Call c)
		{
			GuildRecord guild = c.World.GuildOf(c.Account, int.Parse(c["guild"]));
			World.CheckManager(guild, c.Account);
			return guild;
		}

		private static GuildRecord MasteredGuild(Call c)
		{
			GuildRecord guild = c.World.GuildOf(c.Account, int.Parse(c["guild"]));
			if (guild.Master != c.Account.Id)
			{
				throw new Refused(World.NotGuildManager);
			}
			return guild;
		}

		/// <summary>
		/// The member named by targetId.
		/// </summary>
		private static Account Member(Call c, GuildRecord guild)
		{
			Account target = c.World.FindAccount(ulong.Parse(c.Field("targetId")));
			if (!guild.Members.ContainsKey(target.Id))
			{
				throw new Refused(World.NotGuildMember);
			}
			return target;
		}

		private static object SimpleInfo(World world, GuildRecord g)
		{
			return new { guildId = g.Id, guildName = g.Name, guildEmblem = g.Emblem, masterName = world.FindAccount(g.Master).Nickname, applyType = g.ApplyType };
		}

		private static object GuildInfo(World world, GuildRecord g)
		{
			return new
			{
				guildId = g.Id,
				guildName = g.Name,
				guildEmblem = g.Emblem,
				masterName = world.FindAccount(g.Master).Nickname,
				applyType = g.ApplyType,
				introduction = g.Introduction,
				guildLv = g.Level,
				master = g.Master,
				subMaster = g.SubMaster,
				maxMember = g.MaxMember,
				guildPoint = g.Point,
				objectId = g.UpgradingObject,
				upgradeEndTimeUTC = g.UpgradingObject == 0 ? DateTime.MinValue : g.UpgradeEndUTC,
				notice = g.Notice,
				reg_dateUTC = g.RegUTC,
				totalPlayTime = g.TotalWarPlayTime,
			};
		}

		private static List<object> Members(World world, IEnumerable<ulong> accounts)
		{
			return accounts.ToList().Select(id => Member(world, id)).ToList();
		}

		/// <summary>
		/// A member or applicant as GuildMemberInfo: the character in play (none yet: a blank one),
		/// when it joined and last came.
		/// </summary>
		private static object Member(World world, ulong accountId)
		{
			Account a = world.FindAccount(accountId);
			Avatar v = a.Avatars.Find(x => x.Id == a.CurrentAvatar) ?? a.Avatars.FirstOrDefault() ?? new Avatar { Name = string.Empty };
			GuildRecord guild;
			DateTime joined = a.GuildId != 0 && world.Guilds.TryGetValue((int)a.GuildId, out guild) ? guild.Members[a.Id] : DateTime.MinValue;
			return new
			{
				accountId = a.Id,
				avatarId = v.Id,
				nickname = a.Nickname,
				name = v.Name,
				level = (int)v.Level,
				user_id = a.Id.ToString(),
				visible = (byte)1,
				playerCode = v.PlayerCode,
				reg_dateUTC = joined,
				updateTimeUTC = a.LastLoginUTC,
			};
		}

		private static object Attendance(GuildRecord guild)
		{
			return guild.Members.Keys.Select(id =>
			{
				DateTime received;
				guild.RewardReceived.TryGetValue(id, out received);
				return new { accountId = id, rewardRecvDateUTC = received };
			}).ToList();
		}

		private static object GuildCampfire(GuildRecord guild)
		{
			bool burning = guild.CampfireEndUTC > DateTime.UtcNow;
			return new
			{
				nickname = burning ? guild.CampfireNickname : string.Empty,
				buffCode = burning ? guild.CampfireBuff : 0,
				isBig = (byte)0,
				endTimeUTC = burning ? guild.CampfireEndUTC : DateTime.MinValue,
			};
		}

		private static object SquareFire(SquareCampfire f)
		{
			return new { slot = f.Slot, nickname = f.Nickname, size = f.Size, endTimeUTC = f.EndUTC };
		}
	}
}
