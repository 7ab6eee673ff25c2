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

        // The lobby's gold, gems and sub gems labels come to the account's values (the server's).
        static void PurseShown(GameHost game)
        {
            GameServer.Account stored = Stored(game);
            Func<string, uint, bool> shows = (label, value) => game.Label("DialogGameInfoLobby", label) == value.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
            game.RunUntil(() => shows("goldText", stored.Gold) && shows("cashText", stored.Cash) && shows("subCashText", stored.SubCash));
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
                game.Do("tap DialogMessageBox gevOkClicked");

                // A second pack stacks on the first.
                Tap(Shown<ShopItemIcon>(i => i.thisItemCode == HpPotionPack), "gevClicked");
                game.Do("tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal(gold - 2000, Stored(game).Gold);
                Assert.Equal(20, Account.instance.inventory.getItemAmount(HpPotion));
                Assert.Equal(20, Stored(game).Item((uint)HpPotion).itemCount);
                game.Do("tap DialogMessageBox gevOkClicked");

                // The starter package for gems: its three items (package table) go to the post.
                uint cash = Stored(game).Cash;
                int posts = Stored(game).Posts.Count();
                SelectShopTab(game, ShopCategory.Event);
                Tap(Shown<ShopItemIcon>(i => i.thisItemCode == StarterPackage), "gevClicked");
                game.Do("tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal("Your purchase was sent to your mailbox.", game.Label("DialogMessageBox", "bodyLabel"));
                Assert.Equal(cash - 500, Account.instance.cash);
                Assert.Equal(cash - 500, Stored(game).Cash);
                Assert.Equal(new[] { 155713537u, 152043521u, 156237825u }, Stored(game).Posts.Skip(posts).Select(p => p.itemCode).ToArray());
                game.Do("tap DialogMessageBox gevOkClicked");

                // 10000 gold for 100 gems (Gold tab): both balances move, on both sides and in the lobby.
                SelectShopTab(game, ShopCategory.Gold);
                Tap(Shown<ShopItemIcon>(i => i.thisItemCode == (DataCode.Value)1175191553), "gevClicked");
                game.Do("tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal((gold + 8000, cash - 600), (Account.instance.gold, Account.instance.cash));
                Assert.Equal((gold + 8000, cash - 600), (Stored(game).Gold, Stored(game).Cash));
                PurseShown(game);
            }
        }

        // The package of the Packages tab (package group 1).
        const DataCode.Value StarterPackage = (DataCode.Value)1174470657;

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
                game.Do("tap DialogMessageBox gevOkClicked");

                // The daily free summon costs nothing; the server gives it once a day.
                Tap(Shown<ShopItemIcon>(i => i.thisItemCode == FreeSummon), "gevClicked");
                Assert.Equal("0", game.Label("DialogPayBox", "itemCost"));
                game.Do("tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => Stored(game).Supporters.Count() == 2 || Stored(game).Supporters.Single().cardCount == 11);
                Assert.Equal(gold - 10000, Stored(game).Gold);
                RequestResultCode refused = default(RequestResultCode);
                bool answered = false;
                SessionManager.instance.buyFreeCoupon(Account.instance.id, FreeSummon, (code, value, retry) => { refused = code; answered = true; });
                game.RunUntil(() => answered);
                Assert.Equal(GameServer.World.FreeSummonNotReady, refused.errorCode);

                // The pet tab: a pet summoned for the last 300 gems joins the pets on both sides.
                game.Do("tap DialogSummonShop gevTabPet");
                Tap(Shown<ShopPetItem>(p => true), "gevClicked");
                game.Do("tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => game.IsActive("SummonPet"));
                Assert.Equal("Fox", game.Label("SummonPet", "petName"));
                Assert.Equal(1, Account.instance.petInventory.petCount);
                Assert.Equal(369099009u, 0x16000000u + (Stored(game).List("pets").OfType<GameServer.PetRecord>().Single().petCode << 8) + 1);
                Assert.Equal(cash - 3000, Stored(game).Cash);
                PurseShown(game);
            }
        }

        // The daily free summon of the summon shop (code.freeNormalSupporterSummon).
        const DataCode.Value FreeSummon = (DataCode.Value)1175126025;

        // The equipment shops of the summon shop: a normal cap for the equip shop price table's gold at
        // the level chosen, a legendary one for armor shards (bought in the shop's mana shard tab);
        // the raid shop's for raid coins (a new account starts with the price of one level 1 cap).
        [Fact]
        public void EquipmentShops()
        {
            using (var game = new GameHost())
            {
                game.Server.World.StartRaidCoin = 3;
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                uint gold = game.Server.World.StartGold;
                game.RunUntil(() => Account.instance.shopVersion > 0);
                game.Do("tap DialogLobby gevSummonShop", "tap DialogSummonShop gevTabNormalEquip", "tap DialogSummonShop gevEquipCategoryDefence");

                // Level 5 (one step up): the table's row for level 10 or above it prices gear at 600.
                game.Do("tap DialogSummonShop gevLevelUp", "tap EquipShopItemIcon#1 gevClicked");
                Assert.Equal("Lv5 Iron Cap", game.Label("DialogPayBox", "titleLabel"));
                game.Do("tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => Stored(game).Gold == gold - 600);
                GameServer.ItemRecord cap = Stored(game).Bag.Last();
                Assert.Equal((33816578u, (ushort)5), (cap.itemCode, cap.level));
                game.RunUntil(() => Account.instance.inventory.getItemByItemId(cap.uid) != null);
                Assert.Equal(gold - 600, Account.instance.gold);

                // The legendary cap costs armor shards: none yet, the pay box says so.
                game.Do("tap DialogItemboxGotcha gevClose", "tap DialogSummonShop gevLevelDown", "tap DialogSummonShop gevTabLegendEquip");
                game.Do("tap EquipShopItemIcon#1 gevClicked", "tap DialogPayBox gevPurchaseClicked");
                Assert.StartsWith("Not enough armor", game.Label("DialogMessageBox", "bodyLabel"));
                game.Do("tap DialogMessageBox gevOkClicked", "tap DialogGameInfoUI gevClose");
                OpenShopTab(game, ShopCategory.ManaShard);
                Tap(Shown<ShopItemIcon>(i => i.thisItemCode == (DataCode.Value)1175388162), "gevClicked");
                game.Do("tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => Stored(game).Item(151519234) != null);
                game.Do("wait 5", "tap DialogMessageBox gevOkClicked", "tap DialogGameInfoUI gevClose", "tap DialogLobby gevSummonShop", "tap DialogSummonShop gevTabLegendEquip");
                game.Do("tap EquipShopItemIcon#1 gevClicked", "tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => Stored(game).Bag.Any(i => i.itemCode == 33816579));
                Assert.Equal(4, Stored(game).Item(151519234).itemCount);

                // The raid shop: a cap at the avatar's level for the price table's 3 raid coins; a
                // second one the client itself refuses, the coins spent.
                game.Do("tap DialogGameInfoUI gevClose", "tap DialogMenuManager openRaidEquipmentShop", "tap DialogRaidShop gevEquipCategoryDefence");
                Tap(Shown<EquipShopItemIcon>(i => true), "gevClicked");
                game.Do("tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => Account.instance._raidCoin == 0);
                Assert.Single(Stored(game).Bag, i => i.itemCode == 33882115);
                Assert.Equal(0u, Stored(game).RaidCoin);
                game.Do("tap DialogItemboxGotcha gevClose");
                Tap(Shown<EquipShopItemIcon>(i => true), "gevClicked");
                game.Do("tap DialogPayBox gevPurchaseClicked");
                Assert.Equal("Not enough raid coins.", game.Label("DialogMessageBox", "bodyLabel"));
                Assert.Single(Stored(game).Bag, i => i.itemCode == 33882115);
                PurseShown(game);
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
                PurseShown(game);
            }
        }

        // The roulette: the day's first play is free (its wait, time.free.gacha.term, is 0 minutes);
        // stopping the wheel shows the reward the server drew and gave. The next free play waits 30
        // minutes, so the button offers a play for gems.
        [Fact]
        public void RoulettePlays()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                uint cash = game.Server.World.StartCash;
                game.Do("tap DialogLobby gevRoulette");
                game.RunUntil(() => game.Label("DialogRoulette", "rouletteBtnLabel") == "Play");
                game.Do("tap DialogRoulette gevRouletteBtn");
                game.RunUntil(() => game.Label("DialogRoulette", "rouletteBtnLabel") == "Stop");
                game.Do("tap DialogRoulette gevRouletteBtn");
                game.RunUntil(() => game.IsActive("DialogRouletteReward"));
                Rs2.Protocol.ItemInfo reward = (Rs2.Protocol.ItemInfo)Player.GetMember(Player.Find("DialogRoulette"), "rewardItem");
                Assert.Contains(game.Server.World.RouletteGoods, g => g.itemCode == reward.itemCode && g.itemCount == reward.itemCount);
                Assert.Equal((reward.itemCode, reward.itemCount), (Stored(game).Posts.Last().itemCode, Stored(game).Posts.Last().itemCount));
                Assert.Equal(1, Stored(game).Roulette.UseCount);
                Assert.Equal(1, Stored(game).Roulette.WeeklyUseCount);

                // A free play the server does not see ready is refused.
                RequestResultCode refused = default(RequestResultCode);
                bool answered = false;
                SessionManager.instance.playRoulette(Account.instance.id, 1, (code, value, retry) => { refused = code; answered = true; });
                game.RunUntil(() => answered);
                Assert.Equal(GameServer.World.RouletteNotReady, refused.errorCode);

                game.Do("tap DialogRouletteReward gevClose");
                game.RunUntil(() => game.Label("DialogRoulette", "rouletteBtnLabel") == "Wait");
                game.Do("tap DialogRoulette gevRouletteBtn", "tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => Stored(game).Roulette.WeeklyUseCount == 2);
                game.RunUntil(() => Account.instance.cash == cash - 100);
                Assert.Equal(cash - 100, Stored(game).Cash);
                Assert.Equal(1, Stored(game).Roulette.UseCount);
                PurseShown(game);
            }
        }

        // The carrot field: the first step of the subcash reward table (2 points, which the hours of
        // the day always give) is exchanged for its sub gems; the next step's points are not there.
        [Fact]
        public void CarrotPointsForSubGems()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                game.Do("tap DialogLobby gevCashField", "tap DialogCarrotPointPopup gevPressedPointButton_1");
                game.RunUntil(() => Account.instance.subCash == 10);
                Assert.Equal(10u, Stored(game).SubCash);
                PurseShown(game);

                RequestResultCode refused = default(RequestResultCode);
                bool answered = false;
                SessionManager.instance.recvCashPoint(Account.instance.id, (code, value, retry) => { refused = code; answered = true; });
                game.RunUntil(() => answered);
                Assert.Equal(GameServer.World.NotEnoughCarrots, refused.errorCode);
                Assert.Equal(10u, Stored(game).SubCash);
            }
        }

        // Fishing: bait for the property table's gold gives a cast; the fish it hooks (drawn by the
        // server) is in the bowl on both sides and in the fishing net. The fish shop takes it for an
        // item; an offer of another fish is refused by the client.
        [Fact]
        public void FishingFillsTheBowl()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                uint gold = game.Server.World.StartGold;
                game.Do("tap DialogLobby gevFish", "tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => Stored(game).Gold == gold - 1000 && Stored(game).Casts.Count == 1);
                game.RunUntil(() => Account.instance.getFishList().Count == 1, 60000);
                GameServer.FishRecord fish = Stored(game).List("fish").OfType<GameServer.FishRecord>().Single();
                Assert.Equal((fish.type, 1), (Account.instance.getFishList()[0].type, fish.value));
                Assert.Empty(Stored(game).Casts);
                game.RunUntil(() => !FishingController.instance.isFishing);

                game.Do("tap DialogLobby gevFishingNet");
                string name = L10n.getDataCodeName(ContentHelper.Fish.getFishCode((PaymentMethod)fish.type));
                Assert.Equal(name + " x 1", game.Label("FishingNetPopup", "itemNameAndAmount"));
                game.Do("tap FishingNetPopup gevClose", "tap DialogLobby gevFishShop");
                FishShopItem[] offers = Active<FishShopItem>().ToArray();
                Tap(offers.First(o => ((ShopItemTemplate)Player.GetMember(o, "_shopItemTemp")).paymentMethod != (PaymentMethod)fish.type), "gevClicked");
                game.Do("tap DialogPayBox gevPurchaseClicked");
                Assert.Equal("Not enough fish.", game.Label("DialogMessageBox", "bodyLabel"));
                game.Do("tap DialogMessageBox gevOkClicked");
                ShopItemTemplate offer = offers.Select(o => (ShopItemTemplate)Player.GetMember(o, "_shopItemTemp")).First(t => t.paymentMethod == (PaymentMethod)fish.type);
                Tap(offers.First(o => Player.GetMember(o, "_shopItemTemp") == offer), "gevClicked");
                game.Do("tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => Account.instance.getFishList()[0].value == 0);
                Assert.Equal(0, fish.value);

                // Two carp (as two casts may hook them) buy the equipment selection ticket: the
                // equipment chosen, at the level chosen, is in the bag.
                Stored(game).Fish(101).value = 2;
                bool bowl = false;
                Account.instance.reqFishBowl(() => bowl = true);
                game.RunUntil(() => bowl);
                Tap(offers.Last(), "gevClicked");
                game.Do("tap EquipSelectionItem#1 gevClicked", "tap EquipSelectionPopup gevSummonButton");
                game.RunUntil(() => Stored(game).Bag.Any(i => i.itemCode == 33816577));
                Assert.Equal(0, Stored(game).Fish(101).value);
                PurseShown(game);
            }
        }

        // The stall opens with its title. The event shop of the running season event sells its items
        // for the energy potions bought in the shop; what is bought goes to the post, the potions
        // paid leave both sides.
        [Fact]
        public void StallAndEventShop()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                game.Do("tap DialogLobby gevStallMenu");
                Assert.Equal("Stall", game.Label("DialogLobby", "titleText"));
                game.Do("tap DialogGameInfoUI gevClose");

                OpenShopTab(game, ShopCategory.Item);
                Tap(Shown<ShopItemIcon>(i => i.thisItemCode == (DataCode.Value)1175257090), "gevClicked");
                game.Do("tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => Account.instance.inventory.getItemAmount((DataCode.Value)152567809) == 10);
                game.Do("tap DialogMessageBox gevOkClicked", "tap DialogGameInfoUI gevClose");
                game.RunUntil(() => Account.instance.seasonEventShopInfo != null);
                game.Do("tap DialogLobby gevEventShop", "tap EventShopListItem gevClick", "tap EventShopItem#1 gevBuyItem", "tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal("Your purchase was sent to your mailbox.", game.Label("DialogMessageBox", "bodyLabel"));
                Assert.Equal(5, Stored(game).Item(152567809).itemCount);
                Assert.Equal(5, Account.instance.inventory.getItemAmount((DataCode.Value)152567809));
                Assert.Equal((152043521u, 5), (Stored(game).Posts.Last().itemCode, Stored(game).Posts.Last().itemCount));
                Assert.Equal((short)1, Stored(game).ShopBuys[1526726657]);
                PurseShown(game);
            }
        }

        // The season bundle of the shop's sales popup is bought for real money: unpaid, nothing; paid
        // (the test's call), the server runs the bundle and gives its item of the day once.
        [Fact]
        public void SeasonBundleFromTheSalesPopup()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                OpenShopTab(game, ShopCategory.Event);
                Tap(Shown<ShopItemIcon>(i => i.thisItemCode == (DataCode.Value)1174470658), "gevClicked");
                Assert.Equal("Monthly Gem Pass", game.Label("SalesPopup", "titleLabel"));
                game.Do("tap SalesPopup gevPurchaseItem");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal("The payment was declined.", game.Label("DialogMessageBox", "bodyLabel"));
                Assert.Empty(Stored(game).List("seasonBundles"));
                game.Do("tap DialogMessageBox gevOkClicked");

                // Paid: a package of the bundle and 100 gems; the gems go to the post, the bundle runs.
                UnityEngine.Purchasing.StandardPurchasingModule.TestMarkPaid("season_bundle");
                game.Do("tap SalesPopup gevPurchaseItem");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal("Your purchase was sent to your mailbox.", game.Label("DialogMessageBox", "bodyLabel"));
                Assert.Equal(1, Stored(game).Posts.Count(p => p.messageIdx == 1174470658 && p.itemCode == 156237825 && p.itemCount == 100));
                game.RunUntil(() => Account.instance.seasonBundleController.seasonBundleList.Count == 1);
                Assert.Equal(1241513985, Account.instance.seasonBundleController.seasonBundleList[0].bundleId);

                // Today's 20 gems to the post, once.
                RequestResultCode code = default(RequestResultCode);
                int answers = 0;
                for (int i = 0; i < 2; i++)
                {
                    SessionManager.instance.completeSeasonBundle(Account.instance.id, (DataCode.Value)1241513985, (c, value, retry) => { code = c; answers++; });
                    game.RunUntil(() => answers == i + 1);
                }
                Assert.Equal(GameServer.World.BundleReceivedToday, code.errorCode);
                Assert.Equal(1, Stored(game).Posts.Count(p => p.itemCode == 156237825 && p.itemCount == 20));

                // The sales popups' kept order reads back the item it holds, also one whose code the
                // game names (the ten supporter summons), and is cleared once that item sells out.
                Settings.setSalesPopupOrder(0, DataCode.Value.SHOP_SUPPORTER_GACHACONSECUTIONION_SUMMONx10);
                Assert.Equal(DataCode.Value.SHOP_SUPPORTER_GACHACONSECUTIONION_SUMMONx10, Settings.getSalesPopupOrder(0));
                Settings.checkSoldOutSalesPopupAndReset(DataCode.Value.SHOP_SUPPORTER_GACHACONSECUTIONION_SUMMONx10);
                Assert.Equal(DataCode.Value.Invalid, Settings.getSalesPopupOrder(0));
            }
        }
    }
}
