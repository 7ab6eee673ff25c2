/*
 * Routes HUD button events and player stat changes to the game's singletons and to the sub-HUD the
 * current mode uses. Scene flags from SceneManager decide which of the total war, guild total war,
 * duels or multiplayer raid controllers is loaded in initialize, hidden in hideSubHUD and toggled
 * in showGUI. Stage-type checks decide which controller plays the start cut scene. Stat changes go
 * through statsChanged into updateHp and updateCp, which refresh portrait bars and, for the local
 * player only, the emergency and potion states.
 */
using UnityEngine;

namespace Rs2
{
	public partial class HudController : MonoSingleton<HudController>
	{
		/// <summary>
		/// Hides the job-change panel and the HUD, then stops any pending fire-start coroutine and
		/// nulls its field so later checks see it as gone. Then it leaves the scene: a jobStepType
		/// of 0 goes to character creation, and any other value goes to the lobby's job change
		/// menu.
		/// </summary>
		public void gevQuitToJobChange()
		{
			jobChangeGui.setActive(false);
			showGUI(false);
			if (_doFireStartCoroutine != null)
			{
				StopCoroutine(_doFireStartCoroutine);
				_doFireStartCoroutine = null;
			}
			if (_localPlayer.playerTemplate.jobStepType == 0)
			{
				MonoSingleton<PlayManager>.instance.quit(SceneType.CharacterCreate, SceneSubType.None);
			}
			else
			{
				MonoSingleton<PlayManager>.instance.quit(SceneType.Lobby, SceneSubType.JobChangeMenu);
			}
		}

		/// <summary>
		/// Does nothing unless a continuous battle is running, and the hasInstance check keeps it
		/// from touching a manager that doesn't exist. Play is paused before the yes/no prompt
		/// appears, and onStopContinuousBattleResult handles the answer.
		/// </summary>
		public void gevContinuousBattleButtonClicked()
		{
			bool isContinuousBattle = false;
			if (MonoSingleton<ContinuousBattleManager>.hasInstance())
			{
				isContinuousBattle = MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle();
			}
			if (isContinuousBattle)
			{
				updatePauseState(true);
				MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_stop_continuous_battle"), onStopContinuousBattleResult);
			}
		}

		public void gevOptionButtonClicked()
		{
			GameObject settingsObject = null;
			// The settings panel is placed under the pause menu's parent. The local object
			// reference is only filled in by activate and is not kept.
			settingsController = GUIObject.activate<SettingsController>(ref settingsObject, "settings", pauseMenu.transform.parent);
		}

		/// <summary>
		/// The auto skill popup opens only in fully automatic mode. In any other mode, an OK
		/// message says it can't open.
		/// </summary>
		public void gevAutoSkillSetting()
		{
			if (MonoSingleton<PlayManager>.instance.autoMode == AutoMode.Fully)
			{
				MonoSingleton<AutoSkillSettingController>.instance.openAutoSkillSetting(_guiCamera.transform);
			}
			else
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_autoskill_cant_openpopup"), null);
			}
		}

		public void msgSettingsOpened()
		{
			// Pauses only when a PlayManager exists and is playing, but the settings flag is set
			// in every case.
			if (MonoSingleton<PlayManager>.hasInstance() && MonoSingleton<PlayManager>.instance.isPlaying)
			{
				MonoSingleton<PlayManager>.instance.pausePlay();
			}
			isSettingOpen = true;
		}

		public void msgSettingsClosed()
		{
			isSettingOpen = false;
		}

		/// <summary>
		/// Static so it can be called when no HUD exists. The dim overlay is only toggled when the
		/// singleton exists, while the waiting indicator is always toggled.
		/// </summary>
		public static void blackOut(bool on)
		{
			if (MonoSingleton<HudController>.hasInstance())
			{
				MonoSingleton<HudController>.instance.screenDim.SetActive(on);
			}
			showGuiWaiting(on);
		}

		public static void load()
		{
			GameObject hudObject = MonoSingleton<ResourceManager>.instance.loadGui("hud");
			if (hudObject != null)
			{
				hudObject.name = "HUD";
			}
		}

