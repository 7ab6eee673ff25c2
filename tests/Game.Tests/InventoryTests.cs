using System;
using System.Linq;
using Rs2;
using UnityEngine;
using Xunit;
using static Game.Tests.GameHost;

namespace Game.Tests
{
    // The inventory and equipment from the lobby: the game's inventory dialog, its item tooltips and
    // popups, against the server stand-in, which keeps the items and checks every change by the data
    // tables' rules.
    public class InventoryTests
    {
        // Rows of the equip table: the archer's start bow (grade 1), a grade 2 bow, a grade 2 cap.
        const uint TrainingBow = 33620019;
        const uint Bow2 = 33620020;
        const uint Cap2 = 33816578;
        // The weapon mana shard of the consumable item table.
        const uint WeaponShard = 151519233;
        const uint ExpPotion = 153092097;
        const uint LightStone = 151519432;
        // A grade 1 prefix of the prefix table.
        const uint AttackPrefix = 167772417;


        static InventoryController Bag()
        {
            return Shown<InventoryController>(c => true);
        }

        // The inventory's bag tab, once the bag shows count items.
        static void OpenInventory(GameHost game, int count)
        {
            // The lobby is ready once the player stands in the square.
            game.RunUntil(() => SquareManager.instance.localPlayer != null);
            game.Do("tap DialogLobby gevAvatarInventory");
            game.RunUntil(() => Bag() != null && game.Label("InventoryController", "itemsCount") == count + "/100");
        }

        // A touch on the bag's item of that id (in the tab shown), which opens its tooltip.
        static void TouchItem(GameHost game, ulong itemId)
        {
            ItemSlot slot = null;
            game.RunUntil(() =>
            {
                object tabs = Player.GetMember(Bag(), "_itemSlotList");
                object tab = Player.GetMember(Bag(), "_tabType");
                var slots = (System.Collections.Generic.List<ItemSlot>)tabs.GetType().GetProperty("Item").GetValue(tabs, new[] { tab });
                slot = slots.FirstOrDefault(s => s.itemInfo.itemId == itemId && s.rootObject != null);
                return slot != null;
            });
            slot.rootObject.GetComponent<GridItemClick>().OnClick();
            Engine.RunFrame();
        }

        // The tooltip showing the item.
        static ItemTooltip Tooltip(ulong itemId)
        {
            return Shown<ItemTooltip>(t => ((InventoryItem)Player.GetMember(t, "_displayItem"))?.itemId == itemId);
        }

        [Fact]
        public void EquipAndSell()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");

                // The new archer wears the start bow of the player table; a better bow and a cap come
                // into the bag.
                GameServer.Account stored = Stored(game);
                GameServer.Avatar avatar = stored.Avatars.Single();
                Assert.Equal(TrainingBow, avatar.List("equipments").OfType<GameServer.ItemRecord>().Single(i => i.slot == 0).itemCode);
                ulong bow = game.Server.World.Grant(stored, Bow2, 1).uid;
                ulong cap = game.Server.World.Grant(stored, Cap2, 1, 5).uid;
                OpenInventory(game, 2);
                string power = game.Label("DialogMenuManager", "battlePower");

                // Equip the bow (compared with the worn one): the avatar wears it and is stronger.
                TouchItem(game, bow);
                Tap(Tooltip(bow), "gevEquip");
                game.RunUntil(() => Account.instance.activeAvatar.getEquippedItem(EquipSlot.Value.MainWeapon).itemId == bow);
                Assert.NotEqual(power, game.Label("DialogMenuManager", "battlePower"));
                Assert.Equal(Bow2, avatar.List("equipments").OfType<GameServer.ItemRecord>().Single(i => i.slot == 0).itemCode);
                Assert.Contains(stored.Bag, i => i.itemCode == TrainingBow);

