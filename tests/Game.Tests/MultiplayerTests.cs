using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Rs2;
using UnityEngine;
using Xunit;
using static Game.Tests.GameHost;

namespace Game.Tests
{
    // Chat, the lobby square and the multiplayer fights, against the server stand-in's chat, match and
    // game room servers. The other player is a second process of the built game, fed the start's input
    // under its own id and data folder, then its own touches.
    public class MultiplayerTests
    {
        // Two games in the lobby: each sees the other in the square and the other's chat message; a
        // whisper reaches its nickname only; the other leaves the square when its game ends.
        [Fact]
        public void ChatAndSquareBetweenTwoGames()
        {
            using (var game = new GameHost())
            using (var other = new OtherGame(game, "tester2", "Marian",
                "wait 1500",
                "tap DialogGameInfoUI gevOpenChatDialog",
                "type ChatInput _input hi there",
                "tap ChatInput onSubmit",
                "wait 600", "wait 600", "wait 600"))
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");

                // The other player appears in the square: its character, under its nickname.
                game.RunUntil(() => other.Avatar != null && SquareManager.instance.getPlayer(other.Avatar.Id) != null);
                Assert.Contains("tester2", SquareLabels());

                // Its message reaches the chat with its nickname.
                game.Do("tap DialogGameInfoUI gevOpenChatDialog");
                game.RunUntil(() => ChatLabels().Contains("hi there"));
                Assert.Contains("tester2", ChatLabels());

                // The player's message and whisper reach the other game's chat dialog.
                game.Do("type ChatInput _input hello", "tap ChatInput onSubmit");
                game.Do("tap ChatDlgCtrl gevSelectWhisperMsg");
                game.Do("type ChatDlgCtrl whisperTarget tester2");
                game.Do("type ChatInput _input a secret", "tap ChatInput onSubmit");
                game.RunUntil(() => other.Output.Contains("message: a secret"));
                Assert.Contains("message: hello", other.Output);

                // Its game ends: it leaves the channel and the square.
                game.RunUntil(() => other.Ended && SquareManager.instance.getPlayer(other.Avatar.Id) == null);
            }
        }

        // The code's messages of a player in the square (here from a chat client under the other
        // player's session): it enters where it stands, heads where it moves to, and goes when it
        // leaves.
        [Fact]
        public void SquarePlayersFollowTheChatMessages()
        {
            using (var game = new GameHost())
            {
                GameServer.Account other = OtherPlayer(game, "tester2", "Marian");
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                game.RunUntil(() => ChatManager.instance.isConnected);

                var client = new Pomelo.DotNetClient.PomeloClient(false);
                string session = game.Server.World.OpenSession(other);
                other.CurrentAvatar = other.Avatars[0].Id;
                ulong avatarId = other.CurrentAvatar;
                client.initClientExtented("127.0.0.1", game.Server.World.ChatPort, 1200, () => client.connect(null, hs =>
                {
                    client.request("connector.entryHandler.enter", Json("sessionId", session, "appear", true,
                        "transform", Json("x", 1.5, "y", 0.0, "z", 2.5, "angle", 90)), reply => { });
                }));
                game.RunUntil(() => SquareManager.instance.getPlayer(avatarId) != null);
                Rs2.Player copy = SquareManager.instance.getPlayer(avatarId);
                Assert.Equal(new Vector3(1.5f, 0f, 2.5f), copy.cachedTransform.position);
                Assert.Contains("tester2", SquareLabels());

                client.request("chat.chatHandler.moveTo", Json("x", 4.0, "y", 0.0, "z", 6.0), reply => { });
                game.RunUntil(() => copy.cachedCharacterMovement.navMeshAgent.destination == new Vector3(4f, 0f, 6f));

                client.disconnect();
                game.RunUntil(() => SquareManager.instance.getPlayer(avatarId) == null);
                Assert.DoesNotContain("tester2", SquareLabels());
            }
        }

