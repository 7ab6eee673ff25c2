using System.Linq;
using Rs2;
using UnityEngine;
using Xunit;
using static Game.Tests.GameHost;

namespace Game.Tests
{
    // The world map and the stages: from the lobby's scenario button to the stage's battle, through
    // the game's own classes, driven by the device's touches.
    public class BattleTests
    {
        static WorldMapStageButton StageButton(byte region, byte stage)
        {
            DataCode.Value code = SceneCode.makeSceneCode(StageNation.First, region, stage, StageDifficulty.Normal);
            return Object.FindObjectsOfType<WorldMapStageButton>().Single(b => b.sceneCode == code);
        }

        // The lobby's scenario button, the stage's button on the first nation's map, its panel's start:
        // the stage plays.
        static void StartStage(GameHost game, byte stage)
        {
            game.Do("tap DialogLobby gevScenario", "wait 30");
            UICamera.Notify(StageButton(1, stage).gameObject, "OnClick", null);
            game.Do("wait 10", "tap StageInfoController gevStart");
            game.RunUntil(() => PlayManager.hasInstance() && PlayManager.instance.isPlaying);
        }

        // The lobby's game with the stages of the first nation's map before that one cleared on the
        // server (as earlier plays would have), the avatar's list of clears asked again.
        static GameServer.Avatar LobbyWithStagesCleared(GameHost game, byte before)
        {
            game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
            GameServer.Avatar avatar = Stored(game).Avatars.Single();
            for (byte stage = 1; stage < before; stage++)
            {
                avatar.List("stages").Add(new GameServer.StageClear { sceneCode = 838926608u + stage, clearRank = 6 });
            }
            Account.instance.activeAvatar.reqClearStateList();
            game.RunUntil(() => Account.instance.activeAvatar.clearedStagesManager.stageClearList.Count == before - 1);
            return avatar;
        }

        // The text the screen shows in its label of that name (the lobby has blank copies of some).
        static string Text(string component, string label)
        {
            return Player.Find(component).GetComponentsInChildren<UILabel>().Select(l => l.name == label ? l.text : null).FirstOrDefault(t => !string.IsNullOrEmpty(t));
        }

        // Lobby -> world map -> stage 1-1 -> start: the server takes the entry fatigue and the stage's
        // scene plays: the player stands at full health, the stage's wave brings its monsters, and
        // with the HUD's auto toggle on the player finds, reaches and shoots them until they are
        // all dead; the clear goes to the server, which grants its rewards.
        [Fact]
        public void FirstStageFoughtToItsEnd()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                game.Do("tap DialogLobby gevScenario", "wait 30");

                // The first nation's map shows its seven stages; with nothing cleared the player
                // stands on 1-1 and the stages after it are locked.
                Assert.True(game.IsActive("DialogWorldMap"), Player.Screens());
                Assert.Equal("1-7", ((UILabel)Player.GetMember(StageButton(1, 7), "stageName")).text);
                Assert.True(((GameObject)Player.GetMember(StageButton(1, 1), "avatarMarker")).activeSelf);
                Assert.True(((GameObject)Player.GetMember(StageButton(1, 2), "lockIcon")).activeSelf);

                // 1-2 is refused until 1-1 is cleared, with the game's message.
                UICamera.Notify(StageButton(1, 2).gameObject, "OnClick", null);
                Assert.True(CommonMessageBox.instance.isOpen, Player.Screens());
                Assert.Equal("Clear the previous stage first.", game.Label("DialogMessageBox", "bodyLabel"));
                Assert.False(game.IsActive("StageInfoController"));
                game.Do("tap DialogMessageBox gevOkClicked");

                // 1-1 opens its panel with the scene table's values.
                UICamera.Notify(StageButton(1, 1).gameObject, "OnClick", null);
                game.Do("wait 10");
                Assert.Equal("1-1 Forest Edge", game.Label("StageInfoController", "name"));
                Assert.Equal("50 ~ 100", game.Label("StageInfoController", "gainableGold"));

                game.Do("tap StageInfoController gevStart");
                game.RunUntil(() => game.scene == "Stage_1_1_1" && PlayManager.hasInstance() && PlayManager.instance.isPlaying);

