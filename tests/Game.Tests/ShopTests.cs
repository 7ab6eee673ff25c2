using System;
using System.Linq;
using Rs2;
using UnityEngine;
using Xunit;
using static Game.Tests.GameHost;

namespace Game.Tests
{
    // The shops and summons from the lobby: the game's dialogs, the pay box and the store stand-in,
    // against the server stand-in, which checks prices and balances from the shop item table.
    public class ShopTests
    {
        // Rows of the shop item table: an Item-tab HP potion pack (10 for 1000 gold) and the 100-gem
        // pack sold for real money (product gems_100 of the iap table).
        const DataCode.Value HpPotionPack = (DataCode.Value)1175257089;
        const DataCode.Value HpPotion = (DataCode.Value)152043521;
        const DataCode.Value GemPack = (DataCode.Value)1174601729;

        static void OpenShopTab(GameHost game, ShopCategory category)
        {
            game.Do("tap DialogLobby gevShop");
            game.RunUntil(() => Shown<ShopMenuIcon>(i => i.shopCategory == category) != null);
            game.Do("wait 1");
            SelectShopTab(game, category);
        }

        static void SelectShopTab(GameHost game, ShopCategory category)
        {
            Click(Shown<ShopMenuIcon>(i => i.shopCategory == category));
            game.RunUntil(() => Shown<ShopItemIcon>(i => ShopItemTable.instance.getTemplate(i.thisItemCode).shopCategoty == category) != null);
        }

        [Fact]
        public void BuyWithGold()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                uint gold = game.Server.World.StartGold;
                Assert.Equal(gold, Account.instance.gold);

                // Item tab -> the potion pack -> pay with gold.
                OpenShopTab(game, ShopCategory.Item);
                Tap(Shown<ShopItemIcon>(i => i.thisItemCode == HpPotionPack), "gevClicked");
                game.RunUntil(() => CommonPayBox.instance.isOpen);
                game.Do("tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);

                // The price of the table is taken on both sides; the potions are in both inventories.
                Assert.Equal(gold - 1000, Account.instance.gold);
                Assert.Equal(gold - 1000, Stored(game).Gold);
                Assert.Equal(10, Account.instance.inventory.getItemAmount(HpPotion));
                Assert.Equal(10, Stored(game).Item((uint)HpPotion).itemCount);
                game.RunUntil(() => game.Label("DialogLobby", "goldText") == (gold - 1000).ToString("N0", System.Globalization.CultureInfo.InvariantCulture));
                game.Do("tap DialogMessageBox gevOkClicked");

                // A second pack stacks on the first.
                Tap(Shown<ShopItemIcon>(i => i.thisItemCode == HpPotionPack), "gevClicked");
                game.Do("tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal(gold - 2000, Stored(game).Gold);
                Assert.Equal(20, Account.instance.inventory.getItemAmount(HpPotion));
                Assert.Equal(20, Stored(game).Item((uint)HpPotion).itemCount);
            }
        }

        // A dealer summon card for 10000 gold; ten dealer cards for 2700 gems. The npc table's only
        // dealer supporter group (role_type 2) starts at this card.
        const DataCode.Value DealerCardForGold = (DataCode.Value)1175126018;
        const DataCode.Value TenDealerCardsForGems = (DataCode.Value)1175126017;
        const DataCode.Value DealerSupporter = (DataCode.Value)67134977;

        static void BuySummon(GameHost game, DataCode.Value shopItem)
        {
            game.RunUntil(() => Shown<ShopItemIcon>(i => i.thisItemCode == shopItem) != null);
            Tap(Shown<ShopItemIcon>(i => i.thisItemCode == shopItem), "gevClicked");
            Assert.True(CommonPayBox.instance.isOpen, Player.Screens());
            game.Do("tap DialogPayBox gevPurchaseClicked");
        }

        [Fact]
        public void SummonSupporters()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                uint gold = game.Server.World.StartGold, cash = game.Server.World.StartCash;
                // The lobby has loaded what the shops sell.
                game.RunUntil(() => Account.instance.shopVersion > 0);
                game.Do("tap DialogLobby gevSummonShop");

                // A dealer card: the server draws a dealer of the npc table; the game shows the summon
                // and both sides hold the supporter and the price paid.
                BuySummon(game, DealerCardForGold);
                game.RunUntil(() => game.IsActive("DialogSummonSupporter"));
                Supporter summoned = Account.instance.getSupporter(DealerSupporter);
                Assert.NotNull(summoned);
                Assert.Equal(DealerSupporter, (DataCode.Value)Stored(game).Supporters.Single().npcCode);
                Assert.Equal(RoleType.Value.dealer, summoned.npcTemplate.roleType);
                Assert.Equal(gold - 10000, Account.instance.gold);
                Assert.Equal(gold - 10000, Stored(game).Gold);

