using System.Linq;
using Rs2;
using Xunit;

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
                // Title: the patch step and the data tables end with the terms to agree to.
                game.RunUntil(() => game.IsActive("Four33Terms"));
                game.Do("tap Four33Terms gevAgreement", "wait 30");

                // Dev login with the id typed in the title's id field.
                game.Do("tap TitleSceneController gevLanrotoLogin",
                        "type TitleSceneController id tester1",
                        "tap TitleSceneController gevLogin");
                game.RunUntil(() => ((UnityEngine.GameObject)Player.GetMember(Player.Find("TitleSceneController"), "touchMessage")).activeSelf);
                game.Do("tap TitleSceneController gevNextScene");

                // A new account first gets a nickname, then creates its first character.
                game.RunUntil(() => game.IsActive("CreateNickName"));
                game.Do("type CreateNickName mInput tester1", "tap CreateNickName gevOK_CreateNicName");
                game.RunUntil(() => game.IsActive("UICharacterCreate"));
                game.Do("tap UICharacterCreate gevArcher",
                        "type UICharacterCreate inputName Robin",
                        "tap UICharacterCreate gevNext",
                        "tap UICharacterCreate gevCreate");

                // Back in character select with the new character; start the game with it.
                game.RunUntil(() => game.scene == "CharacterSelect" && Account.instance.alreadyHasAccountInfo);
                game.Do("tap CharacterSelectSceneController gevGameStart");
                game.RunUntil(() => game.scene == "Lobby" && DialogLobby.instance != null);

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
    }
}
