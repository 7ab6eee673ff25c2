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
        // the entry fatigue, then takes it and the dungeon's scene plays; only today's element opens,
        // and its clear grants the scene's reward once, outside the world map's clears.
        [Fact]
        public void DailyDungeon()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                GameServer.Avatar avatar = Stored(game).Avatars.Single();
                int element = game.Server.World.DailyDungeonElement(DateTime.UtcNow);
                DataCode.Value today = (DataCode.Value)(905969665 | element << 8);
                DataCode.Value scene = (DataCode.Value)(851312913 + element * 256);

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
                game.Do("tap StageInfoController gevStart");
                game.RunUntil(() => game.scene == "Stage_Daily_1" && PlayManager.hasInstance() && PlayManager.instance.currentGameMode != null);
                Assert.Equal(95, avatar.Fatigue);
                Assert.Equal((uint)scene, avatar.PlayingScene);
                Assert.Equal(StageType.Value.DailyDungeon, PlayManager.instance.currentGameMode.getType());

                Account account = Account.instance;
                DataCode.Value other = (DataCode.Value)(905969665 | (element + 1) % 7 << 8);
                Assert.False(SessionManager.isOK(Call<Rs2.Protocol.StageStartResult>(game, cb => SessionManager.instance.startDailyDungeon(account.id, avatar.Id, other,
                    false, 1, 0, DataCode.Value.Invalid, cb), out _).Value));

                Rs2.Protocol.StageClearResult reward;
                uint gold = Stored(game).Gold;
                Action<Action<RequestResultCode, Rs2.Protocol.StageClearResult, Action>> clear = cb => SessionManager.instance.clearDailyDungeon(account.id, avatar.Id, today,
                    1, 0, 10, 0, 50, false, false, cb);
                Assert.True(SessionManager.isOK(Call(game, clear, out reward).Value));
                Assert.Equal(100ul, reward.stage_exp);
                Assert.InRange(reward.gold, 50u, 100u);
                Assert.Equal(gold + reward.gold, Stored(game).Gold);
                Assert.Empty(avatar.List("stages"));
                Assert.Equal(0u, avatar.LastPlayScene);
                Assert.False(SessionManager.isOK(Call(game, clear, out reward).Value));
            }
        }
    }
}
