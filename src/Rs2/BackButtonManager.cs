/*
 * Turns an Escape key release into at most one back action per frame. Update works through a fixed
 * priority order. It first gives up while a waiting indicator is counting or PVP matching is
 * flagged. Next it closes the first open common overlay. Then, if GameManager allows it, it steps
 * back through the dialog and popup stack. Last, it falls through to an action chosen by the
 * current SceneManager scene type. Each step returns once it acts, so one press affects only the
 * highest layer that handles it. The class is not a component, so its owner must call Update every
 * frame.
 */
using UnityEngine;

namespace Rs2
{
	public class BackButtonManager
	{
		/// <summary>
		/// Set only through setPVPMatchingUI; while it is true, Escape does nothing past the
		/// waiting check.
		/// </summary>
		bool _PVPMatchingNow = false;

		public void setPVPMatchingUI(bool isMatchingNow)
		{
			_PVPMatchingNow = isMatchingNow;
		}

		public void Update()
		{
			// GetKeyUp is true only on the frame the key is released, so holding Escape down
			// triggers a single back action.
			if (!Input.GetKeyUp (KeyCode.Escape)) {
				return;
			}

			// A positive waitingCount suppresses every later step, including closing the overlays
			// below.
			if (MonoSingleton<WaitingController>.hasInstance ()) {
				if (MonoSingleton<WaitingController>.instance.waitingCount > 0) {
					return;
				}
			}
			if (_PVPMatchingNow)
			{
				return;
			}
			// Overlays are checked in this order, and only the first open one receives back(); for
			// example, with both a message box and a pay box open, one press closes only the
			// message box.
			if (MonoSingleton<CommonMessageBox>.hasInstance ()) {
				if (MonoSingleton<CommonMessageBox>.instance.isOpen) {
					MonoSingleton<CommonMessageBox>.instance.back ();
					return;
				}
			}
			if (MonoSingleton<CommonPayBox>.hasInstance ()) {
				if (MonoSingleton<CommonPayBox>.instance.isOpen) {
					MonoSingleton<CommonPayBox>.instance.back ();
					return;
				}
			}
			if (MonoSingleton<CommonPostRewardNoticeBox>.hasInstance ()) {
				if (MonoSingleton<CommonPostRewardNoticeBox>.instance.isOpen) {
					MonoSingleton<CommonPostRewardNoticeBox>.instance.back ();
					return;
				}
			}
			if (MonoSingleton<CommonOtherUserInfo>.hasInstance ()) {
				if (MonoSingleton<CommonOtherUserInfo>.instance.isOpen) {
					MonoSingleton<CommonOtherUserInfo>.instance.back ();
					return;
				}
			}
			// The chat window state is read from ChatManager, but the window is closed through
			// ChatDialogManager.
			if (MonoSingleton<ChatManager>.hasInstance ()) {
				if (MonoSingleton<ChatManager>.instance.wasChatWindowOpened) {
					MonoSingleton<ChatDialogManager>.instance.closeChatDialog ();
					return;
				}
			}
			if (MonoSingleton<CommonDamageMeter>.hasInstance ()) {
				if (MonoSingleton<CommonDamageMeter>.instance.wasDamageMeterOpened) {
					MonoSingleton<CommonDamageMeter>.instance.back ();
					return;
				}
			}
			if (MonoSingleton<CommonAvatarInfo>.hasInstance ()) {
				if (MonoSingleton<CommonAvatarInfo>.instance.isOpen) {
					MonoSingleton<CommonAvatarInfo>.instance.back ();
					return;
				}
			}

			// The overlays above close even when this check refuses; only dialog, scene and quit
			// handling depend on it.
			if (!MonoSingleton<GameManager>.instance.canActivatePauseOrBackButton ()) {
				return;
			}

			if (Singleton<DialogBaseOrderController>.hasInstance ()) {
				// Dialogs are tested before popups, but both branches call the same back(), which
				// decides what actually closes.
				if (Singleton<DialogBaseOrderController>.instance.hasOpenedDialog ()) {
					Singleton<DialogBaseOrderController>.instance.back ();
					return;
				}
				if (Singleton<DialogBaseOrderController>.instance.hasOpenedPopup ()) {
					Singleton<DialogBaseOrderController>.instance.back ();
					return;
				}
			}

			if (!MonoSingleton<SceneManager>.hasInstance ()) {
				return;
			}

			var sceneManager = MonoSingleton<SceneManager>.instance;
			// In the square, back asks whether to quit the application instead of navigating.
			if (sceneManager.isSquare) {
				GameManager.queryAndQuitApplication (null);
				return;
			}

			// Scene types not matched by any branch below do nothing on Escape.
			if (sceneManager.currentSceneType == SceneType.ScenarioStage) {
				if (MonoSingleton<HudController>.hasInstance ()) {
					var hudController = MonoSingleton<HudController>.instance;
					// An open settings panel is closed first; otherwise the pause button handler
					// runs.
					if (hudController.isSettingOpen && hudController.settingsController != null) {
						hudController.settingsController.gevClose ();
					} else {
						hudController.togglePauseBtn ();
					}
				}
			} else if (sceneManager.currentSceneType == SceneType.gymnasium_1) {
				if (MonoSingleton<HudController>.hasInstance ()) {
					MonoSingleton<HudController>.instance.gevQuitToJobChange ();
				}
			} else if (sceneManager.currentSceneType == SceneType.CharacterSelect) {
				// The scene controllers are found by object name on each press rather than through
				// a singleton.
				var characterSelectSceneController =
					GameObject.Find ("CharacterSelectSceneController").GetComponent<CharacterSelectSceneController> ();
				if (characterSelectSceneController != null) {
					characterSelectSceneController.Back ();
				}
			} else if (sceneManager.currentSceneType == SceneType.CharacterCreate) {
				CharacterCreateSceneController characterCreateSceneController =
					GameObject.Find ("CharacterCreateSceneController").GetComponent<CharacterCreateSceneController> ();
				if (characterCreateSceneController != null) {
					characterCreateSceneController.Back ();
				}
			} else if (sceneManager.currentSceneType == SceneType.Title) {
				if (MonoSingleton<TitleSceneController>.hasInstance ()) {
					MonoSingleton<TitleSceneController>.instance.quit ();
				}
			}
		}
	}
}