        // The PvP dialog from the battle menu shows the server's record of the avatar (league, record,
        // tickets) and its league's ranking. Without a ticket the game offers one for sub cash (refused:
        // none held) or gems (the server takes them); the match then waits until the player cancels
        // it, and asked again, with no opponent it is cancelled with the game's message; each time the
        // server's queue is left.
        [Fact]
        public void PvPTicketAndMatchWithoutOpponent()
        {
            using (var game = new GameHost())
            {
                game.Server.World.StartPvPTickets = 0;
                EnterLobbyAtLevel(game, 15);
                game.Do("tap DialogLobby gevBattle", "wait 30", "tap DialogBattleMenu gevOpenPVP");
                game.RunUntil(() => game.Label("DialogPVP", "lblGrade") == "Bronze");
                Assert.StartsWith("0/5 (", game.Label("DialogPVP", "joinCount"));
                Assert.Equal("0", game.Label("DialogPVP", "winCount"));
                game.RunUntil(() => Player.GetMember(Player.Find("DialogPVP"), "_higherRankingList") != null);
                game.Do("tap DialogPVP gevTabRank", "wait 5");
                Assert.Equal("tester1", Active<DialogPVPItem>().Single().GetComponentsInChildren<UILabel>().Single(l => l.name == "name").text);

                game.Do("tap DialogPVP gevTabMatch", "tap DialogPVP gevPlayMatch");
                Yes(game);
                game.RunUntil(() => CommonPayBox.instance.isOpen);
                Assert.Contains("no PvP ticket", Player.Screens());
                game.Do("tap DialogPayBox gevPayment1Clicked");
                Assert.True(CommonMessageBox.instance.isOpen, Player.Screens());
                game.Do("tap DialogMessageBox gevOkClicked", "tap DialogPVP gevPlayMatch");
                Yes(game);
                game.RunUntil(() => CommonPayBox.instance.isOpen);
                game.Do("tap DialogPayBox gevPayment2Clicked");

                // The ticket is spent on the match: the player waits in the server's queue.
                ulong avatarId = Account.instance.activeAvatar.id;
                game.RunUntil(() => game.Server.Match.PvPQueue.Contains(avatarId));
                Assert.Equal(2900u, Me(game).Cash);
                Assert.Equal(1, game.Server.World.PvP[avatarId].Tickets);
                Assert.True(game.IsActive("PvPMatcher"));

                // The player cancels the match: the server's queue is left, the ticket kept. Asked
                // again, with no opponent in time, the game cancels it with its message.
                game.Do("tap DialogPVP gevCancelMatch");
                game.RunUntil(() => game.Server.Match.PvPQueue.Count == 0 && !game.IsActive("PvPMatcher"));
                Assert.Equal(1, game.Server.World.PvP[avatarId].Tickets);
                game.Do("tap DialogPVP gevPlayMatch");
                Yes(game);
                game.RunUntil(() => game.Server.Match.PvPQueue.Contains(avatarId));
                game.RunUntil(() => CommonMessageBox.instance.isOpen && Player.Screens().Contains("No opponent was found in time"));
                game.RunUntil(() => game.Server.Match.PvPQueue.Count == 0);
                Assert.False(game.IsActive("PvPMatcher"));
            }
        }

