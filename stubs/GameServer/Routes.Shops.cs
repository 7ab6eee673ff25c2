// Stand-in for the game's servers: the routes of the shops, summons and store purchases, answering with
// the JSON of the client's protocol classes (ShopInfo, ShopItemResult, Shop10CardResult,
// InAppPurchaseStartResult, InAppPurchaseFinishResult), computed from the request, the World and the
// shop item and iap tables: the server checks the price and the balance itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;

namespace GameServer
{
	public static partial class Routes
	{
		// The client's ShopCategory.
		static class Category
		{
			public const int Equipment = 14;
			public const int RaidEquipment = 17;
			public const int Pet = 18;
		}

		static void RegisterShops(Server server)
		{
			var (get, put, post, _) = Verbs(server);

			// What the shops sell: every row of the shop item table, in its display order.
			get("/game/accounts/{account}/shop", c => new
			{
				version = 1,
				list = GameData.Rows("shop_item_table").Select(r => new
				{
					shopItemCode = (int)(uint)r.Attribute("shop_item_code"),
					version = 1,
					display_order = (byte)Math.Min(255, (int?)r.Attribute("item_display_number") ?? 0),
					buylimit = (short)((int?)r.Attribute("buylimit") ?? 0),
				}).ToList(),
				shopBuyInfo = ShopBuyInfo(c.Account),
			});
			get("/game/accounts/{account}/shop/info", c => ShopBuyInfo(c.Account));

			// A purchase of the account's shop (buyCoupon, buy10Coupon, buyPackage): a summon coupon
			// summons at once - one supporter (ShopItemResult) or ten (Shop10CardResult), counting
			// toward the mileage; a package's items go to the post; anything else is given as bought.
			post("/game/accounts/{account}/shop", c =>
			{
				Account account = c.Account;
				XElement row = ShopRow(c);
				int code = (int)(uint)row.Attribute("shop_item_code");
				uint target = (uint)row.Attribute("target_item_code");
				int count = (int?)row.Attribute("item_count") ?? 1;
				PayShopPrice(c, account, row, 1);
				bool premium = c.IntField("payment_method") != Codes.PayGold;
				switch (Codes.ConsumableType(target))
				{
					case Codes.ItemCoupon:
						return new { shopItemCode = code, item = c.World.Summon(account, target), mileageReward = c.World.CountMileage(account, premium, 1), recvTimeUTC = DateTime.UtcNow };
					case Codes.ItemCoupon10:
						return new { shopItemCode = code, cards = Enumerable.Range(0, 10).Select(i => c.World.Summon(account, target)).ToList(), mileageReward = c.World.CountMileage(account, true, 10) };
				}
				if (Codes.Type(target) == Codes.PackageGroup)
				{
					c.World.GivePackage(account, target, (uint)code);
					return new { shopItemCode = code, items = new object[0] };
				}
				ItemRecord given = Bought(c, c.World.Grant(account, target, count));
				return new { shopItemCode = code, item = given, totalCount = TotalCount(account, given) };
			});

			// The free summon of a shop item (code.freeNormal/PremiumSupporterSummon), once its wait
			// since the last one is over.
			get("/game/accounts/{account}/shop/free", c => new
			{
				normalSupporterCouponTimeInterval = c.World.FreeNormalSummonMinutes,
				premiumSupporterCouponTimeInterval = c.World.FreePremiumSummonMinutes,
				normalMileage = c.Account.Mileage[0],
				premiumMileage = c.Account.Mileage[1],
				normalBuyTimeUTC = FreeSummonTime(c.Account, "code.freeNormalSupporterSummon"),
				premiumBuyTimeUTC = FreeSummonTime(c.Account, "code.freePremiumSupporterSummon"),
			});
			post("/game/accounts/{account}/shop/free", c =>
			{
				Account account = c.Account;
				XElement row = ShopRow(c);
				uint code = (uint)row.Attribute("shop_item_code");
				bool premium = code.ToString() == GameData.Property("code.freePremiumSupporterSummon");
				if (!premium && code.ToString() != GameData.Property("code.freeNormalSupporterSummon"))
				{
					throw new Refused(World.NotForSale);
				}
				DateTime last;
				int minutes = premium ? c.World.FreePremiumSummonMinutes : c.World.FreeNormalSummonMinutes;
				if (account.FreeSummons.TryGetValue(code, out last) && DateTime.UtcNow < last.AddMinutes(minutes))
				{
					throw new Refused(World.FreeSummonNotReady);
				}
				account.FreeSummons[code] = DateTime.UtcNow;
				ItemRecord card = c.World.Summon(account, (uint)row.Attribute("target_item_code"));
				return new { shopItemCode = (int)code, item = card, mileageReward = c.World.CountMileage(account, premium, 1), recvTimeUTC = account.FreeSummons[code] };
			});

			// A purchase paid in the game's currencies (buyItem, buyEquipment, buySelectionEquipment,
			// buyPet): an equipment at the level asked for (of the equipment selection's group and
			// type), a pet summoned, or the item.
			post("/game/accounts/{account}/avatars/{avatar}/shop", c =>
			{
				Account account = c.Account;
				Avatar avatar = c.Avatar;
				XElement row = ShopRow(c);
				int code = (int)(uint)row.Attribute("shop_item_code");
				uint target = (uint)row.Attribute("target_item_code");
				int level = Math.Max(1, c.IntField("level"));
				if (c.Field("group_id") != null)
				{
					// A selection coupon's equipment: the group's equipment of that type.
					XElement choice = GameData.Rows("equip_selection_table").FirstOrDefault(r => (string)r.Attribute("group_id") == c.Field("group_id") && (string)r.Attribute("equip_type") == c.Field("equip_type"));
					uint equip = choice == null ? 0 : EquipOfSelection(choice);
					if (equip == 0)
					{
						throw new Refused(World.NotForSale);
					}
					PayShopPrice(c, account, row, 1);
					return new { shopItemCode = code, item = GrantEquipment(c, account, equip, level), totalCount = 1 };
				}
				PayShopPrice(c, account, row, level);
				if (Codes.Type(target) == Codes.Equipment)
				{
					return new { shopItemCode = code, item = GrantEquipment(c, account, target, level), totalCount = 1 };
				}
				if ((int)row.Attribute("category") == Category.Pet)
				{
					return new { info = c.World.SummonPet(account), skills = new object[0] };
				}
				ItemRecord item = Bought(c, c.World.Grant(account, target, (int?)row.Attribute("item_count") ?? 1));
				return new { shopItemCode = code, item, totalCount = TotalCount(account, item) };
			});

			// The roulette: free plays as the day's connection allows, plays for gems, and the goods.
			get("/roulette/goods/daily", c => new { items = c.World.RouletteGoods.Select(g => new { itemCode = g.itemCode, itemCount = g.itemCount }).ToList() });
			get("/roulette/goods/weekly", c => new
			{
				list = c.World.RouletteWeekly.Select(m => new { item = new { itemCode = m.Value.itemCode, itemCount = m.Value.itemCount }, count = m.Key }).ToList(),
				endDayOfWeekUTC = DateTime.UtcNow.Date.AddDays(7 - ((int)DateTime.UtcNow.DayOfWeek + 6) % 7),
			});
			get("/game/accounts/{account}/roulette/info", c =>
			{
				RouletteRecord r = c.World.Roulette(c.Account);
				return new
				{
					useCount = r.UseCount,
					connectTimeUTC = r.ConnectUTC,
					connectMinute = r.ConnectMinute,
					weeklyUseCount = r.WeeklyUseCount,
					weeklyRewardCount = r.WeeklyRewardCount,
					weeklyUseTimeUTC = r.DayUTC,
					endDayOfWeeklyRewardUTC = r.WeekEndUTC,
				};
			});
			post("/game/accounts/{account}/roulette/time_update", c =>
			{
				// The whole minutes since the last update are counted; the rest counts on.
				RouletteRecord r = c.World.Roulette(c.Account);
				int minutes = (int)(DateTime.UtcNow - r.ConnectUTC).TotalMinutes;
				r.ConnectMinute += minutes;
				r.ConnectUTC = r.ConnectUTC.AddMinutes(minutes);
				return new { connectTimeUTC = r.ConnectUTC, connectMinute = r.ConnectMinute };
			});
			post("/game/accounts/{account}/roulette/play", c =>
			{
				RouletteRecord r = c.World.Roulette(c.Account);
				if (c.IntField("target_count") != r.UseCount || !c.World.FreePlayReady(r))
				{
					throw new Refused(World.RouletteNotReady);
				}
				r.UseCount++;
				return c.World.PlayRoulette(c.Account, 0);
			});
			post("/game/accounts/{account}/roulette/play_cash", c =>
			{
				uint cost = (uint)World.PropertyNumber("cost.cash.gacha.add.chance");
				c.World.Charge(c.Account, Codes.PayCash, cost);
				return c.World.PlayRoulette(c.Account, (int)cost);
			});

			// The season events' shops: their items for the payment item the table names, as often as
			// the table allows; what is bought goes to the post.
			get("/season_event_shop", c => new { list = c.World.SeasonEventShops });
			put("/game/accounts/{account}/event/buy", c =>
			{
				Account account = c.Account;
				XElement row = GameData.Row("event_shop_table", "event_shopitem_code", c.Field("shop_item_code"));
				if (row == null || (string)row.Attribute("event_group_code") != c.Field("event_group"))
				{
					throw new Refused(World.NotForSale);
				}
				if (!c.World.SeasonEventShops.Any(e => e.eventGroup.ToString() == c.Field("event_group") && e.startDateUTC <= DateTime.UtcNow && DateTime.UtcNow <= e.endDateUTC))
				{
					throw new Refused(World.NoEventShop);
				}
				CountBuy(account, row, "event_shopitem_code", "buy_count");
				uint payment = (uint)row.Attribute("payment_code");
				ItemRecord paid = World.Spend(account, payment, (int)row.Attribute("shopitem_price"), World.NotEnoughItems);
				c.World.SendPost(account, (uint)row.Attribute("shopitem_target_code"), (int)row.Attribute("shopitem_amount"), "Event shop", 1, 0, "An item bought in the event shop.");
				return new { paymentCode = (int)payment, remainCount = paid.itemCount, itemCode = (int)(uint)row.Attribute("shopitem_target_code"), itemCount = (int)row.Attribute("shopitem_amount") };
			});

			// A season bundle's item of the day, to the post, while the bundle runs and its receipts
			// are not used up (season bundle table).
			put("/game/accounts/{account}/season_bundle/{bundle}", c =>
			{
				Account account = c.Account;
				SeasonBundleRecord bundle = account.List("seasonBundles").OfType<SeasonBundleRecord>().FirstOrDefault(b => b.bundleId.ToString() == c["bundle"] && b.endTime > DateTime.UtcNow);
				XElement row = GameData.Row("season_bundle_table", "season_bundle_code", c["bundle"]);
				if (bundle == null || row == null || bundle.receivecount >= ((int?)row.Attribute("recv_limit_count") ?? 0))
				{
					throw new Refused(World.NoSuchBundle);
				}
				if (bundle.receiptTime.Date == DateTime.UtcNow.Date)
				{
					throw new Refused(World.BundleReceivedToday);
				}
				bundle.receivecount++;
				bundle.receiptTime = DateTime.UtcNow;
				c.World.SendPost(account, (uint)bundle.itemCode, bundle.itemCount, "Season bundle", 1, 0, "Today's item of your season bundle.");
				return new { result = (int)bundle.receivecount };
			});

			// Carrot points: a step of the subcash reward table is exchanged for its sub gems once the
			// day's points (those earned, and two an hour of the server's day) reach it.
			put("/game/accounts/{account}/cash_point", c =>
			{
				Account account = c.Account;
				if (account.CashPointDayUTC != DateTime.UtcNow.Date)
				{
					account.CashPointDayUTC = DateTime.UtcNow.Date;
					account.CashPointUsed = 0;
				}
				List<XElement> steps = GameData.Rows("subcash_reward_table");
				if (account.CashPointUsed >= steps.Count || (int)steps[account.CashPointUsed].Attribute("target_amount") > account.CashPoint + (DateTime.Now.Hour + 1) * 2)
				{
					throw new Refused(World.NotEnoughCarrots);
				}
				uint reward = (uint)steps[account.CashPointUsed].Attribute("reward_amount");
				account.CashPointUsed++;
				account.SubCash += reward;
				return new { step = (uint)account.CashPointUsed, count = reward };
			});

			// Store purchases: the client opens one, the store takes the payment and gives a receipt,
			// the server checks the receipt and grants the product once.
			post("/game/accounts/{account}/purchase/new", c =>
			{
				Account account = c.Account;
				XElement row = GameData.Row("shop_item_table", "shop_item_code", c.Field("shop_item_code"));
				string productId = c.Field("product_id");
				if (row == null || (int?)row.Attribute("payment_method") != Codes.PayRealMoney || (string)row.Attribute("product_id") != productId
					|| GameData.Row("iap_table", "product_id", productId) == null)
				{
					throw new Refused(World.NotForSale);
				}
				Purchase purchase = new Purchase
				{
					Idx = c.World.NewPurchaseIdx(),
					ShopItemCode = (uint)row.Attribute("shop_item_code"),
					ProductId = productId,
					StartUTC = DateTime.UtcNow,
				};
				account.Purchases[purchase.Idx] = purchase;
				return new { purchase_idx = purchase.Idx, start_time_utc = purchase.StartUTC };
			});
			put("/game/accounts/{account}/purchase/receipt_validate", ValidateReceipt);

			// Fishing: bait is bought for gold (casts), each cast hooks a fish into the bowl.
			get("/game/accounts/{account}/enter_fish_zone", c =>
			{
				Account account = c.Account;
				c.World.Charge(account, Codes.PayGold, (uint)World.PropertyNumber("cost.fish.gold"));
				return new { list = c.World.NewCasts(account) };
			});
			get("/game/accounts/{account}/start_fish", c =>
			{
				if (c.Account.Casts.Count == 0)
				{
					throw new Refused(World.NoBait);
				}
				return new { list = c.Account.Casts };
			});
			put("/game/accounts/{account}/hook_fish/{fish}", c => c.World.Hook(c.Account, int.Parse(c["fish"]), c.Field("bobber_event") == bool.TrueString));
		}

