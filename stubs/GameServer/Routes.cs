// Stand-in for the game's servers: the routes the client calls, each answering with the JSON of the
// client's protocol class for that call (same field names), computed from the request and the World.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace GameServer
{
	public static partial class Routes
	{
		/// <summary>
		/// The server's route makers by HTTP method; each route runs within the caller's session.
		/// </summary>
		static (Action<string, Func<Call, object>>, Action<string, Func<Call, object>>, Action<string, Func<Call, object>>, Action<string, Func<Call, object>>) Verbs(Server server)
		{
			return ((pattern, handler) => server.Map("GET", pattern, Session(pattern, handler)),
				(pattern, handler) => server.Map("PUT", pattern, Session(pattern, handler)),
				(pattern, handler) => server.Map("POST", pattern, Session(pattern, handler)),
				(pattern, handler) => server.Map("DELETE", pattern, Session(pattern, handler)));
		}

		public static void Register(Server server)
		{
			var (get, put, post, delete) = Verbs(server);
			// Each area's routes (Routes.<Area>.cs).
			RegisterInventory(server);
			RegisterSupporters(server);
			RegisterShops(server);
			RegisterSocial(server);
			RegisterGuild(server);
			RegisterBattle(server);
			RegisterModes(server);
			RegisterMultiplayer(server);

			// Service information (the fixed service host): server list, notices, closing notice.
			get("/api/service_info.aspx", c => new
			{
				Code = "0",
				Url = string.Format("http://127.0.0.1:{0}||127.0.0.1:{1}||ws://127.0.0.1:{0}/match", c.World.Port, c.World.ChatPort),
				Msg = string.Empty,
				ext = string.Format("http://127.0.0.1:{0}/patch/version.txt", c.World.Port),
				data = new { versionStatus = "0" },
			});
			get("/api/notice_list.aspx", c => new
			{
				Text = new { Count = c.World.List("textNotices").Count, List = c.World.List("textNotices") },
				Banner = new { Count = c.World.List("bannerNotices").Count, List = c.World.List("bannerNotices") },
			});
			get("/api/ending_info.aspx", c => new { ImageUrl = string.Empty, LinkUrl = string.Empty });

			// Patch files: the version, then the version file of that version (UTF-16 JSON, as the
			// updater reads it); its bundle list is the World's.
			get("/patch/version.txt", c => Reply.Bytes(Encoding.UTF8.GetBytes(c.World.PatchVersion)));
			get("/patch/{version}/{file}", c => Reply.Bytes(Encoding.Unicode.GetBytes(JsonSerializer.Serialize(new
			{
				version = c["version"],
				bundleRelativePath = c.World.BundleRelativePath,
				packages = new object[0],
				bundles = c.World.Bundles,
			}))));

			// Game data without an account.
			get("/time", c => new
			{
				time = DateTime.UtcNow,
				timeUTC = DateTime.UtcNow,
				// Hours that the client's TimeManager takes from UTC to get the server's local time.
				offset = -(int)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalHours,
			});
			get("/limited_contents", c => new { list = c.World.List("limitedContents") });
			get("/chat_notices", c => new { list = c.World.List("chatNotices") });
			get("/attendance_event", c => (object)c.World.AttendanceEvent ?? new { group = (short)0 });
			get("/events", c => new { list = c.World.List("events") });
			get("/season_event", c => new { list = c.World.SeasonEvents });
			get("/daily_dungeon_day", c => new
			{
				start_day = c.World.DailyDungeonStartUTC,
				today = DateTime.UtcNow.Date,
				type = (byte)c.World.DailyDungeonElement(DateTime.UtcNow),
			});

			// Login and the account.
			post("/game/login", Login);
			put("/game/logout", c =>
			{
				string session;
				if (c.Request.Cookies.TryGetValue("session", out session))
				{
					c.World.Sessions.Remove(session);
				}
				return new { result = 1 };
			});
			put("/game/accounts/{account}/platforms", c =>
			{
				Account account = c.Account;
				int platform = c.IntField("platform");
				if (!account.LinkedPlatforms.Contains(platform))
				{
					account.LinkedPlatforms.Add(platform);
				}
				return new { result = 1, nickname = account.Nickname };
			});
			put("/game/accounts/{account}/restore", c => { c.Account.Withdrawn = false; return new { result = 1 }; });
			delete("/game/accounts/{account}", c => { c.Account.Withdrawn = true; return new { result = 1 }; });
			get("/game/accounts/{account}", c => AccountInfo(c.Account));
			put("/game/accounts/{account}/nickname", ChangeNickname);
			put("/game/accounts/{account}/slots", c =>
			{
				Account account = c.Account;
				account.Slot = (byte)Math.Max(account.Slot, c.IntField("slot"));
				return new { result = (int)account.Slot };
			});
			get("/game/accounts/{account}/settings", c => new { values = c.Account.Settings });
			put("/game/accounts/{account}/settings", c => { c.Account.Settings = c.Field("values"); return new { result = 1 }; });
			put("/game/accounts/{account}/push_option", c => { c.Account.PushOption = c.IntField("push_option"); return new { result = 1 }; });
			put("/game/accounts/{account}/push_token", c => { c.Account.PushToken = c.Field("push_token"); return new { result = 1 }; });
			put("/game/accounts/{account}/ad_id", c => { c.Account.AdId = c.Field("ad_id"); return new { result = 1 }; });
			post("/game/accounts/{account}/client_errors", c =>
			{
				Console.Error.WriteLine("GameServer: client error of account {0}: {1} {2}", c["account"], c.Field("title"), c.Field("log"));
				return new { result = 1 };
			});
			get("/game/accounts/{account}/buffs", c => new { buffList = c.Account.List("buffs") });
			get("/game/accounts/{account}/season_bundle", c => new { display_list = c.World.List("seasonBundles"), personal_list = c.Account.List("seasonBundles") });
			get("/game/accounts/{account}/enquetes/{index}", c => new { result = c.Account.EnquetesDone.Contains(int.Parse(c["index"])) });
			put("/game/accounts/{account}/enquetes/{index}", c =>
			{
				int index = int.Parse(c["index"]);
				if (!c.Account.EnquetesDone.Add(index))
				{
					throw new Refused(World.AlreadyReceived);
				}
				return new { idx = index, cash_count = 0 };
			});
			get("/game/accounts/{account}/represent_supporter/{target}", c =>
			{
				// An npc code holds the supporter id above its low byte, the grade in it.
				Account target = c.World.FindAccount(c.Id("target"));
				return new { supporterId = (int)((target.RepresentSupporter >> 8) & 0xFFFF), grade = (byte)(target.RepresentSupporter & 0xFF), experience = 0UL };
			});
			get("/game/accounts/{account}/represent_supporter", c =>
			{
				// The accounts asked for; the members of the account's guild are its alliance, the
				// others are listed as mute.
				Account me = c.Account;
				var supporters = c.Fields("targets").Select(t => c.World.FindAccount(ulong.Parse(t))).Select(a => new
				{
					accountId = a.Id,
					representSupporterId = a.RepresentSupporter,
					representExperience = 0UL,
					representBattlePower = a.RepresentBattlePower,
					skillLv = (ushort)1,
				}).ToList();
				return new
				{
					list = supporters,
					// The alliance: the guild's name with its members' supporters.
					allianceSupporterList = supporters.Where(s => me.GuildId != 0 && c.World.FindAccount(s.accountId).GuildId == me.GuildId).GroupBy(s => me.GuildId)
						.Select(g => new { guildName = c.World.FindGuild((int)g.Key).Name, supporterInfo = g.ToArray() }).ToList(),
					muteSupporterList = supporters.Where(s => me.GuildId == 0 || c.World.FindAccount(s.accountId).GuildId != me.GuildId).ToList(),
				};
			});
			put("/game/accounts/{account}/represent_supporter", c =>
			{
				Account account = c.Account;
				account.RepresentSupporter = uint.Parse(c.Field("npc_code"));
				account.RepresentBattlePower = c.IntField("battle_power");
				return new { result = 1 };
			});

			// Avatars.
			post("/game/accounts/{account}/avatars", CreateAvatar);
			get("/game/accounts/{account}/avatars", c => new
			{
				list = c.Account.Avatars.Select(v => new { avatarId = v.Id, name = v.Name, playerCode = v.PlayerCode, level = v.Level }).ToList(),
			});
			put("/game/accounts/{account}/avatars/{avatar}/select", c =>
			{
				Avatar avatar = c.Avatar;
				c.Account.CurrentAvatar = avatar.Id;
				return AvatarInfo(c.Account, avatar);
			});
			delete("/game/accounts/{account}/avatars/{avatar}", c =>
			{
				Account account = c.Account;
				account.Avatars.Remove(c.Avatar);
				if (account.CurrentAvatar == c.Id("avatar"))
				{
					account.CurrentAvatar = 0;
				}
				return new { result = 1 };
			});
			get("/game/accounts/{account}/avatars/{avatar}/fatigue", c =>
			{
				int leftTime = World.RechargeFatigue(c.Avatar);
				return new { fatigue = c.Avatar.Fatigue, fatigueUpdateTime = c.Avatar.FatigueUpdateTimeUTC, leftTime = leftTime };
			});
			get("/game/accounts/{account}/avatars/{avatar}/passive", c => new { list = c.Avatar.SkillList().Where(s => s.category == Avatar.PassiveSkill).ToList() });
			get("/game/accounts/{account}/avatars/{avatar}/battle_power", c => new { result = c.Avatar.BattlePower });
			put("/game/accounts/{account}/avatars/{avatar}/battle_power", c => { c.Avatar.BattlePower = c.IntField("battle_power"); return new { result = c.Avatar.BattlePower }; });
			put("/game/accounts/{account}/avatars/{avatar}/tutorial/begin", c => new { result = c.Avatar.CompleteTutorial ? 0 : 1 });
			get("/game/accounts/{account}/avatars/{avatar}/stages", c => new { list = c.Avatar.List("stages") });
			get("/game/accounts/{account}/avatars/{avatar}/hidden_stages", c => new { list = c.Avatar.List("hidden_stages") });
			get("/game/accounts/{account}/avatars/{avatar}/worldclear", c => new { list = c.Avatar.List("worldclear") });
			get("/game/avatars/{avatar}", c => OtherUserInfo(c, c.World.FindAvatar(c.Id("avatar"))));
			get("/game/avatars/{avatar}/battle_power", c => new { result = c.World.FindAvatar(c.Id("avatar")).BattlePower });

			// The loads of character select and of the lobby: the account's lists.
			get("/game/accounts/{account}/inventory", c => new { items = c.Account.List("items"), equipments = c.Account.List("equipments") });
			get("/game/accounts/{account}/prefixes", c => new { list = c.Account.List("prefixes") });
			get("/game/accounts/{account}/costumes", c => new { list = c.Account.List("costumeList") });
			get("/game/accounts/{account}/message", c => new { list = c.Account.List("messages") });
			get("/game/accounts/{account}/supporters/point", c => new { list = c.Account.List("composePoints") });
			get("/game/accounts/{account}/relationship", c => new { list = c.Account.List("relationships") });
			get("/game/accounts/{account}/fish_bowl", c => new { list = c.Account.List("fish") });
		}

		/// <summary>
		/// Every call of the game API but the login needs the session the login opened.
		/// </summary>
		private static Func<Call, object> Session(string pattern, Func<Call, object> handler)
		{
			if (!pattern.StartsWith("/game/") || pattern == "/game/login")
			{
				return handler;
			}
			return c =>
			{
				Account unused = c.SessionAccount;
				return handler(c);
			};
		}

		private static object Login(Call c)
		{
			string token = c.Field("token");
			if (string.IsNullOrEmpty(token))
			{
				throw new Refused(World.EmptyToken);
			}
			int platform = c.IntField("platform");
			Account account = c.World.Login(platform + ":" + token);
			if (!account.LinkedPlatforms.Contains(platform))
			{
				account.LinkedPlatforms.Add(platform);
			}
			account.LastLoginUTC = DateTime.UtcNow;

			Reply reply = Reply.Object(new
			{
				accountId = account.Id,
				withdraw = (byte)(account.Withdrawn ? 1 : 0),
				nickname = account.Nickname,
				guest_id = string.Empty,
				user_id = token,
				visible = (byte)1,
				linkedPlatforms = account.LinkedPlatforms,
			});
			reply.Cookies.Add("session=" + c.World.OpenSession(account) + "; Path=/");
			return reply;
		}

		private static object ChangeNickname(Call c)
		{
			Account account = c.Account;
			string nickname = (c.Field("nickname") ?? string.Empty).Trim();
			if (nickname.Length == 0)
			{
				throw new Refused(World.EmptyName);
			}
			if (c.World.IsNameTaken(a => a != account && a.Nickname == nickname))
			{
				throw new Refused(World.NameTaken);
			}
			account.Nickname = nickname;
			return new { nickname = account.Nickname };
		}

		private static object CreateAvatar(Call c)
		{
			Account account = c.Account;
			string name = (c.Field("name") ?? string.Empty).Trim();
			if (name.Length == 0)
			{
				throw new Refused(World.EmptyName);
			}
			if (c.World.IsNameTaken(a => a.Avatars.Exists(v => v.Name == name)))
			{
				throw new Refused(World.NameTaken);
			}
			if (account.Avatars.Count >= account.Slot)
			{
				throw new Refused(World.NoFreeSlot);
			}
			Avatar avatar = c.World.CreateAvatar(account, name, uint.Parse(c.Field("player_code")));
			return new { name = avatar.Name, avatarId = avatar.Id, gold = (int)account.Gold, cash = (int)account.Cash, subcash = (int)account.SubCash };
		}

		private static object AccountInfo(Account a)
		{
			return new
			{
				nickname = a.Nickname,
				cash_real = 0U,
				cash_free = a.Cash,
				subcash1 = a.SubCash,
				gold = a.Gold,
				slot = a.Slot,
				petSlot = a.PetSlots,
				petExpand = a.PetExpansions,
				currentAvatar = a.CurrentAvatar,
				charList = a.Avatars.Select(v => AvatarInfo(a, v)).ToList(),
				costumeList = a.List("costumeList"),
				inventoryExpand = (byte)a.EquipExpansions,
				prefixBagExpand = (byte)a.PrefixExpansions,
				achievements = a.List("achievements"),
				achievementRecord = World.AchievementRecord(a),
				lastAttendanceRecord = AttendanceReward(a),
				lastAttendanceEventRecord = new { recvTime = a.LastAttendanceEventUTC, group = a.AttendanceEventGroup, day = a.AttendanceEventDay },
				tutorial = a.Tutorial,
				pushOption = new { dayOn = (byte)((a.PushOption >> 1) & 1), nightOn = (byte)(a.PushOption & 1) },
				partyInfoList = new { list = Parties(a) },
				currentPartyNumber = (byte)1,
				currentRaidPartyNumber = (byte)1,
				blueKey = a.ChargedTowerKeys,
				redKey = a.TowerKeyCount(),
				maxRedKey = World.MaxTowerKeys,
				redKeyUpdateTimeUTC = a.TowerKeysUTC,
				clearedRegion = a.ClearedRegion,
				totalwarTicket = a.TotalWarTickets,
				totalwarTicketUseTimeUTC = a.TotalWarChargeDayUTC,
				totalwarTicketChargeCount = (short)(a.TotalWarChargeDayUTC.Date == DateTime.UtcNow.Date ? World.TotalWarCharges - a.TotalWarChargesUsed : World.TotalWarCharges),
				totalwarRefreshCount = a.TotalWarRefreshes,
				totalwarRefreshTimeUTC = a.TotalWarRefreshDayUTC,
				adventureCoin = a.AdventureCoins,
				totalwarShopRefreshCount = a.TotalWarShopRefreshes,
				totalwarShopRefreshTimeUTC = a.TotalWarShopRefreshDayUTC,
				attainmentList = a.List("attainments"),
				guildCoin = a.GuildCoin,
				raidTicket = a.RaidTicket,
				raidCoin = a.RaidCoin,
				cash_point = (byte)Math.Min(a.CashPoint, 255),
				cash_point_used = a.CashPointDayUTC == DateTime.UtcNow.Date ? a.CashPointUsed : (byte)0,
				cash_point_timeUTC = a.CashPointDayUTC == DateTime.UtcNow.Date ? a.CashPointDayUTC : DateTime.UtcNow,
				guildShopRefreshCount = a.GuildShopRefreshCount,
				guildShopRefreshTimeUTC = a.GuildShopRefreshUTC,
			};
		}

		private static object AvatarInfo(Account a, Avatar v)
		{
			return new
			{
				name = v.Name,
				avatarId = v.Id,
				gold = (int)a.Gold,
				cash = (int)a.Cash,
				subcash = (int)a.SubCash,
				accountId = v.AccountId,
				playerCode = v.PlayerCode,
				level = v.Level,
				experience = v.Experience,
				equipments = v.List("equipments"),
				skills = v.SkillList(),
				lastPlayScene = v.LastPlayScene,
				fatigue = v.Fatigue,
				fatigueUpdateTimeUTC = v.FatigueUpdateTimeUTC,
				missionRecord = new { },
				completeTutorial = v.CompleteTutorial,
				costumeGroup = v.CostumeGroup,
				costume_view = v.CostumeView,
				skillPoint = (ushort)v.SkillPoint,
				transSkillPoint = (ushort)v.TransSkillPoint,
				jobUnlock = v.JobUnlock,
			};
		}

		private static object OtherUserInfo(Call c, Avatar v)
		{
			Account a = c.World.FindAccount(v.AccountId);
			return new
			{
				nickname = a.Nickname,
				statusMessage = string.Empty,
				avatarInfo = AvatarInfo(a, v),
				achievementRecord = World.AchievementRecord(a),
				supporterList = a.List("supporters"),
				updateTime = DateTime.UtcNow.ToString("o"),
				guildName = GuildOf(c.World, a) == null ? string.Empty : GuildOf(c.World, a).Name,
				guildMark = GuildOf(c.World, a) == null ? string.Empty : GuildOf(c.World, a).Emblem,
				user_id = a.Id.ToString(),
				visible = (byte)1,
			};
		}
	}
}