        // The season ended (the server settles it): the PvP dialog offers the ranking reward of the
        // avatar's rank, which the server gives once. The raid dialog's ranking lists the accounts by
        // this season's points (its first page, the page around the player), and its rank reward gives
        // the raid coins of the last season's rank once; a second claim is refused with the game's
        // message.
        [Fact]
        public void LastSeasonRewards()
        {
            using (var game = new GameHost())
            {
                GameServer.World world = game.Server.World;
                GameServer.Account second = world.FindAccount(PlayerOfLevel(game, "tester2", "Marian", 15).AccountId);
                (second.RaidScore, second.RaidBattles) = (300, 3);
                EnterLobbyAtLevel(game, 15, (me, robin) =>
                {
                    GameServer.PvPRecord record = world.PvPOf(robin);
                    (record.Win, record.Score) = (1, 10);
                    (me.RaidScore, me.RaidBattles) = (100, 1);
                    world.SeasonStartUTC = world.SeasonStartUTC.AddDays(-7);
                });
                uint gems = Me(game).Cash;
                game.Do("tap DialogLobby gevBattle", "wait 30", "tap DialogBattleMenu gevOpenPVP");
                game.RunUntil(() => ((UIButton)Player.GetMember(Player.GetMember(Player.GetMember(Player.Find("DialogPVP"), "guiLinkMatch"), "guiMyInfo"), "rewardButton")).isEnabled);
                game.Do("tap DialogPVP gevReceiveReward");
                game.RunUntil(() => game.IsActive("PvPRewardPopup"));
                Assert.Equal("Rank 1", game.Label("PvPRewardPopup", "rankTitle"));
                Assert.Equal(gems + 10, Me(game).Cash);
                Assert.Null(world.PvP[Rs2.Account.instance.activeAvatar.id].Reward);
                game.Do("tap PvPRewardPopup gevConfirm", "tap DialogGameInfoUI gevClose", "wait 30");

                // This season's raid points (the last season's were settled).
                lock (world)
                {
                    (second.RaidScore, second.RaidBattles, Me(game).RaidScore, Me(game).RaidBattles) = (200, 2, 100, 1);
                }

                if (!game.IsActive("DialogBattleMenu")) game.Do("tap DialogLobby gevBattle", "wait 30");
                game.Do("tap DialogBattleMenu gevOpenRaid", "wait 60", "tap DialogMultiPlayRaid gevRaidRank", "wait 30");
                Assert.Equal("Rank 2(100.00%)", game.Label("DialogMultiPlayRaid", "raidRank"));
                Assert.Equal(new[] { "tester2", "tester1" }, Active<RaidRankItem>().Select(r => r.GetComponentsInChildren<UILabel>().Single(l => l.name == "name").text));
                game.Do("tap DialogRaidRank gevMyRankPage", "wait 30");
                Assert.Equal(2, Active<RaidRankItem>().Count());
                game.Do("tap DialogRaidRank gevClose");
                game.Do("tap DialogMultiPlayRaid gevRaidRankReward");
                game.RunUntil(() => game.IsActive("AttendanceAndPvPReward"));
                Assert.Equal((50u, 0), (Me(game).RaidCoin, Me(game).RaidRewardRank));
                game.Do("tap AttendanceAndPvPReward gevClose", "wait 30", "tap DialogMultiPlayRaid gevRaidRankReward");
                Assert.Contains("There is no raid rank reward to receive.", Player.Screens());
            }
        }

