using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in and the game's singletons are global: the tests of this assembly run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // One run of the game as the player program runs it (Player.Start, its scenes and scene data), with
    // the server stand-in in-process on a free loopback port and a fresh data folder; the device's
    // touches are Player's tap/type/wait lines. Frames keep the engine's short sleep: the data tables
    // load and the server answers on other threads while frames run.
    public sealed class GameHost : IDisposable
    {
        public readonly GameServer.Server Server;
        readonly string _dataPath;

        public GameHost()
        {
            _dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_dataPath);
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", _dataPath);

            Server = GameServer.Server.Start(0);
            Player.UseServer(new Uri("http://127.0.0.1:" + Server.Port));

            Engine.Reset();
            ForgetSingletons();
            Player.Start();
            Engine.RunFrames(Player.StartFrames);
        }

        // Title: the patch step and the data tables end with the terms to agree to; then the dev
        // login with the id typed in the title's id field, and on to the nickname of a new account.
        public void LoginAsNewAccount(string id)
        {
            RunUntil(() => IsActive("Four33Terms"));
            Do("tap Four33Terms gevAgreement", "wait 30");
            Do("tap TitleSceneController gevLanrotoLogin",
               "type TitleSceneController id " + id,
               "tap TitleSceneController gevLogin");
            RunUntil(() => ((GameObject)Player.GetMember(Player.Find("TitleSceneController"), "touchMessage")).activeSelf);
            Do("tap TitleSceneController gevNextScene");
            RunUntil(() => IsActive("CreateNickName"));
        }

        // A new process starts with no Singleton<T>: the account and the managers of an earlier test go.
        static void ForgetSingletons()
        {
            foreach (Type type in typeof(Rs2.Account).Assembly.GetTypes())
            {
                Type singleton = type.BaseType;
                if (singleton != null && singleton.IsGenericType && singleton.GetGenericTypeDefinition() == typeof(Singleton<>))
                    singleton.GetMethod("destroy").Invoke(null, null);
            }
        }

        // The start as a new player goes through it: login, nickname, a character of the job that the
        // create screen's button (e.g. gevArcher) picks, character select, lobby.
        public void EnterLobby(string id, string nickname, string jobButton, string avatarName)
        {
            LoginAsNewAccount(id);
            Do("type CreateNickName mInput " + nickname, "tap CreateNickName gevOK_CreateNicName");
            RunUntil(() => IsActive("UICharacterCreate"));
            Do("tap UICharacterCreate " + jobButton,
               "type UICharacterCreate inputName " + avatarName,
               "tap UICharacterCreate gevNext",
               "tap UICharacterCreate gevCreate");

            // Back in character select with the new character; start the game with it.
            RunUntil(() => scene == "CharacterSelect" && Rs2.Account.instance.alreadyHasAccountInfo);
            Do("tap CharacterSelectSceneController gevGameStart");
            RunUntil(() => scene == "Lobby" && Rs2.DialogLobby.instance != null);
        }

        // A quest board: the lobby's quest button toggles the quest menu's mini popup, whose button (e.g.
        // gevDailyQuest) sends the player to that board's NPC once it stands in the square.
        public void OpenQuestBoard(Rs2.SquareEventType npc, string button)
        {
            RunUntil(() => Rs2.SquareManager.instance.squareNpcsController.getSquareNpc(npc) != null);
            Do("tap DialogLobby gevQuest");
            if (!IsActive("DialogQuestMiniPopup")) Do("tap DialogLobby gevQuest");
            Do("tap DialogQuestMiniPopup " + button);
        }

        public string scene
        {
            get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }
        }

        public void Do(params string[] lines)
        {
            foreach (string line in lines)
                Player.Do(line);
        }

        // Runs frames until the condition holds; fails the test with the screen when it does not.
        public void RunUntil(Func<bool> condition, int maxFrames = 20000)
        {
            Assert.True(Engine.RunUntil(condition, maxFrames), "waited in vain; the screen:\n" + Player.Screens());
        }

        public bool IsActive(string component)
        {
            try
            {
                Player.Find(component);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        // The text of the active label of that name under the active component.
        public string Label(string component, string label)
        {
            foreach (UILabel l in Player.Find(component).GetComponentsInChildren<UILabel>())
            {
                if (l.name == label)
                    return l.text;
            }
            return null;
        }

        public static GameServer.Account Stored(GameHost game)
        {
            return game.Server.World.Accounts.Values.Single();
        }

        public static GameServer.Account Me(GameHost game)
        {
            return game.Server.World.FindAccount(Rs2.Account.instance.id);
        }

        // A second player in the server's World: an account with a nickname and a character.
        public static GameServer.Account OtherPlayer(GameHost game, string nickname, string avatarName)
        {
            GameServer.World world = game.Server.World;
            GameServer.Account other = world.Login("0:" + nickname);
            other.Nickname = nickname;
            world.CreateAvatar(other, avatarName, (uint)Rs2.AvatarJob.getPlayerDataCodeByJob(Rs2.JobType.Value.Archer));
            return other;
        }

        // The active component T for which the test holds.
        public static T Shown<T>(Func<T, bool> which) where T : Component
        {
            return Engine.gameObjects.Where(go => go.activeInHierarchy).Select(go => go.GetComponent<T>())
                .LastOrDefault(c => c != null && which(c));
        }

        // The active instances of the game's component T.
        public static IEnumerable<T> Active<T>() where T : Component
        {
            return Engine.gameObjects.Where(go => go.activeInHierarchy).SelectMany(go => go.GetComponents<T>());
        }

        // A touch on a button of that component wired to the handler, then a frame.
        public static void Tap(Component c, string handler)
        {
            c.GetType().GetMethod(handler).Invoke(c, null);
            Engine.RunFrame();
        }

        // A touch on the object (its OnClick receivers, as NGUI sends it), then a frame.
        public static void Click(Component c)
        {
            UICamera.Notify(c.gameObject, "OnClick", null);
            Engine.RunFrame();
        }

        public static void Yes(GameHost game)
        {
            game.RunUntil(() => Rs2.CommonMessageBox.instance.isOpen);
            game.Do("tap DialogMessageBox gevYesClicked");
        }

        // What the player types in the UIInput held in that field of a screen's linker.
        public static void SetInput(string component, string linker, string field, string text)
        {
            object gui = Player.GetMember(Player.Find(component), linker);
            ((UIInput)Player.GetMember(gui, field)).value = text;
        }

        public void Dispose()
        {
            Engine.Quit();
            Engine.Reset();
            BestHTTP.HTTPManager.Proxy = null;
            Server.Dispose();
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