                // Sell the cap: the gold of its level and grade (10 a level, 1.2 for grade 2).
                uint gold = stored.Gold;
                Tap(Bag(), "gevCategoryDefence");
                TouchItem(game, cap);
                Tap(Tooltip(cap), "gevSellDisassmble");
                Tap(Shown<SellDisassembleTootip>(t => true), "gevSell");
                Yes(game);
                game.RunUntil(() => Account.instance.inventory.getItemByItemId(cap) == null);
                Assert.Equal(gold + 60, stored.Gold);
                Assert.DoesNotContain(stored.Bag, i => i.uid == cap);
            }
        }

        [Fact]
        public void DisassembleAndSellByGrade()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                ulong bow = game.Server.World.Grant(stored, Bow2, 1, 4).uid;
                ulong cap = game.Server.World.Grant(stored, Cap2, 1, 5).uid;
                GameServer.ItemRecord locked = stored.BagItem(game.Server.World.Grant(stored, Cap2, 1, 5).uid);
                locked.lockState = 1;
                OpenInventory(game, 3);

                // Disassemble the level 4 grade 2 bow: half a weapon shard a level.
                TouchItem(game, bow);
                Tap(Tooltip(bow), "gevSellDisassmble");
                Tap(Shown<SellDisassembleTootip>(t => true), "gevRecycle");
                Yes(game);
                game.RunUntil(() => Account.instance.inventory.getItemByItemId(bow) == null);
                Assert.Equal(2, Account.instance.inventory.getItemAmount((DataCode.Value)WeaponShard));
                Assert.DoesNotContain(stored.Bag, i => i.uid == bow);
                Assert.Equal(2, stored.Item(WeaponShard).itemCount);

                // Sell the normal and masterpiece items at once: the locked cap stays; the gold of
                // the other comes to both sides.
                Tap(Bag(), "gevOpenSellBundle");
                Assert.Equal("60", game.Label("DialogBundle", "amountGoldLable"));
                Tap(Shown<DialogBundle>(b => true), "gevSell");
                Yes(game);
                game.RunUntil(() => Account.instance.inventory.getItemByItemId(cap) == null);
                Assert.Equal(game.Server.World.StartGold + 60, Account.instance.gold);
                Assert.Equal(game.Server.World.StartGold + 60, stored.Gold);
                Assert.Equal(new[] { locked.uid }, stored.Bag.Select(i => i.uid).ToArray());
                Assert.NotNull(Account.instance.inventory.getItemByItemId(locked.uid));
            }
        }

        [Fact]
        public void MythUpgrade()
        {
            using (var game = new GameHost())
            {
                game.Server.World.StartGold = 1500;
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                GameServer.ItemRecord bow = stored.BagItem(game.Server.World.Grant(stored, Bow2, 1).uid);
                bow.rarity = 4;
                bow.enchant = 20;
                game.Server.World.Grant(stored, WeaponShard, 3);
                game.Server.World.Grant(stored, LightStone, 2);
                OpenInventory(game, 1);

                // A legend bow enchanted to the top: enhance opens the myth upgrade with the weapon
                // myth option; upgrade -> confirm: for the exp table's materials and gold of level 1
                // it becomes mythic with the option, its enchant starts over.
                TouchItem(game, bow.uid);
                Tap(Tooltip(bow.uid), "gevEnhance");
                DialogMythUpgradePopup myth = Shown<DialogMythUpgradePopup>(p => true);
                Tap(myth, "gevUpgrade");
                Tap(Shown<MythUpgradePopup>(p => true), "gevUpgrade");
                EquipmentItem item = (EquipmentItem)Account.instance.inventory.getItemByItemId(bow.uid);
                game.RunUntil(() => item.grade == ItemGrade.Value.Mythic);
                Assert.Equal((DataCode.Value)469762051, item.options[3]);
                Assert.Equal(0, item.enchant);
                Assert.Equal(500u, Account.instance.gold);
                Assert.Equal(2, Account.instance.getManaShard((DataCode.Value)WeaponShard));
                Assert.Equal(5, bow.rarity);
                Assert.Equal(469762051u, bow.mythOption);
                Assert.Equal(0u, bow.enchant);
                Assert.Equal(500u, stored.Gold);
                Assert.Equal(2, stored.Item(WeaponShard).itemCount);
                Assert.Equal(1, stored.Item(LightStone).itemCount);
            }
        }

        [Fact]
        public void DrinkExpPotions()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                ulong potions = game.Server.World.Grant(stored, ExpPotion, 3).uid;
                OpenInventory(game, 0);

                // Consumables -> the potions -> use: two of them, 1000 experience each (the consumable
                // table), take the avatar from level 1 to 6 (the exp table).
                Tap(Bag(), "gevCategoryCosummerable");
                TouchItem(game, potions);
                Tap(Tooltip(potions), "gevConsumableItemUse");
                ExpPotionItem potion = Shown<ExpPotionItem>(p => true);
                Tap(potion, "gevPlusButton");
                Tap(potion, "gevPlusButton");
                Tap(Shown<DialogExpPotion>(d => true), "gevUsePotion");
                game.RunUntil(() => Account.instance.activeAvatar.currentLevel == 6);
                Assert.Equal(2000ul, Account.instance.activeAvatar.currentExperience);
                Assert.Equal(1, Account.instance.inventory.getItemAmount((DataCode.Value)ExpPotion));
                GameServer.Avatar avatar = stored.Avatars.Single();
                Assert.Equal(6, avatar.Level);
                Assert.Equal(2000ul, avatar.Experience);
                Assert.Equal(1, stored.Item(ExpPotion).itemCount);
                Assert.Equal("[FFED00]Lv6[-] Robin", game.Label("DialogMenuManager", "levelName"));
            }
        }

        [Fact]
        public void LevelUpForGems()
        {
            using (var game = new GameHost())
            {
                game.Server.World.StartCash = 200;
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                GameServer.ItemRecord cap = stored.BagItem(game.Server.World.Grant(stored, Cap2, 1).uid);
                cap.enchant = 2;
                OpenInventory(game, 1);

                // The cap's tooltip -> level up -> pay in gems: the exp table's cost of level 1 and 10
                // more; the level goes up, the enchant starts over.
                Tap(Bag(), "gevCategoryDefence");
                TouchItem(game, cap.uid);
                Tap(Tooltip(cap.uid), "gevItemLevelUp");
                game.RunUntil(() => CommonPayBox.instance.isOpen);
                game.Do("tap DialogPayBox gevPayment1Clicked");
                EquipmentItem item = (EquipmentItem)Account.instance.inventory.getItemByItemId(cap.uid);
                game.RunUntil(() => item.level == 2);
                Assert.Equal(0, item.enchant);
                Assert.Equal(1, item.levelup_count);
                Assert.Equal(90u, Account.instance.cash);
                Assert.Equal(2, cap.level);
                Assert.Equal(0u, cap.enchant);
                Assert.Equal(90u, stored.Cash);

                // The next costs 1000 gems more for the level up done: the pay box sends the player to
                // the gem shop instead.
                Tap(Tooltip(cap.uid), "gevItemLevelUp");
                game.RunUntil(() => CommonPayBox.instance.isOpen);
                game.Do("tap DialogPayBox gevPayment1Clicked");
                Assert.Equal(2, cap.level);
                Assert.Equal(90u, stored.Cash);
            }
        }

        [Fact]
        public void EnchantWornWeapon()
        {
            using (var game = new GameHost())
            {
                game.Server.World.StartGold = 1000;
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                game.Server.World.Grant(stored, WeaponShard, 30);
                OpenInventory(game, 0);

                // The worn bow's tooltip -> enhance -> enhance: +1 for the costs of the enhance table's
                // level 1 at item level 1 (150 gold of a normal item, 15 weapon shards).
                ulong bow = Account.instance.activeAvatar.getEquippedItem(EquipSlot.Value.MainWeapon).itemId;
                Tap(Shown<CharacterSlot>(s => true), "gevRightHand");
                Tap(Tooltip(bow), "gevEnhance");
                ItemEnhance enhance = Shown<ItemEnhance>(e => true);
                Assert.Equal("30/15", ((UILabel)Player.GetMember(enhance, "needShardLabel")).text);
                Assert.Equal("150", ((UILabel)Player.GetMember(enhance, "enhanceCostLabel")).text);
                Tap(enhance, "gevEnhance");
                game.RunUntil(() => ((GameObject)Player.GetMember(enhance, "enhanceResult")).activeSelf);

                Assert.Equal(1, Account.instance.activeAvatar.getEquippedItem(EquipSlot.Value.MainWeapon).enchant);
                Assert.Equal(850u, Account.instance.gold);
                Assert.Equal(15, Account.instance.inventory.getItemAmount((DataCode.Value)WeaponShard));
                GameServer.ItemRecord worn = stored.Avatars.Single().List("equipments").OfType<GameServer.ItemRecord>().Single(i => i.uid == bow);
                Assert.Equal(1u, worn.enchant);
                Assert.Equal(850u, stored.Gold);
                Assert.Equal(15, stored.Item(WeaponShard).itemCount);

                // The next level needs 20 shards, more than are left: refused with a message, nothing sent.
                Tap(enhance, "gevEnhance");
                Assert.True(CommonMessageBox.instance.isOpen);
                Assert.Equal(1u, worn.enchant);
            }
        }
    }
}