		private static object ShopBuyInfo(Account account)
		{
			return new { list = account.ShopBuys.Select(b => new { shopItemCode = (int)b.Key, buycount = b.Value }).ToList(), enableList = new int[0] };
		}

		/// <summary>
		/// One more buy of the row's item, refused past its limit (a limit of 0: none).
		/// </summary>
		private static void CountBuy(Account account, XElement row, string codeKey = "shop_item_code", string limitKey = "buylimit", bool check = false)
		{
			uint code = (uint)row.Attribute(codeKey);
			short bought;
			account.ShopBuys.TryGetValue(code, out bought);
			int limit = (int?)row.Attribute(limitKey) ?? 0;
			if (limit > 0 && bought >= limit)
			{
				throw new Refused(World.BuyLimitReached);
			}
			if (!check)
			{
				account.ShopBuys[code] = (short)(bought + 1);
			}
		}

		private static DateTime FreeSummonTime(Account account, string key)
		{
			DateTime time;
			return account.FreeSummons.TryGetValue(uint.Parse(GameData.Property(key)), out time) ? time : DateTime.MinValue;
		}

		/// <summary>
		/// The equipment of an equipment selection: its reward id is the equip table's row of that
		/// type among the group's (the n-th of the type, by code).
		/// </summary>
		private static uint EquipOfSelection(XElement choice)
		{
			List<uint> equips = GameData.Rows("equip_table").Where(r => (string)r.Attribute("equip_type") == (string)choice.Attribute("equip_type"))
				.Select(r => (uint)r.Attribute("equip_code")).OrderBy(e => e).ToList();
			int id = (int?)choice.Attribute("reward_id") ?? 1;
			return equips.Count == 0 ? 0 : equips[Math.Min(id, equips.Count) - 1];
		}

