/*
 * Handles the end-of-stage flow and the loading of characters for play, as one part of
 * PlayManager. It sends a character-entry request, and it loads player and monster prefabs. For
 * prefabs it tries CharacterManager's pool first and falls back to Resources.LoadAsync, then
 * reports through a callback. requestStageClear posts the clear to SessionManager by game mode,
 * using the shared _clearTime. On success it starts a HudController reward coroutine, and on
 * failure it hands the error to requestErrorAction with a reset of the application as the closing
 * action. The clear cutscene runs as a chain: playClearSequence, then startClearCutScene or the
 * total-war coroutine, and finally sendClearMessage, whose delegate shows the battle result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Rs2.Protocol;

namespace Rs2
{
	public partial class PlayManager : MonoSingleton<PlayManager>, IEntitySpawnerEvents
	{
		/// <summary>
		/// callbackFunction gets true only on an OK result code. On failure the code and
		/// retryCallback go to requestErrorAction, with callbackFunction(false) as its closing
		/// delegate, so that method decides whether and when false arrives.
		/// </summary>
		public void requestAPICharacterEntry3(bool isCurrentAccount, Avatar avatar, AccountCharacter accountCharacter, System.Action<bool> callbackFunction)
		{
			PlayDeviceInfo deviceInfo = new PlayDeviceInfo();
			
			var modelCode = avatar.modelCode;
			var enforceModelCode = avatar.enforceModelCode;
			var categoryCode = avatar.getCategoryCode();

			// The array always holds four bytes in a fixed order: faction, hair, face, skin. The
			// receiving request reads them by position.
			List<byte> appliedSkinCodes = new List<byte>();
			appliedSkinCodes.Add(avatar.factionCode);
			appliedSkinCodes.Add(avatar.hairCode);
			appliedSkinCodes.Add(avatar.faceCode);
			appliedSkinCodes.Add(avatar.skinCode);
			
			accountCharacter.enqueueBeforeMyCharacterEntryInfoRequester(isCurrentAccount, modelCode, enforceModelCode, categoryCode, appliedSkinCodes.ToArray(),
				deviceInfo, delegate(RequestResultCode requestResultCode, System.Action retryCallback)
				{
					if (SessionManager.isOK(requestResultCode))
					{
						callbackFunction(true);
					}
					else
					{
						MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, delegate()
						{
							callbackFunction(false);
						});
					}
				});
		}

		/// <summary>
		/// The callback is called directly on the null-filename and pooled paths. On a fresh load
		/// it is called inside the delegate handed to onLoadedPlayer, after the asset finishes
		/// loading.
		/// </summary>
		public IEnumerator loadPlayer3(bool isLocalPlayer, string filename, bool zoomTexture, System.Action callback)
		{
			if (isLocalPlayer)
			{
				UnityEngine.RuntimePlatform platform = Application.platform;

				// Only the local player's name gets a folder prefix; other names are used as
				// given. For example, on Android "Knight_01" becomes "Players/Mobile/Knight_01".
				// "Slime_Knight_01" contains "Slime_", so it goes under "Players/PC/", as does
				// every name on a platform other than Android or iPhone.
				if (	( platform == UnityEngine.RuntimePlatform.Android || platform == UnityEngine.RuntimePlatform.IPhonePlayer	) &&
						( !(filename.IndexOf("Slime_")>=0) && (  filename.IndexOf("Knight_")>=0 ||  filename.IndexOf("Mage_")>=0 ||  filename.IndexOf("Gunner_")>=0		)	)
					) 
				{
					filename = "Players/Mobile/" + filename;
				} else {
					filename = "Players/PC/" + filename;
				}
			}
			// A null filename ends the coroutine after the callback, with nothing loaded and
			// localPlayer left unchanged.
			if (filename == null)
			{
				if (callback != null)
				{
					callback();
				}
				yield break;
			}
			// The pooled path writes the _localPlayer field directly, while the fresh-load path
			// below assigns through the localPlayer property.
			GameObject reservedGO = CharacterManager.getPooled(filename);
			if (reservedGO != null)
			{
				Player playerFromReserved = reservedGO.GetComponent<Player>();
				if (isLocalPlayer)
				{
					this._localPlayer = playerFromReserved;
				}
				if (callback != null)
				{
					callback();
				}
				yield break;
			}
			// Yielding the ResourceRequest suspends the coroutine until the asset finishes
			// loading, so request.asset is ready on the next line.
			ResourceRequest request = Resources.LoadAsync<GameObject>(filename);
			yield return request;
			// On a fresh load, the local player reference is set first and then the callback
			// passed in is invoked.
			this.onLoadedPlayer(request.asset as GameObject, delegate(Player loadedPlayer)
			{
				if (isLocalPlayer)
				{
					this.localPlayer = loadedPlayer;
				}
				if (callback != null)
				{
					callback();
				}
			});
			yield break;
		}

		/// <summary>
		/// The callback receives GetComponent&lt;T&gt;() on the resulting object, which is null
		/// when the object has no T. For bosses, unused assets are unloaded both before and after
		/// the load.
		/// </summary>
		public IEnumerator loadMonster3<T>(string filename, AIBrain aiBrain, System.Action<T> callback) where T : BaseEntity
		{
			bool isBoss = aiBrain.isBossType;
			if (isBoss)
			{
				// The waiting overlay stays visible only while UnloadUnusedAssets runs, then it is
				// hidden and destroyed before the pool is checked.
				GuiWaiting guiWaiting = (GuiWaiting)Instantiate(Resources.Load("GUI/GUI_Waiting"));
				guiWaiting.show();
				yield return Resources.UnloadUnusedAssets();
				guiWaiting.hide();
				UnityEngine.Object.Destroy(guiWaiting);
			}
			GameObject reservedGO = CharacterManager.getPooled(filename);
			if (reservedGO != null)
			{
				// A pooled object is always handed back inactive, with its brain replaced, so the
				// caller is the one that activates it.
				reservedGO.SetActive(false);
				AICompanion companionFromReserved = reservedGO.GetComponent<AICompanion>();
				if (companionFromReserved != null)
				{
					companionFromReserved.aiBrain = aiBrain;
				}
				if (callback != null)
				{
					callback(reservedGO.GetComponent<T>());
				}
				yield break;
			}
			ResourceRequest request = Resources.LoadAsync<GameObject>(filename);
			yield return request;
			GameObject prefabGO = request.asset as GameObject;
			GameObject loadedGO = UnityEngine.Object.Instantiate<GameObject>(prefabGO);
			HPBar hpBar = null;
			AICompanion companion = loadedGO.GetComponent<AICompanion>();
			if (companion != null)
			{
				companion.tryGetHPBarPrefab();
				hpBar = companion.createHPBar(isBoss, false);
				companion.aiBrain = aiBrain;
			}
			// A freshly made object is deactivated only when it has an AICompanion and createHPBar
			// returned a bar. Otherwise it reaches the callback still active.
			if (hpBar != null)
			{
				UnityObjectUtil.setActive(loadedGO, false);
			}
			if (callback != null)
			{
				callback(loadedGO.GetComponent<T>());
			}
			// This wait comes after the callback, so a caller that yields on this coroutine
			// resumes about 0.5 s of unscaled time after the callback has already run.
			if (isBoss)
			{
				yield return Resources.UnloadUnusedAssets();
				yield return new WaitForSecondsRealtime(0.5f);
			}
			yield break;
		}

		/// <summary>
		/// Auto mode is turned off and the state becomes ClearRequesting before any branch runs.
		/// Each server-backed branch then finishes by starting a reward coroutine that is given
		/// callback.
		/// </summary>
		public void requestStageClear(Action callback)
		{
			this.setAutoMode(AutoMode.None);
			this.setPlayState(PlayState.ClearRequesting);
			Account instance = Singleton<Account>.instance;
			SceneTemplate template = MonoSingleton<SceneManager>.instance.currentSceneTemplate;
			Avatar avatar = instance.currentAvatar;
			// A tutorial stage that is not fast-cleared makes no server call. The cleared region
			// and lastPlayScene are updated locally, and the reward view gets an empty result,
			// ClearRank.None and a time of 0.
			if (template.isTutorialStage && !this.isFastClear())
			{
				if (MonoSingleton<TutorialManager>.hasInstance())
				{
					MonoSingleton<TutorialManager>.instance.playFinished();
				}
				instance.updateClearedRegion(template.sceneCode);
				avatar.lastPlayScene = (int)template.sceneCode;
				base.StartCoroutine(MonoSingleton<HudController>.instance.updateMissionReward(PlayResult.clearEmpty(), template, ClearRank.None, 0f, false, callback));
				return;
			}
			// On success the current scene is removed from the avatar's won hidden stages before
			// the reward is shown.
			if (template.getGameMode() == GameMode.Value.HiddenStage)
			{
				PlayDeviceInfo deviceInfo = new PlayDeviceInfo();
				MonoSingleton<SessionManager>.instance.postStageClearHidden(deviceInfo, delegate(RequestResultCode requestResultCode, StageClearResultEx value, System.Action retryCallback)
				{
					if (SessionManager.isOK(requestResultCode))
					{
						avatar.removeWonHiddenStage(MonoSingleton<SceneManager>.instance.currentSceneCode);
						this.StartCoroutine(MonoSingleton<HudController>.instance.updateHiddenStageReward(value, template.getClearRank(this._clearTime), this._clearTime, callback));
					}
					else
					{
						MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, delegate()
						{
							GameManager.resetApplication();
						});
					}
				});
			}
			else if (template.getGameMode() == GameMode.Value.ExpeditionEvent)
			{
				// The cast requires every ExpeditionEvent template to be an EventDungeonTemplate.
				// Boss stages post through postEventBattleClear, and other stages through
				// postStageClear.
				EventDungeonTemplate dungeonTemplate = (EventDungeonTemplate)template;
				if (dungeonTemplate.isBossStage())
				{
					PlayDeviceInfo deviceInfo = new PlayDeviceInfo();
					MonoSingleton<SessionManager>.instance.postEventBattleClear(dungeonTemplate, this._clearTime, deviceInfo, delegate(RequestResultCode requestResultCode, StageClearResultEx value, System.Action retryCallback)
					{
						if (SessionManager.isOK(requestResultCode))
						{
							this.StartCoroutine(MonoSingleton<HudController>.instance.updateExpeditionEventBattleReward(value, template, template.getClearRank(this._clearTime), this._clearTime, callback));
						}
						else
						{
							MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, delegate()
							{
								GameManager.resetApplication();
							});
						}
					});
				}
				else
				{
					PlayDeviceInfo deviceInfo = new PlayDeviceInfo();
					MonoSingleton<SessionManager>.instance.postStageClear(dungeonTemplate, this._clearTime, deviceInfo, delegate(RequestResultCode requestResultCode, StageClearResult result, System.Action retryCallback)
					{
						if (SessionManager.isOK(requestResultCode))
						{
							this.StartCoroutine(MonoSingleton<HudController>.instance.updateDailyDungeonReward(result, template, callback));
						}
						else
						{
							MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, delegate()
							{
								GameManager.resetApplication();
							});
						}
						// This sits outside the if/else, so dailyBattleStart is reset after both
						// success and failure.
						MonoSingleton<GameManager>.instance.dailyBattleStart = DateTime.MinValue;
					});
				}
			}
			else if (template.getGameMode() == GameMode.Value.FiveTower)
			{
				// The score is the whole seconds elapsed since fiveTowerStart, measured on server
				// time. The int cast truncates, so 125.8 s gives 125.
				TimeSpan timeSpan = MonoSingleton<GameManager>.instance.serverTime - MonoSingleton<GameManager>.instance.fiveTowerStart;
				int dummyScore = (int)timeSpan.TotalSeconds;
				int contributeCount = 0;
				// Each spawner counts when its monster exists and has hpMax of at least 50. For
				// example, monsters with hpMax 40, 50 and 120 plus one null monster give 2.
				foreach (EntitySpawner spawner in this.spawnedMonsters)
				{
					if (spawner.monster != null && spawner.monster.attributes.hpMax >= 50f)
					{
						contributeCount++;
					}
				}
				PlayDeviceInfo deviceInfo = new PlayDeviceInfo();
				MonoSingleton<SessionManager>.instance.postFiveTowerClear(dummyScore, this._clearTime, contributeCount, deviceInfo, delegate(RequestResultCode requestResultCode, TowerClearResult result, System.Action retryCallback)
				{
					if (SessionManager.isOK(requestResultCode))
					{
						this.StartCoroutine(MonoSingleton<HudController>.instance.updateFiveTowerReward(result, callback));
					}
					else
					{
						MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, delegate()
						{
							GameManager.resetApplication();
						});
					}
				});
			}
			else if (template.getGameMode() == GameMode.Value.DailyDungeon)
			{
				DungeonTemplate dungeonTemplate = (DungeonTemplate)template;
				PlayDeviceInfo deviceInfo = new PlayDeviceInfo();
				// As in the expedition branch, dailyBattleStart is cleared whatever the result
				// code.
				MonoSingleton<SessionManager>.instance.postStageClear(dungeonTemplate, this._clearTime, deviceInfo, delegate(RequestResultCode requestResultCode, StageClearResultEx value, System.Action retryCallback)
				{
					if (SessionManager.isOK(requestResultCode))
					{
						this.StartCoroutine(MonoSingleton<HudController>.instance.updateEventDungeonReward(value, template.getClearRank(this._clearTime), this._clearTime, callback));
					}
					else
					{
						MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, delegate()
						{
							GameManager.resetApplication();
						});
					}
					MonoSingleton<GameManager>.instance.dailyBattleStart = DateTime.MinValue;
				});
			}
			else
			{
				DungeonTemplate dungeonTemplate = (DungeonTemplate)template;
				PlayDeviceInfo deviceInfo = new PlayDeviceInfo();
				MonoSingleton<SessionManager>.instance.postStageClear(dungeonTemplate, this._clearTime, deviceInfo, delegate(RequestResultCode requestResultCode, StageClearResultEx value, System.Action retryCallback)
				{
					if (SessionManager.isOK(requestResultCode))
					{
						instance.updateClearedRegion(template.sceneCode);
						// checkAndAddHiddenStage is called only when no hidden stage is active.
						// With one already active, hiddenStage is true and the check is skipped.
						bool hiddenStage = avatar.hasActiveHiddenStage ? true : avatar.checkAndAddHiddenStage(value.reward, template.sceneCode);
						avatar.lastPlayScene = (int)template.sceneCode;
						this.StartCoroutine(MonoSingleton<HudController>.instance.updateMissionReward(value, template, template.getClearRank(this._clearTime), this._clearTime, hiddenStage, callback));
						// The mission-reward tutorial is marked finished only on success, right
						// after the reward coroutine starts.
						if (MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying(TutorialCategory.missionReward))
						{
							MonoSingleton<TutorialManager>.instance.playFinished();
						}
					}
					else
					{
						MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, delegate()
						{
							GameManager.resetApplication();
						});
					}
				});
			}
		}

		/// <summary>
		/// The return scene is SceneType.Play unless the account has a park dungeon template, in
		/// which case it is that template's scene type. A quitGameMode other than the three cases
		/// posts nothing and leaves the state at ClearRequesting.
		/// </summary>
		public void requestStageClear(GameModeQuit quitGameMode)
		{
			this.setAutoMode(AutoMode.None);
			this.setPlayState(PlayState.ClearRequesting);

			SceneType baseScene = SceneType.Play;
			SceneTemplate park = Singleton<Account>.instance.currentParkDungeonTemplate;
			if (park != null)
			{
				baseScene = park.sceneType;
			}

			switch (quitGameMode)
			{
			case GameModeQuit.GotoCampaign:
			{
				PlayDeviceInfo deviceInfo = new PlayDeviceInfo();
				MonoSingleton<SessionManager>.instance.postStageClear(this._clearTime, deviceInfo, delegate(RequestResultCode requestResultCode, PublicResult value, System.Action retryCallback)
				{
					if (SessionManager.isOK(requestResultCode))
					{
						// Only the campaign exit resets playTryType before quitting to the tower
						// menu.
						MonoSingleton<GameManager>.instance.playTryType = PlayTryType.None;
						this.quit(baseScene, SceneSubType.TowerMenu);
					}
					else
					{
						MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, delegate()
						{
							GameManager.resetApplication();
						});
					}
				});
				break;
			}
			case GameModeQuit.GotoHome:
			{
				PlayDeviceInfo deviceInfo = new PlayDeviceInfo();
				MonoSingleton<SessionManager>.instance.postStageClear(this._clearTime, deviceInfo, delegate(RequestResultCode requestResultCode, PublicResult result, System.Action retryCallback)
				{
					if (SessionManager.isOK(requestResultCode))
					{
						this.quit(baseScene, SceneSubType.None);
					}
					else
					{
						MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, delegate()
						{
							GameManager.resetApplication();
						});
					}
				});
				break;
			}
			case GameModeQuit.GotoWorldMap:
				// This callback quits to the world map whatever the result code is, with no error
				// action.
				MonoSingleton<SessionManager>.instance.postStageClear(this._clearTime, delegate(RequestResultCode requestResultCode, System.Action retryCallback)
				{
					this.quit(baseScene, SceneSubType.WorldMapMenu);
				});
				break;
			}
		}

        /// <summary>
        /// Waits 0.5 s of scaled time, then runs BattleManager's bullet-time coroutine. callback is
        /// called from that coroutine's completion delegate.
        /// </summary>
        private IEnumerator doPlayBulletTimeCutScene(Action callback) {
            yield return new WaitForSeconds(0.5f);

            yield return MonoSingleton<BattleManager>.instance.enterBulletTime(
                HudController.instance.animSpeedButton, () => {
                    callback();
                });
        }

        /// <summary>
        /// The scaled waits add up to 6.5 s before sendClearMessage (0.5, 1, 1, 3.5, 0.5). The
        /// result view is shown only from the message's delegate.
        /// </summary>
        private IEnumerator doPlayClearCutScene() {
            yield return new WaitForSeconds(0.5f);

            playClearMotion();
            yield return new WaitForSeconds(1);

            // In multiplay the HUD stands by on this manager's own object. Otherwise it uses the
            // local entity looked up by localEntityId, passing true.
            if (isMultiPlaying) {
                HudController.instance.standBy(gameObject);
            } else {
                HudController.instance.standBy(entities[localEntityId].gameObject, true);
            }

            MonoSingleton<BattleManager>.instance.exitBulletTime();
            yield return new WaitForSeconds(1f);

            MonoSingleton<BattleManager>.instance.clear();
            yield return new WaitForSeconds(3.5f);

            // This uses the stored _playResult, whereas the total-war version takes the result as
            // a parameter.
            MonoSingleton<BattleManager>.instance.enterClearCutscene(true, _playResult);
            yield return new WaitForSeconds(0.5f);

            sendClearMessage(currentGameMode.getType(), delegate {
                MonoSingleton<BattleManager>.instance.showBattleResult();
                MonoSingleton<ResultViewManager>.instance.onShow();
            });
        }

        /// <summary>
        /// A round of total war plays the lose animation or the clear motion, depending on
        /// playResult. After the clear message it resets the result view and returns to the
        /// TotalWarLobby without the restart popup.
        /// </summary>
        private IEnumerator doPlayTotalWarRoundClearCutScene(PlayResult playResult) {
            yield return new WaitForSeconds(0.5f);

            if (playResult == PlayResult.lose) {
                localPlayer.cachedCharacterAnimation.lose();
            } else {
                playClearMotion();
            }

            yield return new WaitForSeconds(1);

            MonoSingleton<BattleManager>.instance.enterClearCutscene(true, playResult);
            yield return new WaitForSeconds(0.5f);

            sendClearMessage(currentGameMode.getType(), delegate {
                MonoSingleton<BattleManager>.instance.showBattleResult();
                MonoSingleton<ResultViewManager>.instance.reset();

                quit(SceneType.Lobby, SceneSubType.TotalWarLobby, showRestartPopup: false);
            });
        }

        /// <summary>
        /// For total war, every entity is put on standby and the cutscene starts at once. Otherwise
        /// startClearCutScene is passed to prepareCutScene, so the clear cutscene starts only when
        /// that method invokes it.
        /// </summary>
        private void playClearSequence() {
            if (MonoSingleton<SceneManager>.instance.isTotalWar) {
                standByAll(true);
                base.StartCoroutine(doPlayTotalWarRoundClearCutScene(_playResult));
            } else {
                localPlayer.prepareCutScene(startClearCutScene);
            }
        }

        /// <summary>
        /// Passed as a method-group delegate so that prepareCutScene can start the clear coroutine
        /// on this MonoBehaviour.
        /// </summary>
        private void startClearCutScene() {
            base.StartCoroutine(doPlayClearCutScene());
        }
	}
}
