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
        // Rows of the equip table: the archer's start bow (grade 1), a grade 2 bow, a grade 2 cap (the
        // new account's bag holds a grade 2 bow and a level 5 cap, and the grade 2 bow as a legend
        // enchanted to the top: World.StartItems).
        const uint TrainingBow = 33620019;
        const uint Bow2 = 33620020;
        const uint Cap2 = 33816578;
        // The weapon mana shard of the consumable item table.
        const uint WeaponShard = 151519233;
        const uint ExpPotion = 153092097;
        const uint LightStone = 151519432;
        const uint Shoes = 154664961;
        // A grade 1 prefix of the prefix table.
        const uint AttackPrefix = 167772417;
        // The archer's costume of the costume table (group 0x00016, grade 1), the new account's.
        const uint ArcherCostume = 419431681;


        static InventoryController Bag()
        {
            return Shown<InventoryController>(c => true);
        }

        // The inventory's bag tab, once the bag shows count items (the start's five at first).
        static void OpenInventory(GameHost game, int count = 5)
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
            // A slot takes touches once it is shown (its index is set in its Start).
            Engine.RunFrame();
            slot.rootObject.GetComponent<GridItemClick>().OnClick();
            Engine.RunFrame();
        }

        // The new account's bag item of that code (the grade 2 one when rarity is 0).
        static GameServer.ItemRecord StartItem(GameHost game, uint code, int rarity = 0)
        {
            return Stored(game).Bag.Single(i => i.itemCode == code && i.rarity == rarity);
        }

        // The text of the open message box.
        static string Message(GameHost game)
        {
            game.RunUntil(() => CommonMessageBox.instance.isOpen);
            return game.Label("DialogMessageBox", "bodyLabel");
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

                // The new archer wears the start bow of the player table; the bag holds a better bow.
                GameServer.Account stored = Stored(game);
                GameServer.Avatar avatar = stored.Avatars.Single();
                Assert.Equal(TrainingBow, avatar.List("equipments").OfType<GameServer.ItemRecord>().Single(i => i.slot == 0).itemCode);
                ulong bow = StartItem(game, Bow2).uid;
                GameServer.ItemRecord cap = StartItem(game, Cap2);
                OpenInventory(game);
                string power = game.Label("DialogMenuManager", "battlePower");

                // Equip the bow (compared with the worn one): the avatar wears it and is stronger, and
                // the gain shows at the bottom of the screen (its label, which the alert's prefab
                // would hold, given here).
                UILabel alert = new GameObject("Text").AddComponent<UILabel>();
                typeof(AlertMessage).GetField("_bottomLabel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(AlertMessage.instance, alert);
                int before = GameManager.instance.getAvatarBaseBattlePower(Account.instance.activeAvatar);
                TouchItem(game, bow);
                Tap(Tooltip(bow), "gevEquip");
                game.RunUntil(() => Account.instance.activeAvatar.getEquippedItem(EquipSlot.Value.MainWeapon).itemId == bow);
                Assert.NotEqual(power, game.Label("DialogMenuManager", "battlePower"));
                int gain = GameManager.instance.getAvatarBaseBattlePower(Account.instance.activeAvatar) - before;
                Assert.True(gain > 0);
                game.RunUntil(() => alert.text == "Power +" + gain);
                Assert.Equal(Bow2, avatar.List("equipments").OfType<GameServer.ItemRecord>().Single(i => i.slot == 0).itemCode);
                Assert.Contains(stored.Bag, i => i.itemCode == TrainingBow);

                // Take off all: the bow and the quiver go to the bag, the power falls back.
                game.Do("tap DialogEquipment gevAllUnEquip", "tap DialogMessageBox gevYesClicked");
                game.RunUntil(() => game.Label("InventoryController", "itemsCount") == "7/100");
                Assert.Null(Account.instance.activeAvatar.getEquippedItem(EquipSlot.Value.MainWeapon));
                Assert.Empty(avatar.List("equipments"));
                Assert.Equal(power, game.Label("DialogMenuManager", "battlePower"));

                // Lock the cap: it cannot be sold, the game says why.
                Tap(Bag(), "gevCategoryDefence");
                TouchItem(game, cap.uid);
                Tap(Tooltip(cap.uid), "gevToggleLockItem");
                game.RunUntil(() => cap.lockState == 1 && ((EquipmentItem)Account.instance.inventory.getItemByItemId(cap.uid)).lockState == 1);
                Tap(Tooltip(cap.uid), "gevSellDisassmble");
                Assert.Equal("A locked item cannot be sold or disassembled.", Message(game));
                game.Do("tap DialogMessageBox gevOkClicked");

                // Unlock it and sell it: the gold of its level and grade (10 a level, 1.2 for grade 2).
                uint gold = stored.Gold;
                Tap(Tooltip(cap.uid), "gevToggleLockItem");
                Yes(game);
                game.RunUntil(() => ((EquipmentItem)Account.instance.inventory.getItemByItemId(cap.uid)).lockState == 0);
                Assert.Equal(0, cap.lockState);
                Tap(Tooltip(cap.uid), "gevSellDisassmble");
                Tap(Shown<SellDisassembleTootip>(t => true), "gevSell");
                Yes(game);
                game.RunUntil(() => Account.instance.inventory.getItemByItemId(cap.uid) == null);
                Assert.Equal(gold + 60, stored.Gold);
                Assert.DoesNotContain(stored.Bag, i => i.uid == cap.uid);
                Assert.Equal(gold + 60, Account.instance.gold);
                game.RunUntil(() => game.Label("DialogLobby", "goldText") == (gold + 60).ToString("N0", System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        [Fact]
        public void DisassembleAndSellByGrade()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                ulong bow = StartItem(game, Bow2).uid;
                GameServer.ItemRecord cap = StartItem(game, Cap2);
                OpenInventory(game);

                // Take off the worn bow: it goes to the bag.
                ulong worn = Account.instance.activeAvatar.getEquippedItem(EquipSlot.Value.MainWeapon).itemId;
                Tap(Shown<CharacterSlot>(s => true), "gevRightHand");
                Tap(Tooltip(worn), "gevEquip");
                game.RunUntil(() => Account.instance.activeAvatar.getEquippedItem(EquipSlot.Value.MainWeapon) == null);
                Assert.Contains(stored.Bag, i => i.uid == worn);

                // Disassemble the level 1 grade 2 bow: half a weapon shard a level, rounded up.
                TouchItem(game, bow);
                Tap(Tooltip(bow), "gevSellDisassmble");
                Tap(Shown<SellDisassembleTootip>(t => true), "gevRecycle");
                Yes(game);
                game.RunUntil(() => Account.instance.inventory.getItemByItemId(bow) == null);
                Assert.Equal(101, Account.instance.inventory.getItemAmount((DataCode.Value)WeaponShard));
                Assert.DoesNotContain(stored.Bag, i => i.uid == bow);
                Assert.Equal(101, stored.Item(WeaponShard).itemCount);

                // Sell the normal and masterpiece items at once: the locked cap and the legend bow
                // stay; the gold of the three level 1 normal bows comes to both sides.
                Tap(Bag(), "gevCategoryDefence");
                TouchItem(game, cap.uid);
                Tap(Tooltip(cap.uid), "gevToggleLockItem");
                game.RunUntil(() => ((EquipmentItem)Account.instance.inventory.getItemByItemId(cap.uid)).lockState == 1);
                uint gold = stored.Gold;
                Tap(Bag(), "gevOpenSellBundle");
                Assert.Equal("30", game.Label("DialogBundle", "amountGoldLable"));
                Tap(Shown<DialogBundle>(b => true), "gevSell");
                Yes(game);
                game.RunUntil(() => Account.instance.inventory.getItemByItemId(worn) == null);
                Assert.Equal(gold + 30, Account.instance.gold);
                Assert.Equal(gold + 30, stored.Gold);
                Assert.Equal(new[] { cap.uid, StartItem(game, Bow2, 4).uid }.OrderBy(u => u), stored.Bag.Select(i => i.uid).OrderBy(u => u));
                Assert.NotNull(Account.instance.inventory.getItemByItemId(cap.uid));

                // Ten more places in the bag for the gems of the first expansion.
                uint cash = stored.Cash;
                game.Do("tap InventoryController gevBuyInvenSlot", "tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => game.Label("InventoryController", "itemsCount") == "2/110");
                Assert.Equal(1u, stored.EquipExpansions);
                Assert.Equal(cash - 5, stored.Cash);
                Assert.Equal(cash - 5, Account.instance.cash);
            }
        }

        [Fact]
        public void MythUpgrade()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                GameServer.ItemRecord bow = StartItem(game, Bow2, 4);
                uint gold = stored.Gold;
                OpenInventory(game);

                // The legend bow enchanted to the top: enhance opens the myth upgrade with the weapon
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
                Assert.Equal(gold - 1000, Account.instance.gold);
                Assert.Equal(99, Account.instance.getManaShard((DataCode.Value)WeaponShard));
                Assert.Equal(5, bow.rarity);
                Assert.Equal(469762051u, bow.mythOption);
                Assert.Equal(0u, bow.enchant);
                Assert.Equal(gold - 1000, stored.Gold);
                Assert.Equal(99, stored.Item(WeaponShard).itemCount);
                Assert.Equal(1, stored.Item(LightStone).itemCount);

                // Its myth option -> amplify: the group's next step for the step's materials and gold,
                // taken with the myth option enhance table's chance (80 in 100; dice that take it).
                game.Server.World.Dice = new System.Random(1);
                Tap(Tooltip(bow.uid), "gevMythOption");
                DialogMythOptionPopup option = Shown<DialogMythOptionPopup>(p => true);
                Tap(option, "gevAmplification");
                game.RunUntil(() => item.options[3] == (DataCode.Value)469762049 && !Tooltip(bow.uid).mythOptionEffect.isPlaying);
                Assert.Equal(469762049u, bow.mythOption);
                Assert.Equal(gold - 2000, Account.instance.gold);
                Assert.Equal(94, stored.Item(WeaponShard).itemCount);
                Assert.Equal(0, Account.instance.getManaShard((DataCode.Value)LightStone));

                // Change option: the other group's option for the property table's gems and its
                // shards.
                uint cash = stored.Cash;
                Tap(option, "gevOptionChangeTab");
                Tap(option, "gevOptionChange");
                Yes(game);
                game.RunUntil(() => item.options[3] == (DataCode.Value)469762052);
                Assert.Equal(469762052u, bow.mythOption);
                Assert.Equal(cash - 100, stored.Cash);
                Assert.Equal(cash - 100, Account.instance.cash);
                Assert.Equal(89, Account.instance.getManaShard((DataCode.Value)WeaponShard));
            }
        }

        [Fact]
        public void DrinkExpPotionsAndLearnSkills()
        {
            using (var game = new GameHost())
            {
                // An account that starts tired, with shoes.
                game.Server.World.StartFatigue = 10;
                game.Server.World.StartItems.Add(new GameServer.ItemRecord { itemCode = Shoes, itemCount = 1 });
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                ulong potions = stored.Item(ExpPotion).uid;
                OpenInventory(game);

                // Consumables -> the shoes -> use: the fatigue grows by the level's most (the exp
                // table's 51).
                Tap(Bag(), "gevCategoryCosummerable");
                TouchItem(game, stored.Item(Shoes).uid);
                Tap(Tooltip(stored.Item(Shoes).uid), "gevConsumableItemUse");
                game.RunUntil(() => Account.instance.activeAvatar.fatigue == 61);
                Assert.Equal(61, stored.Avatars.Single().Fatigue);
                Assert.Equal(0, stored.Item(Shoes).itemCount);

                // The potions -> use: two of the start's three, 1000 experience each (the consumable
                // table), take the avatar from level 1 to 6 (the exp table).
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

                // Five levels up give five skill points. The info tab -> skills: Power Strike (the
                // first active skill of the player table) +1 level for its two points -> learn.
                Tap(Shown<DialogEquipment>(d => true), "gevCategoryInfo");
                game.Do("tap PlayerSkillInfoView gevGotoSkillMenu");
                Assert.Equal("5", game.Label("DialogSkillEdit", "normalSkillPointLabel"));
                SkillEditButton strike = Shown<SkillEditButton>(b => b.slotIndex == 1);
                Assert.Equal("Power Strike", ((UILabel)Player.GetMember(Player.GetMember(strike, "guiSkillBtn"), "skillName")).text);
                Tap(strike, "gevAddPoint");
                game.Do("tap DialogSkillEdit gevLearnSkill");
                Assert.Equal("The skills were learned.", Message(game));
                game.Do("tap DialogMessageBox gevOkClicked");
                Assert.Equal(2, Account.instance.activeAvatar.activeSkills[0].level);
                Assert.Equal("3", game.Label("DialogSkillEdit", "normalSkillPointLabel"));
                Assert.Equal(2, avatar.Skills.Single(s => s.category == GameServer.Avatar.ActiveSkill && s.slotIndex == 0).level);
                Assert.Equal(3, avatar.SkillPoint);

                // More levels than the points pay for: the server refuses.
                bool? learned = null;
                SessionManager.instance.skillLevelUp(Account.instance.id, avatar.Id, new System.Collections.Generic.List<Rs2.Protocol.SkillInfo> { new Rs2.Protocol.SkillInfo(SkillCategory.Value.Active, 1, 5) },
                    (code, result, retry) => learned = SessionManager.isOK(code));
                game.RunUntil(() => learned != null);
                Assert.False(learned.Value);
                Assert.Equal(3, avatar.SkillPoint);

                // Reset for the gems of the property table: every skill starts over, the points are back.
                uint cash = stored.Cash;
                game.Do("tap DialogSkillEdit gevResetSkillPoint");
                game.RunUntil(() => CommonPayBox.instance.isOpen);
                game.Do("tap DialogPayBox gevPayment2Clicked");
                Assert.Equal("The skills were reset.", Message(game));
                Assert.Equal(1, Account.instance.activeAvatar.activeSkills[0].level);
                Assert.Equal("5", game.Label("DialogSkillEdit", "normalSkillPointLabel"));
                Assert.Empty(avatar.Skills);
                Assert.Equal(cash - 100, stored.Cash);
            }
        }

        [Fact]
        public void MostExpPotionsStopAtTheTopLevel()
        {
            using (var game = new GameHost())
            {
                // An account with forty-three exp potions more than the start's three.
                game.Server.World.StartItems.Add(new GameServer.ItemRecord { itemCode = ExpPotion, itemCount = 43 });
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                ulong potions = Stored(game).Item(ExpPotion).uid;
                OpenInventory(game);

                // Forty potions, ten at a time, give the 40,000 experience of level 28 (the exp table).
                Tap(Bag(), "gevCategoryCosummerable");
                TouchItem(game, potions);
                Tap(Tooltip(potions), "gevConsumableItemUse");
                foreach (int level in new[] { 14, 20, 25, 28 })
                {
                    Tap(Shown<ExpPotionItem>(p => true), "gevMaximumButton");
                    Tap(Shown<DialogExpPotion>(d => true), "gevUsePotion");
                    game.RunUntil(() => Account.instance.activeAvatar.currentLevel == level);
                }

                // Two picked, the most takes the four that reach the top level's 43,500.
                ExpPotionItem potion = Shown<ExpPotionItem>(p => true);
                Tap(potion, "gevPlusButton");
                Tap(potion, "gevPlusButton");
                Tap(potion, "gevMaximumButton");
                Assert.Equal(4, potion.SelectAmount);
                Tap(Shown<DialogExpPotion>(d => true), "gevUsePotion");
                game.RunUntil(() => Account.instance.activeAvatar.currentLevel == 30);
                Assert.Equal(2, Account.instance.inventory.getItemAmount((DataCode.Value)ExpPotion));
            }
        }

        [Fact]
        public void ChangeJob()
        {
            using (var game = new GameHost())
            {
                // An account with sixteen exp potions more than the start's three.
                game.Server.World.StartItems.Add(new GameServer.ItemRecord { itemCode = ExpPotion, itemCount = 16 });
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                GameServer.Avatar avatar = stored.Avatars.Single();
                ulong potions = stored.Item(ExpPotion).uid;
                game.RunUntil(() => SquareManager.instance.localPlayer != null);

                // A level 1 archer cannot take the first job (level 20): the game says why.
                game.Do("tap DialogLobby gevJobChange", "tap DialogJobChange gevFirstA", "tap DialogJobChange gevJobChange");
                Assert.Equal("Your level is too low for that job.", Message(game));
                game.Do("tap DialogMessageBox gevOkClicked", "tap DialogJobChange closeDialogMenu");

                // The nineteen potions, ten at a time (the most the potion dialog takes), give the
                // 19,000 experience of level 20 (the exp table).
                OpenInventory(game);
                Tap(Bag(), "gevCategoryCosummerable");
                TouchItem(game, potions);
                Tap(Tooltip(potions), "gevConsumableItemUse");
                foreach (int level in new[] { 14, 20 })
                {
                    Tap(Shown<ExpPotionItem>(p => true), "gevMaximumButton");
                    Tap(Shown<DialogExpPotion>(d => true), "gevUsePotion");
                    game.RunUntil(() => Account.instance.activeAvatar.currentLevel == level);
                }
                Assert.Equal(20, avatar.Level);
                game.Do("tap DialogExpPotion gevCloseDialog", "tap DialogEquipment closeDialogMenu");

                // The job quest's NPC offers the first job quest (hold 10,000 gold); taken, it is done
                // at once, and cleared it takes the gold and leaves the avatar's state at ClearFirst
                // on the server, as the client holds it.
                uint gold = stored.Gold;
                game.OpenQuestBoard(SquareEventType.JobChangeQuest, "gevJobChangeQuest");
                game.RunUntil(() => Active<DialogQuestListItem>().Count() == 1);
                Assert.Equal("A New Path", game.Label("DialogQuestPopup", "questTitle"));
                game.Do("tap DialogQuestListItem gevQuestItemPressed", "tap DialogQuestPopup gevQuestItemButtonPressed");
                game.RunUntil(() => Account.instance.activeAvatar.getJobLockState() == Rs2.Protocol.JobUnlockState.AcceptFirst
                    && Account.instance.questMgr.hasClearQuest(QuestType.JobQuest1));
                Assert.Equal((int)Rs2.Protocol.JobUnlockState.AcceptFirst, avatar.JobUnlock);
                game.Do("tap DialogQuestPopup gevQuestItemButtonPressed");
                game.RunUntil(() => game.IsActive("DialogQuestRewardPopup"));
                Assert.Equal((int)Rs2.Protocol.JobUnlockState.ClearFirst, avatar.JobUnlock);
                Assert.Equal(Rs2.Protocol.JobUnlockState.ClearFirst, Account.instance.activeAvatar.getJobLockState());
                Assert.Equal(gold - 10000, stored.Gold);
                Assert.Equal(gold - 10000, Account.instance.gold);
                game.Do("tap DialogQuestRewardPopup gevConfirm", "tap DialogQuestPopup closeDialogMenu");

                // The first job A of the player table; the worn weapons go to the bag and the job's
                // weapons come to it.
                int bag = stored.Bag.Count();
                game.Do("tap DialogLobby gevJobChange", "tap DialogJobChange gevFirstA", "tap DialogJobChange gevJobChange");
                Yes(game);
                game.RunUntil(() => Account.instance.activeAvatar.dataCode == (DataCode.Value)17104897);
                Assert.Equal(17104897u, avatar.PlayerCode);
                Assert.Empty(avatar.List("equipments"));
                Assert.Equal(bag + 4, stored.Bag.Count());
                Assert.Null(Account.instance.activeAvatar.getEquippedItem(EquipSlot.Value.MainWeapon));
                game.Do("tap DialogMessageBox gevOkClicked");

                // Back to the basic job for gems (the property table's price).
                uint cash = stored.Cash;
                game.Do("tap DialogJobChange gevInitJob");
                game.RunUntil(() => CommonPayBox.instance.isOpen);
                game.Do("tap DialogPayBox gevPayment2Clicked");
                game.RunUntil(() => Account.instance.activeAvatar.dataCode == (DataCode.Value)17104896);
                Assert.Equal(17104896u, avatar.PlayerCode);
                Assert.Equal(cash - 100, stored.Cash);
            }
        }

        [Fact]
        public void AvatarInfoAndCharacterSelect()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                game.RunUntil(() => SquareManager.instance.localPlayer != null);

                // The leader info shows the avatar; a touch hides it, another shows it again.
                Assert.Equal("Lv1 Archer", game.Label("DialogLobby", "levelAndJob"));
                game.Do("tap DialogLobby gevToggleLeaderInfo");
                Assert.Null(game.Label("DialogLobby", "levelAndJob"));
                game.Do("tap DialogLobby gevShowLeaderInfo");
                Assert.Equal("Robin", game.Label("DialogLobby", "avatarName"));

                // The avatar's info: its job and the stats of the player table with its equipment.
                game.Do("tap DialogLobby gevAvatarInfo");
                Assert.Equal("Archer", game.Label("DialogMenuManager", "playerJobNameLabel"));
                Assert.Equal("1,121", game.Label("DialogMenuManager", "hpLabelValue"));

                // Back to character select, which lists the account's avatar.
                game.Do("tap DialogLobby gevAvatarSelection");
                game.RunUntil(() => game.scene == "CharacterSelect" && game.Label("CharacterSelectSceneController", "name") == "Robin");
            }
        }

        [Fact]
        public void LevelUpForGems()
        {
            using (var game = new GameHost())
            {
                game.Server.World.StartCash = 600;
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                GameServer.ItemRecord cap = StartItem(game, Cap2);
                OpenInventory(game);

                // The level 5 cap's tooltip -> level up -> pay in gems: the exp table's cost of level
                // 5 and 10 more; the level goes up.
                Tap(Bag(), "gevCategoryDefence");
                TouchItem(game, cap.uid);
                Tap(Tooltip(cap.uid), "gevItemLevelUp");
                game.RunUntil(() => CommonPayBox.instance.isOpen);
                game.Do("tap DialogPayBox gevPayment1Clicked");
                EquipmentItem item = (EquipmentItem)Account.instance.inventory.getItemByItemId(cap.uid);
                game.RunUntil(() => item.level == 6);
                Assert.Equal(1, item.levelup_count);
                Assert.Equal(90u, Account.instance.cash);
                Assert.Equal(6, cap.level);
                Assert.Equal(90u, stored.Cash);

                // The next costs 1000 gems more for the level up done: the pay box sends the player to
                // the gem shop instead.
                Tap(Tooltip(cap.uid), "gevItemLevelUp");
                game.RunUntil(() => CommonPayBox.instance.isOpen);
                game.Do("tap DialogPayBox gevPayment1Clicked");
                Assert.Equal(6, cap.level);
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
                OpenInventory(game);

                // The worn bow's tooltip -> enhance -> enhance: +1 for the costs of the enhance table's
                // level 1 at item level 1 (150 gold of a normal item, 15 weapon shards).
                ulong bow = Account.instance.activeAvatar.getEquippedItem(EquipSlot.Value.MainWeapon).itemId;
                Tap(Shown<CharacterSlot>(s => true), "gevRightHand");
                Tap(Tooltip(bow), "gevEnhance");
                ItemEnhance enhance = Shown<ItemEnhance>(e => true);
                Assert.Equal("100/15", ((UILabel)Player.GetMember(enhance, "needShardLabel")).text);
                Assert.Equal("150", ((UILabel)Player.GetMember(enhance, "enhanceCostLabel")).text);
                Tap(enhance, "gevEnhance");
                game.RunUntil(() => ((GameObject)Player.GetMember(enhance, "enhanceResult")).activeSelf);

                Assert.Equal(1, Account.instance.activeAvatar.getEquippedItem(EquipSlot.Value.MainWeapon).enchant);
                Assert.Equal(850u, Account.instance.gold);
                Assert.Equal(85, Account.instance.inventory.getItemAmount((DataCode.Value)WeaponShard));
                GameServer.ItemRecord worn = stored.Avatars.Single().List("equipments").OfType<GameServer.ItemRecord>().Single(i => i.uid == bow);
                Assert.Equal(1u, worn.enchant);
                Assert.Equal(850u, stored.Gold);
                Assert.Equal(85, stored.Item(WeaponShard).itemCount);

                // Max enhance: as many levels as the gold and shards pay for (+2 to +4: 750 gold, 75
                // shards).
                game.RunUntil(() => !((Animation)Player.GetMember(enhance, "animation")).isPlaying);
                Tap(enhance, "gevOpenMaximumEnhance");
                Tap(enhance, "gevMaximumEnhance");
                game.RunUntil(() => worn.enchant == 4 && Account.instance.activeAvatar.getEquippedItem(EquipSlot.Value.MainWeapon).enchant == 4);
                Assert.Equal(100u, Account.instance.gold);
                Assert.Equal(100u, stored.Gold);
                Assert.Equal(10, stored.Item(WeaponShard).itemCount);

                // The next level costs more gold than is left: refused with the game's message,
                // nothing sent.
                game.RunUntil(() => !((Animation)Player.GetMember(enhance, "animation")).isPlaying);
                Tap(enhance, "gevEnhance");
                Assert.Equal("Not enough gold to enhance.", Message(game));
                Assert.Equal(4u, worn.enchant);
            }
        }

        [Fact]
        public void AttachAndDetachPrefix()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                uint cash = stored.Cash;
                OpenInventory(game);

                // The worn bow's first prefix slot -> the scroll -> attach: the bow has the prefix,
                // the scroll is spent.
                ulong bow = Account.instance.activeAvatar.getEquippedItem(EquipSlot.Value.MainWeapon).itemId;
                game.RunUntil(() => Account.instance.prefixInventory.getScrollCount() == 6);
                Tap(Shown<CharacterSlot>(s => true), "gevRightHand");
                Tap(Tooltip(bow), "gevPrefixSlot1");
                PrefixController prefixes = Shown<PrefixController>(p => true);
                game.RunUntil(() => Shown<PrefixItemSlot>(s => true) != null);
                prefixes.eventItemClick(0);
                Engine.RunFrame();
                Tap(Tooltip(bow), "gevSelectPrefixSlotFirst");
                Yes(game);
                EquipmentItem worn = Account.instance.activeAvatar.getEquippedItem(EquipSlot.Value.MainWeapon);
                game.RunUntil(() => worn.prefixSlot.isPrefixSlotIsFilled(0));
                Assert.Equal(AttackPrefix, worn.prefixSlot.prefix[0].prefixCode);
                Assert.Equal(5, Account.instance.prefixInventory.getScrollCount());
                GameServer.ItemRecord storedBow = stored.Avatars.Single().List("equipments").OfType<GameServer.ItemRecord>().Single(i => i.uid == bow);
                Assert.Equal(AttackPrefix, storedBow.prefixCode1);
                Assert.Equal(5, stored.List("prefixes").Count);

                // Take it off again for gems (the detach price of its grade): the scroll is back.
                Tap(Tooltip(bow), "gevSelectPrefixSlotFirst");
                game.RunUntil(() => CommonPayBox.instance.isOpen);
                game.Do("tap DialogPayBox gevPayment2Clicked");
                game.RunUntil(() => !worn.prefixSlot.isPrefixSlotIsFilled(0));
                Assert.Equal(cash - 50, Account.instance.cash);
                Assert.Equal(0u, storedBow.prefixCode1);
                Assert.Equal(6, stored.List("prefixes").OfType<GameServer.PrefixRecord>().Count(p => p.itemCode == AttackPrefix));
                Assert.Equal(cash - 50, stored.Cash);

                // Sell a scroll of the list for the price of its grade.
                uint gold = stored.Gold;
                Tap(Shown<PrefixItemSlot>(s => true), "gevSellPrefix");
                Yes(game);
                game.RunUntil(() => Account.instance.prefixInventory.getScrollCount() == 5);
                Assert.Equal(5, stored.List("prefixes").Count);
                Assert.Equal(gold + 100, stored.Gold);
                game.RunUntil(() => Account.instance.gold == gold + 100);
            }
        }

        // The prefix tab's count of scrolls and places.
        static string PrefixCount()
        {
            return ((UILabel)Player.GetMember(Shown<PrefixRankUp>(p => true), "itemCount")).text;
        }

        [Fact]
        public void RankUpPrefixes()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                game.RunUntil(() => SquareManager.instance.localPlayer != null);
                GameServer.Account stored = Stored(game);
                uint gold = stored.Gold, cash = stored.Cash;

                // The prefix tab -> rank up: five of the six grade 1 scrolls for the promote price of
                // their grade make a grade 2 scroll.
                game.Do("tap DialogLobby gevAvatarInventory", "tap DialogEquipment gevCategoryPrefix", "wait 5", "tap PrefixRankUp gevOpenRankUp",
                    "tap GridItemClick#1 OnClick", "tap GridItemClick#2 OnClick", "tap GridItemClick#3 OnClick", "tap GridItemClick#4 OnClick", "tap GridItemClick#5 OnClick");
                Assert.Equal("12,500", game.Label("PrefixRankUpField", "rankUpCostLabel"));
                game.Do("tap PrefixRankUpField gevRankUpPrefix");
                game.RunUntil(() => game.IsActive("PrefixResult"));
                Assert.Equal(gold - 12500, stored.Gold);
                Assert.Equal(gold - 12500, Account.instance.gold);
                GameServer.PrefixRecord promoted = stored.List("prefixes").OfType<GameServer.PrefixRecord>().Single(p => p.itemCode != AttackPrefix);
                Assert.Equal(2, stored.List("prefixes").Count);

                // Reroll for the gems of its grade (property table): the other grade 2 prefix; keep it.
                uint drawn = promoted.itemCode;
                game.Do("tap PrefixResult gvalraLixllPrefix", "tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => Account.instance.cash == cash - 2000 && game.IsActive("PrefixResult"));
                Assert.NotEqual(drawn, promoted.itemCode);
                Assert.Equal(cash - 2000, stored.Cash);
                game.Do("tap PrefixResult gevConfirmPromotedPrefix", "tap DialogMessageBox gevYesClicked");
                game.RunUntil(() => !game.IsActive("PrefixResult"));
                Assert.Equal((DataCode.Value)promoted.itemCode, Account.instance.prefixInventory.getScrollsData().Single(p => p.itemId == promoted.uid).prefixCode);
                game.RunUntil(() => PrefixCount() == "2/100");

                // Ten more places for the gems of the first expansion.
                game.Do("tap PrefixRankUp gevBuyInvenSlot", "tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => PrefixCount() == "2/110");
                Assert.Equal(1u, stored.PrefixExpansions);
                Assert.Equal(cash - 2005, stored.Cash);
                Assert.Equal(cash - 2005, Account.instance.cash);
            }
        }

        [Fact]
        public void WearAndUpgradeCostume()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                GameServer.Avatar avatar = stored.Avatars.Single();
                uint cash = stored.Cash;
                game.RunUntil(() => SquareManager.instance.localPlayer != null);

                // With no costume held on this side, the lobby's costume request keeps the server's
                // list.
                Account.instance.costumeInventory.initCostumeInventory(new System.Collections.Generic.List<Rs2.Protocol.ItemInfo>());
                bool loaded = false;
                Account.instance.reqCostumeInfo(() => loaded = true);
                game.RunUntil(() => loaded);
                Assert.Equal((DataCode.Value)ArcherCostume, Account.instance.costumeInventory.getCostumes().Single().itemCode);

                // The costumes show the account's archer costume; wear it.
                game.Do("tap DialogLobby gevCostume");
                Assert.Equal("Archer Festival Outfit", game.Label("DialogCostume", "costumeName"));
                game.Do("tap DialogCostume gevEquipCostume");
                game.RunUntil(() => game.Label("DialogCostume", "equipButtonLable") == "Take off");
                Assert.True(Account.instance.activeAvatar.isCostumeWorn((DataCode.Value)ArcherCostume));
                Assert.Equal((ArcherCostume >> 8) & 0xFFFF, (uint)avatar.CostumeGroup);

                // Upgrade it for the gems of the costume table: its next grade, with its option.
                game.Do("tap DialogCostume gevEnhanceCostume", "tap CostumeEnhance gevUpgradeByPayment1");
                game.RunUntil(() => game.Label("DialogCostume", "costumeName") == "Archer Festival Outfit+");
                Assert.Equal(ArcherCostume + 1, stored.List("costumeList").OfType<GameServer.ItemRecord>().Single().itemCode);
                Assert.Equal(cash - 50, stored.Cash);
                Assert.Equal("Attack Up.", game.Label("DialogCostume", "costumeOption0"));
                game.Do("tap CostumeEnhance gevClose");
                Assert.Equal(cash - 50, Account.instance.cash);

                // Its first prefix slot -> the scroll -> attach; then off again for the gems of its
                // grade, the scroll back.
                GameServer.ItemRecord costume = stored.List("costumeList").OfType<GameServer.ItemRecord>().Single();
                game.Do("tap DialogCostume gevPrefixFirst");
                ItemTooltip tooltip = Shown<ItemTooltip>(t => true);
                Tap(tooltip, "gevPrefixSlot1");
                game.RunUntil(() => Shown<PrefixItemSlot>(s => true) != null);
                Shown<PrefixController>(p => true).eventItemClick(0);
                Engine.RunFrame();
                Tap(tooltip, "gevSelectPrefixSlotFirst");
                Yes(game);
                game.RunUntil(() => Account.instance.prefixInventory.getScrollCount() == 5);
                Assert.Equal(AttackPrefix, costume.prefixCode1);
                Tap(tooltip, "gevSelectPrefixSlotFirst");
                game.RunUntil(() => CommonPayBox.instance.isOpen);
                game.Do("tap DialogPayBox gevPayment2Clicked");
                game.RunUntil(() => Account.instance.prefixInventory.getScrollCount() == 6);
                Assert.Equal(0u, costume.prefixCode1);
                Assert.Equal(cash - 100, stored.Cash);

                // Take it off.
                game.Do("tap DialogCostume gevEquipCostume");
                game.RunUntil(() => avatar.CostumeGroup == 0 && game.Label("DialogCostume", "equipButtonLable") == "Wear");

                // Hide costumes: the server learns it as the costumes close.
                DialogCostume costumes = Shown<DialogCostume>(d => true);
                UIToggle hide = (UIToggle)Player.GetMember(Player.GetMember(costumes, "guiLinker"), "costumeHideToggle");
                UICamera.Notify(hide.gameObject, "OnClick", null);
                game.Do("tap DialogCostume gevCheckHideCostume");
                Tap((Component)Player.GetMember(costumes, "dialogUI"), "gevClose");
                game.RunUntil(() => avatar.CostumeView == 1);
                Assert.True(Account.instance.activeAvatar.isCostumeHide);
            }
        }

        [Fact]
        public void ComposeEquipment()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                ulong[] bows = stored.Bag.Where(i => i.itemCode == TrainingBow).Select(i => i.uid).ToArray();
                uint gold = stored.Gold;
                game.RunUntil(() => SquareManager.instance.localPlayer != null);

                // Compose -> equipment -> masterpiece (weapons): the start's two normal bows enchanted
                // to the top, one to each slot; the price of the equip shop price table's row.
                game.Do("tap DialogLobby gevCompose", "tap DialogCompose gevEquipmentTab", "tap UIComposeEquipment gevComposeMasterpiece", "wait 2",
                    "tap GridItemClick#1 OnClick", "tap ItemTooltip gevPressedComposeBtn", "tap UIComposeEquipmentPopup gevPressedFirstItemSlot", "wait 2",
                    "tap GridItemClick#1 OnClick", "tap ItemTooltip gevPressedComposeBtn", "tap UIComposeEquipmentPopup gevPressedSecondItemSlot");
                Assert.Equal("2,000", game.Label("UIComposeEquipmentPopup", "costInComposeBtn"));
                Assert.Equal("40/100", game.Label("UIComposeEquipmentPopup", "matShard0.amount"));

                // They make a masterpiece bow of their level; the gold and the weapon shards go.
                game.Do("tap UIComposeEquipmentPopup gevComposeEquipment");
                game.RunUntil(() => bows.All(b => Account.instance.inventory.getItemByItemId(b) == null));
                Assert.DoesNotContain(stored.Bag, i => bows.Contains(i.uid));
                Assert.Equal(2, stored.Bag.Count(i => i.itemCode == Bow2 && i.rarity == 0));
                Assert.Equal(gold - 2000, stored.Gold);
                Assert.Equal(gold - 2000, Account.instance.gold);
                Assert.Equal(60, stored.Item(WeaponShard).itemCount);
                Assert.Equal(60, Account.instance.inventory.getItemAmount((DataCode.Value)WeaponShard));
            }
        }
    

        [Fact]
        public void ComposeSupporterCards()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                game.RunUntil(() => Account.instance.shopVersion > 0 && SquareManager.instance.localPlayer != null);

                // Ten supporter cards from the summon shop (its first item, for gems).
                game.Do("tap DialogLobby gevSummonShop", "wait 30", "tap ShopItemIcon#1 gevClicked", "tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => stored.Supporters.Any() && stored.Supporters.Single().cardCount == 9);
                game.Do("wait 60", "tap DialogSummonSupporterX10 gevOpencard", "wait 200", "tap DialogSummonSupporterX10 gevClose", "tap DialogGameInfoUI gevClose");
                GameServer.SupporterRecord supporter = stored.Supporters.Single();
                uint gold = stored.Gold;

                // Compose -> normal cards -> auto select -> compose: three cards fill the stack of the
                // compose table, for its gold a card and five neutral essences a card.
                game.Do("tap DialogLobby gevCompose", "tap DialogCompose gevNormalCompose", "tap ComposePopup gevAutoSelect", "tap ComposePopup gevCompose");
                game.RunUntil(() => Account.instance.getComposeStack(ItemGrade.Value.Normal) == 3);
                Assert.Equal("3/3", game.Label("ComposePopup", "stackLabel"));
                Assert.Equal(6, supporter.cardCount);
                Assert.Equal(gold - 3000, stored.Gold);
                Assert.Equal(gold - 3000, Account.instance.gold);
                Assert.Equal(5, stored.Item(153616384).itemCount);
                Assert.Equal(3, stored.List("composePoints").OfType<GameServer.ComposePointRecord>().Single(p => p.grade == 1).point);

                // A full stack summons a supporter of the next grade (the npc table's one of grade 2,
                // Nell) for the summon stones; the stack starts over, the summon shows the card.
                game.Do("tap ComposePopup gevCompose");
                game.RunUntil(() => game.IsActive("DialogSummonSupporter"));
                Assert.Equal(67138566u, stored.Supporters.Single(s => s != supporter).npcCode);
                Assert.NotNull(Account.instance.getSupporter((DataCode.Value)67138566));
                Assert.EndsWith("Nell", game.Label("DialogSummonSupporter", "nameLabel"));
                Assert.Equal(0, stored.Item(153616585).itemCount);
                Assert.Equal("0/3", game.Label("ComposePopup", "stackLabel"));
            }
        }
}
}
