/*
 * Ends and starts play for a stage, with behavior that depends on the stage type. A retire leaves
 * through sendRetireMessage, which may tell the server first and quits in its callback.
 * playIntroCutScene decides whether a cut scene runs before playStarted. HudController.playStarted
 * later calls initializeWhenPlayStarted. At the end of play, onBulletTimeCutSceneFinished either
 * moves a total war to its next round or starts playClearSequence, which sets _clearTime and hands
 * off to playClearMotion and sendClearMessage. The members share state: _playResult, _clearTime,
 * and the round string _roundResult, which each total-war round extends by one letter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rs2.Detail;
using Rs2.Multi;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2 {
    public partial class PlayManager : MonoSingleton<PlayManager>, IEntitySpawnerEvents {
        /// <summary>
        /// Picks how to leave play by stage type. Multiplayer types log out of MultiPlayManager
        /// before quitting to their menu. Total war and guild total war report a result instead of
        /// quitting here. Online single-player stages may tell the server first and quit only in
        /// its callback. baseScene is read before the switch so that the callbacks quit to it
        /// later.
        /// </summary>
        private void sendRetireMessage(StageType.Value type) {
            var baseScene = currentGameMode.getBaseScene();
            switch (type) {
                case StageType.Value.MultiPlayDual:
                    MonoSingleton<MultiPlayManager>.instance.logout();
                    quit(baseScene, sceneSubType:SceneSubType.PvPMenu);
                    break;
                case StageType.Value.MultiPlayRaid:
                    MonoSingleton<MultiPlayManager>.instance.logout();
                    quit(baseScene, sceneSubType:SceneSubType.RaidMenu);
                    break;
                case StageType.Value.EventDungeon:
                {
                    quit(baseScene, sceneSubType: SceneSubType.EventDungeon);
                }
                    break;
                case StageType.Value.DailyDungeon:
                {
                    quit(baseScene, sceneSubType: SceneSubType.DailyWorldMapMenu);
                }
                    break;
                case StageType.Value.Dual:
                    quit(baseScene, sceneSubType:SceneSubType.PvPMenu);
                    break;
                case StageType.Value.TotalWar:
                {
                    // "Q" marks the abandoned round in the round string, and false makes the
                    // reported win count 0. For example, after rounds "W" and "L", retiring sends
                    // "WLQ".
                    _roundResult += "Q";
                    clearTotalWar(false, _roundResult);
                }
                    break;
                case StageType.Value.GuildTotalWar:
                {
                    var gameMode = currentGameMode as GuildTotalWarGameMode;
                    // The damage dealt so far is what a retired guild total war reports.
                    clearGuildTotalWar(gameMode.totalDamage);
                    break;
                }
                case StageType.Value.MultiPlayFriendly:
                    MonoSingleton<MultiPlayManager>.instance.logout();
                    quit(baseScene, sceneSubType: SceneSubType.None);
                    break;
                default:
                {
                    // Offline play makes no server call and quits to the base scene with no sub
                    // type. Only online play reaches the inner switch.
                    if (!MonoSingleton<GameManager>.instance.isOnline) {
                        quit(baseScene, sceneSubType: SceneSubType.None);
                        break;
                    }

                    var account = Account.instance;
                    var avatar = account.activeAvatar;
                    switch (type) {
                        case StageType.Value.ExpeditionBattle: {
                            // Hidden expedition stages first call retireHidden and quit in its
                            // callback, which does not read code. Ordinary expedition stages quit
                            // at once.
                            if (MonoSingleton<GameManager>.instance.isHiddenStage) {
                                MonoSingleton<SessionManager>.instance.retireHidden(account.id, avatar.id, MonoSingleton<SceneManager>.instance.currentSceneCode, (code, then) => {
                                    quit(baseScene, sceneSubType:SceneSubType.ExpeditionMenu);
                                });
                            } else {
                                quit(baseScene, sceneSubType:SceneSubType.ExpeditionMenu);
                            }
                        }
                            break;
                        case StageType.Value.Tower: {
                            const String contentType = "PL5T002";
                            // The callback logs a retire record with the balls changed in the
                            // result, then quits. The tower code comes from GameManager, not from
                            // the scene.
                            MonoSingleton<SessionManager>.instance.retireTowerScene(account.id, avatar.id, MonoSingleton<GameManager>.instance.currentTowerCode, (code, result, then) => {
                                Log.logMessage(MessageModel.RecordRetire(contentType, result.changedBalls));
                                quit(baseScene, sceneSubType:SceneSubType.None);
                            });
                        }

                            break;
                        case StageType.Value.Tutorial: {
                            MonoSingleton<SessionManager>.instance.skipTutorial(account.id, account.activeAvatar.id,
                                (code, result, then) => {
                                    // After the skip is done, play goes to Title unless
                                    // shouldStayChapter holds for the current tutorial phase, in
                                    // which case it goes to Lobby. Unlike the other cases, this
                                    // quit does not use baseScene.
                                    SceneType sceneType = SceneType.Title;
                                    SceneSubType sceneSubType = SceneSubType.None;
                                    if (TutorialPhase.shouldStayChapter(MonoSingleton<TutorialManager>.instance.phase)) {
                                        sceneType = SceneType.Lobby;
                                    }

                                    quit(sceneType: sceneType, sceneSubType: sceneSubType);
                                });
                        }
                            break;
                        case StageType.Value.Raid:
                            break;
                        case StageType.Value.Mission:
                            // The server ends the stage it started; the player leaves without a reward.
                            MonoSingleton<SessionManager>.instance.retireStage(account.id, avatar.id, MonoSingleton<SceneManager>.instance.currentSceneCode, (code, then) => {
                                quit(baseScene, sceneSubType: SceneSubType.WorldMapMenu);
                            });
                            break;
                        // Any other online stage type quits straight to the world map menu without
                        // a server call.
                        default:
                            quit(baseScene, sceneSubType: SceneSubType.WorldMapMenu);
                            break;
                    }
                }
                    break;
            }
        }

        /// <summary>
        /// In team modes the next team spawn point is tried first. When the mode has no teams, or
        /// that call returns null, the default spawn point is used.
        /// </summary>
        private SpawnPoint getPlayerSpawnPoint(TeamType teamType) {
            SpawnPoint spawnPoint = null;
            if (currentGameMode.isNeedTeam) {
                spawnPoint = MonoSingleton<PlayerSpawnPoints>.instance.getNextTeamSpawnPoint(teamType);
            }

            return spawnPoint != null ? spawnPoint : MonoSingleton<PlayerSpawnPoints>.instance.defaultSpawnPoint;
        }

        /// <summary>
        /// In multiplayer, a spawned entity is added here only when MultiPlayManager is in
        /// loopback. Otherwise it is not added by this method. Single play adds every spawned
        /// entity.
        /// </summary>
        public virtual void entitySpawned(BaseEntity entity) {
            if (isMultiPlaying) {
                if (MonoSingleton<MultiPlayManager>.instance.isLoopback) {
                    addEntity(entity, EntityId.Invalid);
                }
            } else {
                addEntity(entity, EntityId.Invalid);
            }
        }

        /// <summary>
        /// The local player always gets 9. Other players get 10 only when StageType.isDuals is true
        /// for the current stage type, and 9 otherwise.
        /// </summary>
        public virtual int getPlayerLayer(Player player, bool isLocalPlayer) {
            if (isLocalPlayer) {
                return 9;
            }
            StageType.Value type = currentGameMode.getType();
            if (StageType.isDuals(type)) {
                return 10;
            }
            return 9;
        }

        /// <summary>
        /// Reports the total-war outcome with a win count of 1 or 0, then shows what the server
        /// computed.
        /// </summary>
        private void clearTotalWar(bool isWin, String rountResult) {
            SupporterManager sm = SupporterManager.instance;
            // Only a win counts, so the server is sent 1 or 0, alongside the round string and the
            // target's difficulty.
            var winCount = (isWin) ? 1 : 0;
            MonoSingleton<SessionManager>.instance.endTotalwar(Account.instance.id, sm.targetTotalWarInfo.accountId, winCount, rountResult, sm.targetTotalWarInfo.difficulty, delegate(RequestResultCode code, EndTotalwarResult result, Action then) {
                // On a failed request the error action runs with then, and the reward HUD is not
                // updated.
                if (!SessionManager.isOK(code)) {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(code, then);
                    return;
                }

                MonoSingleton<HudController>.instance.updateTotalWarReward(isWin, result);
            });
        }

        public void clearGuildTotalWar(long totalDamage) {
            var account = Account.instance;
            // The play time is read once, so the request and the reward HUD show the same clear
            // time.
            var clearTime = getPlayTime();
            // The guild's total play time is refreshed from the server result before the result
            // is shown. result and currentGuildInfo must be non-null for this to work.
            MonoSingleton<SessionManager>.instance.clearGuildTotalWar(account.id, account.activeAvatar.id, MonoSingleton<GameManager>.instance.currentGuildTotalWarCode, clearTime, totalDamage, delegate(RequestResultCode code, GuildTotalWarClearResult result, Action then) {
                account.guild.refreshTotalPlayTime(result.currentGuildInfo.totalPlayTime);

                MonoSingleton<HudController>.instance.updateGuildTotalWarReward(totalDamage, clearTime, result.rewards);
            });
        }

        /// <summary>
        /// On a win, the victory sound is loaded and the clear result checked, and the clear is
        /// reported only when the local win animation calls back. Any other result reports at once.
        /// Only lose or draw plays the lose animation. showCompletion always waits for
        /// sendClearMessage's callback. Other players are animated right away, before any of these
        /// callbacks.
        /// </summary>
        private void playClearMotion() {
            StageType.Value stageType = currentGameMode.getType();
            if (_playResult == PlayResult.win) {
                MonoSingleton<ResourceManager>.instance.loadSfxForVictory(_localAvatar.playerTemplate);
                clearResultAnalysis.checkClearResult();
                localPlayer.cachedCharacterAnimation.win(delegate {
                    sendClearMessage(stageType, delegate {
                        MonoSingleton<HudController>.instance.showCompletion(stageType);
                    });
                });
            } else {
                if (_playResult == PlayResult.lose || _playResult == PlayResult.draw) {
                    localPlayer.cachedCharacterAnimation.lose();
                }

                sendClearMessage(stageType, delegate {
                    MonoSingleton<HudController>.instance.showCompletion(stageType);
                });
            }

            playClearMotionOtherPlayers(_playResult);
        }

        /// <summary>
        /// Only players hostile to the local player are animated, and they get the opposite
        /// outcome. A local win makes them lose, and a local lose or draw makes them win. Any other
        /// result interrupts their animation. The victory sound load and the clear-result check run
        /// once for each hostile winner.
        /// </summary>
        private void playClearMotionOtherPlayers(PlayResult result) {
            foreach (KeyValuePair<EntityId, Player> e in _players) {
                Player player = e.Value;
                if (player == localPlayer) {
                    continue;
                }

                if (!localPlayer.isHostileTo(player)) {
                    continue;
                }

                if (result == PlayResult.win) {
                    player.cachedCharacterAnimation.lose();
                } else if (result == PlayResult.lose || result == PlayResult.draw) {
                    MonoSingleton<ResourceManager>.instance.loadSfxForVictory(_localAvatar.playerTemplate);
                    clearResultAnalysis.checkClearResult();
                    player.cachedCharacterAnimation.win(null);
                } else {
                    player.cachedCharacterAnimation.interrupt(false);
                }
            }
        }

        /// <summary>
        /// A job preview starts play at once with no cut scene. Otherwise a cut scene plays for
        /// EventDungeon and Tutorial, and for Mission only when a dialog event is due for the scene
        /// code. It also needs a CinemaManager instance. For example, a Mission with no dialog
        /// event goes straight to playStarted.
        /// </summary>
        private void playIntroCutScene() {
            DataCode.Value sceneCode;
            StageType.Value type;
            bool shouldPlayCutScene;
            CinemaManager cinemaManager;

            SceneManager sceneManager = MonoSingleton<SceneManager>.instance;
            if (sceneManager.isJobPreview) {
                playStarted();
                return;
            }

            sceneCode = sceneManager.currentSceneCode;
            type = currentGameMode.getType();
            if (Account.instance.shouldShowDialogEvent(sceneCode)) {
                shouldPlayCutScene = type == StageType.Value.Mission || type == StageType.Value.EventDungeon;
            } else {
                shouldPlayCutScene = type == StageType.Value.EventDungeon;
            }

            if (type == StageType.Value.Tutorial) {
                shouldPlayCutScene = true;
            }

            if (shouldPlayCutScene && MonoSingleton<CinemaManager>.hasInstance()) {
                cinemaManager = MonoSingleton<CinemaManager>.instance;
                cinemaManager.Initialize(localPlayer.gameObject);
                cinemaManager.playCutScene(onIntroCutSceneFinished);
                // Play starts later, in onIntroCutSceneFinished. The loading screen is hidden now
                // so that the cut scene is visible.
                LoadingSceneController.hide(null);
            } else {
                // Clear-result flags are reset only on this path, before playStarted.
                clearResultAnalysis.resetFlags();
                playStarted();
            }
        }

        /// <summary>
        /// The bullet-time cut scene at the end of play hands over to the clear sequence.
        /// </summary>
        private void onBulletTimeCutSceneFinished() {
            // A total war's round ends in the next round, or, when none remains, in the war's end.
            if (currentGameMode.getType() == StageType.Value.TotalWar) {
                // Each finished round adds "W" or "L" to the round string. While rounds remain,
                // the next round is prepared and play restarts, with no clear sequence. After the
                // last round, the win count sent depends only on that round's result. For example,
                // "WL" followed by a win sends "WLW" with a win count of 1.
                _roundResult += (_playResult == PlayResult.win) ? "W" : "L";
                if (currentGameMode.isNextRoundRemained()) {
                    prepareRound(false, delegate { startPlay(); });
                } else {
                    clearTotalWar(_playResult == PlayResult.win, _roundResult);
                }
                return;
            }

            // Every other stage type runs the clear sequence as a coroutine on this component.
            base.StartCoroutine(playClearSequence());
        }

        /// <summary>
        /// Only Ok does anything. A friendly dual goes straight to Lobby. Any other PvP first
        /// requests the player's rank and then quits to the PvP menu in quitToPvPMenu.
        /// </summary>
        private void onPvPResultMessageBox(MessageBoxAction actionType) {
            if (actionType != MessageBoxAction.Ok) {
                return;
            }

            if (MonoSingleton<SceneManager>.instance.isFriendlyDual) {
                quit(sceneType: SceneType.Lobby, sceneSubType: SceneSubType.None);
            } else {
                Account.instance.reqMyPvPRank(quitToPvPMenu, true, false);
            }
        }

        /// <summary>
        /// Multiplayer does not start the scene music. The HUD calls initializeWhenPlayStarted once
        /// its own start is done.
        /// </summary>
        private void startHudAndBgm() {
            if (!MonoSingleton<SceneManager>.instance.isMultiPlay) {
                MonoSingleton<SceneManager>.instance.playSceneBgm();
            }

            MonoSingleton<HudController>.instance.playStarted(initializeWhenPlayStarted);
        }

        /// <summary>
        /// This method is static, so it reaches PlayManager through its singleton. Any action other
        /// than Ok does nothing.
        /// </summary>
        private static void onQuitToDailyMenuMessageBox(MessageBoxAction actionType) {
            if (actionType == MessageBoxAction.Ok) {
                MonoSingleton<PlayManager>.instance.quit(sceneType: SceneType.Lobby,
                    sceneSubType: SceneSubType.DailyWorldMapMenu);
            }
        }

        private void onIntroCutSceneFinished(object sender, CinemaDirector.CutsceneEventArgs e) {
            playStarted();
        }

        private void quitToPvPMenu() {
            quit(sceneType: SceneType.Lobby, sceneSubType: SceneSubType.PvPMenu);
        }

        /// <summary>
        /// Moves play into the Playing state. It records the start time, resets the revival count,
        /// turns on input and releases every entity from standby.
        /// </summary>
        private void initializeWhenPlayStarted()
        {
            this._playState = PlayState.Playing;
            this._playStartTime = TimeManager.gameTime;
            this._revivalCount = 0;
            MonoSingleton<InputManager>.instance.setEventHandlers(true, false);
            InputManager.instance.enabled = true;
            this.standByAll(false);
            Account instance = Singleton<Account>.instance;
            // The stage-clear tutorial runs only when it has not been played and is enabled. It
            // switches to semi-auto mode with auto moving turned off.
            if (!instance.isPlayedTutorial(TutorialCategory.stageClear) && instance.enableTutorial(TutorialCategory.stageClear))
            {
                MonoSingleton<TutorialManager>.instance.initializeForStage();
                this.setAutoMode(AutoMode.Semi);
                this.changeAutoMoving(false, true, true);
            }
            if (MonoSingleton<TutorialManager>.hasInstance())
            {
                MonoSingleton<TutorialManager>.instance.playStarted();
            }
            // Both active-skill cooldowns start last, after the tutorial setup.
            this.cooldownSupporterActiveSkill();
            this.cooldownPlayerActiveSkill();
        }

        /// <summary>
        /// Sets the started flag, hides the GUI and stops camera shake before any slow-down. The
        /// callback runs whether or not the game mode applies bullet time.
        /// </summary>
        private IEnumerator executeBulletTime(Action callback)
        {
            this._isBulletTimeCutSceneStarted = true;
            MonoSingleton<HudController>.instance.showGUI(false);
            MonoSingleton<MainPlayCamera>.instance.stopShake();
            if (this.currentGameMode.shouldApplyBulletTime())
            {
                this.enableBulletTime(true);
                // WaitForSeconds counts scaled time, and Time.timeScale is read after bullet time
                // is enabled. Multiplying by it keeps the wait near two real seconds: at 0.25, the
                // wait is 0.5 scaled seconds.
                yield return new WaitForSeconds(2f * Time.timeScale);
                this.enableBulletTime(false);
            }
            callback();
        }

        private IEnumerator playClearSequence()
        {
            AudioManager.playBgm("BGMs_FinishBattle_001");
            // Waits one frame after the finish music starts before the camera and player finish.
            yield return null;
            MainPlayCamera playCamera = MonoSingleton<MainPlayCamera>.instance;
            playCamera.playFinish();
            this.localPlayer.cachedCharacterMovement.lookAtNow(playCamera.transform.position);
            this.localPlayer.playFinished();
            if (MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying(TutorialCategory.Basic))
            {
                MonoSingleton<TutorialManager>.instance.playFinished();
            }
            // The clear time is captured here. sendClearMessage reads _clearTime when
            // playClearMotion reports the clear, so it is set before playClearMotion runs.
            this._clearTime = this.getPlayTime();
            StageType.Value stageType = this.currentGameMode.getType();
            // For stage types that show a rank, the scene template turns the clear time into a
            // rank. A rank of A or above sets the high-rank flag.
            if (StageType.shouldDisplayClearRank(stageType))
            {
                SceneTemplate template = MonoSingleton<SceneManager>.instance.currentSceneTemplate;
                ClearRank clearRank = template.getClearRank(this._clearTime);
                this.clearResultAnalysis.clearHighRank(clearRank >= ClearRank.A);
            }
            this.playClearMotion();
            // Screen dimming is restored from settings unless a continuous battle is running.
            if (!MonoSingleton<ContinuousBattleManager>.hasInstance() || !MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle())
            {
                Mobile.setScreenDimmingBySettings();
            }
        }
    }
}
