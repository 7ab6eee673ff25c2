// Stand-in for the game's servers: the routes of PvP, friendly duel, raid and team deathmatch, answering with the JSON of the
// client's protocol classes, computed from the request and the World.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Routes
	{
		static void RegisterMultiplayer(Server server)
		{
			var (get, put, post, delete) = Verbs(server);

			// PvP (PvPMyInfo, PvPMyInfo_mini, PvPTopRanking, PublicResult, PvPReward, PvPRankReward,
			// PvPReturnWinContinue, PvPWinReward).
			get("/game/accounts/{account}/avatars/{avatar}/pvp/info", c => PvPInfo(c.World, c.World.PvPOf(c.Avatar)));
			get("/game/accounts/{account}/avatars/{avatar}/pvp/info_mini", c =>
			{
				PvPRecord record = c.World.PvPOf(c.Avatar);
				return new { rank = PvPRank(c.World, record), score = record.Score, ticket = record.Tickets, ticketUpdateTime = record.TicketUpdateUTC };
			});
			// The avatar's league, and the top of all leagues.
			get("/game/accounts/{account}/avatars/{avatar}/pvp/rank", c =>
			{
				PvPRecord record = c.World.PvPOf(c.Avatar);
				return new { list = RankList(c.World, c.World.LeagueRanking(record.League)) };
			});
			get("/game/accounts/{account}/pvp/top", c =>
			{
				c.World.Settle();
				return new { list = RankList(c.World, c.World.PvP.Values.OrderByDescending(r => r.League).ThenByDescending(r => r.Score).ThenBy(r => r.AvatarId).Take(100)) };
			});
			// A ticket for gems or for the sub cash of the property table's prices.
			put("/game/accounts/{account}/avatars/{avatar}/pvp/ticket", c =>
			{
				PvPRecord record = c.World.PvPOf(c.Avatar);
				bool cash = c.Field("payCash") == "1";
				c.World.Charge(c.Account, cash ? Codes.PayCash : Codes.PaySubCash, uint.Parse(GameData.Property(cash ? "cost.pvp.cash" : "cost.pvp.subcash")));
				record.Tickets++;
				return new { result = 1 };
			});
			// The last season's reward: its league's gold, gems and sub cash, or its items.
			put("/game/accounts/{account}/avatars/{avatar}/pvp/reward", c =>
			{
				PvPRecord record = c.World.PvPOf(c.Avatar);
				XElement band = TakePvPReward(record);
				Dictionary<uint, int> items = RewardItems(band);
				Account account = c.Account;
				uint gold = (uint)items.Where(i => Codes.ConsumableType(i.Key) == Codes.Gold).Sum(i => i.Value);
				uint cash = (uint)items.Where(i => Codes.ConsumableType(i.Key) == Codes.Cash).Sum(i => i.Value);
				uint subCash = (uint)items.Where(i => Codes.ConsumableType(i.Key) == Codes.SubCash).Sum(i => i.Value);
				account.Gold += gold;
				account.Cash += cash;
				account.SubCash += subCash;
				return new { league = record.RewardLeague, leagueLevel = record.RewardRank, gold, cash, subCash };
			});
			put("/game/accounts/{account}/avatars/{avatar}/pvp/rank_reward", c =>
			{
				PvPRecord record = c.World.PvPOf(c.Avatar);
				XElement band = TakePvPReward(record);
				Account account = c.Account;
				List<ItemRecord> list = RewardItems(band).Select(i => c.World.Grant(account, i.Key, i.Value)).ToList();
				return new { league = record.RewardLeague, leagueRank = record.RewardRank, itemList = list };
			});
			// The streak lost by the last defeat, bought back for gems.
			put("/game/accounts/{account}/avatars/{avatar}/pvp/return_wincontinue", c =>
			{
				PvPRecord record = c.World.PvPOf(c.Avatar);
				if (record.LostWinContinue == 0)
				{
					throw new Refused(World.NoWinStreakToReturn);
				}
				c.World.Charge(c.Account, Codes.PayCash, uint.Parse(GameData.Property("cost.keep.pvp.win.continue")));
				record.WinContinue = record.LostWinContinue;
				record.LostWinContinue = 0;
				return new { winContinue = (uint)record.WinContinue };
			});
			// The win bonus, sent to the post box, once the wins are reached.
			get("/game/accounts/{account}/avatars/{avatar}/pvp/win_reward", c =>
			{
				PvPRecord record = c.World.PvPOf(c.Avatar);
				if (record.WinRewardCount < World.PvPWinRewardWins)
				{
					throw new Refused(World.WinRewardNotReached);
				}
				KeyValuePair<uint, int> item = WinReward(record);
				c.World.SendPost(c.Account, item.Key, item.Value, "PvP", 0, 0, string.Empty);
				record.WinRewardCount = 0;
				return new { item = new ItemRecord { itemCode = item.Key, itemCount = item.Value }, nextRewardCode = (int)WinReward(record).Key };
			});

			// The raid's rank of the season (RaidScoreInfo, RaidRankerList, RaidRankReward): the
			// accounts ranked by their raid points, a hundred a page.
			get("/game/accounts/{account}/raid", c =>
			{
				c.World.Settle();
				Account account = c.Account;
				List<Account> ranking = c.World.RaidRanking();
				int rank = ranking.IndexOf(account) + 1;
				return new { hasReward = (byte)(account.RaidRewardRank > 0 ? 1 : 0), score = account.RaidScore, rank = (long)rank, total = (long)ranking.Count,
					ratio = ranking.Count == 0 ? 0f : 100f * rank / ranking.Count };
			});
			get("/game/accounts/{account}/raid/rankers", c =>
			{
				c.World.Settle();
				int page = Math.Max(1, c.IntField("page_number"));
				return RaidRankers(c.World.RaidRanking(), (page - 1) * 100, 100);
			});
			get("/game/accounts/{account}/raid/rankers_around_me", c =>
			{
				c.World.Settle();
				List<Account> ranking = c.World.RaidRanking();
				return RaidRankers(ranking, Math.Max(0, ranking.IndexOf(c.Account) - 5), 11);
			});
			// The last season's rank reward: the raid coins of raid_rank_reward_table's band.
			put("/game/accounts/{account}/raid/rank_reward", c =>
			{
				c.World.Settle();
				Account account = c.Account;
				if (account.RaidRewardRank == 0)
				{
					throw new Refused(World.NoRaidReward);
				}
				int rank = account.RaidRewardRank;
				int coin = World.RaidRankCoins(rank);
				account.RaidRewardRank = 0;
				account.RaidCoin += (uint)coin;
				return new { score = account.RaidScore, rank = (long)rank, total = (long)c.World.RaidRanking().Count, ratio = 0f, coin };
			});

			// The raid parties (RaidPartyList, RaidPartyInfo, RaidPartyMemberSet): ten slots of the
			// account's supporters each.
			get("/game/accounts/{account}/raid/party/all", c => new { party = Enumerable.Range(1, 3).Select(n => RaidParty(c.Account, n)).ToArray() });
			get("/game/accounts/{account}/raid/party/{set}", c => RaidParty(c.Account, int.Parse(c["set"])));
			post("/game/accounts/{account}/raid/party/{set}", c =>
			{
				Account account = c.Account;
				int[] party = account.RaidParty(int.Parse(c["set"]));
				for (int slot = 0; slot < 5; slot++)
				{
					party[slot] = OwnSupporter(account, c.Field("slot" + (slot + 1)));
				}
				return RaidParty(account, int.Parse(c["set"]));
			});
			post("/game/accounts/{account}/raid/party/{set}/slot/{slot}", c => SetRaidSlot(c, OwnSupporter(c.Account, c.Field("npc_code"))));
			delete("/game/accounts/{account}/raid/party/{set}/slot/{slot}", c => SetRaidSlot(c, 0));
		}

		private static object RaidRankers(List<Account> ranking, int start, int count)
		{
			return new
			{
				start_rank = start + 1,
				list = ranking.Skip(start).Take(count).Select(a => new
				{
					accountId = (long)a.Id,
					nickname = a.Nickname,
					score = a.RaidScore,
					battleCount = a.RaidBattles,
					updateTime = DateTime.UtcNow,
				}).ToList(),
			};
		}

		private static object RaidParty(Account account, int setNumber)
		{
			return new { setNumber = (byte)setNumber, slot = account.RaidParty(setNumber) };
		}

		/// <summary>
		/// A supporter's npc code given for a raid party slot: one of the account's own, or 0.
		/// </summary>
		private static int OwnSupporter(Account account, string npcCode)
		{
			uint code;
			if (!uint.TryParse(npcCode, out code) || code == 0)
			{
				return 0;
			}
			if (!account.Supporters.Any(s => s.npcCode == code))
			{
				throw new Refused(World.NotOwnSupporter);
			}
			return (int)code;
		}

		private static object SetRaidSlot(Call c, int npcCode)
		{
			int setNumber = int.Parse(c["set"]);
			int slot = int.Parse(c["slot"]);
			int[] party = c.Account.RaidParty(setNumber);
			if (slot < 0 || slot >= party.Length)
			{
				throw new Refused(World.NoSuchSlot);
			}
			int released = party[slot];
			party[slot] = npcCode;
			return new { setNumber = (byte)setNumber, slot, setNpcCode = npcCode, releaseNpcCode = released };
		}

		private static object PvPInfo(World world, PvPRecord record)
		{
			return new
			{
				rank = PvPRank(world, record),
				total = (ulong)world.LeagueRanking(record.League).Count,
				score = record.Score,
				league = record.League,
				room = 0U,
				leagueChange = record.LeagueChange,
				ticket = record.Tickets,
				ticketUpdateTime = record.TicketUpdateUTC,
				win = record.Win,
				winContinue = record.WinContinue,
				lose = record.Lose,
				hasReward = (byte)(record.Reward != null ? 1 : 0),
				winRewardCount = record.WinRewardCount,
				winRewardItemCode = (int)WinReward(record).Key,
			};
		}

		private static ulong PvPRank(World world, PvPRecord record)
		{
			return (ulong)(world.LeagueRanking(record.League).IndexOf(record) + 1);
		}

		private static List<object> RankList(World world, IEnumerable<PvPRecord> records)
		{
			List<PvPRecord> list = records.ToList();
			return list.Select(r =>
			{
				Account account = world.FindAccount(r.AccountId);
				Avatar avatar = account.FindAvatar(r.AvatarId);
				return (object)new
				{
					accountId = r.AccountId,
					name = account.Nickname,
					score = r.Score,
					league = r.League,
					room = 0U,
					playerCode = (int)avatar.PlayerCode,
					level = (int)avatar.Level,
					rank = world.LeagueRanking(r.League).IndexOf(r) + 1,
					total = world.LeagueRanking(r.League).Count,
					user_id = account.Id.ToString(),
					visible = (byte)1,
				};
			}).ToList();
		}

		private static XElement TakePvPReward(PvPRecord record)
		{
			XElement band = record.Reward;
			if (band == null)
			{
				throw new Refused(World.NoPvPReward);
			}
			record.Reward = null;
			return band;
		}

		/// <summary>
		/// The items and counts of a reward row (item_code_n, item_count_n).
		/// </summary>
		private static Dictionary<uint, int> RewardItems(XElement row)
		{
			Dictionary<uint, int> items = new Dictionary<uint, int>();
			for (int n = 1; n <= 4; n++)
			{
				XAttribute code = row.Attribute("item_code_" + n);
				if (code != null && (uint)code != 0)
				{
					items[(uint)code] = (int)row.Attribute("item_count_" + n);
				}
			}
			return items;
		}

		/// <summary>
		/// The win bonus of the avatar's league: the first item of the league's ranking reward.
		/// </summary>
		internal static KeyValuePair<uint, int> WinReward(PvPRecord record)
		{
			XElement row = GameData.Rows("pvp_reward_table").FirstOrDefault(r => (uint)r.Attribute("league") == record.League);
			return row == null ? default(KeyValuePair<uint, int>) : RewardItems(row).First();
		}
	}
}