        // Two games ask for a ranked duel: the match pairs them, each spends a ticket, both enter the
        // room's arena on their teams and fight (with the HUD's auto on) until one falls. Each sees
        // the result screen with the points the server recorded (the winner's); the server recorded
        // the win and the loss; the winner's fifth win sent the win bonus to its post box, and its
        // game tells so; back in the PvP dialog the record shows.
        [Fact]
        public void PvPDuelBetweenTwoGames()
        {
            // Both are of the level that opens PvP (the battle menu's button), four wins from the bonus.
            using (var game = new GameHost())
            using (var other = new OtherGame(game, FourWinsFromBonus(game, PlayerOfLevel(game, "tester2", "Marian", 15)),
                "tap DialogLobby gevBattle", "wait 30", "tap DialogBattleMenu gevOpenPVP", "wait 100",
                "tap DialogPVP gevPlayMatch", "wait 5", "tap DialogMessageBox gevYesClicked",
                "wait 300", "wait 300", "wait 300", "wait 300", "wait 300", "wait 300", "wait 300", "wait 300"))
            {
                EnterLobbyAtLevel(game, 15, (me, robin) => FourWinsFromBonus(game, robin));
                game.RunUntil(() => other.Avatar != null && game.Server.Match.PvPQueue.Contains(other.Avatar.Id));
                game.Do("tap DialogLobby gevBattle", "wait 30", "tap DialogBattleMenu gevOpenPVP", "wait 100", "tap DialogPVP gevPlayMatch");
                Yes(game);

                game.RunUntil(() => game.scene == "Stage_Colosseum" && PlayManager.hasInstance() && PlayManager.instance.isPlaying);
                Assert.Equal(StageType.Value.MultiPlayDual, SceneManager.instance.currentStageType);
                ulong me = Account.instance.activeAvatar.id;
                Assert.Equal(new[] { other.Avatar.Id, me }, game.Server.Rooms.Rooms.Single().Seats.Select(s => s.Avatar.Id));
                if (!PlayManager.instance.isAutoMoving) game.Do("tap HudController gevAutoClicked");

                game.RunUntil(() => game.IsActive("HudPvPController") && !string.IsNullOrEmpty(game.Label("HudPvPController", "pointValue")));
                GameServer.PvPRecord mine = game.Server.World.PvP[me], theirs = game.Server.World.PvP[other.Avatar.Id];
                Assert.Equal((1, 1, 4, 4), (mine.Win + mine.Lose, mine.Win + theirs.Win, mine.Tickets, theirs.Tickets));
                Assert.Equal(mine.Score.ToString(), game.Label("HudPvPController", "pointValue"));
                Assert.Equal(10u, mine.Score + theirs.Score);
                Assert.Equal(mine.Win == 1 ? "Result_Victory" : "Result_Defeat",
                    ((UISprite)Player.GetMember(Player.GetMember(Player.Find("HudPvPController"), "guiResult"), "result")).spriteName);
                game.RunUntil(() => other.Output.Contains("pointValue: " + theirs.Score));
                GameServer.PvPRecord won = mine.Win == 1 ? mine : theirs, lost = mine.Win == 1 ? theirs : mine;
                Assert.Equal((0, 4), (won.WinRewardCount, lost.WinRewardCount));
                Assert.Single(game.Server.World.FindAccount(won.AccountId).Posts, p => p.senderName == "PvP");
                if (mine.Win == 1) game.RunUntil(() => Player.Screens().Contains("The reward was sent to your mailbox."));
                else game.RunUntil(() => other.Output.Contains("The reward was sent to your mailbox."));

                game.Do("tap HudPvPController gevRetry");
                game.RunUntil(() => game.IsActive("DialogPVP") && game.Label("DialogPVP", "winCount") == mine.Win.ToString());
                Assert.Equal(mine.Lose.ToString(), game.Label("DialogPVP", "loseCount"));
            }
        }

