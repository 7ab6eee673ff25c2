/*
 * Coroutines that drive the HUD during play. One coroutine wakes every 0.05 s of real time to
 * refresh supporter and pet states, and picks which extra groups to refresh from the scene's mode.
 * Another refreshes the skill, grab and transform buttons and the evade marker once per frame.
 * Both skip their work while play is finished but keep looping. The third waits for a camera
 * target, lifts the blackout, plays or awaits the mode's start sequence, then runs its callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using Rs2;
using Rs2.Protocol;

namespace Rs2
{
public partial class HudController : MonoSingleton<HudController>
{
	private IEnumerator updateSupporterTurnState()
	{
		// A realtime wait ignores Time.timeScale, so the refresh rate holds even when game time is
		// slowed.
		var wait = new WaitForSecondsRealtime(0.05f);
		while (true) {
			yield return wait;
			wait.reset(0.05f);
			if (MonoSingleton<PlayManager>.instance.isFinished) {
				continue;
			}
			// When a party is available, the party list is refreshed instead of the supporter
			// list, not both.
			updateSupporterState(_isPartyAvailable ? this.party : this.supporters);
			if (MonoSingleton<SceneManager>.instance.isDuals) {
				if (HudPvPController.instance != null) {
					updateSupporterState(HudPvPController.instance.remoteSupporters);
				}
			} else if (MonoSingleton<SceneManager>.instance.isTotalWar) {
				if (HudTotalWarController.instance != null) {
					updateSupporterState(HudTotalWarController.instance.allies);
					updateSupporterState(HudTotalWarController.instance.enemies);
				}
			} else if (MonoSingleton<SceneManager>.instance.isGuildTotalWar) {
				if (HudGuildTotalWarController.instance != null) {
					updateSupporterState(HudGuildTotalWarController.instance.supporters);
				}
			}
			updatePetState(this.pets);
		}
	}
	private IEnumerator updateButtonsStateLoop()
	{
		yield return null;
		while (true) {
			if (!MonoSingleton<PlayManager>.instance.isFinished) {
				updateSkillButtonStates();
				updateGrabButtonState();
				updateTransformButtonState();
				updateEvadeMarkerPosition();
			}
			yield return null;
		}
	}
	private IEnumerator startCutScene(Action callback)
	{
		UnityEngine.Animation cutscene = null;

		// Nothing below runs until the camera has a target, so the blackout stays on until then.
		while (null == MonoSingleton<MainPlayCamera>.instance.targetTS) {
			yield return null;
		}
		blackOut(false);

		if (currentStageType != StageType.Value.Tutorial)
		{
			if (StageType.isDuals(currentStageType)) {
				// Duals play no cutscene here. The coroutine waits for the PvP controller to
				// report that play has finished.
				while (!HudPvPController.instance.isPlayFinished) {
					yield return null;
				}
			} else {
				cutscene = startAnimation;
				if (StageType.isMultiPlayRaid(currentStageType)) {
					HudRaidController.instance.stopStartCutScene();
				} else if (StageType.isTotalWar(currentStageType)) {
					HudTotalWarController.instance.stopStartCutScene();
					// Total war swaps in its own start animation for the default one.
					cutscene = HudTotalWarController.instance.getStartAnimation();
				}

				cutscene.gameObject.SetActive(true);
				while (cutscene.isPlaying) {
					yield return null;
				}
				cutscene.gameObject.SetActive(false);
			}
		}

		// Tutorial stages come straight here, with no cutscene or wait.
		System.GC.Collect();
		callback();
	}
}
}
