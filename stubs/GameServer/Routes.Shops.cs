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
				}).ToList(),
				shopBuyInfo = ShopBuyInfo(c.Account),
			});
			get("/game/accounts/{account}/shop/info", c => ShopBuyInfo(c.Account));

			// A purchase of the account's shop (buyCoupon, buy10Coupon, buyPackage): a summon coupon
			// summons at once - one supporter (ShopItemResult) or ten (Shop10CardResult); anything else
			// is given as bought.
			post("/game/accounts/{account}/shop", c =>
			{
				Account account = c.Account;
				XElement row = ShopRow(c);
				int code = (int)(uint)row.Attribute("shop_item_code");
				uint target = (uint)row.Attribute("target_item_code");
				int count = (int?)row.Attribute("item_count") ?? 1;
				PayShopPrice(c, account, row, 1);
				switch (Codes.ConsumableType(target))
				{
					case Codes.ItemCoupon:
						return new { shopItemCode = code, item = c.World.Summon(account, target), mileageReward = 0, recvTimeUTC = DateTime.UtcNow };
					case Codes.ItemCoupon10:
						return new { shopItemCode = code, cards = Enumerable.Range(0, 10).Select(i => c.World.Summon(account, target)).ToList(), mileageReward = 0 };
				}
				ItemRecord item = c.World.Grant(account, target, count);
				return new { shopItemCode = code, item, totalCount = TotalCount(account, item) };
			});

			// A purchase paid in the game's currencies (buyItem, buyEquipment): the item, once paid.
			post("/game/accounts/{account}/avatars/{avatar}/shop", c =>
			{
				Account account = c.Account;
				Avatar avatar = c.Avatar;
				XElement row = ShopRow(c);
				int level = Math.Max(1, c.IntField("level"));
				PayShopPrice(c, account, row, level);
				ItemRecord item = c.World.Grant(account, (uint)row.Attribute("target_item_code"), (int?)row.Attribute("item_count") ?? 1, (ushort)level);
				return new { shopItemCode = (int)(uint)row.Attribute("shop_item_code"), item, totalCount = TotalCount(account, item) };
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
		}

		private static object ShopBuyInfo(Account account)
		{
			return new { list = new object[0], enableList = new int[0] };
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
				c.World.Charge(account, (int?)row.Attribute("payment_method") ?? 0, (uint?)row.Attribute("item_cost") ?? 0);
				return;
			}
			int method = c.IntField("payment_method");
			uint cost = uint.Parse(c.Field("item_cost") ?? "0");
			uint price;
			if (method == ((int?)row.Attribute("payment_method") ?? 0))
			{
				price = (uint?)row.Attribute("item_cost") ?? 0;
				// ShopCategory Equipment and RaidEquipment.
				if (category == 14 || category == 17) price *= (uint)level;
			}
			else if (row.Attribute("payment_method2") != null && method == (int)row.Attribute("payment_method2"))
			{
				price = (uint?)row.Attribute("item_cost2") ?? 0;
				if (category == 14) price *= (uint)level;
			}
			else
			{
				throw new Refused(World.WrongPrice);
			}
			if (cost != price)
			{
				throw new Refused(World.WrongPrice);
			}
			c.World.Charge(account, method, price);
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
			ItemRecord item = c.World.Grant(account, (uint)product.Attribute("item_code"), (int)product.Attribute("item_count"));
			return new { purchase_idx = purchase.Idx, items = new[] { item }, alreadyComplete = 0, recv_time_utc = DateTime.UtcNow };
		}
	}
}