		/// <summary>
		/// An equipment into the bag, unless it is full.
		/// </summary>
		private static ItemRecord GrantEquipment(Call c, Account account, uint code, int level)
		{
			if (account.BagFull)
			{
				throw new Refused(World.InventoryFull);
			}
			return c.World.Grant(account, code, 1, (ushort)level);
		}

		/// <summary>
		/// The equipment shop's price of an item at a level (the client's price rule): the equip shop
		/// price table's row of that level (or the first one above), its gold (normal items), mana
		/// shards (legendary, index 1000 and on) or raid coins (the raid shop) for the item's kind.
		/// </summary>
		private static uint EquipShopPrice(XElement row, int level)
		{
			XElement prices = GameData.Rows("equipshop_price_table").FirstOrDefault(r => (int)r.Attribute("level") == level)
				?? GameData.Rows("equipshop_price_table").FirstOrDefault(r => level <= (int)r.Attribute("level"));
			if (prices == null)
			{
				return 0;
			}
			int index = Codes.Index((uint)row.Attribute("shop_item_code")) & 0xFFFF;
			int type = index % 1000;
			string kind = type < 81 ? "weapon" : type <= 100 ? "subweapon" : type <= 104 ? "gear" : "accessary";
			string currency = (int)row.Attribute("category") == Category.RaidEquipment ? "raidcoin" : index >= 1000 ? "shard" : "gold";
			return (uint?)prices.Attribute(currency + "_" + kind) ?? 0;
		}

