using System;
using System.Linq;
using Rs2;
using UnityEngine;
using Xunit;
using static Game.Tests.GameHost;

namespace Game.Tests
{
    // Supporters and parties, the representative supporter, the catalog and pets from the lobby: the
    // game's dialogs against the server stand-in, which checks cards, grades and prices from the tables.
    public class SupportersTests
    {
        // Ten dealer cards for 2700 gems: the npc table's only dealer group (Lyra), at its first grade.
        const DataCode.Value TenDealerCards = (DataCode.Value)1175126017;
        const DataCode.Value Lyra = (DataCode.Value)67134977;
        const DataCode.Value Garrick = (DataCode.Value)67134721;
        const uint Brightener = 154665061;

        // The ten cards of the summon shop: one supporter holding nine more cards of itself.
        static void SummonTenDealers(GameHost game)
        {
            game.RunUntil(() => Account.instance.shopVersion > 0);
            game.Do("tap DialogLobby gevSummonShop");
            game.RunUntil(() => Shown<ShopItemIcon>(i => i.thisItemCode == TenDealerCards) != null);
            Tap(Shown<ShopItemIcon>(i => i.thisItemCode == TenDealerCards), "gevClicked");
            game.Do("tap DialogPayBox gevPurchaseClicked");
            game.RunUntil(() => Account.instance.getSupporter(Lyra) != null && Account.instance.getSupporter(Lyra).cardCount == 9);
            game.Do("wait 60", "tap DialogSummonSupporterX10 gevOpencard");
            game.RunUntil(() => (bool)Player.GetMember(Player.Find("DialogSummonSupporterX10"), "allCardsOpened"));
            game.Do("tap DialogSummonSupporterX10 gevClose", "tap DialogGameInfoUI#1 gevClose");
        }

        [Fact]
        public void PutSupporterInPartyAndTakeItOut()
        {
            using (var game = new GameHost())
            {
                game.Server.World.StartCash = 3000;
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                SummonTenDealers(game);

                // The party screen lists the supporter; its card dropped on the first party's first
                // supporter slot (the avatar's is the page's first) shows there.
                game.Do("tap DialogLobby gevSupporter");
                game.RunUntil(() => game.Label("DialogPartyManagement", "hasCardCount") == "Supporters : 1");
                game.Do("drag SupporterDragDropItem TeamMemberInfo#2");
                TeamMemberInfo slot = (TeamMemberInfo)Player.Find("TeamMemberInfo#2");
                Assert.Equal(Lyra, slot.avatarCode);
                Assert.Contains(slot.GetComponentsInChildren<UILabel>(), l => l.name == "npcNameLabel" && l.text == "Lyra");

                // Closing the screen saves the party; the server's parties (getPartyAll) hold it.
                // In the square it follows the avatar: one follow check runs for it.
                game.Do("tap DialogGameInfoUI#1 gevClose");
                game.RunUntil(() => Stored(game).Parties.ContainsKey(1));
                game.RunUntil(() => SquareManager.instance.localPlayer.supporterFormation.mainSupporterNpc != null);
                Assert.Equal(1, FollowChecks(SquareManager.instance.localPlayer));
                Assert.Equal(new[] { NpcCode.getNpcGroupCode(Lyra), 0 }, Stored(game).Parties[1]);
                SupporterManager.instance.getNormalParty(PartyType.NormalParty1).clearParty();
                SupporterManager.instance.reqGetPartyAll();
                game.RunUntil(() => SupporterManager.instance.getNormalParty(PartyType.NormalParty1).getMemberCode(0) == Lyra);

                // Dragged out of the slot (dropped on nothing), it leaves the party on both sides.
                game.Do("tap DialogLobby gevSupporter");
                game.RunUntil(() => game.IsActive("TeamMemberDragDropItem#2"));
                game.Do("drag TeamMemberDragDropItem#2", "tap DialogGameInfoUI#1 gevClose");
                game.RunUntil(() => Stored(game).Parties[1][0] == 0);
                Assert.Equal(DataCode.Value.Invalid, SupporterManager.instance.getNormalParty(PartyType.NormalParty1).getMemberCode(0));
                // Dismissed from the square, it is no longer followed; taken back, it has one check again.
                game.Do("wait 2");
                Assert.Null(SquareManager.instance.localPlayer.supporterFormation.mainSupporterNpc);
                Assert.Equal(0, FollowChecks(SquareManager.instance.localPlayer));
                game.Do("tap DialogLobby gevSupporter", "drag SupporterDragDropItem TeamMemberInfo#2", "tap DialogGameInfoUI#1 gevClose");
                game.RunUntil(() => SquareManager.instance.localPlayer.supporterFormation.mainSupporterNpc != null);
                Assert.Equal(1, FollowChecks(SquareManager.instance.localPlayer));

                // The raid tab's first party (five supporters) takes it too; closing saves the five.
                game.Do("tap DialogLobby gevSupporter", "tap DialogPartyManagement gevCategoryRaidParty");
                game.RunUntil(() => game.IsActive("TeamMemberInfo#2"));
                game.Do("drag SupporterDragDropItem TeamMemberInfo#2", "tap DialogGameInfoUI#1 gevClose");
                game.RunUntil(() => Stored(game).Parties.ContainsKey(11));
                Assert.Equal(new[] { NpcCode.getNpcGroupCode(Lyra), 0, 0, 0, 0 }, Stored(game).Parties[11]);
            }
        }

