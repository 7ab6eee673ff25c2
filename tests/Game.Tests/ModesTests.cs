using System;
using System.Linq;
using Rs2;
using UnityEngine;
using Xunit;
using static Game.Tests.GameHost;

namespace Game.Tests
{
    // The other battle modes from the lobby's battle menu: their screens, their server calls and the
    // rules the server stand-in keeps for them.
    public class ModesTests
    {
        static RequestResultCode? Call<T>(GameHost game, Action<Action<RequestResultCode, T, Action>> request, out T result)
        {
            RequestResultCode? code = null;
            T value = default(T);
            request((c, r, retry) => { code = c; value = r; });
            game.RunUntil(() => code != null);
            result = value;
            return code;
        }

        // Battle menu -> daily dungeon -> today's map -> its stage -> start: the server refuses without
        // the entry fatigue, then takes it; the dungeon is fought with auto on to its end, the server
        // grants the scene's reward (outside the world map's clears) and the result shows its gold.
        // Only today's element opens, and a clear is granted once a start.
        [Fact]
        public void DailyDungeon()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                GameServer.Avatar avatar = stored.Avatars.Single();
                int element = game.Server.World.DailyDungeonElement(DateTime.UtcNow);
                DataCode.Value today = (DataCode.Value)(905969665 | element << 8);

                game.Do("tap DialogLobby gevBattle", "tap DialogBattleMenu gevOpenDailyDungeon");
                game.RunUntil(() => Account.instance.dailyDungeonData != null && (int)Account.instance.dailyDungeonData.elementType == element);
                game.Do("wait 10", "tap DialogDailyDungeon gevPressed", "wait 10", "tap WorldMapStageButton OnClick");
                Assert.Equal("50 ~ 100", game.Label("StageInfoController", "gainableGold"));

                avatar.Fatigue = 3;
                game.Do("tap StageInfoController gevStart");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.StartsWith("Not enough stamina.", game.Label("DialogMessageBox", "bodyLabel"));
                game.Do("tap DialogMessageBox gevOkClicked");

                avatar.Fatigue = 100;
                uint gold = stored.Gold;
                game.Do("tap StageInfoController gevStart");
                game.RunUntil(() => game.scene == "Stage_Daily_1" && PlayManager.hasInstance() && PlayManager.instance.isPlaying);
                Assert.Equal(95, avatar.Fatigue);
                Assert.Equal((uint)851312913 + (uint)element * 256, avatar.PlayingScene);
                Assert.Equal(StageType.Value.DailyDungeon, PlayManager.instance.currentGameMode.getType());
                if (!PlayManager.instance.isAutoMoving) game.Do("tap HudController gevAutoClicked");
                game.RunUntil(() => game.IsActive("ClearResultMenu") && !string.IsNullOrEmpty(game.Label("ClearResultMenu", "dailyGoldLabel")));
                Assert.InRange(stored.Gold, gold + 50, gold + 100);
                Assert.Equal((stored.Gold - gold).ToString(), game.Label("ClearResultMenu", "dailyGoldLabel"));
                Assert.Equal(100ul, avatar.Experience);
                Assert.Empty(avatar.List("stages"));
                Assert.Equal(0u, avatar.LastPlayScene);