		/// <summary>
		/// The shop item table's row of the request's target, or a refusal.
		/// </summary>
		private static XElement ShopRow(Call c)
		{
			XElement row = GameData.Row("shop_item_table", "shop_item_code", c.Field("target"));
			if (row == null)
			{
				throw new Refused(World.NotForSale);
			}
			return row;
		}

		/// <summary>
		/// The price the client names must be the table's, in one of the item's payment methods (an
		/// equipment's scales with its level); then it is taken from the account.
		/// </summary>
		private static void PayShopPrice(Call c, Account account, XElement row, int level)
		{
			int category = (int)row.Attribute("category");
			if (c.Field("payment_method") == null)
			{
				// A package names only the item: the price is the table's first one.
				CountBuy(account, row, check: true);
				c.World.Charge(account, (int?)row.Attribute("payment_method") ?? 0, (uint?)row.Attribute("item_cost") ?? 0);
				CountBuy(account, row);
				return;
			}
			int method = c.IntField("payment_method");
			uint cost = uint.Parse(c.Field("item_cost") ?? "0");
			uint price;
			if (method == ((int?)row.Attribute("payment_method") ?? 0))
			{
				price = category == Category.Equipment || category == Category.RaidEquipment ? EquipShopPrice(row, level) : (uint?)row.Attribute("item_cost") ?? 0;
			}
			else if (row.Attribute("payment_method2") != null && method == (int)row.Attribute("payment_method2"))
			{
				price = (uint?)row.Attribute("item_cost2") ?? 0;
			}
			else
			{
				throw new Refused(World.WrongPrice);
			}
			if (cost != price)
			{
				throw new Refused(World.WrongPrice);
			}
			CountBuy(account, row, check: true);
			c.World.Charge(account, method, price);
			CountBuy(account, row);
		}