        // The supporters' follow checks (SupporterFormation.doCheckSupporter) that the engine runs on the avatar.
        static int FollowChecks(Rs2.Player avatar)
        {
            var running = (System.Collections.IList)typeof(Coroutine).GetField("s_Running", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            return running.Cast<object>().Count(co => Player.GetMember(co, "m_Owner") == (object)avatar && !(bool)Player.GetMember(co, "m_Done")
                && Player.GetMember(co, "m_Routine").GetType().Name.Contains("doCheckSupporter"));
        }

        // The supporter's info from the party screen (a touch on its card).
        static SupporterEvolView OpenSupporterInfo(GameHost game)
        {
            game.Do("tap DialogLobby gevSupporter");
            game.RunUntil(() => Shown<SupporterDragDropItem>(i => i.supporterCode == Lyra) != null);
            Click(Shown<SupporterDragDropItem>(i => i.supporterCode == Lyra));
            game.RunUntil(() => game.IsActive("SupporterEvolView") && game.Label("SupporterEvolView", "supporterCardAmount") != "");
            return (SupporterEvolView)Player.Find("SupporterEvolView");
        }

        [Fact]
        public void UpgradeSupporter()
        {
            using (var game = new GameHost())
            {
                // A tank (Garrick) from the start and gems, for the exp change.
                game.Server.World.StartItems.Add(new GameServer.ItemRecord { itemCode = (uint)Garrick, itemCount = 1 });
                game.Server.World.StartCash = 4000;
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                SummonTenDealers(game);
                GameServer.SupporterRecord stored = Stored(game).Supporters.Single(s => s.npcCode >> 8 == (uint)Lyra >> 8);
                OpenSupporterInfo(game);

                // Grade 1 to 2 spends the npc table's one card: the supporter is the next npc of its
                // group on both sides, with eight cards.
                Assert.Equal("9 / 1", game.Label("SupporterEvolView", "supporterCardAmount"));
                game.Do("tap SupporterEvolView gevEvolveSupporter");
                Yes(game);
                game.RunUntil(() => game.IsActive("DialogSupporterEvolutionResult"));
                game.Do("tap DialogSupporterEvolutionResult gevClose");
                game.RunUntil(() => game.Label("SupporterEvolView", "supporterCardAmount") == "8 / 2");
                Assert.Equal(Lyra + 1, Account.instance.getSupporter(Lyra + 1).dataCode);
                Assert.Equal((uint)Lyra + 1, stored.npcCode);
                Assert.Equal(8, stored.cardCount);

                // The server counts the cards itself: with none left there, it refuses and says why;
                // nothing changes.
                stored.cardCount = 0;
                game.Do("tap SupporterEvolView gevEvolveSupporter");
                Yes(game);
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.StartsWith("Not enough supporter cards.", game.Label("DialogMessageBox", "bodyLabel"));
                Assert.Equal((uint)Lyra + 1, stored.npcCode);
                Assert.NotNull(Account.instance.getSupporter(Lyra + 1));

                // Back to its first grade for the revert gold of its grade: the card spent comes back.
                stored.cardCount = 8;
                uint gold = Stored(game).Gold;
                game.Do("tap DialogMessageBox gevOkClicked", "tap SupporterEvolView gevRevertEvolvedCards", "tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => game.Label("SupporterEvolView", "supporterCardAmount") == "9 / 1");
                Assert.Equal((uint)Lyra, stored.npcCode);
                Assert.Equal(9, stored.cardCount);
                Assert.Equal(gold - 1000, Stored(game).Gold);

                // The representative supporter, on both sides.
                game.Do("tap SupporterEvolView gevSetRepresentative");
                game.RunUntil(() => Account.instance.representativeSupporterCode == Lyra);
                Assert.Equal((uint)Lyra, Stored(game).RepresentSupporter);
                int representPower = Stored(game).RepresentBattlePower;
                // As the account info popup reads it (getRepresentSupporter).
                Rs2.Protocol.RepresentSupporterInfo represent = null;
                SessionManager.instance.getRepresentSupporter(Account.instance.id, Account.instance.id, (code, info, retry) => represent = info);
                game.RunUntil(() => represent != null);
                Assert.Equal(Lyra, represent.supporterNpcCode);

                // All nine cards given up for 90 of its element's essence (10 a normal card); ten of it
                // take its active skill to level 1 (the supporter skill table).
                uint essence = GameServer.World.Essence((uint)Lyra);
                int essences = Stored(game).Item(essence).itemCount;
                game.Do("tap SupporterEvolView gevExchangeToEssence", "tap ExchangeCardsToEssencePopup gevExchange");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal(0, stored.cardCount);
                Assert.Equal(essences + 90, Account.instance.inventory.getConsumeItemAmount((DataCode.Value)essence));
                game.Do("tap DialogMessageBox gevOkClicked", "tap ExchangeCardsToEssencePopup gevClose", "tap SupporterEvolView gevShowSkillLevelUpUI",
                    "tap SupporterSkillLevelUpPopup gevAddition", "tap SupporterSkillLevelUpPopup gevApplyLevelUp", "tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => Account.instance.getSupporter(Lyra).activeSkill.level == 1);
                Assert.Equal(1, stored.skillLevel);
                Assert.Equal(essences + 80, Stored(game).Item(essence).itemCount);

                // An exp potion (1000 experience) takes it to level 5.
                game.Do("tap SupporterSkillLevelUpPopup gevClose", "tap CharacterStatusView gevOpenExpPotionDialog", "tap ExpPotionItem gevPlusButton",
                    "tap DialogExpPotion gevUsePotion");
                game.RunUntil(() => game.Label("DialogMenuManager", "levelName") == "[FFED00]Lv5[-] Lyra");
                Assert.Equal(1000ul, stored.experience);
                // As the representative, its new battle power goes to the server.
                game.RunUntil(() => Stored(game).RepresentBattlePower == GameManager.instance.getAvatarBaseBattlePower(Account.instance.getSupporter(Lyra)));
                Assert.NotEqual(representPower, Stored(game).RepresentBattlePower);

                // The bag's auto equip dresses it: the cap of its level and the bow of its weapon type;
                // another user sees what it wears.
                game.Do("tap DialogExpPotion gevCloseDialog", "tap DialogEquipment gevCategoryBag");
                game.RunUntil(() => game.IsActive("InventoryController"));
                game.Do("tap InventoryController gevAutoEquip");
                game.RunUntil(() => stored.equipments.Count == 2);
                ulong[] worn = stored.equipments.Select(e => e.uid).OrderBy(uid => uid).ToArray();
                Assert.Equal(new uint[] { 33620020, 33816578 }, stored.equipments.Select(e => e.itemCode).OrderBy(c => c));
                game.RunUntil(() => worn.All(uid => Account.instance.getSupporter(Lyra).getEquippedItemByItemId(uid) != null));
                Assert.DoesNotContain(Stored(game).Bag, i => worn.Contains(i.uid));
                Rs2.Protocol.OtherUserSupporterEquips seen = null;
                SessionManager.instance.getOtherUserSupporterEquips(Account.instance.id, (uint)Lyra, (code, equips, retry) => seen = equips);
                game.RunUntil(() => seen != null);
                Assert.Equal(worn, seen.equipments.Select(e => e.uid).OrderBy(uid => uid));

                // The party screen's exp change: Lyra's experience all moved to Garrick for gems (the
                // property table's 1000); both are undressed first.
                uint cash = Stored(game).Cash;
                game.Do("tap DialogGameInfoUI#1 gevClose", "tap DialogGameInfoUI#1 gevClose", "tap DialogLobby gevSupporter", "tap DialogPartyManagement gevCategoryExpChange");
                game.RunUntil(() => game.IsActive("SupporterDragDropItem#2"));
                int lyra = ((SupporterDragDropItem)Player.Find("SupporterDragDropItem#1")).supporterCode == Lyra ? 1 : 2;
                game.Do("drag SupporterDragDropItem#" + lyra + " TeamMemberInfo#1", "drag SupporterDragDropItem#" + (3 - lyra) + " TeamMemberInfo#2",
                    "tap DialogPartyManagement gevExpMovement", "tap ExpChangePopup gevPaymentCash", "tap ExpChangePayBox gevReqExpChange");
                game.RunUntil(() => Account.instance.getSupporter(Garrick).currentExperience == 1000);
                Assert.Equal(0ul, stored.experience);
                Assert.Equal(1000ul, Stored(game).Supporters.Single(s => s != stored).experience);
                Assert.Empty(stored.equipments);
                Assert.Equal(cash - 1000, Stored(game).Cash);
            }
        }

        [Fact]
        public void CatalogRewardsOnce()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                SummonTenDealers(game);

                // The supporter met is in the supporter catalog with its reward: received once, into
                // the post box (the property table's reward of its grade); a second time is refused.
                game.Do("tap DialogLobby gevCatalog", "tap DialogCatalogMenu gevSupporterCatalog");
                game.RunUntil(() => game.IsActive("SupporterCardItem#1"));
                game.Do("tap SupporterCardItem#1 OnClick");
                game.RunUntil(() => game.IsActive("DialogSupporterDetail"));
                game.Do("tap DialogSupporterDetail gevReceiveCatalogReward");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                int supporterId = NpcCode.getNpcGroupCode(Lyra);
                Assert.Equal(0, Account.instance.getSupporterCatalogData(supporterId).hasReward);
                Assert.Equal(0, Stored(game).Catalog[(uint)supporterId]);
                Assert.Contains(Stored(game).Posts, p => p.itemCode == 153616385 && p.itemCount == 1);
                game.Do("tap DialogMessageBox gevOkClicked", "tap DialogSupporterDetail gevReceiveCatalogReward");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.StartsWith("This catalog reward was already received.", game.Label("DialogMessageBox", "bodyLabel"));
                Assert.Single(Stored(game).Posts, p => p.itemCode == 153616385);

                // The equipment catalog: the bows' tab lists the bows held first, with the equip table's
                // reward; an item never met has none to give.
                game.Do("tap DialogMessageBox gevOkClicked", "tap DialogGameInfoUI#1 gevClose", "tap DialogGameInfoUI#1 gevClose",
                    "tap DialogCatalogMenu gevWeaponCatalog");
                Click(Shown<EquipmentCatalogTypeIcon>(i => ((UILabel)Player.GetMember(i, "typeLabelDeactivated")).text == L10n.getText("txt_ui_equiptype_71")));
                var items = (System.Collections.Generic.List<DataCode.Value>)Player.GetMember(Player.Find("DialogEquipmentCatalog"), "filterdItemList");
                // (The swordsman's sword: an archer never met it.)
                uint held = (uint)items[0], unmet = 33685515;
                game.Do("tap EquipmentCatalogItemIcon#1 gevReceiveNewReward");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal(0, Stored(game).Catalog[held]);
                Assert.Contains(Stored(game).Posts, p => p.itemCode == (uint)EquipTable.instance.getTemplate((DataCode.Value)held).entry.catalog_reward);
                RequestResultCode refused = default(RequestResultCode);
                SessionManager.instance.getEquipmentCatalogReward(Account.instance.id, (DataCode.Value)unmet, (code, reward, retry) => refused = code);
                game.RunUntil(() => refused.errorCode != 0);
                Assert.Equal(GameServer.World.NotInCatalog, refused.errorCode);
                Assert.False(Stored(game).Catalog.ContainsKey(unmet));
            }
        }

        // A pet from the summon shop's pet tab (300 gems), offered when the account has none.
        static void SummonPet(GameHost game)
        {
            int pets = Account.instance.petInventory.petCount;
            game.RunUntil(() => Account.instance.shopVersion > 0);
            game.Do("tap DialogLobby gevPetManegement");
            if (pets == 0) Yes(game);
            else game.Do("tap DialogLobby gevSummonShop", "tap DialogSummonShop gevTabPet");
            game.RunUntil(() => game.IsActive("ShopPetItem") && Player.GetMember(Player.Find("ShopPetItem#1"), "_shopItemInfo") != null);
            game.Do("tap ShopPetItem#1 gevClicked");
            game.RunUntil(() => CommonPayBox.instance.isOpen);
            game.Do("tap DialogPayBox gevPurchaseClicked");
            game.RunUntil(() => Account.instance.petInventory.petCount == pets + 1);
            game.Do("tap DialogGameInfoUI#1 gevClose");
        }

        [Fact]
        public void Pets()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                SummonPet(game);
                SummonPet(game);

                // A pet of the list dropped on the main slot is the avatar's pet on both sides.
                game.Do("tap DialogLobby gevPetManegement");
                game.RunUntil(() => game.IsActive("PetDragDropItem#4"));
                game.Do("drag PetDragDropItem#3 PetDragDropItem#1");
                game.RunUntil(() => Account.instance.mainPet != null);
                ulong main = Account.instance.mainPet.petId;
                Assert.Equal(1, Stored(game).Pets.Single(p => p.petId == main).slot);

                // Without a brightener (shoes of index 101) the pet screen's shop of them opens: one bought
                // for gems is given to the pet shown, whose energy grows by the pet table's 100.
                PetData shown = (PetData)Player.GetMember(Player.Find("DialogPetManagement"), "_curSelectPetData");
                game.Do("tap DialogPetManagement gevBrightener");
                game.RunUntil(() => game.IsActive("ShopItemIcon"));
                game.Do("tap ShopItemIcon gevClicked", "tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => Account.instance.inventory.getConsumeItemAmount((DataCode.Value)Brightener) == 1);
                game.Do("tap DialogMessageBox gevOkClicked", "tap ShopConsumableItemsPopup gevClose", "tap DialogPetManagement gevBrightener");
                Yes(game);
                game.RunUntil(() => Account.instance.inventory.getConsumeItemAmount((DataCode.Value)Brightener) == 0);
                Assert.Equal(100, Stored(game).Pets.Single(p => p.petId == shown.petId).activePoint);
                Assert.Equal(0, Stored(game).Item(Brightener).itemCount);

                // Locked, the pet with the avatar is kept from being given up (the game's check);
                // the server holds the lock.
                game.Do("tap DialogPetManagement gevManagement", "tap PetToolTip gevLock");
                game.RunUntil(() => Stored(game).Pets.Single(p => p.petId == main).lockState == 1);
                game.Do("tap PetToolTip gevFarewell");
                Assert.True(CommonMessageBox.instance.isOpen);
                game.Do("tap DialogMessageBox gevOkClicked", "tap PetToolTip gevClose");

                // The other pet given up: it leaves, its light stones come (the property table's for
                // its grade); the stone evolves the main pet a grade, with a passive skill.
                PetData other = Account.instance.petInventory.getPets().Single(p => p.petId != main);
                int stones = Stored(game).Item(GameServer.World.LightStone)?.itemCount ?? 0;
                RequestResultCode done = default(RequestResultCode);
                SessionManager.instance.farewell(Account.instance.id, other.petId, other.grade, (code, item, retry) => done = code);
                game.RunUntil(() => done.statusCode != 0);
                Assert.Single(Stored(game).Pets);
                Assert.Equal(stones + 1, Stored(game).Item(GameServer.World.LightStone).itemCount);
                done = default(RequestResultCode);
                SessionManager.instance.evolution(Account.instance.id, main, 1, (code, result, retry) => done = code);
                game.RunUntil(() => done.statusCode != 0);
                Assert.Equal(2, Stored(game).Pets.Single().grade);
                Assert.Single(Stored(game).PetSkills(Stored(game).Pets.Single()));
                Assert.Equal(stones, Stored(game).Item(GameServer.World.LightStone).itemCount);

                // Without the stones, the next evolution is refused.
                Stored(game).Item(GameServer.World.LightStone).itemCount = 0;
                done = default(RequestResultCode);
                SessionManager.instance.evolution(Account.instance.id, main, 2, (code, result, retry) => done = code);
                game.RunUntil(() => done.statusCode != 0);
                Assert.Equal(GameServer.World.NotEnoughLightStones, done.errorCode);

                // The bag grows for gems.
                uint cash = Stored(game).Cash;
                game.Do("tap DialogPetManagement gevPetInventoryExpand", "tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => Stored(game).PetExpansions == 1);
                Assert.Equal(cash - 5, Stored(game).Cash);

                // The closed sub slot touched is bought for gems (the property table's 100).
                game.Do("tap PetDragDropItem#2 gevSelect", "tap DialogPayBox gevPayment2Clicked");
                game.RunUntil(() => Account.instance.petSlot == 2);
                Assert.Equal(2, Stored(game).PetSlots);
                Assert.Equal(cash - 105, Stored(game).Cash);

                // Two more pets grow the main one: its passive skill drawn anew for the combine table's
                // gold, then its skill levelled by the table's chance; each material pet leaves.
                game.Do("tap DialogGameInfoUI#1 gevClose");
                SummonPet(game);
                SummonPet(game);
                GameServer.PetRecord[] materials = Stored(game).Pets.Where(p => p.petId != main).ToArray();
                done = default(RequestResultCode);
                SessionManager.instance.combineSkillPet(Account.instance.id, main, materials[0].petId, 0, 0, 2, (code, result, retry) => done = code);
                game.RunUntil(() => done.statusCode != 0);
                Assert.Equal(0, done.errorCode);
                Assert.Equal(2, Stored(game).Pets.Count());
                Assert.Single(Stored(game).PetSkills(Stored(game).Pets.Single(p => p.petId == main)));
                done = default(RequestResultCode);
                SessionManager.instance.levelUpSkillPet(Account.instance.id, main, materials[1].petId, 1, materials[1].grade, (code, result, retry) => done = code);
                game.RunUntil(() => done.statusCode != 0);
                Assert.Equal(0, done.errorCode);
                Assert.Single(Stored(game).Pets);
            }
        }
    }
}
