using System.Linq;
using Rs2;
using UnityEngine;
using Xunit;
using static Game.Tests.GameHost;

namespace Game.Tests
{
    // The guild from the lobby: find, apply and establish; manage; attendance; the guild shop; the guild
    // hall and its development; campfires; guild total war's lobby, driven by the device's touches
    // against the server stand-in. A second member is a second account of the World.
    public class GuildTests
    {
        // The requests that keep the screen waiting have their answers.
        static void Settle(GameHost game)
        {
            game.RunUntil(() => (int)Player.GetMember(SessionManager.instance, "_lockCount") == 0);
        }

        // The text of the message box that opens, which the touch then closes.
        static string Message(GameHost game)
        {
            game.RunUntil(() => CommonMessageBox.instance.isOpen);
            string text = game.Label("DialogMessageBox", "bodyLabel");
            game.Do("tap DialogMessageBox gevOkClicked");
            return text;
        }

        [Fact]
        public void GuildFoundAppliedAndEstablished()
        {
            using (var game = new GameHost())
            {
                GameServer.Account rival = OtherPlayer(game, "rival", "Ragnar");
                GameServer.GuildRecord knights = game.Server.World.MakeGuild(rival, "Knights", "Guildmark01", "Old friends");
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account me = Me(game);

                // No guild: the guild button opens the establish dialog, which recommends the guild.
                game.Do("tap DialogLobby gevGuild");
                game.RunUntil(() => game.IsActive("DialogGuildListItem"));
                Assert.Equal("Knights", game.Label("DialogGuildListItem", "guildName"));

                // Found by its name and applied to: the application waits in the player's list.
                game.Do("tap DialogGuildEstablish gevSearch", "type DialogGuildSearchPopup guiLinker.inputName Knights",
                    "tap DialogGuildSearchPopup gevSearchGuild");
                game.RunUntil(() => game.IsActive("DialogGuildSearchPopup") && game.Label("DialogGuildSearchPopup", "guildName") == "Knights");
                game.Do("tap DialogGuildListItem#2 gevJoinGuild");
                Yes(game);
                game.RunUntil(() => game.Label("DialogGuildEstablish", "subscriptionCount") == "1 / 10");
                Assert.Equal(new[] { me.Id }, knights.Applicants);
                game.Do("tap DialogGuildSearchPopup gevClose");

                // The application cancelled: the guild is recommended again.
                game.Do("tap DialogGuildListItem gevCancelJoinning");
                Yes(game);
                game.RunUntil(() => game.Label("DialogGuildEstablish", "subscriptionCount") == "0 / 10");
                Assert.Empty(knights.Applicants);
                Assert.Equal("Knights", game.Label("DialogGuildListItem", "guildName"));

                // Establishing: the name is checked first; an empty one and a taken one are refused.
                game.Do("tap DialogGuildEstablish gevTabEstablish", "tap DialogGuildEstablish gevCheckDuplication");
                Assert.Equal(L10n.getText("txt_ui_guild_name_guide"), Message(game));
                game.Do("type DialogGuildEstablish guiLinkerEstablish.inputGuildName Knights", "tap DialogGuildEstablish gevCheckDuplication");
                Assert.StartsWith("That guild name is already taken.", Message(game));
                game.Do("tap DialogGuildEstablish gevEstablishGuild");
                Assert.Equal(L10n.getText("txt_msg_guild_should_check_duplication"), Message(game));

                // A free name passes; the guild is made for the gold of the property table, and the
                // guild's main dialog shows its name and master.
                game.Do("type DialogGuildEstablish guiLinkerEstablish.inputGuildName Lions",
                    "type DialogGuildEstablish guiLinkerEstablish.inputGuildIntroduction Brave ones",
                    "tap DialogGuildEstablish gevCheckDuplication");
                Message(game);
                game.Do("tap DialogGuildEstablish gevEstablishGuild");
                game.RunUntil(() => CommonPayBox.instance.isOpen);
                game.Do("tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => game.IsActive("DialogGuildMain") && game.Label("DialogGuildMain", "guildName") == "Lions");
                Assert.Equal("tester1", game.Label("DialogGuildMain", "guildManager"));
                GameServer.GuildRecord lions = game.Server.World.Guilds.Values.Single(g => g.Name == "Lions");
                Assert.Equal(me.Id, lions.Master);
                Assert.Equal("Brave ones", lions.Introduction);
                Assert.Equal(game.Server.World.StartGold - 1000, me.Gold);
                Assert.Equal(me.Gold, Account.instance.gold);

                // Disbanded by its master, who confirms with the guild's name.
                game.Do("tap DialogGuildMain gevManage", "tap DialogGuildManagingPopup gevDismissGuild");
                Yes(game);
                game.Do("type ConfirmByInputNamePopup guiLinker.inputs Lions", "tap ConfirmByInputNamePopup gevConfirm");
                game.RunUntil(() => !Account.instance.isGuildJoined());
                Message(game);
                Assert.DoesNotContain(lions, game.Server.World.Guilds.Values);
                Assert.Equal(0UL, me.GuildId);
            }
        }

        // The player's guild, made before the start (the account of the dev login "tester1"); its main
        // dialog open.
        static GameServer.GuildRecord OpenOwnGuild(GameHost game, string name)
        {
            GameServer.World world = game.Server.World;
            GameServer.GuildRecord guild = world.MakeGuild(world.Login("2:tester1"), name, "Guildmark01", "Brave ones");
            game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
            game.Do("tap DialogLobby gevGuild");
            game.RunUntil(() => game.IsActive("DialogGuildMain") && game.Label("DialogGuildMain", "guildName") == name);
            Settle(game);
            return guild;
        }

        // The active row of a list of members or applicants that shows the account of that nickname.
        static DialogGuildMemberListItem Row(string nickname)
        {
            return Shown<DialogGuildMemberListItem>(r => ((Rs2.Protocol.GuildMemberInfo)Player.GetMember(r, "_memberInfo"))?.nickname == nickname);
        }

        [Fact]
        public void GuildManagedWithOtherMembers()
        {
            using (var game = new GameHost())
            {
                GameServer.GuildRecord lions = OpenOwnGuild(game, "Lions");
                GameServer.Account me = Me(game);
                GameServer.Account rival = OtherPlayer(game, "rival", "Ragnar");
                GameServer.Account third = OtherPlayer(game, "third", "Thora");
                GameServer.Account fourth = OtherPlayer(game, "fourth", "Freya");
                foreach (GameServer.Account other in new[] { rival, third, fourth })
                {
                    game.Server.World.Apply(lions, other);
                }

                // The applications: two accepted (members now), one refused.
                game.Do("tap DialogGuildMain gevManage");
                game.RunUntil(() => game.IsActive("DialogGuildManagingPopup"));
                game.Do("tap DialogGuildManagingPopup gevTabAcceptMember");
                game.RunUntil(() => Row("fourth") != null);
                foreach (string nickname in new[] { "rival", "third" })
                {
                    Tap(Row(nickname), "gevAccept");
                    Yes(game);
                    game.RunUntil(() => Row(nickname) == null);
                }
                Tap(Row("fourth"), "gevRefusal");
                Yes(game);
                game.RunUntil(() => lions.Applicants.Count == 0);
                Assert.Equal(3, Account.instance.guild.guildMembers.Count);
                Assert.Equal((ulong)lions.Id, rival.GuildId);
                Assert.Equal((ulong)lions.Id, third.GuildId);
                Assert.Equal(0UL, fourth.GuildId);

                // The notice and the introduction, edited and saved.
                game.Do("tap DialogGuildManagingPopup gevEditContents", "type DialogGuildManagingPopup guiGuildInfo.editInput Meet at nine",
                    "tap DialogGuildManagingPopup gevEditContents");
                game.RunUntil(() => lions.Notice == "Meet at nine");
                game.Do("tap DialogGuildManagingPopup gevSubTabIntroduction", "tap DialogGuildManagingPopup gevEditContents",
                    "type DialogGuildManagingPopup guiGuildInfo.editInput Bold ones", "tap DialogGuildManagingPopup gevEditContents");
                game.RunUntil(() => game.Label("DialogGuildManagingPopup", "guildInfoContents") == "Bold ones");
                Assert.Equal("Bold ones", lions.Introduction);

                // A notice with a comma: the guild chat brings the game's own broadcast of it back
                // (before the line sent after it), and all of the notice stays.
                game.Do("tap DialogGuildManagingPopup gevSubTabNotice", "tap DialogGuildManagingPopup gevEditContents",
                    "type DialogGuildManagingPopup guiGuildInfo.editInput Meet at nine, at the gate", "tap DialogGuildManagingPopup gevEditContents");
                game.RunUntil(() => lions.Notice == "Meet at nine, at the gate" && Account.instance.guild.guildInfo.notice == lions.Notice);
                ChatManager.instance.sendGuildChatMessage("see you");
                game.RunUntil(() => ChatManager.instance.getChatRecordsBack().Any(r => r.message == "see you"));
                Assert.Equal("Meet at nine, at the gate", Account.instance.guild.guildInfo.notice);

                // Who applies joins at once.
                game.Do("tap DialogGuildManagingPopup gevToggleAutoAccept");
                game.RunUntil(() => Account.instance.guild.guildInfo.applyType == 1);
                Assert.Equal(1, lions.ApplyType);

                // The new member appointed sub master.
                game.Do("tap DialogGuildManagingPopup gevTabGuildMember", "tap DialogGuildManagingPopup gevDelegateSubManager");
                Tap(Shown<DialogGuildDelegationListItem>(r => true), "gevSelectItem");
                game.Do("tap DialogGuildManagingPopup gevConfirmDelegation");
                Yes(game);
                game.RunUntil(() => lions.SubMaster == rival.Id);

                // A new emblem for gems.
                game.Do("tap DialogGuildManagingPopup gevTabGuildMark");
                Tap(Shown<DialogGuildMarkListItem>(m => ((UISprite)Player.GetMember(m, "markIcon")).spriteName == "Guildmark03"), "gevToggleSelection");
                game.Do("tap GUIGuildSelectMarkBase gevChangedGuildMark", "tap ConfirmChangeGuildMarkPopup gevConfirmChange");
                game.RunUntil(() => Account.instance.guild.guildInfo.guildEmblem == "Guildmark03");
                Assert.Equal("Guildmark03", lions.Emblem);
                Assert.Equal(game.Server.World.StartCash - 100, me.Cash);
                Assert.Equal(me.Cash, Account.instance.cash);

                // A member sent away.
                game.Do("tap DialogGuildManagingPopup gevTabGuildMember");
                game.RunUntil(() => Row("third") != null);
                Tap(Row("third"), "gevDeport");
                Yes(game);
                game.RunUntil(() => Row("third") == null);
                Assert.Equal(0UL, third.GuildId);
                Assert.False(lions.Members.ContainsKey(third.Id));

                // The master hands the guild to the sub master for gems; a member now, the player leaves.
                game.Do("tap DialogGuildManagingPopup gevDelegateMainManager", "tap DialogGuildManagingPopup gevConfirmDelegation");
                game.RunUntil(() => CommonPayBox.instance.isOpen);
                game.Do("tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => !game.IsActive("DialogGuildManagingPopup"));
                Assert.Equal(rival.Id, lions.Master);
                Assert.Equal(game.Server.World.StartCash - 200, me.Cash);

                // The history lists it, a row each (the member sent away among them).
                game.Do("tap DialogGuildMain gevTabHistory");
                game.RunUntil(() => Active<UILabel>().Any(l => l.name == "historicDesc" && l.text == L10n.getText("txt_msg_guild_history_deport")));
                game.Do("tap DialogGuildMain gevLeaveGuild");
                Yes(game);
                game.RunUntil(() => !Account.instance.isGuildJoined());
                Message(game);
                Assert.Equal(0UL, me.GuildId);
                Assert.Equal(new[] { rival.Id }, lions.Members.Keys);
            }
        }

        [Fact]
        public void GuildAttendanceRewardedOnceADay()
        {
            using (var game = new GameHost())
            {
                // The guild was made on another day: the player attends today when it comes in. Its
                // hall has no objects then: the start goes on all the same, with none kept.
                GameServer.World world = game.Server.World;
                GameServer.GuildRecord lions = world.MakeGuild(world.Login("2:tester1"), "Lions", "Guildmark01", "Brave ones");
                lions.Attendance.Clear();
                var objects = lions.Objects.ToDictionary(o => o.Key, o => o.Value);
                lions.Objects.Clear();
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account me = Me(game);
                game.RunUntil(() => lions.Attendance.ContainsKey(me.Id));
                Assert.Empty(Account.instance.guild.guildInfo.guildObjectInfo);

                // The objects back, the guild's dialog asks for them again (as it does a minute on).
                foreach (var o in objects) lions.Objects[o.Key] = o.Value;
                Account.instance.resetGuildUpdateTime();

                // The day's reward: guild coins for the member, guild points for the guild, both
                // raised by the flag's buff (5%, rounded up).
                game.Do("tap DialogLobby gevGuild");
                game.RunUntil(() => game.IsActive("DialogGuildMain"));
                Settle(game);
                game.Do("tap DialogGuildMain gevGetAttendanceReward");
                game.RunUntil(() => game.IsActive("AttendanceAndPvPReward"));
                Assert.Equal(world.StartGuildPoint + 6, lions.Point);
                Assert.Equal(world.StartGuildPoint + 6, Account.instance.guild.guildInfo.guildPoint);
                Assert.Equal(world.StartGuildCoin + 11, me.GuildCoin);
                game.Do("tap AttendanceAndPvPReward gevClose");
                Assert.Equal("3,006", game.Label("DialogGuildMain", "guildPoint"));
                Assert.False(((UIButton)Player.GetMember(Player.Find("DialogGuildMain"), "rewardButton")).isEnabled);

                // Once a day: a second time the server refuses, and nothing more is given.
                game.Do("tap DialogGuildMain gevGetAttendanceReward");
                Assert.StartsWith("You have already received today's guild attendance reward.", Message(game));
                Assert.Equal(world.StartGuildCoin + 11, me.GuildCoin);
                Assert.Equal(world.StartGuildPoint + 6, lions.Point);
            }
        }

        [Fact]
        public void GuildShopSellsForGuildCoins()
        {
            using (var game = new GameHost())
            {
                GameServer.World world = game.Server.World;
                OpenOwnGuild(game, "Lions");
                GameServer.Account me = Me(game);

                // The guild shop: its refresh costs gems, doubling with each refresh of the day.
                game.Do("tap DialogGuildMain gevGuildShop");
                game.RunUntil(() => game.IsActive("GuildShopItem"));
                Assert.Equal("100", game.Label("DialogGuildShop", "coin"));
                game.Do("tap DialogGuildShop gevRefresh");
                game.RunUntil(() => CommonPayBox.instance.isOpen);
                game.Do("tap DialogPayBox gevPayment2Clicked");
                game.RunUntil(() => Account.instance.guildShopRefreshCount == 1);
                Assert.Equal(world.StartCash - 100, me.Cash);
                Assert.Equal(me.Cash, Account.instance.cash);

                // The potions sell for 50 coins, as many a day as the table says; the next item waits
                // for a better guild shop.
                int potionsBefore = me.Item(152043521)?.itemCount ?? 0;
                Tap(Shown<GuildShopItem>(i => (uint)i.shopCode == 1426063361U), "gevClicked");
                game.RunUntil(() => CommonPayBox.instance.isOpen);
                game.Do("tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => Account.instance.guildCoin == 50);
                Assert.Equal(50U, me.GuildCoin);
                Assert.Equal(potionsBefore + 10, me.Item(152043521).itemCount);
                Assert.Equal("50", game.Label("DialogGuildShop", "coin"));
                Tap(Shown<GuildShopItem>(i => (uint)i.shopCode == 1426063362U), "gevClicked");
                Assert.Equal(string.Format(L10n.getText("txt_msg_guild_shop_slot_lock"), 2), Message(game));

                // Bought again, the coins are spent; with none left the pay box itself refuses.
                Tap(Shown<GuildShopItem>(i => (uint)i.shopCode == 1426063361U), "gevClicked");
                game.Do("tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => Account.instance.guildCoin == 0);
                Assert.Equal(potionsBefore + 20, me.Item(152043521).itemCount);
                Tap(Shown<GuildShopItem>(i => (uint)i.shopCode == 1426063361U), "gevClicked");
                game.Do("tap DialogPayBox gevPurchaseClicked");
                Assert.StartsWith("Not enough guild coins.", Message(game));
                Assert.Equal(potionsBefore + 20, me.Item(152043521).itemCount);
            }
        }

        // The player walks to the place of the guild hall's object that the n-th row of the
        // development list shows.
        static void WalkTo(GameHost game, int row)
        {
            game.Do("tap DialogLobby gevShowGuildHallItemDevelopmentList");
            game.RunUntil(() => game.IsActive("GuildHallItemDevelopmentIcon"));
            game.Do("tap GuildHallItemDevelopmentIcon#" + row + " gevGotoGuildItem");
        }

        [Fact]
        public void GuildHallObjectUpgraded()
        {
            using (var game = new GameHost())
            {
                GameServer.GuildRecord lions = OpenOwnGuild(game, "Lions");

                // The guild hall of the guild's level opens from the guild's dialog.
                game.Do("tap DialogGuildMain gevGuildHall");
                game.RunUntil(() => game.scene == "GH_Hall_1" && game.IsActive("DialogLobby") && SquareManager.instance.localPlayer != null);
                Settle(game);
                game.Do("tap DialogLobby gevGuildHallHelpPage");
                Assert.True(game.IsActive("HelpPage"));
                game.Do("tap HelpPage gevClose");

                // The development list; the player walks to the bonfire, whose menu opens there, and
                // starts its upgrade for the guild points of the guild hall table.
                WalkTo(game, 2);
                game.RunUntil(() => game.IsActive("GuildHallItemInfoPopup"));
                game.Do("tap GuildHallItemInfoPopup gevLevelUp", "tap GuildHallItemLevelUpPopup gevLevelUp");
                game.RunUntil(() => Account.instance.guild.guildInfo.objectId == 2);
                Assert.Equal(game.Server.World.StartGuildPoint - 1000, lions.Point);
                Assert.Equal(lions.Point, Account.instance.guild.guildInfo.guildPoint);

                // Cancelled, the points come back.
                game.Do("tap GuildHallItemLevelUpPopup gevCancel");
                Yes(game);
                game.RunUntil(() => Account.instance.guild.guildInfo.objectId == 0);
                Assert.Equal(game.Server.World.StartGuildPoint, lions.Point);

                // Started again, it keeps the next upgrade (the orb's) waiting.
                game.Do("tap GuildHallItemLevelUpPopup gevLevelUp");
                game.RunUntil(() => Account.instance.guild.guildInfo.objectId == 2);
                game.Do("tap GuildHallItemLevelUpPopup gevClose");
                WalkTo(game, 4);
                game.RunUntil(() => game.IsActive("GuildHallItemInfoPopup"));
                game.Do("tap GuildHallItemInfoPopup gevLevelUp", "tap GuildHallItemLevelUpPopup gevLevelUp");
                Assert.StartsWith("An upgrade is already running.", Message(game));

                // Its time passed, the bonfire's upgrade completes when the player comes to it again
                // (the player goes to the lobby and back to the hall).
                lions.UpgradeEndUTC = System.DateTime.UtcNow.AddSeconds(-1);
                game.Do("tap GuildHallItemLevelUpPopup gevClose", "tap DialogLobby gevReturnToLobby");
                game.RunUntil(() => game.scene == "Lobby" && game.IsActive("DialogLobby"));
                game.Do("tap DialogLobby gevGuild");
                game.RunUntil(() => game.IsActive("DialogGuildMain"));
                game.Do("tap DialogGuildMain gevGuildHall");
                game.RunUntil(() => game.scene == "GH_Hall_1" && game.IsActive("DialogLobby") && SquareManager.instance.localPlayer != null);
                Settle(game);
                WalkTo(game, 2);
                game.RunUntil(() => Account.instance.guild.guildInfo.getGuildObjectLevel(GuildHallItemType.BonFire) == 2);
                Assert.Equal(2, lions.Objects[2]);
                Assert.Equal(0, lions.UpgradingObject);
                Assert.Equal(game.Server.World.StartGuildPoint - 1000, lions.Point);
            }
        }

        [Fact]
        public void CampfiresLitAndWarmedAt()
        {
            using (var game = new GameHost())
            {
                GameServer.World world = game.Server.World;
                GameServer.GuildRecord lions = world.MakeGuild(world.Login("2:tester1"), "Lions", "Guildmark01", "Brave ones");
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account me = Me(game);

                // The lobby's first campfire: the player walks there, lights it for gold, sits by it
                // and after its charge has its buff.
                game.RunUntil(() => Active<SquareBonfireHeadMessageHelper>().Count() == 3);
                game.Do("wait 1", "tap SquareBonfireHeadMessageHelper#1 gevGotoBonfire");
                game.RunUntil(() => CommonPayBox.instance.isOpen);
                game.Do("tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => me.List("buffs").Count > 0);
                Assert.Equal(world.StartGold - 1000, me.Gold);
                Assert.Equal("tester1", world.ChannelCampfires(ChatManager.instance.currentChannelId)[1].Nickname);
                Assert.Contains(me.List("buffs"), b => ((GameServer.BuffRecord)b).buffCode == 268435969);
                // The lobby's buff icons list it by name.
                game.RunUntil(() => Account.instance.buffList.Count == me.List("buffs").Count);
                game.Do("tap BuffIconListInLobby gevOpenBuffInfoList");
                Assert.Contains(Active<BuffInfoIcon>(), i => ((UILabel)Player.GetMember(Player.GetMember(i, "guiLinker"), "nameLabel")).text == L10n.getDataCodeName((DataCode.Value)268435969));
                game.Do("tap DialogBuffInfoList gevClose");

                // The guild's campfire in the guild hall, lit at its bonfire for gold less the orb's
                // discount; sitting by it gives the bonfire's buff.
                game.Do("tap DialogLobby gevGuild");
                game.RunUntil(() => game.IsActive("DialogGuildMain"));
                game.Do("tap DialogGuildMain gevGuildHall");
                game.RunUntil(() => game.scene == "GH_Hall_1" && game.IsActive("DialogLobby") && SquareManager.instance.localPlayer != null);
                Settle(game);
                game.RunUntil(() => (bool)Player.GetMember(ChatManager.instance, "_isGuildChannelEntered"));
                WalkTo(game, 2);
                game.RunUntil(() => game.IsActive("GuildHallItemInfoPopup"));
                game.Do("tap GuildHallItemInfoPopup gevAdditionalction");
                game.RunUntil(() => CommonPayBox.instance.isOpen);
                game.Do("tap DialogPayBox gevPurchaseClicked");
                GuildHallItemController hall = SquareManager.instance.guildHallItemController;
                game.RunUntil(() => hall.guildBonFire != null && hall.guildBonFire.isOnFire);
                Assert.Equal("tester1", lions.CampfireNickname);
                Assert.Equal(world.StartGold - 1000 - 950, me.Gold);
                game.RunUntil(() => me.List("buffs").Any(b => ((GameServer.BuffRecord)b).endTimeUTC == lions.CampfireEndUTC));
                Assert.Contains(me.List("buffs"), b => ((GameServer.BuffRecord)b).buffCode == lions.CampfireBuff && ((GameServer.BuffRecord)b).endTimeUTC == lions.CampfireEndUTC);
            }
        }

        [Fact]
        public void GuildTotalWarLobbyPartiesAndRewards()
        {
            using (var game = new GameHost())
            {
                // Two supporters; the day's five battles played, 60,000 damage of the week (the battles
                // are the modes').
                GameServer.World world = game.Server.World;
                GameServer.Account me = world.Login("2:tester1");
                me.AddSupporter(67134721);
                me.AddSupporter(67134977);
                me.GuildTotalWarPlays = 5;
                me.GuildTotalWarDayUTC = System.DateTime.UtcNow;
                GameServer.GuildRecord lions = OpenOwnGuild(game, "Lions");
                lions.TotalWarDamage[me.Id] = 60000;
                // From 23:30 the lobby lets no battle start: the device's clock stands two hours earlier then,
                // and the guild's screen reads an attendance received the day before (the least date, never
                // received, cannot be taken two hours back).
                if (TimeManager.serverTime.Hour == 23)
                {
                    lions.RewardReceived[me.Id] = System.DateTime.UtcNow.AddDays(-1);
                    game.Do("tap DialogGuildMain closeDialogMenu", "tap DialogLobby gevGuild");
                    game.RunUntil(() => game.IsActive("DialogGuildMain"));
                    Settle(game);
                    typeof(TimeManager).GetField("_timezoneOffset", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, 2);
                }

                // The lobby: no ticket left; the guild's damage reaches the first two boxes of the
                // cooperation, taken one, then all the rest, each for guild coins and guild points.
                game.Do("tap DialogGuildMain gevTotlaWar");
                Component lobby = Player.Find("DialogGuildTotalWarLobby");
                game.RunUntil(() => (int)Player.GetMember(lobby, "_maxReceivableReward") == 1);
                Assert.Equal(0, (int)Player.GetMember(lobby, "_remainTicketCount"));
                Tap(Shown<GuildTotalWarRewardBoxButton>(b => true), "gevOpenRewardPopup");
                game.RunUntil(() => Account.instance.guildCoin == world.StartGuildCoin + 10);
                game.RunUntil(() => Active<DialogPostRewardItem>().Count() == 2);
                game.Do("tap GuildTotalWarReward gevClose", "tap GuildTotalWarCooperation gevReceiveAll");
                game.RunUntil(() => Account.instance.guildCoin == world.StartGuildCoin + 30);
                Assert.Equal(world.StartGuildCoin + 30, me.GuildCoin);
                Assert.Equal(world.StartGuildPoint + 15, lions.Point);
                game.Do("tap GuildTotalWarReward gevClose", "tap GuildTotalWarCooperation gevReceiveAll");
                Assert.Equal(L10n.getText("txt_msg_guildtotalwar_no_reward"), Message(game));

                // The first team filled by the party editor; leaving the lobby saves the teams.
                game.Do("tap DialogGuildTotalWarLobby gevEditGuildTotalWarParty", "tap DialogGuildTotalWarEditParty gevAutoSet",
                    "tap DialogGameInfoUI#1 gevClose", "tap DialogGameInfoUI#1 gevClose");
                game.RunUntil(() => me.Parties.ContainsKey(201));
                Assert.Equal(2, me.Parties[201].Count(id => id != 0));

                // The week over, the guild ranked first (the lobby, opened again, asks when its tab is
                // touched): the competition's reward once.
                lions.TotalWarWeekUTC = lions.TotalWarWeekUTC.AddDays(-7);
                game.Do("tap DialogGuildMain gevTotlaWar", "tap DialogGuildTotalWarLobby gevShowGuildCooperation");
                game.RunUntil(() => (int)Player.GetMember(lobby, "_hasPrevBattle") == 1);
                game.Do("tap DialogGuildTotalWarLobby gevShowGuildCompetition");
                game.RunUntil(() => (int)Player.GetMember(lobby, "_prevRank") == 1);
                Assert.Empty(lions.TotalWarDamage);
                game.Do("tap GuildTotalWarCompetition gevShowRanking", "tap GuildTotalWarRankInfo gevShowPrevWeeklyRanking");
                game.RunUntil(() => Active<GuildTotalWarRankInfoItem>().Count() == 2);
                game.Do("tap GuildTotalWarRankInfo gevClose");
                game.Do("tap GuildTotalWarCompetition gevReceiveReward");
                game.RunUntil(() => Account.instance.guildCoin == world.StartGuildCoin + 130);
                Assert.Equal(world.StartGuildPoint + 65, lions.Point);
                game.Do("tap GuildTotalWarReward gevClose", "tap GuildTotalWarCompetition gevReceiveReward");
                Assert.StartsWith("There is no guild total war reward to receive.", Message(game));

                // A ticket bought for gems, the battle starts with it.
                game.Do("tap DialogGuildTotalWarLobby gevGotoGuildTotalWar");
                game.RunUntil(() => CommonPayBox.instance.isOpen);
                game.Do("tap DialogPayBox gevPayment2Clicked");
                game.RunUntil(() => game.scene == "Stage_GuildTotalWar" && game.IsActive("HudController"));
                Assert.NotEqual(0U, me.GuildTotalWarPlaying);
                Assert.Equal(world.StartCash - 100, me.Cash);
                Assert.Equal(5, me.GuildTotalWarPlays);
            }
        }
    }
}