		/// <summary>
		/// A balance bought (gold, gems, sub gems) is no record of the inventory, but the shop's
		/// reply gives it an id: the client adds what it bought as an item, and one of id 0 to nothing.
		/// </summary>
		private static ItemRecord Bought(Call c, ItemRecord item)
		{
			if (item.uid == 0)
			{
				item.uid = c.World.NewItemId();
			}
			return item;
		}

		/// <summary>
		/// How many of the item the account holds after it was given.
		/// </summary>
		private static int TotalCount(Account account, ItemRecord item)
		{
			if (Codes.Type(item.itemCode) == Codes.Consumable)
			{
				switch (Codes.ConsumableType(item.itemCode))
				{
					case Codes.Gold: return (int)account.Gold;
					case Codes.Cash: return (int)account.Cash;
					case Codes.SubCash: return (int)account.SubCash;
				}
				ItemRecord stack = account.Item(item.itemCode);
				return stack == null ? item.itemCount : stack.itemCount;
			}
			return item.itemCount;
		}

		/// <summary>
		/// The receipt the store gave names the purchase (its payload) and the store's transaction; a
		/// purchase of this account, for that product, whose transaction was never granted, is granted
		/// the iap table's item once. A receipt given again answers "already completed"; one that names
		/// no purchase of this account will never be accepted.
		/// </summary>
		private static object ValidateReceipt(Call c)
		{
			Account account = c.Account;
			string productId = c.Field("product_id");
			string store = null, transaction = null, payload = null;
			try
			{
				using (JsonDocument receipt = JsonDocument.Parse(c.Field("raw_receipt") ?? string.Empty))
				{
					JsonElement value;
					if (receipt.RootElement.TryGetProperty("Store", out value)) store = value.GetString();
					if (receipt.RootElement.TryGetProperty("TransactionID", out value)) transaction = value.GetString();
					if (receipt.RootElement.TryGetProperty("Payload", out value)) payload = value.GetString();
				}
			}
			catch (JsonException)
			{
			}