		public void initialize()
		{
			// The checks run in order, so only the first matching scene flag loads a sub-HUD.
			// Guild total war also uses the boss portrait as the target portrait. The HUD ends
			// hidden whichever branch ran, including when none did.
			if (MonoSingleton<SceneManager>.instance.isTotalWar)
			{
				HudTotalWarController.load();
			}
			else if (MonoSingleton<SceneManager>.instance.isGuildTotalWar)
			{
				HudGuildTotalWarController.load();
				targetPortrait = HudGuildTotalWarController.instance.bossPortrait;
			}
			else if (MonoSingleton<SceneManager>.instance.isDuals)
			{
				HudPvPController.load(_guiCamera);
			}
			else if (MonoSingleton<SceneManager>.instance.isMultiPlayRaid)
			{
				HudRaidController.load();
			}
			showGUI(false);
		}

		public void hideSubHUD()
		{
			if (MonoSingleton<SceneManager>.instance.isTotalWar)
			{
				if (HudTotalWarController.instance != null)
				{
					HudTotalWarController.instance.gameObject.SetActive(false);
				}
			}
			else if (MonoSingleton<SceneManager>.instance.isGuildTotalWar)
			{
				if (HudGuildTotalWarController.instance != null)
				{
					HudGuildTotalWarController.instance.gameObject.SetActive(false);
				}
			}
			else if (MonoSingleton<SceneManager>.instance.isDuals)
			{
				if (HudPvPController.instance != null)
				{
					HudPvPController.instance.gameObject.SetActive(false);
				}
			}
			else if (MonoSingleton<SceneManager>.instance.isMultiPlayRaid && HudRaidController.instance != null)
			{
				HudRaidController.instance.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// The main controls and HUD root are set first, then at most one sub-HUD follows; duels
		/// use startPlayUI instead of showGUI. Input handlers are set with false, false whatever
		/// the value of visible.
		/// </summary>
		public void showGUI(bool visible)
		{
			playControls.SetActive(visible);
			hudRoot.SetActive(visible);
			if (MonoSingleton<SceneManager>.instance.isDuals)
			{
				if (HudPvPController.instance != null)
				{
					HudPvPController.instance.startPlayUI(visible);
				}
			}
			else if (MonoSingleton<SceneManager>.instance.isMultiPlayRaid)
			{
				if (HudRaidController.instance != null)
				{
					HudRaidController.instance.showGUI(visible);
				}
			}
			else if (MonoSingleton<SceneManager>.instance.isTotalWar)
			{
				if (HudTotalWarController.instance != null)
				{
					HudTotalWarController.instance.showGUI(visible);
				}
			}
			else if (MonoSingleton<SceneManager>.instance.isGuildTotalWar)
			{
				if (HudGuildTotalWarController.instance != null)
				{
					HudGuildTotalWarController.instance.showGUI(visible);
				}
			}
			if (MonoSingleton<InputManager>.hasInstance())
			{
				MonoSingleton<InputManager>.instance.setEventHandlers(false, false);
			}
		}

		/// <summary>
		/// Returns true when a raid, total war or guild total war controller plays the cut scene.
		/// Any other stage type returns false and plays nothing.
		/// </summary>
		public bool playStartCutScene()
		{
			if (StageType.isMultiPlayRaid(currentStageType))
			{
				HudRaidController.instance.playStartCutScene();
				return true;
			}
			if (StageType.isTotalWar(currentStageType))
			{
				HudTotalWarController.instance.playStartCutScene();
				return true;
			}
			if (StageType.isGuildTotalWar(currentStageType))
			{
				HudGuildTotalWarController.instance.playStartCutScene();
				return true;
			}
			return false;
		}

		public void enableGuiCamera(bool on)
		{
			_guiCamera.enabled = on;
		}

		public void updateHp(Player player)
		{
			AvatarStats avatarStats = player.avatarStats;
			PlayerPortrait playerPortrait = getPlayerPortrait(player);
			// Stats are cut to int before being passed, and the value setValue returns is compared
			// with 0.3. For example, a return of 0.25 turns the emergency state on, while 0.31
			// leaves it off. Only the local player's emergency, survival and potion states are
			// updated.
			float hpRatio = playerPortrait.hpBar.setValue((int)avatarStats.currentHp, (int)avatarStats.maxHp);
			bool isEmergency = hpRatio <= 0.3f;
			if (player.isLocalPlayer())
			{
				setEmergency(isEmergency);
				playerPortrait.updateSurvival(isEmergency);
				updatePotionStates();
			}
		}

		public void updateCp(Player player)
		{
			AvatarStats avatarStats = player.avatarStats;
			PlayerPortrait playerPortrait = getPlayerPortrait(player);
			playerPortrait.cpBar.setValue((int)avatarStats.currentCp, (int)avatarStats.maxCp);
			if (player.isLocalPlayer())
			{
				updatePotionStates();
			}
		}

		public void updateLevel(Player player)
		{
			PlayerPortrait playerPortrait = getPlayerPortrait(player);
			playerPortrait.levelLabel.text = player.currentLevel.ToString();
		}

		public void updateGold(int gold)
		{
			goldLabel.text = L10n.toIntString(gold);
		}

		public void updateChatNewFlag()
		{
			chatNew.SetActive(MonoSingleton<ChatManager>.instance.hasNewWhisper);
		}

		public void updateOverkill(int count)
		{
		}

		public void showEvadeMarker(Vector3 position)
		{
			// Observers in a multiplayer raid never get an evade marker.
			if (StageType.isMultiPlayRaid(currentStageType) && HudRaidController.instance.isObserverMode)
			{
				return;
			}
			_evadeMarkerPosition = position;
			evadeMarker.gameObject.SetActive(true);
			updateEvadeMarkerPosition();
		}

		public void hideEvadeMarker()
		{
			evadeMarker.gameObject.SetActive(false);
		}

		public void setAutoMoveFx(bool value)
		{
			autoToggleFx.SetActive(value);
		}

		public void toggleTutorialAutoMode()
		{
			bool isAutoMoving = MonoSingleton<PlayManager>.instance.isAutoMoving;
			MonoSingleton<PlayManager>.instance.changeAutoMoving(!isAutoMoving, true, false);
		}

		public void updateMoveButtonName()
		{
			// On stages that allow continuous battle, an active continuous battle decides the auto
			// state by its auto skill setting. Otherwise, and on every other stage, PlayManager's
			// auto moving flag decides it. The label reads auto skill only when auto is on and the
			// mode is Fully; otherwise it reads auto move.
			bool isAutoOn = false;
			if (StageType.canPlayContinuousBattle(currentStageType))
			{
				if (MonoSingleton<ContinuousBattleManager>.hasInstance() && MonoSingleton<ContinuousBattleManager>.instance.isContinuousBattle())
				{
					if (MonoSingleton<ContinuousBattleManager>.instance.isUseAutoSkill())
					{
						isAutoOn = true;
					}
				}
				else if (MonoSingleton<PlayManager>.instance.isAutoMoving)
				{
					isAutoOn = true;
				}
			}
			else if (MonoSingleton<PlayManager>.instance.isAutoMoving)
			{
				isAutoOn = true;
			}
			if (isAutoOn && MonoSingleton<PlayManager>.instance.autoMode == AutoMode.Fully)
			{
				autoButtonName.text = L10n.getText("txt_ui_auto_skill");
			}
			else
			{
				autoButtonName.text = L10n.getText("txt_ui_auto_move");
			}
		}

		public void showPlayerSkillName(Player player, DataCode.Value skillGroupCode)
		{
			PlayerPortrait playerPortrait = getPlayerPortrait(player);
			if (playerPortrait != null)
			{
				playerPortrait.showSkillName(skillGroupCode);
			}
		}

		public void transformStockChanged()
		{
		}

		public void statsChanged(Player player)
		{
			// Bars stop updating once play has finished.
			if (!MonoSingleton<PlayManager>.instance.isFinished)
			{
				updateHp(player);
				updateCp(player);
			}
		}

		public void autoMoveChanged()
		{
			// Keeps the toggle and its effect in step with PlayManager's auto moving flag.
			bool isAutoMoving = MonoSingleton<PlayManager>.instance.isAutoMoving;
			autoToggle.value = isAutoMoving;
			setAutoMoveFx(isAutoMoving);
		}
	}
}
