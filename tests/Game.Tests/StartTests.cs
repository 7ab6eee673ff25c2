using System;
using System.Linq;
using Rs2;
using Xunit;
using static Game.Tests.GameHost;

namespace Game.Tests
{
    // The program's start: title (patch step, data tables, terms), dev login, nickname, character
    // create and select, lobby - through the game's own classes, driven by the device's touches.
    public class StartTests
    {
        [Fact]
        public void StartToLobby()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");

                // The game holds the account and its avatar.
                Account account = Account.instance;
                Assert.Equal("tester1", account.accountNick);
                Assert.Equal("Robin", account.activeAvatar.name);
                Assert.Equal(JobType.Value.Archer, account.activeAvatar.jobType);

                // The server has the nickname and the avatar of the chosen job, now selected.
                GameServer.Account stored = game.Server.World.Accounts.Values.Single();
                Assert.Equal("tester1", stored.Nickname);
                GameServer.Avatar avatar = stored.Avatars.Single();
                Assert.Equal("Robin", avatar.Name);
                Assert.Equal((uint)AvatarJob.getPlayerDataCodeByJob(JobType.Value.Archer), avatar.PlayerCode);
                Assert.Equal(avatar.Id, stored.CurrentAvatar);

                // The lobby shows the avatar's level and job name from the data tables.
                Assert.Equal("Lv1 Archer", game.Label("DialogLobby", "levelAndJob"));
            }
        }

        // The server's game events that began three days ago, each on all day: a daily one and a
        // weekly one of every weekday are on today, so the lobby's buff list shows their buffs; a
        // one-time one is over.
        [Fact]
        public void EventBuffsShowOnTheirDays()
        {
            using (var game = new GameHost())
            {
                DateTime start = DateTime.Now.Date.AddDays(-3).ToUniversalTime();
                var events = game.Server.World.List("events");
                events.Add(new { eventId = 1, type = 1, cycleType = 2, cycleValue = 0, startDayUTC = start, endDayUTC = start.AddDays(7), startTimeInDay = "00:00:00", durationAtOnce = "23:59:59", value = 268436225 });
                events.Add(new { eventId = 2, type = 1, cycleType = 3, cycleValue = 127, startDayUTC = start, endDayUTC = start.AddDays(7), startTimeInDay = "00:00:00", durationAtOnce = "23:59:59", value = 268436737 });
                events.Add(new { eventId = 3, type = 1, cycleType = 1, cycleValue = 0, startDayUTC = start, endDayUTC = start, startTimeInDay = "00:00:00", durationAtOnce = "23:59:59", value = 268436993 });
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                game.RunUntil(() => Account.instance.gameEventInfoList.Count == 3);

                game.Do("tap BuffIconListInLobby gevOpenBuffInfoList");
                var names = Active<BuffInfoIcon>().Select(i => ((UILabel)Player.GetMember(Player.GetMember(i, "guiLinker"), "nameLabel")).text).ToList();
                Assert.Contains("Defense Up", names);
                Assert.Contains("Training", names);
                Assert.DoesNotContain("Vitality", names);
            }
        }

        // The lobby's screen with no finger on it: it stays for a while, then fades so the square
        // shows. A drag across the player's avatar turns it.
        [Fact]
        public void LobbyFadesWhenIdleAndTurnsTheAvatarOnDrag()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                game.RunUntil(() => SquareManager.instance.localPlayer != null && SquareManager.instance.localPlayer.GetComponent<HomeRotate>() != null);
                UIPanel lobby = DialogLobby.instance.GetComponent<UIPanel>();

                game.Do("wait 60");
                Assert.Equal(1f, lobby.alpha);
                game.Do("wait 360");
                Assert.Equal(0f, lobby.alpha, 3);

                UnityEngine.Transform avatar = SquareManager.instance.localPlayer.transform;
                UnityEngine.Quaternion before = avatar.localRotation;
                UICamera.Notify(avatar.gameObject, "OnDrag", new UnityEngine.Vector2(-40f, 0f));
                Assert.Equal(20f, UnityEngine.Quaternion.Angle(before, avatar.localRotation), 2);
            }
        }

        [Fact]
        public void NicknameIsRefusedWhenTooShortOrTaken()
        {
            using (var game = new GameHost())
            {
                GameServer.Account other = game.Server.World.Login("other");
                other.Nickname = "tester1";
                game.LoginAsNewAccount("tester1");

                // Too short: the dialog says so and clears the field; nothing reaches the server.
                game.Do("type CreateNickName mInput a", "tap CreateNickName gevOK_CreateNicName");
                Assert.True(CommonMessageBox.instance.isOpen, Player.Screens());
                Assert.Equal("", ((UIInput)Player.GetMember(Player.Find("CreateNickName"), "mInput")).value);
                game.Do("tap DialogMessageBox gevOkClicked");

                // Taken by another account: the server refuses, the game shows the error and keeps
                // the dialog open; the account has no nickname yet.
                game.Do("type CreateNickName mInput tester1", "tap CreateNickName gevOK_CreateNicName");
                game.RunUntil(() => CommonMessageBox.instance.isOpen);
                Assert.Equal("That name is already taken.\n(4)", game.Label("DialogMessageBox", "bodyLabel"));
                Assert.True(game.IsActive("CreateNickName"));
                GameServer.Account mine = game.Server.World.Accounts.Values.Single(a => a != other);
                Assert.Equal("", mine.Nickname);
                game.Do("tap DialogMessageBox gevOkClicked");

                // A free name is taken and character create follows.
                game.Do("type CreateNickName mInput tester2", "tap CreateNickName gevOK_CreateNicName");
                game.RunUntil(() => game.IsActive("UICharacterCreate"));
                Assert.Equal("tester2", mine.Nickname);
            }
        }

        [Fact]
        public void FacebookAndGoogleSignInDoNotLogIn()
        {
            using (var game = new GameHost())
            {
                game.RunUntil(() => game.IsActive("Four33Terms"));
                game.Do("tap Four33Terms gevAgreement", "wait 30");

                // No account is signed in on this device: the title stays where it was.
                game.Do("tap TitleSceneController gevFacebookLogin", "wait 100",
                        "tap TitleSceneController gevGooglePlayLogin", "wait 100");
                Assert.False(((UnityEngine.GameObject)Player.GetMember(Player.Find("TitleSceneController"), "touchMessage")).activeSelf);
                Assert.False(SessionManager.instance.isLoggedIn);
                Assert.Empty(game.Server.World.Accounts);
            }
        }
    }
}
