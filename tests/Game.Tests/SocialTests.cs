using System.Linq;
using Rs2;
using Xunit;
using static Game.Tests.GameHost;

namespace Game.Tests
{
    // The social contents from the lobby: friends, post, attendance, achievements, quests, settings -
    // driven by the device's touches, against the server stand-in.
    public class SocialTests
    {
        [Fact]
        public void FriendRequestAccepted()
        {
            using (var game = new GameHost())
            {
                GameServer.Account other = OtherPlayer(game, "tester2", "Marian");
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account me = Me(game);

                // The other player asks; the friends dialog's requests tab shows it, and the player
                // accepts it.
                game.Server.World.RequestFriend(other, me);
                game.Do("tap DialogLobby gevFriends");
                game.RunUntil(() => game.IsActive("DialogFriend") && game.Label("DialogFriend", "friendsCount") == "0/50");
                game.Do("tap DialogFriend gevTabAcceepFriends");
                game.RunUntil(() => Account.instance.requestedFriends.ContainsKey(other.Id) && game.IsActive("DialogFriendsItem"));
                Assert.Equal("tester2", game.Label("DialogFriend", "levelAndName"));
                game.Do("tap DialogFriendsItem gevAcceptFriend");
                Yes(game);
                game.RunUntil(() => Account.instance.friends.ContainsKey(other.Id));

                // Both are friends of each other on the server; the request is gone.
                Assert.True(me.Friends.ContainsKey(other.Id));
                Assert.True(other.Friends.ContainsKey(me.Id));
                Assert.Empty(other.FriendRequests);
                Assert.Empty(Account.instance.requestedFriends);

                // The friends tab lists the friend with its character.
                game.Do("tap DialogFriend gevTabGameFriends");
                game.RunUntil(() => game.Label("DialogFriend", "levelAndName") == "tester2");
                Assert.Equal("1/50", game.Label("DialogFriend", "friendsCount"));
                Assert.Equal("Marian", game.Server.World.FindAvatar(Account.instance.friends[other.Id].avatarId).Name);

                // A cash point to all friends; then no second gift today, to one or to all.
                game.Do("tap DialogFriend gevSendAll");
                Yes(game);
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal("You sent your friends 1 cash points.", game.Label("DialogMessageBox", "bodyLabel"));
                Assert.Equal(1u, me.CashPoint);
                Assert.NotEqual(System.DateTime.MinValue, me.Friends[other.Id].SentUTC);
                game.Do("tap DialogMessageBox gevOkClicked", "tap DialogFriend gevSendAll");
                Assert.Equal("You have already sent cash points to all your friends today.", game.Label("DialogMessageBox", "bodyLabel"));
                game.Do("tap DialogMessageBox gevOkClicked", "tap DialogFriendsItem gevSendFatigue");
                Yes(game);
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal("You have already sent a gift today.\n(2007)", game.Label("DialogMessageBox", "bodyLabel"));
                game.Do("tap DialogMessageBox gevOkClicked");
                Assert.Equal(1u, me.CashPoint);

                // Removing the friend ends it for both.
                game.Do("tap DialogFriendsItem gevDeleteOrReject");
                Yes(game);
                game.RunUntil(() => Account.instance.friends.Count == 0);
                Assert.Empty(me.Friends);
                Assert.Empty(other.Friends);
                Assert.Equal("0/50", game.Label("DialogFriend", "friendsCount"));
            }
        }