                // A new character starts with its level's most fatigue (the exp table's 51); the
                // server took the entry fatigue (enter_point 5) and knows the stage started; the game
                // shows the same fatigue.
                GameServer.Account stored = Stored(game);
                GameServer.Avatar avatar = stored.Avatars.Single();
                var bag = stored.List("equipments").ToList();
                game.Server.World.OfferQuests(stored, avatar);
                GameServer.QuestRecord firstSteps = GameServer.AvatarQuests.Quests(avatar).Single(q => q.target_type == GameServer.World.StageClearCount);
                firstSteps.is_accepted = 1;
                Assert.Equal(46, avatar.Fatigue);
                Assert.Equal(838926609u, avatar.PlayingScene);
                Assert.Equal(46, Account.instance.activeAvatar.fatigue);

                // The player is in at full health.
                Rs2.Player player = PlayManager.instance.localPlayer;
                Assert.True(player.avatarStats.maxHp > 0);
                Assert.Equal((int)player.avatarStats.maxHp, (int)player.avatarStats.currentHp);
                if (!PlayManager.instance.isAutoMoving) game.Do("tap HudController gevAutoClicked");
                Assert.True(PlayManager.instance.isAutoMoving);

                // The wave brings the scene's minionCount (5) of its appearing monsters, goblins and
                // wolves, and the player kills them all: the stage ends in a win.
                var seen = new System.Collections.Generic.Dictionary<Npc, DataCode.Value>();
                game.RunUntil(() =>
                {
                    var monsters = PlayManager.instance.monsters;
                    while (monsters.MoveNext()) seen[monsters.Current.Value] = monsters.Current.Value.npcTemplate.npcCode;
                    return PlayManager.instance.isFinished;
                });
                Assert.Equal(3, seen.Values.Count(c => c == (DataCode.Value)67109121));
                Assert.Equal(2, seen.Values.Count(c => c == (DataCode.Value)67109377));
                Assert.All(seen.Keys, m => Assert.True(m == null || m.isDead()));
                Assert.Equal(0, PlayManager.instance.monsterCount);

                // The clear reached the server: the stage is recorded and its rewards granted.
                game.RunUntil(() => avatar.List("stages").Count > 0);
                Assert.Equal(0u, avatar.PlayingScene);
                uint gold = stored.Gold - game.Server.World.StartGold;
                Assert.InRange(gold, 50u, 100u);
                Assert.Equal(100ul, avatar.Experience);
                Assert.Equal(1u, firstSteps.currentCount);
                GameServer.ItemRecord item = stored.List("equipments").Except(bag).OfType<GameServer.ItemRecord>().Single();

                // The result screen shows the rewards the server computed: the item out of its box,
                // then the exp and the gold counted up; then its buttons.
                game.RunUntil(() => game.IsActive("ClearResultMenu") && game.Label("ClearResultMenu", "getitem") != null);
                Assert.Equal("[FFFFFF]" + L10n.getDataCodeName((DataCode.Value)item.itemCode) + "[-]", game.Label("ClearResultMenu", "getitem"));
                Assert.Equal("Lv" + item.level, game.Label("ClearResultMenu", "itemLevel"));
                game.RunUntil(() => game.Label("ClearResultMenu", "gold") == gold.ToString()
                    && ((GameObject)Player.GetMember(Player.Find("ClearResultMenu"), "menuBtns")).activeSelf);
                Assert.Equal("100", game.Label("ClearResultMenu", "baseScore"));
                Assert.Equal("100", game.Label("ClearResultMenu", "total"));