                // Ten cards for gems: the same supporter again counts as more cards of it.
                game.RunUntil(() => !(bool)Player.GetMember(Player.Find("DialogSummonSupporter"), "_isPlayingSummonEffect"));
                game.Do("tap DialogSummonSupporter gevClose");
                BuySummon(game, TenDealerCardsForGems);
                game.RunUntil(() => Account.instance.getSupporter(DealerSupporter).cardCount == 10);
                // A touch turns the cards over; once all are open the dialog closes at a touch.
                game.Do("wait 60", "tap DialogSummonSupporterX10 gevOpencard");
                game.RunUntil(() => (bool)Player.GetMember(Player.Find("DialogSummonSupporterX10"), "allCardsOpened"));
                game.Do("tap DialogSummonSupporterX10 gevClose");
                Assert.False(game.IsActive("DialogSummonSupporterX10"));
                Assert.Equal(10, Stored(game).Supporters.Single().cardCount);
                Assert.Equal(cash - 2700, Account.instance.cash);
                Assert.Equal(cash - 2700, Stored(game).Cash);

                // Another ten: the gems left are short; the pay box itself says so and sends nothing.
                BuySummon(game, TenDealerCardsForGems);
                Assert.True(CommonMessageBox.instance.isOpen, Player.Screens());
                Assert.Equal("Not enough gems.", game.Label("DialogMessageBox", "bodyLabel"));
                game.Do("wait 30");
                Assert.Equal(cash - 2700, Stored(game).Cash);
                Assert.Equal(10, Stored(game).Supporters.Single().cardCount);
            }
        }

        [Fact]
        public void ServerChecksItsOwnBalance()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                uint gold = game.Server.World.StartGold;
                OpenShopTab(game, ShopCategory.Item);

                // The client believes it has the gold, but the server's balance was spent elsewhere:
                // the server checks its own balance and refuses; the game shows why and changes nothing.
                Stored(game).Gold = 500;
                Tap(Shown<ShopItemIcon>(i => i.thisItemCode == HpPotionPack), "gevClicked");
                game.Do("tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.StartsWith("Not enough gold.", game.Label("DialogMessageBox", "bodyLabel"));
                Assert.Equal(gold, Account.instance.gold);
                Assert.Equal(500u, Stored(game).Gold);
                Assert.Equal(0, Account.instance.inventory.getItemAmount(HpPotion));
                Assert.Null(Stored(game).Item((uint)HpPotion));
            }
        }

        [Fact]
        public void RealMoneyPurchaseIsUnpaid()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                uint cash = game.Server.World.StartCash;
                OpenShopTab(game, ShopCategory.Cash);

                // The store answers unpaid: the game says the payment was declined; no gems anywhere.
                Tap(Shown<ShopItemIcon>(i => i.thisItemCode == GemPack), "gevClicked");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal("The payment was declined.", game.Label("DialogMessageBox", "bodyLabel"));
                Assert.Equal(cash, Account.instance.cash);
                Assert.Equal(cash, Stored(game).Cash);
                game.Do("tap DialogMessageBox gevOkClicked");

                // A purchase the test paid for: the server checks the store's receipt and grants the
                // iap table's 100 gems, once.
                UnityEngine.Purchasing.StandardPurchasingModule.TestMarkPaid("gems_100");
                Tap(Shown<ShopItemIcon>(i => i.thisItemCode == GemPack), "gevClicked");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal("Purchase complete.", game.Label("DialogMessageBox", "bodyLabel"));
                Assert.Equal(cash + 100, Account.instance.cash);
                Assert.Equal(cash + 100, Stored(game).Cash);
                game.Do("tap DialogMessageBox gevOkClicked");

                // The same receipt given again is not granted again.
                UnityEngine.Purchasing.Product product = InAppPurchaseManager.instance.storeController.products.WithID("gems_100");
                RequestResultCode result = default(RequestResultCode);
                Rs2.Protocol.InAppPurchaseFinishResult finish = null;
                SessionManager.instance.finishPurchase(Account.instance.id, "gems_100", string.Empty, Rs2AppInfo.market, product.receipt, "1",
                    (code, value, retry) => { result = code; finish = value; });
                game.RunUntil(() => finish != null);
                Assert.True(finish.isAlreadyCompleted);
                Assert.Equal(cash + 100, Stored(game).Cash);

                // Unpaid again: declined, still 100.
                Tap(Shown<ShopItemIcon>(i => i.thisItemCode == GemPack), "gevClicked");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal("The payment was declined.", game.Label("DialogMessageBox", "bodyLabel"));
                Assert.Equal(cash + 100, Stored(game).Cash);
            }
        }
    }
}