        [Fact]
        public void FriendSearchFindsOthersOnly()
        {
            using (var game = new GameHost())
            {
                GameServer.Account other = OtherPlayer(game, "tester2", "Marian");
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                game.Do("tap DialogLobby gevFriends", "tap DialogFriend gevSearchFriends");

                // Oneself and an empty name are refused on the device; an unknown name by the
                // server, with its message.
                var messages = new System.Collections.Generic.List<string>();
                foreach (string name in new[] { "tester1", "" })
                {
                    SetSearchName(name);
                    game.Do("tap DialogFriendsSearch gevSearchFriends");
                    messages.Add(game.Label("DialogMessageBox", "bodyLabel"));
                    game.Do("tap DialogMessageBox gevOkClicked");
                }
                Assert.Equal(new[] { "You cannot search for yourself.", "Enter at least 2 characters." }, messages);
                SetSearchName("nobody");
                game.Do("tap DialogFriendsSearch gevSearchFriends");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Contains("There is no player of that name.", game.Label("DialogMessageBox", "bodyLabel"));
                game.Do("tap DialogMessageBox gevOkClicked");

                // The other player is found and asked; the server holds the request, the player's
                // list of sent requests shows it.
                SetSearchName("tester2");
                game.Do("tap DialogFriendsSearch gevSearchFriends");
                game.RunUntil(() => game.IsActive("DialogFriendsItem"));
                game.Do("tap DialogFriendsItem gevProposeFriend");
                Yes(game);
                game.RunUntil(() => Account.instance.requestFriendsByMe.ContainsKey(other.Id));
                Assert.True(Me(game).FriendRequests.ContainsKey(other.Id));
                Assert.Equal(new[] { Me(game).Id }, game.Server.World.FriendRequestsTo(other).Select(a => a.Id));

                // The request is withdrawn from the list of those sent; the other player's own
                // request is rejected.
                game.Do("tap DialogFriend gevTabAcceepFriends", "tap DialogFriend gevSubTabMyRequests", "tap DialogFriendsItem gevDeleteOrReject");
                Yes(game);
                game.RunUntil(() => Me(game).FriendRequests.Count == 0 && Account.instance.requestFriendsByMe.Count == 0);
                game.Server.World.RequestFriend(other, Me(game));
                game.Do("tap DialogFriend gevSubTabOtherReuqests");
                game.RunUntil(() => Account.instance.requestedFriends.ContainsKey(other.Id) && game.IsActive("DialogFriendsItem"));
                game.Do("tap DialogFriendsItem gevDeleteOrReject");
                Yes(game);
                game.RunUntil(() => other.FriendRequests.Count == 0 && Account.instance.requestedFriends.Count == 0);
                Assert.Empty(Me(game).Friends);

                // Now the other player is recommended; its row shows the info of its character.
                game.Do("tap DialogFriend gevRefresh");
                System.Func<DialogFriendsItem> recommended = () => Shown<DialogFriendsItem>(i => i.GetComponentInParent<DialogFriendsSearch>() == null
                    && ((UILabel)Player.GetMember(Player.GetMember(i, "guiCommon"), "levelAndName")).text == "tester2");
                game.RunUntil(() => recommended() != null);
                Tap(recommended(), "gevFriendDetail");
                game.RunUntil(() => game.IsActive("DialogEquipment") && game.Label("DialogEquipment", "levelName") == "[FFED00]Lv1[-] Marian");
                Assert.Equal("[5CFF29]tester2[-]", game.Label("DialogEquipment", "exName"));
            }
        }

        // Gold, shoes (stamina), the supporter selection coupon of the welcome gift, and the
        // supporter of its group chosen.
        const uint GoldCode = 155713537;
        const uint ShoesCode = 154664961;
        const uint SelectionCoupon = 161480705;
        const uint Lyra = 67134977;

        // The town quests of the quest table: clear a stage, hold 10,000 gold.
        const uint FirstSteps = 587202561;
        const uint Savings = 587202562;

        [Fact]
        public void PostRewardInMailbox()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                uint start = stored.Gold;

                // The day's attendance rewards came by post: 1000 gold (the first day of the book)
                // and 500 (the first day of the event), beside the four welcome gifts.
                OpenPost(game);
                Assert.Equal(6, Account.instance.posts.Count);
                game.Do("tap DialogPost gevGoldTab");
                game.RunUntil(() => Shown<PostItem>(p => p.postData.itemCount == 500) != null);
                Tap(Shown<PostItem>(p => p.postData.itemCount == 500), "gevAcquire");
                game.RunUntil(() => game.IsActive("DialogPostReward"));
                Assert.Equal(start + 500, stored.Gold);
                Assert.Equal(5, stored.Posts.Count());
                Assert.Equal(5, Account.instance.posts.Count);

                // The gold is counted once, when the reward box is confirmed, and the label grows.
                game.Do("tap DialogPostReward gevRewardOK");
                Assert.Equal(start + 500, Account.instance.gold);
                game.RunUntil(() => game.Label("DialogLobby", "goldText") == (start + 500).ToString("N0"));