                // Back in the lobby, its labels show the new gold and level; on the map the next stage
                // is open and the player stands on it.
                game.Do("tap ClearResultMenu gevLobby");
                game.RunUntil(() => game.scene == "Lobby" && Text("DialogLobby", "goldText") != null);
                Assert.Equal(L10n.toIntString(game.Server.World.StartGold + gold), Text("DialogLobby", "goldText"));
                Assert.Equal("Lv2", Text("DialogLobby", "avatarLevel"));
                game.Do("tap DialogLobby gevScenario", "wait 30");
                Assert.False(((GameObject)Player.GetMember(StageButton(1, 2), "lockIcon")).activeSelf);
                Assert.True(((GameObject)Player.GetMember(StageButton(1, 2), "avatarMarker")).activeSelf);
            }
        }

        // In stage 1-1 the camera follows the player, who walks off from the spawn point to the
        // monsters with auto on; the spawn point stays where it is.
        [Fact]
        public void CameraFollowsThePlayer()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                StartStage(game, 1);
                Transform spawn = PlayerSpawnPoints.instance.defaultSpawnPoint.transform;
                Vector3 spawnAt = spawn.position;
                Rs2.Player player = PlayManager.instance.localPlayer;
                if (!PlayManager.instance.isAutoMoving) game.Do("tap HudController gevAutoClicked");
                game.RunUntil(() => Vector3.Distance(player.cachedTransform.position, spawnAt) > 2f);

                Assert.Equal(spawnAt, spawn.position);
                Assert.True(Vector3.Distance(MainPlayCamera.instance.cachedTransform.position, player.cachedTransform.position) < 0.5f);
            }
        }

        // Stage 1-5 (its previous stages cleared on the server) has a boss: its wave comes when the
        // first wave's monsters are all dead, with the boss's entrance, and the boss's death ends the
        // stage in a win.
        [Fact]
        public void BossComesAfterTheFirstWave()
        {
            using (var game = new GameHost())
            {
                GameServer.Avatar avatar = LobbyWithStagesCleared(game, 5);
                StartStage(game, 5);
                if (!PlayManager.instance.isAutoMoving) game.Do("tap HudController gevAutoClicked");

                var minions = new System.Collections.Generic.HashSet<Npc>();
                game.RunUntil(() =>
                {
                    var monsters = PlayManager.instance.monsters;
                    while (monsters.MoveNext()) if (!monsters.Current.Value.isBoss) minions.Add(monsters.Current.Value);
                    return PlayManager.instance.currentBoss != null;
                });
                Npc boss = PlayManager.instance.currentBoss;
                Assert.Equal((DataCode.Value)67109633, boss.npcTemplate.npcCode);
                Assert.Equal(5, minions.Count);
                Assert.All(minions, m => Assert.True(m == null || m.isDead()));
                game.RunUntil(() => game.Label("DialogBossEncounter", "bossName") != null);
                Assert.Equal("Goblin Chief", game.Label("DialogBossEncounter", "bossName"));

                game.RunUntil(() => PlayManager.instance.isFinished);
                Assert.True(boss.isDead());
                game.RunUntil(() => avatar.List("stages").Count == 5);
            }
        }

        // Stage 1-5 with a repeating trigger on its first wave: once that wave is in, a wave of
        // reinforcements (which comes in 5 s after its launch) is launched again each time it has
        // no monster left. When the first wave's monsters all die while reinforcements are on
        // their way, the repeating ends there: that launch comes in, no other follows (the
        // trigger's own launch, 30 s later, would end it too late).
        [Fact]
        public void RepeatedWaveEndsWithTheObservedWave()
        {
            using (var game = new GameHost())
            {
                LobbyWithStagesCleared(game, 5);
                StartStage(game, 5);
                if (PlayManager.instance.isAutoMoving) game.Do("tap HudController gevAutoClicked");
                Wave first = Object.FindObjectsOfType<Wave>().Single(w => w.name == "Wave1");
                Wave reinforcements = new GameObject("Reinforcements").AddComponent<Wave>();
                reinforcements.spawnPoints = new System.Collections.Generic.List<SpawnPoint>();
                reinforcements.spawnInfos = new System.Collections.Generic.List<SpawnInfo>();
                reinforcements.dependantWaves = new Wave[0];
                reinforcements.isOneTime = false;
                reinforcements.launchDelay = 5f;
                WaveTriggerByMonsterPopulationWithRepeating trigger = new GameObject("RepeatTrigger").AddComponent<WaveTriggerByMonsterPopulationWithRepeating>();
                trigger.waveToObserve = first;
                trigger.monsterCount = 0;
                trigger.launchDelay = 30f;
                trigger.waveToRepeat = reinforcements;
                trigger.monsterCountToRepeat = 0;
                int arrivals = 0;
                reinforcements.eventWaveLaunched += () => arrivals++;

                // A second into the wait for the second reinforcements, the first wave dies.
                game.RunUntil(() => arrivals == 1);
                float arrived = Time.time;
                game.RunUntil(() => Time.time > arrived + 1f);
                Rs2.Player player = PlayManager.instance.localPlayer;
                var monsters = new System.Collections.Generic.List<Npc>();
                var all = PlayManager.instance.monsters;
                while (all.MoveNext()) monsters.Add(all.Current.Value);
                foreach (Npc monster in monsters) player.kill(monster, true);
                game.RunUntil(() => first.spawnedEntityCount == 0);
                Assert.Equal(1, arrivals);

                float end = Time.time;
                game.RunUntil(() => Time.time > end + 12f);
                Assert.Equal(2, arrivals);
            }
        }

        // The player dies in stage 1-1 (a monster's blow): the death popup offers a revive, paid in
        // gems (the server takes cost.revive.cash_1, and refuses one paid in the other currency the
        // account lacks); revived at full health, the player dies again and at the end of the
        // popup's countdown the stage fails: the world map opens, the stage ends with no reward.
        [Fact]
        public void DeadPlayerRevivesOrFails()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                StartStage(game, 1);
                game.RunUntil(() => PlayManager.instance.monsterCount > 0);
                GameServer.Account stored = Stored(game);
                Rs2.Player player = PlayManager.instance.localPlayer;
                var monsters = PlayManager.instance.monsters;
                monsters.MoveNext();
                BaseCharacter monster = (BaseCharacter)monsters.Current.Value;

                monster.kill(player, true);
                game.Do("wait 5");
                Assert.Equal("You were defeated.", game.Label("HudController", "deathLabel"));
                Assert.Equal("20", game.Label("HudController", "revivePotionCount"));
                game.Do("tap HudController gevReviveClicked", "tap DialogPayBox gevPayment2Clicked");
                game.RunUntil(() => !player.isDead());
                Assert.Equal((int)player.avatarStats.maxHp, (int)player.avatarStats.currentHp);
                Assert.Null(game.Label("HudController", "deathLabel"));
                Assert.Equal(game.Server.World.StartCash - 20, stored.Cash);
                Assert.Equal(game.Server.World.StartCash - 20, Account.instance.cash);

                RequestResultCode? code = null;
                SessionManager.instance.stageRevive(Account.instance.id, false, 1, (c, r, retry) => code = c);
                game.RunUntil(() => code != null);
                Assert.Equal(GameServer.World.NotEnoughSubCash, code.Value.errorCode);
                Assert.Equal(game.Server.World.StartCash - 20, stored.Cash);

                monster.kill(player, true);
                game.RunUntil(() => game.IsActive("DialogWorldMap"));
                Assert.True(player.isDead());
                GameServer.Avatar avatar = stored.Avatars.Single();
                game.RunUntil(() => avatar.PlayingScene == 0);
                Assert.Empty(avatar.List("stages"));
            }
        }

        // A clear of 1-1 opens its region's hidden stage (the server's chance made certain): the
        // result offers it, the world map's hidden stage list shows it, its row opens its panel,
        // whose start plays it; its clear (no stage of the map) grants its rewards and closes it.
        [Fact]
        public void HiddenStageOpensAndIsCleared()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                game.Server.World.HiddenStageChance = 1;
                GameServer.Avatar avatar = Stored(game).Avatars.Single();
                StartStage(game, 1);
                if (!PlayManager.instance.isAutoMoving) game.Do("tap HudController gevAutoClicked");
                game.RunUntil(() => game.IsActive("ClearResultMenu")
                    && ((GameObject)Player.GetMember(Player.GetMember(Player.Find("ClearResultMenu"), "guiBtns"), "hiddenStageBtn")).activeSelf);
                GameServer.HiddenStage hidden = avatar.List("hidden_stages").OfType<GameServer.HiddenStage>().Single();
                Assert.Equal(838926621u, hidden.fromSceneCode);

                game.Do("tap ClearResultMenu gevHiddenWorldMap");
                game.RunUntil(() => game.IsActive("DialogWorldMap"));
                game.Do("wait 30", "tap DialogWorldMap gevShowHiddenStageList", "wait 5");
                Assert.Equal("Goblin Chief", game.Label("HiddenStageListItem", "bossName"));
                game.Do("tap HiddenStageListItem gevButtonPressed", "wait 10");
                Assert.Equal("Goblin Chief's Den", game.Label("DialogExpeditionBattleInfo", "title"));
                game.Do("tap DialogExpeditionBattleInfo gevStart", "tap DialogMessageBox gevYesClicked");
                game.RunUntil(() => PlayManager.hasInstance() && PlayManager.instance.isPlaying && game.scene == "Stage_1_1_1");
                Assert.Equal(838926621u, avatar.PlayingScene);
                if (!PlayManager.instance.isAutoMoving) game.Do("tap HudController gevAutoClicked");
                game.RunUntil(() => avatar.List("hidden_stages").Count == 0);
                Assert.Equal(400ul, avatar.Experience);
                Assert.Single(avatar.List("stages"));

                // Closed, it starts no more.
                RequestResultCode? code = null;
                SessionManager.instance.startHiddenStage(Account.instance.id, Account.instance.activeAvatar.id, (DataCode.Value)838926621, false, 1, (c, r, retry) => code = c);
                game.RunUntil(() => code != null);
                Assert.Equal(GameServer.World.HiddenStageExpired, code.Value.errorCode);
            }
        }

        // Stage 1-2 (1-1 cleared on the server) has dialogs: its opening talk holds the play until
        // its lines are paged through; its end talk's last line brings the dialog's reward, which
        // the server grants once (the scene's dialog reward group); a later talk on the same dialog
        // asks for no reward and closes on its last line.
        [Fact]
        public void StageDialogsAndTheirReward()
        {
            using (var game = new GameHost())
            {
                LobbyWithStagesCleared(game, 2);
                GameServer.Account stored = Stored(game);
                game.Do("tap DialogLobby gevScenario", "wait 30");
                UICamera.Notify(StageButton(1, 2).gameObject, "OnClick", null);
                game.Do("wait 10", "tap StageInfoController gevStart");
                game.RunUntil(() => game.IsActive("DialogEventController") && game.Label("DialogEventController", "dialogText") != "");
                Assert.Equal("Goblins have been seen past the forest's edge.", game.Label("DialogEventController", "dialogText"));
                game.Do("tap DialogEventController gevNext");
                Assert.Equal("Drive them out before they reach the village.", game.Label("DialogEventController", "dialogText"));
                game.Do("tap DialogEventController gevNext", "wait 5");
                Assert.False(game.IsActive("DialogEventController"));
                game.RunUntil(() => PlayManager.instance.isPlaying);
                if (!PlayManager.instance.isAutoMoving) game.Do("tap HudController gevAutoClicked");

                game.RunUntil(() => game.IsActive("DialogEventController") && game.Label("DialogEventController", "dialogText") != "");
                Assert.Equal("The villagers thank you with what they can spare.", game.Label("DialogEventController", "dialogText"));
                game.Do("tap DialogEventController gevNext");
                game.RunUntil(() => game.IsActive("DialogEventRewardPopup"));
                Assert.Equal(3, stored.Item(152043521).itemCount);
                Assert.Equal("Health Potion x 3", game.Label("DialogEventRewardPopup", "itemName"));
                game.Do("tap DialogEventRewardPopup gevClose", "tap DialogEventController gevRewardClose");
                game.RunUntil(() => game.IsActive("ClearResultMenu"));

                // A later talk on the same dialog (as the hidden stage's, after the clear) asks no
                // reward: its last line closes it.
                DialogEventManager.instance.runTalk(1, DialogEventType.GetHiddenStage);
                game.RunUntil(() => game.IsActive("DialogEventController") && game.Label("DialogEventController", "dialogText") != "");
                game.Do("tap DialogEventController gevNext", "tap DialogEventController gevNext", "wait 5");
                Assert.False(game.IsActive("DialogEventController"));
                Assert.False(DialogEventManager.instance.isPlaying);

                RequestResultCode? code = null;
                SessionManager.instance.dialogEventReward(Account.instance.id, Account.instance.activeAvatar.id, (DataCode.Value)838926610, (c, r, retry) => code = c);
                game.RunUntil(() => code != null);
                Assert.Equal(GameServer.World.AlreadyReceived, code.Value.errorCode);
            }
        }

        // Retiring from the HUD's quit: the server ends the stage it started (the fatigue stays
        // spent), the world map opens over the stage, and its close leads back to the lobby with no
        // reward; a clear of the retired stage is refused.
        [Fact]
        public void RetiredStageGivesNoReward()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                StartStage(game, 1);
                GameServer.Avatar avatar = Stored(game).Avatars.Single();
                Assert.Equal(838926609u, avatar.PlayingScene);

                game.Do("tap HudController gevQuitClicked");
                game.RunUntil(() => game.IsActive("DialogWorldMap"));
                game.Do("tap DialogGameInfoUI gevClose");
                game.RunUntil(() => game.scene == "Lobby" && Text("DialogLobby", "goldText") != null);
                Assert.Equal(0u, avatar.PlayingScene);
                Assert.Equal(46, avatar.Fatigue);
                Assert.Empty(avatar.List("stages"));
                Assert.Equal(game.Server.World.StartGold, Stored(game).Gold);
                Assert.Equal(0ul, avatar.Experience);
                Assert.Equal(L10n.toIntString(game.Server.World.StartGold), Text("DialogLobby", "goldText"));

                RequestResultCode? code = null;
                SessionManager.instance.clearStage(Account.instance.id, Account.instance.activeAvatar.id, (DataCode.Value)838926609, 1, 0, 10, 0, 50, false, false,
                    (c, r, retry) => code = c);
                game.RunUntil(() => code != null);
                Assert.False(SessionManager.isOK(code.Value));
            }
        }

        // What a cast leaves on the caster's CharacterSkill for its step's animation events: the
        // skill, its step and the area positions picked for it.
        static void SetCast(CharacterSkill skill, SkillTemplate template, SkillStepTemplate step, params Vector3[] aoePositions)
        {
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            typeof(CharacterSkill).GetField("_currentSkillTemplate", flags).SetValue(skill, template);
            typeof(CharacterSkill).GetField("_currentStepTemplate", flags).SetValue(skill, step);
            var positions = (System.Collections.Generic.List<Vector3>)Player.GetMember(skill, "_aoePositions");
            positions.Clear();
            positions.AddRange(aoePositions);
        }

        // A delayed area step (skill 50397953's area step, its hits spread over a second) cast at
        // a monster of stage 1-1 and at a spot far off: at the step's spell end the monster at the
        // first position is hit at once, before the gap to the second position.
        [Fact]
        public void DelayedAreaStepHitsItsFirstPositionAtOnce()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                StartStage(game, 1);
                if (PlayManager.instance.isAutoMoving) game.Do("tap HudController gevAutoClicked");
                game.RunUntil(() => PlayManager.instance.monsterCount > 0);
                var monsters = PlayManager.instance.monsters;
                monsters.MoveNext();
                Npc monster = monsters.Current.Value;
                int hp = monster.avatarStats.currentHp;
                Rs2.Player player = PlayManager.instance.localPlayer;

                SkillTemplate skill = SkillTable.instance.getTemplate((DataCode.Value)50397953);
                SkillStepTemplate step = skill.getStepTemplate(1);
                Assert.True(step.isAoeSkill());
                step.entry.effect_apply_type = (byte)EffectApplyType.Value.Delayed;
                step.entry.delayed_duration = 1f;
                SetCast((CharacterSkill)player.cachedSkill, skill, step, monster.cachedTransform.position, monster.cachedTransform.position + new Vector3(50f, 0f, 0f));
                player.gameObject.SendMessage("mevSpellEndCallback");

                Assert.True(monster.avatarStats.currentHp < hp);
            }
        }

        // The extra shot of a scroll skill (the archer's shot 50659841 with a scroll rate of 0.3),
        // cast with two scrolls used: after the two scrolls' cast effects, 0.3 s apart, the shot
        // leaves at 0.6 s.
        [Fact]
        public void ScrollShotLeavesAfterItsScrollEffects()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                StartStage(game, 1);
                if (PlayManager.instance.isAutoMoving) game.Do("tap HudController gevAutoClicked");
                Rs2.Player player = PlayManager.instance.localPlayer;
                CharacterSkill skill = (CharacterSkill)player.cachedSkill;

                SkillTemplate shot = SkillTable.instance.getTemplate((DataCode.Value)50659841);
                shot.entry.scroll_effect_rate = 0.3f;
                var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                typeof(CharacterSkill).GetField("_usedScrollCount", flags).SetValue(skill, 2);
                Vector3 from = player.cachedTransform.position;
                float start = Time.time;
                skill.StartCoroutine((System.Collections.IEnumerator)typeof(CharacterSkill).GetMethod("delayFireProjectile", flags)
                    .Invoke(skill, new object[] { shot, shot.getStepTemplate(1), from, from + new Vector3(0f, 0f, 10f) }));

                game.RunUntil(() => Object.FindObjectsOfType<Projectile>().Any(p => p.skillTemplate == shot && p.gameObject.activeInHierarchy));
                Assert.InRange(Time.time - start, 0.6f, 0.7f);
            }
        }

        // The stage result bonuses as the effect script table builds them: a stage experience
        // script (type 3101) of 0.1 raises the result's experience rate by 0.1 and leaves its gold
        // rate; a stage gold script (3102) raises the gold rate.
        [Fact]
        public void StageBonusScriptsRaiseTheirOwnRate()
        {
            var create = typeof(EffectScript).Assembly.GetType("Rs2.Detail.EffectScriptFactory").GetMethod("create");
            System.Func<EffectType.Value, StageResultEffectStats> applied = type =>
            {
                var template = new EffectScriptTemplate(new Schemas.effect_script_t { effect_script_code = "stage_bonus", effect_type = (ushort)type, effect_value_1 = 0.1f });
                var stats = new StageResultEffectStats();
                ((EffectScript)create.Invoke(null, new object[] { template })).apply(stats, new EffectLevelRate(), 1, null, null, false);
                return stats;
            };

            StageResultEffectStats exp = applied(EffectType.Value.Stage_Exp_Percent);
            Assert.Equal(0.1f, exp.completeExpRate);
            Assert.Equal(0f, exp.getGoldRate);
            StageResultEffectStats gold = applied(EffectType.Value.Stage_Gold_Percent);
            Assert.Equal(0.1f, gold.getGoldRate);
            Assert.Equal(0f, gold.completeExpRate);
        }

        // The server's clear of a stage (the game's clearStage request): refused for a stage not
        // started; for the started one it records the clear with the rank of the play time and
        // grants the scene's clear experience (a level up by the exp table), gold in the scene's
        // range and one of its attainable rewards.
        [Fact]
        public void ClearIsGrantedOnlyForTheStartedStage()
        {
            using (var game = new GameHost())
            {
                game.EnterLobby("tester1", "tester1", "gevArcher", "Robin");
                Account account = Account.instance;
                DataCode.Value scene = (DataCode.Value)838926609;
                GameServer.Account stored = game.Server.World.Accounts.Values.Single();
                GameServer.Avatar avatar = stored.Avatars.Single();

                RequestResultCode? code = null;
                Rs2.Protocol.StageClearResultEx result = null;
                System.Action clear = () =>
                {
                    code = null;
                    SessionManager.instance.clearStage(account.id, account.activeAvatar.id, scene, 1, 0, 10, 0, 50, false, false,
                        (c, r, retry) => { code = c; result = r; });
                };

                // Not started: refused, nothing granted or recorded.
                clear();
                game.RunUntil(() => code != null);
                Assert.False(SessionManager.isOK(code.Value));
                Assert.Empty(avatar.List("stages"));
                Assert.Equal(game.Server.World.StartGold, stored.Gold);

                bool started = false;
                SessionManager.instance.startStage(account.id, account.activeAvatar.id, scene, false, 1, false, 0, DataCode.Value.Invalid,
                    (c, r, retry) => started = SessionManager.isOK(c));
                game.RunUntil(() => started);
                clear();
                game.RunUntil(() => code != null);
                Assert.True(SessionManager.isOK(code.Value));

                Rs2.Protocol.StageClearResult reward = result.reward;
                Assert.Equal(100ul, reward.stage_exp);
                Assert.Equal(100ul, reward.total_exp);
                Assert.Equal((ushort)2, reward.level);
                Assert.InRange(reward.gold, 50u, 100u);
                Assert.Contains((uint)reward.item.itemDataCode, new[] { 33816577u, 33882113u });

                // The server holds the clear (rank SSS: 50 s is within clear_time_rank_sss), the
                // level, the gold and the item.
                GameServer.StageClear cleared = avatar.List("stages").OfType<GameServer.StageClear>().Single();
                Assert.Equal(838926609u, cleared.sceneCode);
                Assert.Equal((byte)ClearRank.SSS, cleared.clearRank);
                Assert.Equal((ushort)2, avatar.Level);
                Assert.Equal(game.Server.World.StartGold + reward.gold, stored.Gold);
                Assert.Contains(stored.Bag, i => i.itemCode == (uint)reward.item.itemDataCode);

                // A second clear needs a new start.
                clear();
                game.RunUntil(() => code != null);
                Assert.False(SessionManager.isOK(code.Value));
            }
        }
    }
}
