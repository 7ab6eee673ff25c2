// Stand-in for the game's servers: the routes of the social contents (friends, ...), answering with
// the JSON of the client's protocol classes, computed from the request and the World.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Routes
	{
		static void RegisterSocial(Server server)
		{
			var (get, put, post, delete) = Verbs(server);
			RegisterPost(server);
			RegisterAttendance(server);
			RegisterSettings(server);
			RegisterQuests(server);

			// Friends (FriendListInfo, FriendAccountInfo, PublicResult, FriendSendCashPoint(All)). The
			// "new" lists hold what came since the last whole list.
			get("/game/accounts/{account}/friends", c =>
			{
				Account me = c.Account;
				me.FriendsFetchedUTC = DateTime.UtcNow;
				return FriendList(me, me.Friends.Keys.Select(c.World.FindAccount));
			});
			get("/game/accounts/{account}/friends_new", c =>
			{
				Account me = c.Account;
				DateTime since = me.FriendsFetchedUTC;
				me.FriendsFetchedUTC = DateTime.UtcNow;
				return FriendList(me, me.Friends.Where(f => f.Value.SinceUTC >= since).Select(f => c.World.FindAccount(f.Key)));
			});
			get("/game/accounts/{account}/friends/requested", c =>
			{
				Account me = c.Account;
				me.FriendRequestsFetchedUTC = DateTime.UtcNow;
				return FriendList(me, c.World.FriendRequestsTo(me));
			});
			get("/game/accounts/{account}/friends/requested_new", c =>
			{
				Account me = c.Account;
				DateTime since = me.FriendRequestsFetchedUTC;
				me.FriendRequestsFetchedUTC = DateTime.UtcNow;
				return FriendList(me, c.World.FriendRequestsTo(me).Where(a => a.FriendRequests[me.Id] >= since));
			});
			get("/game/accounts/{account}/friends/requests", c =>
			{
				Account me = c.Account;
				return FriendList(me, me.FriendRequests.Keys.Select(c.World.FindAccount));
			});
			// Players with a character who are neither friends nor asked, either way.
			get("/game/accounts/{account}/friends/recommand", c =>
			{
				Account me = c.Account;
				List<Account> asking = c.World.FriendRequestsTo(me).ToList();
				return FriendList(me, c.World.Accounts.Values.Where(a => a != me && a.Avatars.Count > 0 && !me.Friends.ContainsKey(a.Id)
					&& !me.FriendRequests.ContainsKey(a.Id) && !asking.Contains(a)).Take(10));
			});
			get("/game/accounts/{account}/friends/search", c => FriendInfo(c.Account, c.World.FindAccountByNickname(c.Field("nickname") ?? string.Empty)));
			put("/game/accounts/{account}/friends/request", c =>
			{
				c.World.RequestFriend(c.Account, c.World.FindAccount(ulong.Parse(c.Field("target"))));
				return new { result = 1 };
			});
			put("/game/accounts/{account}/friends/request_cancel", c =>
			{
				if (!c.Account.FriendRequests.Remove(ulong.Parse(c.Field("target"))))
				{
					throw new Refused(World.NoFriendRequest);
				}
				return new { result = 1 };
			});
			put("/game/accounts/{account}/friends/accept", c =>
			{
				c.World.AcceptFriend(c.Account, c.World.FindAccount(ulong.Parse(c.Field("target"))));
				return new { result = 1 };
			});
			put("/game/accounts/{account}/friends/reject", c =>
			{
				Account from = c.World.FindAccount(ulong.Parse(c.Field("target")));
				if (!from.FriendRequests.Remove(c.Account.Id))
				{
					throw new Refused(World.NoFriendRequest);
				}
				return new { result = 1 };
			});
			delete("/game/accounts/{account}/friends", c =>
			{
				c.World.RemoveFriend(c.Account, c.World.FindAccount(ulong.Parse(c.Field("target"))));
				return new { result = 1 };
			});
			put("/game/accounts/{account}/friends/send_seed", c =>
			{
				Account me = c.Account;
				Account friend = c.World.FindAccount(ulong.Parse(c.Field("target")));
				int point = c.World.SendFriendGift(me, friend);
				me.CashPoint += (uint)point;
				return new { accountId = friend.Id, point = point, sendTimeUTC = me.Friends[friend.Id].SentUTC };
			});
			// To every friend not given a gift today.
			put("/game/accounts/{account}/friends/send_seed_all", c =>
			{
				Account me = c.Account;
				List<ulong> sent = new List<ulong>();
				int point = 0;
				foreach (ulong id in me.Friends.Keys.ToList())
				{
					if (DateTime.UtcNow - me.Friends[id].SentUTC >= TimeSpan.FromDays(1))
					{
						point += c.World.SendFriendGift(me, c.World.FindAccount(id));
						sent.Add(id);
					}
				}
				me.CashPoint += (uint)point;
				return new { sendedFriend = sent, point = point, sendTimeUTC = DateTime.UtcNow };
			});
		}

		private static object FriendList(Account me, IEnumerable<Account> accounts)
		{
			return new
			{
				list = accounts.Select(a => FriendInfo(me, a)).ToList(),
				updateTimeUTC = DateTime.UtcNow,
			};
		}

		/// <summary>
		/// Another player as the friend lists show it: the character last played, the last login and
		/// how the two stand.
		/// </summary>
		private static object FriendInfo(Account me, Account a)
		{
			Avatar v = a.Avatars.Find(x => x.Id == a.CurrentAvatar) ?? a.Avatars[0];
			Friendship friendship;
			bool friend = me.Friends.TryGetValue(a.Id, out friendship);
			bool requested = me.FriendRequests.ContainsKey(a.Id) || a.FriendRequests.ContainsKey(me.Id);
			return new
			{
				nickname = a.Nickname,
				accountId = a.Id,
				avatarId = v.Id,
				level = (short)v.Level,
				playerCode = v.PlayerCode,
				updateTimeUTC = a.LastLoginUTC,
				sendTimeUTC = friend ? friendship.SentUTC : DateTime.MinValue,
				relation = (sbyte)(friend ? 1 : requested ? 0 : -2),
				isNew = (byte)(friend && friendship.SinceUTC >= me.FriendsFetchedUTC ? 1 : 0),
				user_id = a.Id.ToString(),
				visible = (byte)1,
			};
		}
	}

	public static partial class Routes
	{
		static void RegisterPost(Server server)
		{
			var (get, put, post, delete) = Verbs(server);

			// The post box: what is in it (all, or what came after a post), and its attachments taken
			// one by one or all of a kind at once; a taken post leaves the box.
			get("/game/accounts/{account}/posts", c => PostList(c.Account.Posts));
			get("/game/accounts/{account}/posts/{post}/after", c => PostList(c.Account.Posts.Where(p => p.id > c.Id("post"))));
			put("/game/accounts/{account}/posts/all", c =>
			{
				Account account = c.Account;
				uint gold = account.Gold, cash = account.Cash, subCash = account.SubCash;
				foreach (PostRecord p in account.Posts.Where(p => IsCurrency(p.itemCode)).ToList())
				{
					TakePost(c.World, account, p);
				}
				return new
				{
					addGold = account.Gold - gold, totalGold = account.Gold,
					addCash = account.Cash - cash, totalCash = account.Cash,
					addSubCash = account.SubCash - subCash, totalSubCash = account.SubCash,
					updateTimeUTC = DateTime.UtcNow,
				};
			});
			put("/game/accounts/{account}/posts/gold_all", c =>
			{
				Account account = c.Account;
				uint gold = account.Gold;
				foreach (PostRecord p in account.Posts.Where(p => Codes.ConsumableType(p.itemCode) == Codes.Gold && Codes.Index(p.itemCode) == 1).ToList())
				{
					TakePost(c.World, account, p);
				}
				return new { addGold = (int)(account.Gold - gold), totalGold = (int)account.Gold };
			});
			put("/game/accounts/{account}/posts/cash_all", c =>
			{
				Account account = c.Account;
				uint cash = account.Cash, subCash = account.SubCash;
				foreach (PostRecord p in account.Posts.Where(p => Codes.ConsumableType(p.itemCode) == Codes.Cash || Codes.ConsumableType(p.itemCode) == Codes.SubCash).ToList())
				{
					TakePost(c.World, account, p);
				}
				return new
				{
					addCash = (int)(account.Cash - cash), totalCash = (int)account.Cash,
					addSubCash = (int)(account.SubCash - subCash), totalSubCash = (int)account.SubCash,
					updateTimeUTC = DateTime.UtcNow,
				};
			});
			get("/game/accounts/{account}/posts/{post}", c => PostList(new[] { FindPost(c) }));
			put("/game/accounts/{account}/posts/{post}", c => ReceivedPost(c, FindPost(c)));
			// The shoes (fatigue) and raid tickets of the post box, all at once.
			put("/game/accounts/{account}/posts/ticket_all", c =>
			{
				Account account = c.Account;
				ItemRecord shoes = null, tickets = null;
				int addShoes = 0, addTickets = 0;
				foreach (PostRecord p in account.Posts.Where(p => IsTicket(p.itemCode)).ToList())
				{
					ItemRecord given = TakePost(c.World, account, p);
					if (Codes.ConsumableType(p.itemCode) == Codes.Shoes)
					{
						shoes = account.Item(p.itemCode);
						addShoes += given.itemCount;
					}
					else
					{
						tickets = account.Item(p.itemCode);
						addTickets += given.itemCount;
					}
				}
				return new
				{
					addFatigue = addShoes, totalFatigue = shoes == null ? 0 : shoes.itemCount,
					addRaidTicket = addTickets, totalRaidTicket = tickets == null ? 0 : tickets.itemCount,
					uid = shoes == null ? 0UL : shoes.uid,
				};
			});
			// What an avatar takes: the shoes of a post (as any other post), or the pet of a pet
			// summon coupon.
			put("/game/accounts/{account}/avatars/{avatar}/posts/{post}", c =>
			{
				Avatar unused = c.Avatar;
				return ReceivedPost(c, FindPost(c));
			});
			// A selection coupon: the player picks one of its group (selection table), which is given;
			// the coupon is used up one at a time.
			put("/game/accounts/{account}/posts/selection_coupon/{post}", c =>
			{
				Account account = c.Account;
				PostRecord p = FindPost(c);
				XElement coupon = GameData.Row("consumable_item_table", "consumable_item_code", p.itemCode.ToString());
				XElement choice = GameData.Row("selection_table", "selection_code", c.Field("selection_item_code") ?? string.Empty);
				if (coupon == null || choice == null || (string)choice.Attribute("group_index") != (string)coupon.Attribute("effect_code_1"))
				{
					throw new Refused(World.NoSuchItem);
				}
				ItemRecord item = c.World.Grant(account, (uint)choice.Attribute("item_code"), (int?)choice.Attribute("item_count") ?? 1);
				UseOne(account, p);
				return new { id = p.id, postedItemCode = p.itemCode, totalCount = TotalCount(account, item), item };
			});

			// The operator's messages: a message read stays read.
			put("/game/accounts/{account}/message/{message}", c =>
			{
				GmMessageRecord message = c.Account.List("messages").OfType<GmMessageRecord>().FirstOrDefault(m => m.messageId == c.Id("message"));
				if (message == null)
				{
					throw new Refused(World.NoSuchPost);
				}
				message.isRead = 1;
				return new { result = 1 };
			});
		}

		private static PostRecord FindPost(Call c)
		{
			PostRecord p = c.Account.Posts.FirstOrDefault(x => x.id == c.Id("post"));
			if (p == null)
			{
				throw new Refused(World.NoSuchPost);
			}
			return p;
		}

		/// <summary>
		/// One post taken (ReceivedPostItem): a currency or a consumable whole, an equipment, a
		/// supporter or an item coupon one at a time (the post leaves the box with its last).
		/// </summary>
		private static object ReceivedPost(Call c, PostRecord p)
		{
			Account account = c.Account;
			int type = Codes.ConsumableType(p.itemCode);
			if (Codes.Type(p.itemCode) == Codes.Consumable && type != Codes.ItemCoupon)
			{
				ItemRecord whole = TakePost(c.World, account, p);
				return new { id = p.id, postedItemCode = p.itemCode, totalCount = TotalCount(account, whole), item = whole };
			}
			if (Codes.Type(p.itemCode) == Codes.Equipment && account.BagFull)
			{
				throw new Refused(World.InventoryFull);
			}
			// A summon coupon is opened: the supporter it summons.
			ItemRecord item = type == Codes.ItemCoupon ? c.World.Summon(account, p.itemCode) : c.World.Grant(account, p.itemCode, 1);
			UseOne(account, p);
			return new { id = p.id, postedItemCode = p.itemCode, totalCount = TotalCount(account, item), item };
		}

		/// <summary>
		/// One of the post's attachments is taken; the post leaves the box with the last.
		/// </summary>
		private static void UseOne(Account account, PostRecord p)
		{
			if (--p.itemCount <= 0)
			{
				account.List("posts").Remove(p);
			}
		}

		private static bool IsTicket(uint code)
		{
			int type = Codes.ConsumableType(code);
			return type == Codes.Shoes || type == Codes.RaidTicket;
		}

		private static object PostList(IEnumerable<PostRecord> posts)
		{
			List<PostRecord> list = posts.ToList();
			return new { count = (uint)list.Count, list };
		}

		private static bool IsCurrency(uint code)
		{
			int type = Codes.ConsumableType(code);
			return (type == Codes.Gold && Codes.Index(code) == 1) || type == Codes.Cash || type == Codes.SubCash;
		}

		/// <summary>
		/// The post's attachment goes to the account and the post leaves the box.
		/// </summary>
		private static ItemRecord TakePost(World world, Account account, PostRecord post)
		{
			account.List("posts").Remove(post);
			return world.Grant(account, post.itemCode, post.itemCount);
		}
	}

	public static partial class Routes
	{
		static void RegisterAttendance(Server server)
		{
			var (get, put, post, delete) = Verbs(server);

			// Today's reward, once a day (UTC): the day counts up while the days follow each other and
			// begins again after the group's last day; the day's reward comes by post.
			put("/game/accounts/{account}/attendance", c =>
			{
				Account account = c.Account;
				DateTime today = DateTime.UtcNow.Date;
				if (account.LastAttendanceUTC.Date == today)
				{
					throw new Refused(World.AlreadyReceived);
				}
				bool following = account.LastAttendanceUTC.Date == today.AddDays(-1) && account.AttendanceDay < World.AttendanceDays(World.AttendanceGroup);
				account.AttendanceDay = (short)(following ? account.AttendanceDay + 1 : 1);
				account.LastAttendanceUTC = DateTime.UtcNow;
				c.World.SendAttendanceReward(account, World.AttendanceGroup, account.AttendanceDay);
				return AttendanceReward(account);
			});
			// The event's reward: only while the World runs an attendance event, once a day, one day
			// of the event's group after the other until its last.
			put("/game/accounts/{account}/attendance_event", c =>
			{
				Account account = c.Account;
				AttendanceEventInfo running = c.World.AttendanceEvent;
				if (running == null || DateTime.UtcNow.Date < running.startdateUTC.Date || DateTime.UtcNow.Date > running.enddateUTC.Date)
				{
					throw new Refused(World.NoEvent);
				}
				if (account.AttendanceEventGroup != running.group || account.LastAttendanceEventUTC < running.startdateUTC)
				{
					account.AttendanceEventGroup = running.group;
					account.AttendanceEventDay = 0;
				}
				if (account.LastAttendanceEventUTC.Date == DateTime.UtcNow.Date || account.AttendanceEventDay >= World.AttendanceDays(running.group))
				{
					throw new Refused(World.AlreadyReceived);
				}
				account.LastAttendanceEventUTC = DateTime.UtcNow;
				account.AttendanceEventDay++;
				c.World.SendAttendanceReward(account, running.group, account.AttendanceEventDay);
				return new { recvTime = account.LastAttendanceEventUTC, group = running.group, day = account.AttendanceEventDay };
			});
		}

		private static object AttendanceReward(Account account)
		{
			return new
			{
				recvTime = account.LastAttendanceUTC,
				type = (byte)0,
				group = (short)(account.AttendanceDay > 0 ? World.AttendanceGroup : 0),
				day = (byte)account.AttendanceDay,
				hasContReward = false,
				contRecvDay = (byte)0,
				contCurrDay = (byte)account.AttendanceDay,
			};
		}
	}

	public static partial class Routes
	{
		static void RegisterSettings(Server server)
		{
			var (get, put, post, delete) = Verbs(server);

			// A service coupon: its gift comes by post, once an account.
			put("/game/accounts/{account}/coupons", c =>
			{
				Account account = c.Account;
				string code = c.Field("coupon") ?? string.Empty;
				KeyValuePair<uint, int> gift;
				if (!c.World.Coupons.TryGetValue(code, out gift))
				{
					throw new Refused(World.NoSuchCoupon);
				}
				if (!account.UsedCoupons.Add(code))
				{
					throw new Refused(World.CouponUsed);
				}
				c.World.SendPost(account, gift.Key, gift.Value, "GM", 1, 0, "Coupon " + code);
				return new { result = 1 };
			});
		}
	}

	public static partial class Routes
	{
		static void RegisterQuests(Server server)
		{
			var (get, put, post, delete) = Verbs(server);

			// The avatar's quests: the town quests on offer (new ones each hour), the challenges, and
			// those accepted, with the progress the server knows.
			get("/game/accounts/{account}/avatars/{avatar}/quests", c =>
			{
				c.World.OfferQuests(c.Account, c.Avatar);
				return new { quest_list = c.Avatar.Quests().ToList() };
			});
			get("/game/accounts/{account}/avatars/{avatar}/quests/{quest}", c =>
			{
				c.World.OfferQuests(c.Account, c.Avatar);
				return FindQuest(c, c.Id("quest"));
			});
			// New town quests in place of those on offer and not taken.
			put("/game/accounts/{account}/avatars/{avatar}/quests/reset", c =>
			{
				Avatar avatar = c.Avatar;
				avatar.List("quests").RemoveAll(q => q is QuestRecord && ((QuestRecord)q).quest_type == World.TownQuest && ((QuestRecord)q).is_accepted == 0);
				c.World.OfferQuests(c.Account, avatar);
				return new { quest_list = avatar.Quests().Where(q => q.quest_type == World.TownQuest).ToList() };
			});
			put("/game/accounts/{account}/avatars/{avatar}/quests/accept", c =>
			{
				c.World.OfferQuests(c.Account, c.Avatar);
				QuestRecord quest = FindQuest(c, ulong.Parse(c.Field("quest_code") ?? "0"));
				if (quest.is_accepted != 0 || quest.is_cleared != 0)
				{
					throw new Refused(World.QuestTaken);
				}
				quest.is_accepted = 1;
				quest.currentCount = 0;
				quest.currentCount = World.QuestCount(c.Account, c.Avatar, quest);
				JobQuestState(c.Avatar, quest, 1);
				return new { quest_code = quest.quest_code };
			});
			put("/game/accounts/{account}/avatars/{avatar}/quests/retire", c =>
			{
				QuestRecord quest = FindQuest(c, ulong.Parse(c.Field("quest_code") ?? "0"));
				if (quest.is_accepted == 0 || quest.is_cleared != 0)
				{
					throw new Refused(World.QuestNotTaken);
				}
				quest.is_accepted = 0;
				quest.currentCount = 0;
				JobQuestState(c.Avatar, quest, 0);
				return new { quest_code = quest.quest_code };
			});
			// A quest done: its rewards come by post (cash points at once), and the quest after it
			// is offered.
			put("/game/accounts/{account}/avatars/{avatar}/quests/clear", c =>
			{
				Account account = c.Account;
				Avatar avatar = c.Avatar;
				QuestRecord quest = FindQuest(c, ulong.Parse(c.Field("quest_code") ?? "0"));
				if (quest.is_accepted == 0 || quest.is_cleared != 0)
				{
					throw new Refused(World.QuestNotTaken);
				}
				quest.currentCount = World.QuestCount(account, avatar, quest);
				if (quest.currentCount < quest.target_value)
				{
					throw new Refused(World.QuestNotDone);
				}
				// A job quest takes the gold it asks for, and leaves the quest list.
				if (JobQuestState(avatar, quest, 2))
				{
					c.World.Charge(account, Codes.PayGold, quest.target_value);
					avatar.List("quests").Remove(quest);
				}
				quest.is_cleared = 1;
				List<ItemRecord> rewards = new List<ItemRecord>();
				foreach (var reward in new[] { (quest.reward_item_1, quest.reward_amount_1), (quest.reward_item_2, quest.reward_amount_2) }.Where(r => r.Item1 != 0))
				{
					rewards.Add(c.World.SendReward(account, reward.Item1, (int)reward.Item2));
				}
				XElement row = GameData.Row("quest_table", "quest_code", quest.quest_code.ToString());
				uint next = (uint?)row?.Attribute("next_quest") ?? 0;
				if (next != 0)
				{
					c.World.Offer(avatar, next);
				}
				return new { quest_code = quest.quest_code, reward_list = rewards, next_quest_code = next };
			});
			// An achievement done gives its bonus once.
			put("/game/accounts/{account}/achievements/{achievement}", c =>
			{
				Account account = c.Account;
				uint code = (uint)c.Id("achievement");
				XElement row = TableRow("achievement_table", "achievement_code", code.ToString(), World.NoSuchAchievement);
				if (account.List("achievements").Contains(code))
				{
					throw new Refused(World.AchievementRewarded);
				}
				if (!World.AchievementDone(account, row))
				{
					throw new Refused(World.AchievementNotDone);
				}
				account.List("achievements").Add(code);
				return new { achievementCode = code, buffCode = 0 };
			});
			// A bond of supporters (relationship table) is made active once the account holds a
			// supporter of each of its groups.
			put("/game/accounts/{account}/relationship/{code}", c =>
			{
				Account account = c.Account;
				XElement row = TableRow("relationship_table", "relationship_code", c["code"], World.NoSuchBond);
				int code = (int)row.Attribute("relationship_code");
				if (account.List("relationships").OfType<BondRecord>().Any(r => r.relationshipCode == code))
				{
					throw new Refused(World.BondActive);
				}
				for (int i = 1; i <= (int)row.Attribute("npc_count"); i++)
				{
					int group = (int)row.Attribute("npc_group_" + i);
					if (!account.Supporters.Any(s => Codes.NpcGroup(s.npcCode) == group))
					{
						throw new Refused(World.BondIncomplete);
					}
				}
				account.List("relationships").Add(new BondRecord { relationshipCode = code });
				return new { result = 1 };
			});
			// The event quests running, and the account's progress in each; a quest done gives its
			// reward by post, once.
			get("/game/accounts/{account}/event_quest", c => new
			{
				personal_list = c.World.RunningEventQuests.Select(q => World.EventQuestProgress(c.Account, q)).ToList(),
				common_list = c.World.RunningEventQuests.ToList(),
			});
			put("/game/accounts/{account}/event_quest/{quest}", c =>
			{
				Account account = c.Account;
				EventQuestRecord quest = c.World.RunningEventQuests.FirstOrDefault(q => q.quest_code.ToString() == c["quest"]);
				if (quest == null)
				{
					throw new Refused(World.NoSuchEventQuest);
				}
				if (account.EventQuestsRewarded.Contains(quest.quest_code))
				{
					throw new Refused(World.EventQuestRewarded);
				}
				if (World.EventQuestCount(account, quest) < quest.target_value)
				{
					throw new Refused(World.EventQuestNotDone);
				}
				account.EventQuestsRewarded.Add(quest.quest_code);
				c.World.SendReward(account, (uint)quest.itemCode, quest.itemCount);
				return new { itemCode = quest.itemCode, itemCount = quest.itemCount };
			});
			// A world clear reward whose count the avatar's stages reach, by post, once.
			put("/game/accounts/{account}/avatars/{avatar}/worldclear/clear", c =>
			{
				Avatar avatar = c.Avatar;
				XElement row = TableRow("world_reward_table", "world_reward_code", c.Field("world_reward_code") ?? string.Empty, World.NoSuchWorldReward);
				int code = (int)row.Attribute("world_reward_code");
				if (avatar.List("worldclear").OfType<WorldClearRecord>().Any(r => r.worldRewardCode == code))
				{
					throw new Refused(World.WorldRewardTaken);
				}
				if (World.WorldClearCount(avatar, row) < (int)row.Attribute("target_count"))
				{
					throw new Refused(World.WorldRewardNotReached);
				}
				avatar.List("worldclear").Add(new WorldClearRecord { worldRewardCode = code });
				c.World.SendReward(c.Account, (uint)row.Attribute("reward"), (int)row.Attribute("amount"));
				return new { itemCode = (int)(uint)row.Attribute("reward"), itemCount = (int)row.Attribute("amount") };
			});
			// A reward of an attainment package (attainment table), for the package bought (its shop
			// item is the package_type), once its target is reached (a character of its level, or its
			// scene's region cleared): by post, once.
			put("/game/accounts/{account}/attainments/{package}", c =>
			{
				Account account = c.Account;
				XElement row = TableRow("attainment_table", "package_code", c["package"], World.NoSuchPackage);
				uint code = (uint)row.Attribute("package_code");
				if (!account.ShopBuys.ContainsKey(uint.Parse(c.Field("package_type") ?? "0")))
				{
					throw new Refused(World.PackageNotBought);
				}
				if (account.List("attainments").Contains(code))
				{
					throw new Refused(World.PackageRewarded);
				}
				uint target = (uint)row.Attribute("target_value");
				bool reached = (int)row.Attribute("package_type") == 1 ? account.Avatars.Any(v => v.Level >= target)
					: account.ClearedRegion >= (int)((target >> 8) & 0xFFFF);
				if (!reached)
				{
					throw new Refused(World.PackageNotReached);
				}
				account.List("attainments").Add(code);
				ItemRecord item = c.World.SendReward(account, (uint)row.Attribute("reward_code"), (int)row.Attribute("reward_value"));
				return new { packageCode = code, item };
			});
			// A transform in play counts for the transform quests.
			put("/game/accounts/{account}/transform", c =>
			{
				Account account = c.Account;
				World.QuestProgress(account.FindAvatar(account.CurrentAvatar), World.TransformCount, 1);
				return new { result = 1 };
			});
		}

		/// <summary>
		/// A job quest moves the avatar's job quest state to its step's (0: not taken, 1: taken,
		/// 2: cleared); false for other quests.
		/// </summary>
		private static bool JobQuestState(Avatar avatar, QuestRecord quest, int state)
		{
			if (quest.quest_type < World.JobQuest1 || quest.quest_type > World.JobQuest3)
			{
				return false;
			}
			avatar.JobUnlock = (quest.quest_type - World.JobQuest1) * 2 + state;
			return true;
		}

		private static QuestRecord FindQuest(Call c, ulong code)
		{
			QuestRecord quest = c.Avatar.Quests().FirstOrDefault(q => q.quest_code == code);
			if (quest == null)
			{
				throw new Refused(World.NoSuchQuest);
			}
			return quest;
		}
	}
}