                Account account = Account.instance;
                Assert.False(SessionManager.isOK(Call<Rs2.Protocol.StageClearResult>(game, cb => SessionManager.instance.clearDailyDungeon(account.id, avatar.Id, today,
                    1, 0, 10, 0, 50, false, false, cb), out _).Value));
                DataCode.Value other = (DataCode.Value)(905969665 | (element + 1) % 7 << 8);
                Assert.False(SessionManager.isOK(Call<Rs2.Protocol.StageStartResult>(game, cb => SessionManager.instance.startDailyDungeon(account.id, avatar.Id, other,
                    false, 1, 0, DataCode.Value.Invalid, cb), out _).Value));
            }
        }

        // On a day of the first element (the element type's default value), today's map is set up
        // on its first opening: its stage buttons lead to the stage panel.
        [Fact]
        public void DailyDungeonOfTheFirstElement()
        {
            using (var game = new GameHost())
            {
                game.Server.World.DailyDungeonStartUTC = DateTime.UtcNow.Date;
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");

                game.Do("tap DialogLobby gevBattle", "tap DialogBattleMenu gevOpenDailyDungeon");
                game.RunUntil(() => Account.instance.dailyDungeonData != null);
                Assert.Equal(0, (int)Account.instance.dailyDungeonData.elementType);
                game.Do("wait 10", "tap DialogDailyDungeon gevPressed", "wait 10", "tap WorldMapStageButton OnClick");
                Assert.True(game.IsActive("StageInfoController"));
            }
        }

        // Lobby -> the season event's dungeon -> its stage panel -> start (with an empty raid party,
        // confirmed): fought with auto on to its end; the result shows the item the server gave. A
        // dungeon of an event that is not running is refused.
        [Fact]
        public void EventDungeon()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Avatar avatar = Stored(game).Avatars.Single();
                game.RunUntil(() => Account.instance.currentEventGroupCode == (DataCode.Value)1509949441);
                game.Do("tap DialogLobby openEventDungeon");
                Assert.Equal("Harvest Festival", game.Label("DialogEventDungeon", "eventName"));
                Assert.Equal("Festival Grounds", game.Label("DialogEventDungeon", "stageName"));
                game.Do("tap DialogEventDungeon gevEnter", "tap DialogEventdungeonBattleInfo gevStart", "tap DialogMessageBox gevYesClicked");
                game.RunUntil(() => PlayManager.hasInstance() && PlayManager.instance.isPlaying);
                Assert.Equal(StageType.Value.EventDungeon, PlayManager.instance.currentGameMode.getType());
                Assert.Equal(846070033u, avatar.PlayingScene);
                if (!PlayManager.instance.isAutoMoving) game.Do("tap HudController gevAutoClicked");
                game.RunUntil(() => game.IsActive("DialogItemboxGotcha"));
                GameServer.ItemRecord item = Stored(game).List("equipments").OfType<GameServer.ItemRecord>().Last();
                Assert.Equal("[FFFFFF]" + L10n.getDataCodeName((DataCode.Value)item.itemCode) + "[-]", game.Label("ClearResultMenu", "getitem"));
                Assert.Equal(100ul, avatar.Experience);

                game.Server.World.SeasonEventShops.Clear();
                game.Server.World.SeasonEventShops.Add(new GameServer.SeasonEventRecord { eventGroup = 1509949441, startDateUTC = DateTime.UtcNow.AddDays(-9), endDateUTC = DateTime.UtcNow.AddDays(-2) });
                Account account = Account.instance;
                Assert.False(SessionManager.isOK(Call<Rs2.Protocol.RaidStartInfo>(game, cb => SessionManager.instance.startEventStage(account.id, avatar.Id,
                    (DataCode.Value)846070033, false, 1, 1509949441, cb), out _).Value));
            }
        }

        // Battle menu -> towers -> the first tower: a floor is entered with a key (the server refuses
        // without one, the game refuses a floor above the next one), quit (retired), entered again and
        // fought with auto on to its end; the server records the floor and gives its reward, the
        // result names the floor cleared and opens the next one. The server's keys recharge on its
        // clock; a floor opens only after the one below, once; a tower is reset once a term.
        [Fact]
        public void Tower()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                GameServer.Avatar avatar = stored.Avatars.Single();
                game.RunUntil(() => Account.instance.clearedTowersManager.getClearedList() != null);
                game.Do("tap DialogLobby gevBattle", "tap DialogBattleMenu gevOpenFiveTower", "wait 10", "tap FiveTowerItem gevEnterTower");
                Assert.Equal("Moliner Tower 1stF", game.Label("DialogTowerMenu", "floorName"));
                Assert.Equal("3/3", game.Label("DialogTowerMenu", "freeKeyLabel"));

                stored.TowerKeys = 0;
                stored.TowerKeysUTC = DateTime.UtcNow;
                game.Do("tap DialogTowerMenu gevPressedEnter");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.StartsWith("You have no tower key.", game.Label("DialogMessageBox", "bodyLabel"));
                game.Do("tap DialogMessageBox gevOkClicked");
                stored.TowerKeysUTC = DateTime.MinValue;

                Tap(Shown<TowerFloorItem>(f => ((UILabel)Player.GetMember(Player.GetMember(f, "guiLinker"), "floorLabel")).text == "2"), "gevSelectFloor");
                game.Do("tap DialogTowerMenu gevPressedEnter");
                Assert.Equal("Clear the floor below first.", game.Label("DialogMessageBox", "bodyLabel"));
                game.Do("tap DialogMessageBox gevOkClicked");
                Tap(Shown<TowerFloorItem>(f => ((UILabel)Player.GetMember(Player.GetMember(f, "guiLinker"), "floorLabel")).text == "1"), "gevSelectFloor");
                game.Do("tap DialogTowerMenu gevPressedEnter");
                game.RunUntil(() => PlayManager.hasInstance() && PlayManager.instance.isPlaying);
                Assert.Equal(872416257u, avatar.PlayingTower);
                Assert.Equal(2, stored.TowerKeyCount());

                // Quit: the floor is retired on the server (its key spent), back to the lobby.
                game.Do("tap HudController gevPauseClicked", "tap HudController gevQuitClicked");
                game.RunUntil(() => game.scene == "Lobby" && Rs2.DialogLobby.instance != null);
                Assert.Equal(0u, avatar.PlayingTower);
                Assert.False(avatar.TowerFloors.ContainsKey(1));

                uint gold = stored.Gold;
                game.Do("tap DialogLobby gevBattle", "tap DialogBattleMenu gevOpenFiveTower", "wait 10", "tap FiveTowerItem gevEnterTower", "tap DialogTowerMenu gevPressedEnter");
                game.RunUntil(() => PlayManager.hasInstance() && PlayManager.instance.isPlaying);
                Assert.Equal(1, stored.TowerKeyCount());
                if (!PlayManager.instance.isAutoMoving) game.Do("tap HudController gevAutoClicked");
                game.RunUntil(() => game.IsActive("ClearRankTower"));
                Assert.Equal("Moliner Tower: floor 1 cleared!", game.Label("ClearRankTower", "clearMessage"));
                Assert.Equal(1, avatar.TowerFloors[1]);
                Assert.InRange(stored.Gold, gold + 100, gold + 200);
                Assert.Equal(1, Account.instance.clearedTowersManager.getClearedList()[1]);

                // The next floor opens over the stage; it asks for level 5.
                game.Do("tap ClearResultMenu gevTryNext");
                Assert.Equal("Moliner Tower 2ndF", game.Label("DialogTowerMenu", "floorName"));
                game.Do("tap DialogTowerMenu gevPressedEnter");
                Assert.Equal("Your level is too low to enter.", game.Label("DialogMessageBox", "bodyLabel"));
                game.Do("tap DialogMessageBox gevOkClicked", "tap DialogGameInfoUI gevClose", "tap FiveTowerItem gevResetFloor");
                Assert.Equal("Only a tower climbed past its first floor can be reset.", game.Label("DialogMessageBox", "bodyLabel"));
                game.Do("tap DialogMessageBox gevOkClicked");

                Account account = Account.instance;
                Func<uint, RequestResultCode?> start = code => Call<Rs2.Protocol.StartTowerResult>(game, cb => SessionManager.instance.startTowerScene(account.id, avatar.Id,
                    (DataCode.Value)code, false, 1, 0, DataCode.Value.Invalid, cb), out _);
                Assert.False(SessionManager.isOK(Call<Rs2.Protocol.TowerClearResult>(game, cb => SessionManager.instance.clearTowerScene(account.id, avatar.Id,
                    (DataCode.Value)872416257, 60, cb), out _).Value));
                Assert.False(SessionManager.isOK(start(872416257).Value));
                Assert.False(SessionManager.isOK(start(872416259).Value));
                Assert.False(SessionManager.isOK(start(872416258).Value));
                Assert.Equal(1, stored.TowerKeyCount());
                stored.TowerKeysUTC -= TimeSpan.FromSeconds(3600);
                Assert.Equal(2, stored.TowerKeyCount());

                // With two floors cleared (as the lobby's list brings them), the tower is reset to its
                // first floor; not again within the term.
                avatar.TowerFloors[1] = 2;
                game.Do("tap DialogGameInfoUI gevClose", "tap DialogGameInfoUI gevClose");
                game.RunUntil(() => game.scene == "Lobby" && Rs2.DialogLobby.instance != null && Account.instance.clearedTowersManager.getClearedList()[1] == 2);
                game.Do("tap DialogLobby gevBattle", "tap DialogBattleMenu gevOpenFiveTower", "wait 10", "tap FiveTowerItem gevResetFloor");
                Assert.Equal("Reset the climb of Moliner Tower?", game.Label("DialogMessageBox", "bodyLabel"));
                game.Do("tap DialogMessageBox gevYesClicked");
                game.RunUntil(() => Account.instance.clearedTowersManager.getClearedList()[1] == 0);
                Assert.Equal(0, avatar.TowerFloors[1]);
                avatar.TowerFloors[1] = 2;
                Assert.False(SessionManager.isOK(Call<Rs2.Protocol.PublicResult>(game, cb => SessionManager.instance.resetTower(account.id, 1, cb), out _).Value));
            }
        }

        // Battle menu -> expedition -> register: the avatar and a supporter (from the summon shop) are
        // sent to the region the avatar's clears opened; they run on the server clock (refused to be
        // cleared before their end, or to be sent again, or sent without a member: the game's message
        // says so). The avatar's events come when their time does: a gold box taken once, a battle
        // fought with auto on to its end; then it is finished at once for gems and cleared: the reward
        // popup shows the experience and gold the server gave. The supporter's time runs out and it
        // is cleared, sent again from the reward popup and called back (retired).
        [Fact]
        public void Expedition()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                GameServer.Avatar avatar = stored.Avatars.Single();
                // The first region's last stage cleared (as the world map's clears record it).
                avatar.List("stages").Add(new GameServer.StageClear { sceneCode = 838926615, clearRank = 6 });
                game.RunUntil(() => Account.instance.shopVersion > 0);
                game.Do("tap DialogLobby gevSummonShop");
                game.RunUntil(() => Shown<ShopItemIcon>(i => i.thisItemCode == (DataCode.Value)1175126017) != null);
                Tap(Shown<ShopItemIcon>(i => i.thisItemCode == (DataCode.Value)1175126017), "gevClicked");
                game.Do("tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => Account.instance.supporterCount == 1);
                game.Do("tap DialogGameInfoUI#1 gevClose");
                game.Do("tap DialogLobby gevBattle", "tap DialogBattleMenu gevOpenExpedition", "wait 30", "tap DialogExpeditionRegister gevAvatarTab",
                    "tap ExpeditionSelectCardGridItem gevClicked", "tap DialogExpeditionRegister gevSupporterTab", "tap ExpeditionSelectCardGridItem gevClicked",
                    "tap DialogExpeditionRegister gevSendExpedition");
                game.RunUntil(() => Active<ExpeditionItem>().Count() == 2);
                GameServer.ExpeditionRecord sent = stored.Expeditions.Single(e => e.AvatarId == avatar.Id);
                GameServer.ExpeditionRecord helper = stored.Expeditions.Single(e => e.NpcCode != 0);
                Assert.Equal(600, (int)Math.Round((sent.EndUTC - sent.StartUTC).TotalSeconds));

                // A row's event button, and the row of a member.
                Func<ulong, ExpeditionItem> row = id => Shown<ExpeditionItem>(i => ((Rs2.Expedition)Player.GetMember(i, "itemData")).avatarId == id);
                Func<int, ButtonIndexer> robins = n => Shown<ButtonIndexer>(b => b.index == n && b.GetComponentInParent<ExpeditionItem>() == row(avatar.Id));

                Account account = Account.instance;
                DataCode.Value region = (DataCode.Value)218104065;
                Assert.False(SessionManager.isOK(Call<Rs2.Protocol.ExpeditionStartInfo>(game, cb => SessionManager.instance.startExpeditionAvatar(account.id, region, avatar.Id, null, cb), out _).Value));
                Assert.False(SessionManager.isOK(Call<Rs2.Protocol.ExpeditionClearInfo>(game, cb => SessionManager.instance.clearExpedition(account.id, sent.Key, cb), out _).Value));
                SessionManager.instance.startExpeditionAvatar(account.id, region, 0, null, (code, info, retry) => SessionManager.instance.requestErrorAction(code, retry));
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.StartsWith("Choose a member for the expedition.", game.Label("DialogMessageBox", "bodyLabel"));
                game.Do("tap DialogMessageBox gevOkClicked");

                // An event whose time came is drawn when the list asks for it (a gold box, by the
                // dice); its button takes it once, the gold the server gave shown in a box.
                game.Server.World.Dice = new System.Random(15);
                sent.Events[0] = 15;
                sent.EventTimesUTC[0] = DateTime.UtcNow.AddSeconds(-1);
                uint before = stored.Gold;
                game.Do("tap DialogExpedition doUpdateExpeditionInfo");
                game.RunUntil(() => ((Rs2.Expedition)Player.GetMember(row(avatar.Id), "itemData")).events[0].type == Rs2.Protocol.ExpeditionEventType.Goldbox1);
                Assert.Equal(6, sent.Events[0]);
                Tap(robins(1), "doAction");
                game.RunUntil(() => game.IsActive("DialogItemboxGotcha"));
                Assert.InRange(stored.Gold, before + 10, before + 50);
                Assert.Equal(22, sent.Events[0]);
                Assert.False(SessionManager.isOK(Call<Rs2.Protocol.ExpeditionEventClearInfo>(game, cb => SessionManager.instance.clearExpeditionEvent(account.id, sent.Key, 1, cb), out _).Value));

                // A battle event: its button opens the battle panel; the region's first stage is
                // fought with auto on to its end, the server grants its reward and ends the event.
                sent.Events[1] = 1;
                sent.EventTimesUTC[1] = DateTime.UtcNow.AddSeconds(-1);
                game.Do("tap DialogExpedition doUpdateExpeditionInfo");
                game.RunUntil(() => robins(2) != null);
                Tap(robins(2), "doAction");
                game.Do("tap DialogExpeditionBattleInfo gevStart", "tap DialogMessageBox gevYesClicked");
                game.RunUntil(() => PlayManager.hasInstance() && PlayManager.instance.isPlaying);
                Assert.Equal(StageType.Value.ExpeditionBattle, PlayManager.instance.currentGameMode.getType());
                if (!PlayManager.instance.isAutoMoving) game.Do("tap HudController gevAutoClicked");
                game.RunUntil(() => sent.Events[1] == 17 && game.IsActive("ClearResultMenu"));
                Assert.Equal(100ul, avatar.Experience);
                game.Do("tap ClearResultMenu gevLobby");
                game.RunUntil(() => game.scene == "Lobby" && Rs2.DialogLobby.instance != null);
                game.Do("tap DialogLobby gevBattle", "tap DialogBattleMenu gevOpenExpedition");
                game.RunUntil(() => game.IsActive("ExpeditionItem"));

                // Finished at once for the region's 100 gems, then cleared: the reward popup shows
                // what the server gave.
                Func<ulong, string> remain = id => ((UILabel)Player.GetMember(Player.GetMember(Player.GetMember(row(id), "guiLinker"), "card"), "remainTime")).text;
                uint cash = stored.Cash, gold = stored.Gold;
                Tap(row(avatar.Id), "gevRightNow");
                game.Do("tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => remain(avatar.Id) == "Complete");
                Assert.Equal(cash - 100, stored.Cash);
                Tap(row(avatar.Id), "gevComplete");
                if (CommonMessageBox.instance.isOpen) game.Do("tap DialogMessageBox gevYesClicked");
                game.RunUntil(() => game.IsActive("DialogExpeditionReward"));
                Assert.Equal("100", game.Label("DialogExpeditionReward", "exp"));
                Assert.Equal("200", game.Label("DialogExpeditionReward", "gold"));
                Assert.Equal(200ul, avatar.Experience);
                Assert.Equal(gold + 200, stored.Gold);
                game.Do("tap DialogExpeditionReward gevConfirm");

                // The supporter's ten minutes pass on the server clock: the list shows it done, and
                // its clear gives the supporter the region's experience. Sent again from the reward
                // popup, it is called back.
                helper.StartUTC -= TimeSpan.FromSeconds(600);
                helper.EndUTC -= TimeSpan.FromSeconds(600);
                game.Do("tap DialogExpedition doUpdateExpeditionInfo");
                game.RunUntil(() => row(0) != null && remain(0) == "Complete");
                Tap(row(0), "gevComplete");
                if (CommonMessageBox.instance.isOpen) game.Do("tap DialogMessageBox gevYesClicked");
                game.RunUntil(() => game.IsActive("DialogExpeditionReward"));
                Assert.Equal("100", game.Label("DialogExpeditionReward", "exp"));
                Assert.Equal(100ul, stored.Supporters.Single().experience);
                game.Do("tap DialogExpeditionReward gevReentryExpedition", "tap ExpeditionReentryPopup gevReentryExpedition");
                game.RunUntil(() => stored.Expeditions.Count() == 1 && row(0) != null && ((Rs2.Expedition)Player.GetMember(row(0), "itemData")).expeditionKey == stored.Expeditions.Single().Key);
                Tap(row(0), "gevCancel");
                game.Do("tap DialogMessageBox gevYesClicked");
                game.RunUntil(() => !stored.Expeditions.Any() && row(0) == null);
            }
        }

        // Battle menu -> total war: the lobby lists ten targets (bots of the bot tables, by their
        // slot's difficulty, while no other account has its teams) and refreshes them for gold, its
        // shop opens, a target's popup shows its teams, and going to war without three full teams is
        // refused with the game's message (its OK opens the teams' editor). The server keeps the
        // rules: teams of five different own supporters, ten free plays a day and then tickets (none
        // left: the game's message), a win paid in adventure coins by the target's grade, refreshes
        // of the target list for gold (three a day, other ready accounts drawn in), the shop bought
        // with coins and refreshed for gems, twice the price each time.
        [Fact]
        public void TotalWar()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                game.Do("tap DialogLobby gevBattle", "tap DialogBattleMenu gevOpenTotalWar");
                game.RunUntil(() => Active<TotalWarChallengerIcon>().Count() == 10);

                // The list is refreshed for 1000 gold from its button; the shop opens, its coins too
                // few for a row.
                uint gold = stored.Gold;
                game.Do("tap DialogTotalWarLobby gevRefreshChallengerList", "tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => stored.TotalWarRefreshes == 1 && Account.instance.totalwarRefreshCount == 1);
                Assert.Equal(gold - 1000, stored.Gold);
                Assert.Equal("Refreshes 2/3", game.Label("DialogTotalWarLobby", "totalWarRefreshCount"));
                game.Do("tap DialogTotalWarLobby gevOpenTotalWarShop", "tap TotalwarShopItem gevClicked", "tap DialogPayBox gevPurchaseClicked");
                Assert.Equal("Not enough adventure coins.", game.Label("DialogMessageBox", "bodyLabel"));
                game.Do("tap DialogMessageBox gevOkClicked", "tap DialogTotalwarShop gevClose");

                game.Do("wait 1", "tap TotalWarChallengerIcon#1 gevOpenChallengerPopup");
                Assert.Equal("Rookie Band", game.Label("TotalWarChallengerPopup", "challengerName"));
                game.Do("tap TotalWarChallengerPopup gevGoTotalWar");
                Assert.Equal("Fill the three teams with five supporters each first.", game.Label("DialogMessageBox", "bodyLabel"));
                game.Do("tap DialogMessageBox gevOkClicked");

                Account account = Account.instance;
                Func<Action<Action<RequestResultCode, Rs2.Protocol.PublicResult, Action>>, bool> ok = request => SessionManager.isOK(Call(game, request, out _).Value);
                Rs2.Protocol.TotalwarTeamInfo[] teams = Enumerable.Range(0, 3).Select(t => new Rs2.Protocol.TotalwarTeamInfo
                {
                    teamInfo = Enumerable.Range(0, 5).Select(m => new Rs2.Protocol.TotalwarSupporterInfo { supporterId = 0x6500 + t * 5 + m }).ToList(),
                }).ToArray();
                Assert.False(ok(cb => SessionManager.instance.saveTeamTotalwar(account.id, teams[0], teams[1], teams[2], cb)));
                Assert.False(ok(cb => SessionManager.instance.startTotalwar(account.id, 1, cb)));
                for (int i = 0; i < 15; i++) stored.List("supporters").Add(new GameServer.SupporterRecord { npcCode = (uint)(0x04000001 | (0x6500 + i) << 8), level = 1 });
                Assert.True(ok(cb => SessionManager.instance.saveTeamTotalwar(account.id, teams[0], teams[1], teams[2], cb)));

                // A win against the bot of slot 3 (difficulty 2) pays the target table's 30 coins.
                for (int play = 0; play < 10; play++)
                {
                    Assert.True(ok(cb => SessionManager.instance.startTotalwar(account.id, 3, cb)));
                }
                Rs2.Protocol.EndTotalwarResult end;
                Call(game, cb => SessionManager.instance.endTotalwar(account.id, 3, 1, "WW", 2, cb), out end);
                Assert.Equal(30, end.coin);
                Assert.Equal(300, end.exp);
                SessionManager.instance.startTotalwar(account.id, 3, (code, result, retry) => SessionManager.instance.requestErrorAction(code, retry));
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.StartsWith("You have no total war ticket.", game.Label("DialogMessageBox", "bodyLabel"));
                stored.TotalWarTickets = 1;
                Assert.True(ok(cb => SessionManager.instance.startTotalwar(account.id, 3, cb)));

                // Another account with full teams is drawn into the refreshed list; refreshes cost
                // 1000, 2000, 3000 gold and end after three.
                GameServer.Account other = OtherPlayer(game, "rival", "Rival");
                for (int t = 0; t < 3; t++) other.TotalWarTeams[t].AddRange(Enumerable.Range(0, 5));
                gold = stored.Gold;
                Rs2.Protocol.RefreshTotalwarListResult refreshed = null;
                for (int r = 0; r < 2; r++) Call(game, cb => SessionManager.instance.refreshTargetList(account.id, cb), out refreshed);
                Assert.Equal(gold - 5000, stored.Gold);
                Assert.Equal("rival", refreshed.list.Single(t => t != null).nickname);
                Assert.False(SessionManager.isOK(Call<Rs2.Protocol.RefreshTotalwarListResult>(game, cb => SessionManager.instance.refreshTargetList(account.id, cb), out _).Value));

                // The shop: five HP potions for ten coins (five times until a refresh); the coins left
                // are too few for the next row.
                Rs2.Protocol.TotalwarShopBuyResult bought;
                Call(game, cb => SessionManager.instance.buyTotalwarShopItem(account.id, (DataCode.Value)1291845633, cb), out bought);
                Assert.Equal(20, bought.adventureCoin);
                Assert.Equal(5, stored.Item(152043521).itemCount);
                Call(game, cb => SessionManager.instance.buyTotalwarShopItem(account.id, (DataCode.Value)1291845634, cb), out bought);
                Assert.False(SessionManager.isOK(Call<Rs2.Protocol.TotalwarShopBuyResult>(game, cb => SessionManager.instance.buyTotalwarShopItem(account.id, (DataCode.Value)1291845634, cb), out _).Value));

                // A refresh of the shop opens its rows again; each refresh of the day costs twice the
                // one before, and the reply counts them.
                uint cash = stored.Cash;
                for (int r = 1; r <= 2; r++)
                {
                    Rs2.Protocol.PublicResult count;
                    Call(game, cb => SessionManager.instance.refreshTotalwarShop(account.id, PaymentMethod.Cash, cb), out count);
                    Assert.Equal(r, count.result);
                }
                Assert.Equal(cash - 300, stored.Cash);
                Assert.Empty(stored.TotalWarShopBuys);
            }
        }

        // Battle menu -> total war -> the teams' editor, each of the three teams filled by its auto
        // set -> the target that is another account with its three teams -> go to war: its rounds
        // fought with auto on to the war's end, won; the result shows the adventure coins the server
        // paid for it. Its retry goes back to the targets, and the war against a bot is won too, in
        // two won rounds of the best of three.
        [Fact]
        public void TotalWarBattle()
        {
            using (var game = new GameHost())
            {
                GameServer.Account me = game.Server.World.Login("2:tester1");
                GameServer.Account rival = OtherPlayer(game, "rival", "Rival");
                for (int group = 0; group < 15; group++)
                {
                    me.AddSupporter((uint)(0x04000001 | (0x65 + group) << 8));
                    rival.AddSupporter((uint)(0x04000001 | (0x65 + group) << 8));
                    rival.TotalWarTeams[group / 5].Add(0x65 + group);
                }
                // The player's supporters are of the exp table's last level, the rival's of its first,
                // so the war is won.
                foreach (GameServer.SupporterRecord supporter in me.Supporters)
                {
                    supporter.level = 30;
                    supporter.experience = 43500;
                }
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                game.Do("tap DialogLobby gevBattle", "tap DialogBattleMenu gevOpenTotalWar");
                game.RunUntil(() => Active<TotalWarChallengerIcon>().Count() == 10);
                game.Do("tap DialogTotalWarLobby gevEditTotalWarParty", "tap DialogTotalWarEditParty gevAutoSet",
                    "tap DialogTotalWarEditParty gevSelectNextTeam", "wait 30", "tap DialogTotalWarEditParty gevAutoSet",
                    "tap DialogTotalWarEditParty gevSelectNextTeam", "wait 30", "tap DialogTotalWarEditParty gevAutoSet",
                    "tap DialogGameInfoUI#1 gevClose", "wait 5");
                game.Do("tap TotalWarChallengerIcon#" + (me.TotalWarTargets.IndexOf(rival.Id) + 1) + " gevOpenChallengerPopup", "wait 5", "tap TotalWarChallengerPopup gevGoTotalWar");
                game.RunUntil(() => PlayManager.hasInstance() && PlayManager.instance.isPlaying);
                Assert.Equal(StageType.Value.TotalWar, PlayManager.instance.currentGameMode.getType());
                if (!PlayManager.instance.isAutoMoving) game.Do("tap HudController gevAutoClicked");
                game.RunUntil(() => game.IsActive("ClearResultTotalWar"));
                Assert.Equal(PlayResult.win, Player.GetMember(PlayManager.instance, "_playResult"));
                Assert.True(me.TotalWarTeams.All(team => team.Count == 5));
                Assert.Equal(me.AdventureCoins.ToString(), game.Label("ClearResultTotalWar", "adventureCoin"));
                Assert.Equal(me.AdventureCoins, Account.instance.adventureCoin);

                // The result's retry leads back to the lobby's list; the war against a bot (its five
                // a team of the bot tables) is won too.
                uint coins = me.AdventureCoins;
                game.Do("tap ClearResultMenu gevReTry");
                game.RunUntil(() => Active<TotalWarChallengerIcon>().Count() == 10);
                game.Do("tap TotalWarChallengerIcon#" + (me.TotalWarTargets.IndexOf(0) + 1) + " gevOpenChallengerPopup", "wait 5", "tap TotalWarChallengerPopup gevGoTotalWar");
                game.RunUntil(() => PlayManager.hasInstance() && PlayManager.instance.isPlaying);
                if (!PlayManager.instance.isAutoMoving) game.Do("tap HudController gevAutoClicked");
                game.RunUntil(() => game.IsActive("ClearResultTotalWar"));
                Assert.Equal(PlayResult.win, Player.GetMember(PlayManager.instance, "_playResult"));
                Assert.Equal(2, ((string)Player.GetMember(PlayManager.instance, "_roundResult")).Count(round => round == 'W'));
                Assert.True(me.AdventureCoins > coins);
                Assert.Equal((me.AdventureCoins - coins).ToString(), game.Label("ClearResultTotalWar", "adventureCoin"));
            }
        }

        // Guild -> guild total war lobby -> battle (with an empty party, confirmed): the day's battle
        // plays in its mode with auto on against the boss, its clock from zero, into the boss's next
        // phase; quitting it sends the damage done, which the server records for the member, and the
        // result shows it with the rewards; a battle that ends with the player's death shows its
        // result too, and the result's buttons lead back. The server keeps the rules: only the day's
        // battle of the table starts, five times a day; its clear records the best damage of the
        // member and gives the battle's two rewards.
        [Fact]
        public void GuildTotalWarBattle()
        {
            using (var game = new GameHost())
            {
                GameServer.Account stored = game.Server.World.Login("2:tester1");
                GameServer.GuildRecord guild = game.Server.World.MakeGuild(stored, "Knights", "Guildmark01", "hello");
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                // From 23:30 the lobby lets no battle start: the device's clock stands two hours earlier then.
                if (TimeManager.serverTime.Hour == 23)
                {
                    typeof(TimeManager).GetField("_timezoneOffset", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 2);
                }
                game.Do("tap DialogLobby gevGuild");
                game.RunUntil(() => game.IsActive("DialogGuildMain") && (int)Player.GetMember(SessionManager.instance, "_lockCount") == 0);
                game.Do("tap DialogGuildMain gevTotlaWar", "tap DialogGuildTotalWarLobby gevGotoGuildTotalWar", "tap DialogMessageBox gevYesClicked");
                // The clock's first value, shown while the battle starts, is the battle's.
                game.RunUntil(() => HudController.hasInstance() && !string.IsNullOrEmpty(HudController.instance.playTime.text));
                Assert.Equal("00:00", HudController.instance.playTime.text);
                game.RunUntil(() => PlayManager.instance.isPlaying);
                Assert.Equal(StageType.Value.GuildTotalWar, PlayManager.instance.currentGameMode.getType());
                if (!PlayManager.instance.isAutoMoving) game.Do("tap HudController gevAutoClicked");
                var mode = (Rs2.Detail.GuildTotalWarGameMode)PlayManager.instance.currentGameMode;
                // The boss's first phase ends at a minute; the boss of the next phase is hit too.
                game.RunUntil(() => PlayManager.instance.getPlayTime() > 60 && mode.totalDamage > 0);
                long firstPhase = mode.totalDamage;
                game.RunUntil(() => mode.totalDamage > firstPhase);
                game.Do("tap HudController gevPauseClicked", "tap HudController gevQuitClicked", "tap DialogMessageBox gevYesClicked");
                game.RunUntil(() => guild.TotalWarDamage.ContainsKey(stored.Id) && game.IsActive("ClearResultGuildTotalWar"));
                Assert.Equal(mode.totalDamage, guild.TotalWarDamage[stored.Id]);
                int playTime = guild.TotalWarPlayTime;

                // The result shows the damage the server recorded, the play time and the two
                // rewards; its retry leads back to the guild total war lobby.
                Assert.Equal(L10n.toIntString(guild.TotalWarDamage[stored.Id]), game.Label("ClearResultGuildTotalWar", "totalDamage"));
                Assert.Equal(GUITime.elapsedTimeToString(playTime), game.Label("ClearResultGuildTotalWar", "clearTime"));
                Assert.Equal(2, Active<UISprite>().Count(sprite => sprite.name == "rewardSprite"));
                game.Do("tap ClearResultMenu gevReTry");
                game.RunUntil(() => game.IsActive("DialogGuildTotalWarLobby"));

                // A battle that ends by itself (the player's death) shows its result too; its lobby
                // button leads to the lobby.
                game.Do("tap DialogGuildTotalWarLobby gevGotoGuildTotalWar", "tap DialogMessageBox gevYesClicked");
                game.RunUntil(() => PlayManager.instance.isPlaying && PlayManager.instance.currentGameMode != mode);
                mode = (Rs2.Detail.GuildTotalWarGameMode)PlayManager.instance.currentGameMode;
                PlayManager.instance.localPlayer.suicide();
                game.RunUntil(() => game.IsActive("ClearResultGuildTotalWar"));
                Assert.Equal(L10n.toIntString(mode.totalDamage), game.Label("ClearResultGuildTotalWar", "totalDamage"));
                game.Do("tap ClearResultMenu gevLobby");
                game.RunUntil(() => game.scene == "Lobby" && DialogLobby.instance != null);
                playTime = guild.TotalWarPlayTime;

                Account account = Account.instance;
                ulong avatar = stored.Avatars.Single().Id;
                DataCode.Value today = (DataCode.Value)(1375731712 + (int)DateTime.UtcNow.DayOfWeek);
                DataCode.Value tomorrow = (DataCode.Value)(1375731712 + ((int)DateTime.UtcNow.DayOfWeek + 1) % 7);
                Func<DataCode.Value, RequestResultCode?> start = code => Call<Rs2.Protocol.GuildTotalWarStartResult>(game, cb => SessionManager.instance.startGuildTotalWar(account.id, avatar, code, false, false, cb), out _);
                Assert.False(SessionManager.isOK(start(tomorrow).Value));

                Rs2.Protocol.GuildTotalWarStartResult started;
                Call(game, cb => SessionManager.instance.startGuildTotalWar(account.id, avatar, today, false, false, cb), out started);
                Assert.Equal(852689169, (int)started.sceneCode);
                Assert.Equal(2, started.leftTicket);
                Rs2.Protocol.GuildTotalWarClearResult cleared;
                Call(game, cb => SessionManager.instance.clearGuildTotalWar(account.id, avatar, today, 90, 12345, cb), out cleared);
                Assert.True(cleared.isNewRecord);
                Assert.Equal(2, cleared.rewards.Count);
                Assert.Equal(playTime + 90, cleared.currentGuildInfo.totalPlayTime);
                Assert.Equal(12345, guild.TotalWarDamage[stored.Id]);
                Assert.False(SessionManager.isOK(Call<Rs2.Protocol.GuildTotalWarClearResult>(game, cb => SessionManager.instance.clearGuildTotalWar(account.id, avatar, today, 90, 1, cb), out _).Value));

                for (int i = 0; i < 2; i++) Assert.True(SessionManager.isOK(start(today).Value));
                Assert.False(SessionManager.isOK(start(today).Value));
            }
        }

        // World map -> the training ground's button -> retry the tutorial: the tutorial stage plays its
        // steps with the tutorial's supporters in place of the player's: the welcome, the auto button
        // (the step presses it when its highlight is touched), the fight; the fight's end finishes the
        // replay without a server call, puts the player's supporters back and goes to the lobby.
        // The server gives the tutorial stage's reward at its end once, and each other tutorial is
        // done once.
        [Fact]
        public void Tutorial()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                GameServer.Avatar avatar = stored.Avatars.Single();
                game.Do("tap DialogLobby gevScenario", "wait 30");
                Click(Shown<WorldMapStageButton>(b => b.sceneCode == PropertyTable.tutorialSceneCode));
                Assert.Equal("Play the tutorial again?", game.Label("DialogMessageBox", "bodyLabel"));
                game.Do("tap DialogMessageBox gevYesClicked");
                game.RunUntil(() => game.IsActive("TutorialPopup") && game.Label("TutorialPopup", "title") == "Training Ground");
                Assert.Equal(StageType.Value.Tutorial, PlayManager.instance.currentGameMode.getType());
                Assert.Equal((DataCode.Value)67134721, Account.instance.mainSupporter.dataCode);
                game.Do("tap TutorialPopup gevPressPopup", "wait 5");
                Assert.Equal("Auto Move", game.Label("TutorialPopup", "title"));
                Assert.False(PlayManager.instance.isAutoMoving);
                game.Do("tap TutorialDim gevPressButton");
                Assert.True(PlayManager.instance.isAutoMoving);
                Assert.Equal("Fight", game.Label("TutorialPopup", "title"));
                game.RunUntil(() => game.scene == "Lobby");
                Assert.False(TutorialController.isPlaying);
                Assert.Null(Account.instance.mainSupporter);
                Assert.False(avatar.CompleteTutorial);

                Account account = Account.instance;
                Rs2.Protocol.StageClearResult reward;
                Call(game, cb => SessionManager.instance.endTutorial(account.id, avatar.Id, cb), out reward);
                Assert.Equal(100ul, reward.stage_exp);
                Assert.Equal(100ul, avatar.Experience);
                Assert.False(SessionManager.isOK(Call<Rs2.Protocol.StageClearResult>(game, cb => SessionManager.instance.endTutorial(account.id, avatar.Id, cb), out _).Value));
                Func<RequestResultCode?> tower = () => Call<Rs2.Protocol.TutorialEndCategoryResult>(game, cb => SessionManager.instance.clearTutorial(account.id,
                    Rs2.Protocol.TutorialCategory.tower, TutorialOrderType.Tutorial, 0, cb), out _);
                Assert.True(SessionManager.isOK(tower().Value));
                Assert.False(SessionManager.isOK(tower().Value));
            }
        }

        // Lobby -> job change -> the first job A's preview: the job experience stage opens with a
        // level one character of that job (its passives of both steps), whom the goblins of the
        // stage's level config meet with auto on; leaving it opens the job change menu over the
        // stage; a third job's preview gives the passives of its later steps too, and closing the
        // menus goes back to the lobby.
        [Fact]
        public void JobExperience()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                game.Do("tap DialogLobby gevJobChange", "tap DialogJobChange gevFirstA", "tap DialogJobChange gevPreview");
                game.RunUntil(() => game.scene == "gymnasium_1" && PlayManager.hasInstance() && PlayManager.instance.isPlaying);
                Assert.Equal(StageType.Value.JobExperience, PlayManager.instance.currentGameMode.getType());
                Rs2.Player player = PlayManager.instance.localPlayer;
                Assert.Equal(JobStepType.Value.FirstA, player.playerTemplate.jobStepType);
                Assert.Equal(4, player.avatar.passiveSkills.Count(s => s != null));
                if (!PlayManager.instance.isAutoMoving) game.Do("tap HudController gevAutoClicked");
                var seen = new System.Collections.Generic.HashSet<Npc>();
                game.RunUntil(() =>
                {
                    var monsters = PlayManager.instance.monsters;
                    while (monsters.MoveNext()) seen.Add(monsters.Current.Value);
                    return seen.Count == 3 && PlayManager.instance.monsterCount == 0;
                });
                Assert.False(PlayManager.instance.isFinished);

                game.Do("tap HudController gevQuitToJobChange");
                Assert.Equal("Veteran Archer", game.Label("DialogJobChange", "name"));
                game.Do("tap DialogJobChange gevThirdB", "tap DialogJobChange gevPreview");
                game.RunUntil(() => PlayManager.hasInstance() && PlayManager.instance.isPlaying
                    && PlayManager.instance.localPlayer?.playerTemplate.jobStepType == JobStepType.Value.ThirdB);
                Assert.Equal(6, PlayManager.instance.localPlayer.avatar.passiveSkills.Count(s => s != null));
                game.Do("tap HudController gevQuitToJobChange");
                game.Do("tap DialogJobChange closeDialogMenu", "tap DialogEquipment closeDialogMenu");
                game.RunUntil(() => game.scene == "Lobby");
            }
        }
    }
}