			string idxText = string.IsNullOrEmpty(c.Field("purchase_idx")) ? payload : c.Field("purchase_idx");
			long idx;
			Purchase purchase = null;
			if (long.TryParse(idxText, out idx))
			{
				account.Purchases.TryGetValue(idx, out purchase);
			}
			if (purchase == null || string.IsNullOrEmpty(store) || string.IsNullOrEmpty(transaction) || payload != idx.ToString()
				|| purchase.ProductId != productId || (purchase.TransactionId == null && c.World.Transactions.Contains(transaction)))
			{
				return Reply.Object(new { errorCode = World.UnrecoverablePurchase, purchase_idx = 0L, alreadyComplete = 1 });
			}
			if (purchase.TransactionId != null)
			{
				return new { purchase_idx = purchase.Idx, items = new object[0], alreadyComplete = 1, recv_time_utc = DateTime.UtcNow };
			}

			XElement product = GameData.Row("iap_table", "product_id", productId);
			purchase.TransactionId = transaction;
			c.World.Transactions.Add(transaction);
			uint code = (uint)product.Attribute("item_code");
			if (Codes.Type(code) == Codes.PackageGroup)
			{
				c.World.GivePackage(account, code, purchase.ShopItemCode);
				return new { purchase_idx = purchase.Idx, items = new object[0], alreadyComplete = 0, recv_time_utc = DateTime.UtcNow };
			}
			ItemRecord item = c.World.Grant(account, code, (int)product.Attribute("item_count"));
			return new { purchase_idx = purchase.Idx, items = new[] { item }, alreadyComplete = 0, recv_time_utc = DateTime.UtcNow };
		}
	}
}