                // The rest of the gold at once.
                game.Do("tap DialogPost gevAcquireAllItem");
                game.RunUntil(() => game.IsActive("DialogPostReward"));
                game.Do("tap DialogPostReward gevRewardOK");
                Assert.Equal(start + 1500, stored.Gold);
                Assert.Equal(start + 1500, Account.instance.gold);
                Assert.DoesNotContain(stored.Posts, p => p.itemCode == GoldCode);
                Assert.DoesNotContain(Account.instance.posts, p => (uint)p.itemCode == GoldCode);
            }
        }

        [Fact]
        public void PostGiftsAndOperatorMessage()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                uint cash = stored.Cash;

                // The event quest (Lyra raised to level 1) is refused before she joins.
                game.Do("tap DialogLobby gevEventQuest", "wait 10", "tap EventQuestItem gevClicked");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal("This event quest is not done yet.\n(2021)", game.Label("DialogMessageBox", "bodyLabel"));
                game.Do("tap DialogMessageBox gevOkClicked", "tap DialogEventQuestPopup gevClose");
                OpenPost(game);

                // Shoes (the avatar's claim) go to the inventory's stack.
                Tap(Shown<PostItem>(p => true), "gevAcquire");
                game.RunUntil(() => game.IsActive("DialogPostReward"));
                game.Do("tap DialogPostReward gevRewardOK");
                Assert.Equal(5, Account.instance.inventory.getItemAmount((DataCode.Value)ShoesCode));
                Assert.Equal(5, stored.Item(ShoesCode).itemCount);

                // The gems of the carrot tab, all at once.
                game.Do("tap DialogPost gevCarrotTab", "tap DialogPost gevAcquireAllItem");
                game.RunUntil(() => game.IsActive("DialogPostReward"));
                game.Do("tap DialogPostReward gevRewardOK");
                Assert.Equal(cash + 100, stored.Cash);
                Assert.Equal(cash + 100, Account.instance.cash);

                // The selection coupon: the player picks the second supporter of its group, which
                // joins the account.
                game.Do("tap DialogPost gevSummonTab");
                Tap(Shown<PostItem>(p => p.postData.itemCode == (DataCode.Value)SelectionCoupon), "gevAcquire");
                game.RunUntil(() => Active<SupporterCardItem>().Count() == 3);
                game.Do("wait 1", "tap SupporterCardItem#2 OnClick", "tap SupporterSelectionPopup gevSelectSupporter", "tap DialogPayBox gevPurchaseClicked");
                game.RunUntil(() => game.IsActive("DialogSummonSupporter"));
                Assert.Equal(Lyra, stored.Supporters.Single().npcCode);
                Assert.NotNull(Account.instance.getSupporter((DataCode.Value)Lyra));
                Assert.DoesNotContain(stored.Posts, p => p.itemCode == SelectionCoupon);

                // The operator's welcome message, read once.
                game.Do("tap DialogSummonSupporter gevClose", "tap DialogPost gevGmMsgTab", "tap GmMessageItem gevRead");
                Assert.Equal("Welcome! Your first gifts wait in the post box.", game.Label("GmMessagePopup", "message"));
                game.RunUntil(() => stored.List("messages").OfType<GameServer.GmMessageRecord>().Single().isRead == 1);

                // With Lyra, the event quest's gems come by post, once.
                game.Do("tap DialogLobby gevEventQuest", "wait 10");
                Assert.Equal("Raise Lyra to level 1.", game.Label("EventQuestItem", "type"));
                game.Do("tap EventQuestItem gevClicked");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal("The reward was sent to your post box.", game.Label("DialogMessageBox", "bodyLabel"));
                Assert.Single(stored.Posts, p => p.itemCode == 156237825 && p.itemCount == 50);
                game.RunUntil(() => game.Label("DialogEventQuestPopup", "count") == "1/1");
            }
        }

        [Fact]
        public void SettingsCouponPushAndLogout()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                OpenSettings(game);
                game.Do("tap SettingsController gevCoupon");

                // An unknown code is refused by the server with its message; the welcome coupon sends
                // its gift by post, once.
                var messages = new System.Collections.Generic.List<string>();
                foreach (string code in new[] { "NOSUCHCOUPON0000", "WELCOMEGIFT00001", "WELCOMEGIFT00001" })
                {
                    game.Do("type SettingsCouponPopup couponInput " + code, "tap SettingsCouponPopup gevSendCoupon");
                    game.RunUntil(() => CommonMessageBox.instance.isOpen);
                    messages.Add(game.Label("DialogMessageBox", "bodyLabel"));
                    game.Do("tap DialogMessageBox gevOkClicked");
                    if (!game.IsActive("SettingsCouponPopup")) game.Do("tap SettingsController gevCoupon");
                }
                Assert.Equal(new[] { "There is no such coupon.\n(2008)", "The coupon was used; its gift is in your post box.", "You have already used this coupon.\n(2009)" }, messages);
                Assert.Single(stored.Posts, p => p.itemCode == 156237825 && p.itemCount == 300);

                // The notifications turned off (day and night) reach the server when the settings
                // close.
                game.Do("tap SettingsCouponPopup gevClose", "tap SettingsController gevPushOffClicked");
                Assert.StartsWith("Notifications are off since ", game.Label("DialogMessageBox", "bodyLabel"));
                ((UIToggle)Player.GetMember(Player.Find("SettingsController"), "pushOn")).value = false;
                game.Do("tap DialogMessageBox gevOkClicked", "tap SettingsController gevClose");
                game.RunUntil(() => stored.PushOption == 0);

                // The platform link: the sign-in stand-in is not signed in, so the account stays
                // unlinked.
                int platforms = stored.LinkedPlatforms.Count;
                game.Do("tap HudController gevOptionButtonClicked", "tap SettingsController gevDefaultPlatformLink");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal("The Google Play link was cancelled.", game.Label("DialogMessageBox", "bodyLabel"));
                Assert.Equal(platforms, stored.LinkedPlatforms.Count);
                game.Do("tap DialogMessageBox gevOkClicked", "tap SettingsController gevClose");

                // A logout, confirmed, ends the session and goes back to the title.
                game.Do("tap HudController gevOptionButtonClicked", "tap SettingsController gevLogout", "tap AndroidDialog onYes");
                TitleReady(game);
                Assert.Empty(game.Server.World.Sessions);
            }
        }

        [Fact]
        public void QuestAcceptedAndCleared()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Avatar avatar = Stored(game).Avatars.Single();

                // The quest menu sends the player to the town quests' NPC, whose board opens.
                game.OpenQuestBoard(SquareEventType.DailyQuest, "gevDailyQuest");
                game.RunUntil(() => Active<DialogQuestListItem>().Count() == 2);
                Assert.Equal("Elda", game.Label("DialogQuestPopup", "npcName"));

                // "Savings" (hold 10,000 gold) is done as soon as it is taken; its reward comes by post.
                game.Do("tap DialogQuestListItem#2 gevQuestItemPressed", "tap DialogQuestPopup gevQuestItemButtonPressed");
                game.RunUntil(() => GameServer.AvatarQuests.Quests(avatar).Single(q => q.quest_code == Savings).is_accepted == 1);
                game.RunUntil(() => Account.instance.questMgr.getQuestInfo((DataCode.Value)Savings).questState == QuestState.HasReward);
                game.Do("tap DialogQuestPopup gevQuestItemButtonPressed");
                game.RunUntil(() => game.IsActive("DialogQuestRewardPopup"));
                Assert.Equal(1, GameServer.AvatarQuests.Quests(avatar).Single(q => q.quest_code == Savings).is_cleared);
                Assert.Single(Stored(game).Posts, p => p.itemCode == GoldCode && p.itemCount == 800);
                game.Do("tap DialogQuestRewardPopup gevConfirm");

                // "First Steps" (clear a stage) is taken; the server refuses its reward before a stage is
                // cleared, and it is given up.
                Tap(Active<DialogQuestListItem>().Single(i => Player.GetMember(i, "questInfo") is QuestInfo q && q.questCode == (DataCode.Value)FirstSteps), "gevQuestItemPressed");
                game.Do("tap DialogQuestPopup gevQuestItemButtonPressed");
                game.RunUntil(() => GameServer.AvatarQuests.Quests(avatar).Single(q => q.quest_code == FirstSteps).is_accepted == 1);
                RequestResultCode refusal = default(RequestResultCode);
                MonoSingleton<SessionManager>.instance.clearQuest(Account.instance.id, Account.instance.activeAvatar.id, (DataCode.Value)FirstSteps, (code, value, retry) => refusal = code);
                game.RunUntil(() => refusal.errorCode != 0);
                Assert.Equal(GameServer.World.QuestNotDone, refusal.errorCode);
                Assert.Equal("This quest is not done yet.\n(2013)", MonoSingleton<SessionManager>.instance.getErrorMessage(refusal));
                game.Do("tap DialogQuestPopup gevQuestItemButtonPressed");
                Yes(game);
                game.RunUntil(() => GameServer.AvatarQuests.Quests(avatar).Single(q => q.quest_code == FirstSteps).is_accepted == 0);

                // The world map's triple star reward is refused before the nation's seven very hard
                // stages.
                game.Do("tap DialogLobby gevScenario", "wait 30", "tap DialogWorldMap gevReceiveTripleStarReward");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal("Not enough stages are cleared for this reward yet.\n(2024)", game.Label("DialogMessageBox", "bodyLabel"));
            }
        }

        [Fact]
        public void AttendanceRewardOnceADay()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);
                Assert.Equal(1, stored.AttendanceDay);
                Assert.Equal(1, stored.AttendanceEventDay);

                // The event's book first, then its day's reward; then the main book and its reward.
                game.Do("tap DialogLobby gevAttendance");
                Assert.Equal("Attendance Event", game.Label("DialogAttendance", "titleLabel"));
                game.Do("tap DialogAttendance gevClose", "wait 2");
                Assert.Equal("500", game.Label("AttendanceAndPvPReward", "count"));
                game.Do("tap AttendanceAndPvPReward gevClose");
                Assert.Equal("Weekly Attendance", game.Label("DialogAttendance", "titleLabel"));
                game.Do("tap DialogAttendance gevClose", "wait 2");
                Assert.Equal("1,000", game.Label("AttendanceAndPvPReward", "count"));
                game.Do("tap AttendanceAndPvPReward gevClose", "tap DialogAttendance gevClose");
                Assert.False(Singleton<DialogBaseOrderController>.instance.hadOpenedMenu(SceneSubType.AttendanceMenu));
                Assert.Equal(new[] { 1000, 500 }, stored.Posts.Where(p => p.itemCode == GoldCode).Select(p => p.itemCount));

                // Asked again the same day, the server refuses; the game passes over it without a
                // message, and no second reward comes.
                MonoSingleton<GameManager>.instance.attendanceCheckManager.reqAttendanceReward();
                game.Do("wait 30");
                Assert.False(CommonMessageBox.instance.isOpen);
                Assert.Equal(1, stored.AttendanceDay);
                Assert.Equal(2, stored.Posts.Count(p => p.itemCode == GoldCode));

                // The book opens again with today checked, and closes at once.
                game.Do("tap DialogLobby gevAttendance", "tap DialogAttendance gevClose");
                Assert.False(Singleton<DialogBaseOrderController>.instance.hadOpenedMenu(SceneSubType.AttendanceMenu));
            }
        }

        // The achievements: a character made (done at once), five stages cleared.
        const uint Newcomer = 318767107;
        const uint Adventurer = 318767105;

        [Fact]
        public void AchievementRewardedOnce()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");

                // The one done is listed first; its reward is taken, and it moves to the end.
                game.Do("tap DialogLobby gevAchievement");
                Assert.Equal(new[] { "Newcomer", "Adventurer", "Veteran" }, Active<AchievementItem>().Select(i => Row(i, "title")));
                Assert.Equal("1 / 1", Row(Active<AchievementItem>().First(), "progressText"));
                game.Do("tap AchievementItem#1 gevAcquire");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal("You received the achievement's reward.", game.Label("DialogMessageBox", "bodyLabel"));
                Assert.Contains(Newcomer, Stored(game).List("achievements").OfType<uint>());
                Assert.True(Account.instance.achieveMgr.getAchievementInfo((DataCode.Value)Newcomer).isRewarded);
                Assert.Equal("Newcomer", Row(Active<AchievementItem>().Last(), "title"));
                game.Do("tap DialogMessageBox gevOkClicked");

                // The server refuses one not done and one rewarded, with their messages.
                var messages = new System.Collections.Generic.List<string>();
                foreach (uint code in new[] { Adventurer, Newcomer })
                {
                    RequestResultCode refusal = default(RequestResultCode);
                    MonoSingleton<SessionManager>.instance.clearAchievement(Account.instance.id, (DataCode.Value)code, (r, value, retry) => refusal = r);
                    game.RunUntil(() => refusal.errorCode != 0);
                    messages.Add(MonoSingleton<SessionManager>.instance.getErrorMessage(refusal));
                }
                Assert.Equal(new[] { "This achievement is not done yet.\n(2015)", "You have already received this achievement's reward.\n(2016)" }, messages);

                // The level up package's reward is refused while the package is not bought (the
                // store stand-in sells nothing).
                game.Do("tap DialogLobby openLevelupPackage");
                Assert.Equal("Not bought", game.Label("PackageGridItem", "stateLabel"));
                game.Do("tap PackageGridItem gevClicked");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal("You have not bought this package.\n(2027)", game.Label("DialogMessageBox", "bodyLabel"));
                Assert.Empty(Stored(game).List("attainments"));
            }
        }

        // The supporters of the bond "Old Friends".
        const uint Garrick = 67134721;
        const int OldFriends = 285212673;

        [Fact]
        public void BondActivatedWithItsSupporters()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);

                // Without its supporters the server refuses the bond, with its message.
                game.Do("tap DialogLobby gevRelationshipMenu");
                Assert.Equal("Old Friends", game.Label("RelationshipItem", "titleLabel"));
                game.Do("tap RelationshipItem gevActivateRelationship");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal("You do not have all the supporters of this bond.\n(2019)", game.Label("DialogMessageBox", "bodyLabel"));
                game.Do("tap DialogMessageBox gevOkClicked");

                // With Garrick and Lyra it is made active, on the server and on the device.
                game.Server.World.Grant(stored, Garrick, 1);
                game.Server.World.Grant(stored, Lyra, 1);
                game.Do("tap RelationshipItem gevActivateRelationship");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal("The bond is active.", game.Label("DialogMessageBox", "bodyLabel"));
                Assert.Equal(OldFriends, stored.List("relationships").OfType<GameServer.BondRecord>().Single().relationshipCode);
                Assert.True(Account.instance.relationshipMgr.relationships[(DataCode.Value)OldFriends].isActivated);
            }
        }

        [Fact]
        public void WithdrawnAccountRestored()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Account stored = Stored(game);

                // The account withdrawn from the settings; the game logs out to the title.
                OpenSettings(game);
                game.Do("tap SettingsController gevWithdrawAccount", "tap DialogMessageBox gevYesClicked");
                game.RunUntil(() => stored.Withdrawn && CommonMessageBox.instance.isOpen);
                game.Do("tap DialogMessageBox gevOkClicked");
                TitleReady(game);

                // Its next login asks to restore it; restored, the game starts again.
                game.Do("tap TitleSceneController gevLanrotoLogin", "type TitleSceneController id tester1", "tap TitleSceneController gevLogin");
                game.RunUntil(() => UnityEngine.Object.FindObjectOfType<AndroidDialog>() != null);
                game.Do("tap AndroidDialog onYes");
                game.RunUntil(() => !stored.Withdrawn && UnityEngine.Object.FindObjectOfType<AndroidMessage>() != null);
                game.Do("tap AndroidMessage onOk");
                TitleReady(game);
            }
        }

        // The settings of the play screen's pause menu, in the first stage.
        static void OpenSettings(GameHost game)
        {
            game.Do("tap DialogLobby gevScenario", "wait 30", "tap WorldMapStageButton#1 OnClick", "wait 10", "tap StageInfoController gevStart");
            game.RunUntil(() => PlayManager.hasInstance() && PlayManager.instance.isPlaying);
            game.Do("tap HudController gevPauseClicked", "tap HudController gevOptionButtonClicked");
        }

        // The post box, once its first reply has opened the first tab.
        static void OpenPost(GameHost game)
        {
            game.Do("tap DialogLobby gevPost");
            game.RunUntil(() => (DialogPost.PostTabType)Player.GetMember(Player.Find("DialogPost"), "tabType") == DialogPost.PostTabType.Shoes
                && Shown<PostItem>(p => true) != null);
        }

        // The title after a logout, once it has loaded the game's data again.
        static void TitleReady(GameHost game)
        {
            game.RunUntil(() => game.scene == "Title" && game.Label("TitleSceneController", "progressLabel") == "100%");
            game.RunUntil(() => !((UnityEngine.GameObject)Player.GetMember(Player.GetMember(Player.Find("TitleSceneController"), "updateInfo"), "root")).activeSelf);
        }

        // A label of a row.
        static string Row(UnityEngine.Component row, string label)
        {
            return ((UILabel)Player.GetMember(Player.GetMember(row, "guiLinker"), label)).text;
        }

        // What the player types in the search popup's name field.
        static void SetSearchName(string name)
        {
            object gui = Player.GetMember(Player.Find("DialogFriendsSearch"), "guiLinker");
            ((UIInput)Player.GetMember(gui, "inputName")).value = name;
        }
    }
}