        // A friendly duel: the player opens the user info of a player who wrote in the chat and
        // invites it; the other game gets the invitation's mark and accepts it; both are matched to
        // each other and enter the room's arena.
        [Fact]
        public void FriendlyDuelInvitationAccepted()
        {
            using (var game = new GameHost())
            using (var other = new OtherGame(game, "tester2", "Marian", new[] { "wait 1000",
                "tap DialogGameInfoUI gevOpenChatDialog", "type ChatInput _input duel me", "tap ChatInput onSubmit",
                "wait 600", "type ChatInput _input duel me", "tap ChatInput onSubmit", "tap ChatDlgCtrl gevClose",
                "wait 600" }.Concat(AcceptingInvitations(6)).ToArray()))
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                game.Do("tap DialogGameInfoUI gevOpenChatDialog");
                game.RunUntil(() => ChatLabels().Contains("duel me"));
                game.Do("tap ChatMessageBalloon gevNameClicked", "wait 5", "tap DialogOtherUserInfo gevShowUserInfo", "wait 30");
                game.Do("tap DialogEquipment gevFriendlyDual", "wait 5");
                Assert.Contains("Inviting [5CFF29]tester2[-] to a friendly duel...", Player.Screens());

                game.RunUntil(() => game.scene == "Stage_Colosseum" && PlayManager.hasInstance() && PlayManager.instance.isPlaying);
                Assert.Equal(StageType.Value.MultiPlayFriendly, SceneManager.instance.currentStageType);
                Assert.Contains("invites you to a friendly duel", other.Output);
                if (!PlayManager.instance.isAutoMoving) game.Do("tap HudController gevAutoClicked");

                // They fight until one falls; both see the result, and a friendly duel is recorded
                // nowhere.
                game.RunUntil(() => game.IsActive("HudPvPController") && PlayManager.instance.isFinished
                    && ((GameObject)Player.GetMember(Player.GetMember(Player.Find("HudPvPController"), "guiResult"), "root")).activeSelf);
                Assert.Equal(0, game.Server.World.PvP.Values.Sum(r => r.Win + r.Lose));
            }
        }

        // A raid party of two: the player makes the lobby of the raid and invites a player of the
        // square (of the raid's level); the other game accepts the invitation and joins; the
        // master starts, both enter the raid's stage and fight its minions, then its boss.
        [Fact]
        public void RaidPartyOfTwo()
        {
            using (var game = new GameHost())
            {
                GameServer.Avatar marian = PlayerOfLevel(game, "tester2", "Marian", 5);
                GameServer.Account second = game.Server.World.FindAccount(marian.AccountId);
                using (var other = new OtherGame(game, marian, new[] { "wait 1500" }.Concat(AcceptingInvitations(6))
                    .Concat(Enumerable.Repeat("wait 30", 240)).ToArray()))
                {
                    // The master is of the raid's level too (the battle menu opens the raid from level 5).
                    EnterLobbyAtLevel(game, 5);
                    game.RunUntil(() => SquareManager.instance.getPlayer(marian.Id) != null);
                    game.Do("tap DialogLobby gevBattle", "wait 30", "tap DialogBattleMenu gevOpenRaid", "wait 60");
                    Assert.Equal("10", game.Label("DialogMultiPlayRaid", "raidTicket"));
                    game.Do("tap DialogMultiPlayRaid gevEnter", "wait 60", "tap DialogMultiPlayRaidLobby gevSlot1Clicked", "wait 30",
                        "tap MultiPlayRaidInvitationPopup gevSquareTabSelected", "wait 5");
                    Assert.Equal("tester2", game.Label("MultiPlayRaidInvitationPopup", "uiAccountName"));
                    game.Do("tap MultiPlayRaidInvitationItem gevInvite");

                    game.RunUntil(() => Player.GetMember(Player.Find("DialogMultiPlayRaidLobby"), "guiLinker") != null
                        && Shown<DialogMultiPlayRaidLobby>(d => true).GetComponentsInChildren<UILabel>().Any(l => l.name == "accountName" && l.text == "tester2"));
                    Assert.Contains("invites you to the raid", other.Output);
                    game.Do("tap DialogMultiPlayRaidLobby gevMatching");

                    game.RunUntil(() => game.scene == "Stage_Raid_1" && PlayManager.hasInstance() && PlayManager.instance.isPlaying);
                    Assert.Equal(StageType.Value.MultiPlayRaid, SceneManager.instance.currentStageType);
                    Assert.Equal(2, game.Server.Rooms.Rooms.Single().Seats.Count);
                    if (!PlayManager.instance.isAutoMoving) game.Do("tap HudController gevAutoClicked");

                    // The boss comes after the minions, with its warning in both games; its raid AI
                    // fights on into its second phase (from half its health) until it falls.
                    game.RunUntil(() => Active<MerrnanderRaidAI>().Any());
                    MerrnanderRaidAI boss = Active<MerrnanderRaidAI>().Single();
                    Assert.Contains("Merrnander appears!", Player.Screens());
                    game.RunUntil(() => boss.phase == 1 && other.Output.Contains("Merrnander appears!"));

                    // The boss's death clears the raid (its last wave); each sees its reward: the raid's
                    // points and coins, the scene's experience. The server recorded them and took a
                    // ticket each; both go back to the party's lobby.
                    game.RunUntil(() => game.IsActive("RaidExpGain") && game.Label("ClearResultMenu", "coinAmount") != null);
                    Assert.Contains("100", game.Label("ClearResultMenu", "raidPoint"));
                    GameServer.Account mine = Me(game);
                    Assert.Equal((100, 1, (short)9), (mine.RaidScore, mine.RaidBattles, mine.RaidTicket));
                    Assert.Equal(mine.RaidCoin.ToString(), game.Label("ClearResultMenu", "coinAmount"));
                    Assert.Equal((100, (short)9), (second.RaidScore, second.RaidTicket));
                    game.RunUntil(() => other.Output.Contains("[ClearResultMenu]") && other.Output.Contains("raidScore: 100"));
                    game.RunUntil(() => game.IsActive("DialogMultiPlayRaidLobby"));
                }
            }
        }

        // A second player in the server's World, of that level: an account with a nickname and an
        // archer (OtherGame logs in with it).
        static GameServer.Avatar PlayerOfLevel(GameHost game, string id, string avatarName, int level)
        {
            GameServer.World world = game.Server.World;
            lock (world)
            {
                GameServer.Account account = world.Login("2:" + id);
                account.Nickname = id;
                GameServer.Avatar avatar = world.CreateAvatar(account, avatarName, (uint)AvatarJob.getPlayerDataCodeByJob(JobType.Value.Archer));
                avatar.Level = (ushort)level;
                avatar.Experience = MinExperience(level);
                return avatar;
            }
        }

        // The game enters the lobby as tester1 with the archer Robin, made in the character screen and
        // raised to that level (as if played there) before the game starts with it; what the server
        // holds for them then (atStart).
        static void EnterLobbyAtLevel(GameHost game, int level, Action<GameServer.Account, GameServer.Avatar> atStart = null)
        {
            game.LoginAsNewAccount("tester1");
            game.Do("type CreateNickName mInput tester1", "tap CreateNickName gevOK_CreateNicName");
            game.RunUntil(() => game.IsActive("UICharacterCreate"));
            game.Do("tap UICharacterCreate gevArcher", "type UICharacterCreate inputName Robin",
                "tap UICharacterCreate gevNext", "tap UICharacterCreate gevCreate");
            game.RunUntil(() => game.scene == "CharacterSelect" && Rs2.Account.instance.alreadyHasAccountInfo);
            lock (game.Server.World)
            {
                GameServer.Avatar robin = Me(game).Avatars.Single();
                robin.Level = (ushort)level;
                robin.Experience = MinExperience(level);
                atStart?.Invoke(Me(game), robin);
            }
            game.Do("tap CharacterSelectSceneController gevGameStart");
            game.RunUntil(() => game.scene == "Lobby" && Rs2.DialogLobby.instance != null);
            Assert.Equal("Lv" + level + " Archer", game.Label("DialogLobby", "levelAndJob"));
        }

        // The other game's taps on the mark of an invitation and yes to it, tried that many times a few
        // seconds apart (the invitation comes when the player's game sends it).
        static IEnumerable<string> AcceptingInvitations(int times)
        {
            // The waits are short, so that a screen shown for a moment (a raid's result) is printed.
            return Enumerable.Repeat(new[] { "tap InvitationMark gevClicked", "wait 5", "tap DialogMessageBox gevYesClicked" }.Concat(Enumerable.Repeat("wait 30", 10)), times).SelectMany(l => l);
        }

        // Four wins counted towards the avatar's win bonus.
        static GameServer.Avatar FourWinsFromBonus(GameHost game, GameServer.Avatar avatar)
        {
            lock (game.Server.World)
            {
                game.Server.World.PvPOf(avatar).WinRewardCount = 4;
            }
            return avatar;
        }

        static ulong MinExperience(int level)
        {
            return (ulong)(long)GameServer.GameData.Rows("exp_table").Single(r => (int)r.Attribute("level") == level).Attribute("min_exp");
        }

        static SimpleJson.JsonObject Json(params object[] pairs)
        {
            var json = new SimpleJson.JsonObject();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                json.Add((string)pairs[i], pairs[i + 1]);
            }
            return json;
        }

        // The texts of the chat dialog's messages.
        static string ChatLabels()
        {
            return string.Join("\n", Player.Find("ChatDlgCtrl").GetComponentsInChildren<UILabel>().Select(l => l.text));
        }

        // The square's head texts (the players' nicknames), as the lobby's screen shows them.
        static string SquareLabels()
        {
            return string.Join("\n", SquareManager.instance.hudRoot.GetComponentsInChildren<UILabel>().Select(l => l.text));
        }

        // A second player: the built game as its own process, against the test's server, with the
        // start's input under its id and nickname, then its own lines. Its screen output is kept.
        sealed class OtherGame : IDisposable
        {
            readonly GameHost _game;
            readonly string _id;
            readonly Process _process;
            readonly string _dataPath;
            readonly StringBuilder _output = new StringBuilder();

            // The other game of a player the World holds already (it logs in with that account).
            public OtherGame(GameHost game, GameServer.Avatar avatar, params string[] lines)
                : this(game, game.Server.World.FindAccount(avatar.AccountId).Nickname, avatar.Name, lines)
            {
            }

            public OtherGame(GameHost game, string id, string avatarName, params string[] lines)
            {
                _game = game;
                _id = id;
                _dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(_dataPath);
                var start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "Game"))
                {
                    WorkingDirectory = AppContext.BaseDirectory,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                };
                start.Environment["GAME_SERVER"] = "http://127.0.0.1:" + game.Server.Port;
                start.Environment["GAME_DATA_PATH"] = _dataPath;
                _process = Process.Start(start);
                _process.OutputDataReceived += (sender, e) =>
                {
                    lock (_output)
                    {
                        _output.AppendLine(e.Data);
                    }
                };
                _process.BeginOutputReadLine();
                string[] startLines = File.ReadAllLines(Path.Combine(RepositoryRoot(), "start.txt"));
                // An account the World holds already skips the nickname and the character's creation.
                if (game.Server.World.Logins.ContainsKey("2:" + id))
                {
                    startLines = startLines.Where(l => !l.Contains("CreateNickName") && !l.Contains("UICharacterCreate")).ToArray();
                }
                foreach (string line in startLines.Select(l => l.Replace("tester1", id).Replace("Robin", avatarName)).Concat(lines))
                {
                    _process.StandardInput.WriteLine(line);
                }
                _process.StandardInput.Close();
            }

            static string RepositoryRoot()
            {
                DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "start.txt")))
                {
                    dir = dir.Parent;
                }
                return dir.FullName;
            }

            // The other player's character in the World, once it has one in play.
            public GameServer.Avatar Avatar
            {
                get
                {
                    lock (_game.Server.World)
                    {
                        GameServer.Account account = _game.Server.World.Accounts.Values.FirstOrDefault(a => a.Nickname == _id);
                        return account == null ? null : account.Avatars.FirstOrDefault(a => a.Id == account.CurrentAvatar);
                    }
                }
            }

            public string Output
            {
                get
                {
                    lock (_output)
                    {
                        return _output.ToString();
                    }
                }
            }

            public bool Ended
            {
                get { return _process.HasExited; }
            }

            public void Dispose()
            {
                if (!_process.HasExited)
                {
                    _process.Kill();
                }
                _process.WaitForExit();
                try
                {
                    Directory.Delete(_dataPath, true);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
