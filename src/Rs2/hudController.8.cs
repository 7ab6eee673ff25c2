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
		var wait = new WaitForSecondsRealtime(0.05f);
		while (true) {
			yield return wait;
			// The same wait object is reused every pass; reset rearms it for another 0.05 seconds
			// instead of allocating a new one.
			wait.reset(0.05f);
			// While the match is finished the loop keeps running but skips all panel updates.
			if (MonoSingleton<PlayManager>.instance.isFinished) {
				continue;
			}
			// Own allies come from the party when one is available, otherwise from supporters;
			// mode-specific lists are added after.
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
	private void configureDeathPopup()
	{
		Player player = Player.instance;
		Account account = Account.instance;

		uint revivalCost = 0;
		RevivalCaso revivalCaso = StageManager.instance.currentStage.cacheRevivalCaso(player.me.index);
		if (revivalCaso != null) {
			revivalCost = revivalCaso.price;
		}
		
		uint revivalsubCost = 0;
		if(StageType.isMultiPlayRaid(currentStageType))
		{
			revivalsubCost = currentField.revivalSubCost;
		}

		// revival is 1 only when the stage offers a priced revival; it is computed before
		// revivalCost may be raised to 999999999 below, so that sentinel never turns it on.
		byte revival = (byte)(revivalCost == 0 ? 0 : 1);
		if (deathPopup.infinityRevive != null && deathPopup.infinityRevive.activeSelf)
		{
			deathPopup.setRevivalCost(0);
		}
		else if(revivalCost == 0)
		{
			deathPopup.disableRevivalButton();
			// With no revival price, the cost is raised to 999999999 so the shortage message shows
			// a figure the player's cash cannot reach.
			revivalCost = 999999999;
		}
		else
		{
			deathPopup.setRevivalCost(revivalCost);
		}

		deathPopup.onTapReviveButton = (actionType) =>
		{
			// Taps after the popup has closed are ignored.
			if (!deathPopup.isActive) {
				return;
			}
			// Payment type 1 spends secondary currency at the raid sub cost, type 2 spends cash at
			// the revival cost; any other action reopens the popup.
			if (actionType == PaymentMessageBoxAction.UsePaymentType1) {
				reqStageRevive(false, revival, revivalsubCost);
			}
			else if (actionType == PaymentMessageBoxAction.UsePaymentType2) {
				reqStageRevive(true, revival, revivalCost);
			}
			else {
				_isReviveRequesting = false;
				deathPopup.show(true);
				deathPopup.resumeCountdown();
			}
		};

		if (!deathPopup.isActive)
		{
			MessageBoxManager.Message.showYesNo(Message.RevivalPopup.body(StringUtility.formatThousand(revivalCost), StringUtility.formatThousand(account.cash)), (notEnoughPopup) =>
			{
				_isReviveRequesting = false;
				if (notEnoughPopup == MessageBoxAction.Yes)
				{
					deathPopup.show(true);
					deathPopup.resumeCountdown();
				}
			},
			Message.Common.goSale, Message.Common.cancel);
		}
	}

	private IEnumerator startCutScene(Action callback)
	{
		UnityEngine.Animation cutscene = null;

		// Waits until the main camera has a target before lifting the blackout.
		while (null == MonoSingleton<MainPlayCamera>.instance.targetTS) {
			yield return null;
		}
		blackOut(false);

		if (currentStageType != StageType.Value.Tutorial)
		{
			if (StageType.isDuals(currentStageType)) {
				while (!HudPvPController.instance.isPlayFinished) {
					yield return null;
				}
			} else {
				cutscene = startAnimation;
				if (StageType.isMultiPlayRaid(currentStageType)) {
					HudRaidController.instance.stopStartCutScene();
				} else if (StageType.isTotalWar(currentStageType)) {
					HudTotalWarController.instance.stopStartCutScene();
					// Total war swaps in its own start animation in place of the default one.
					cutscene = HudTotalWarController.instance.getStartAnimation();
				}

				cutscene.gameObject.SetActive(true);
				while (cutscene.isPlaying) {
					yield return null;
				}
				cutscene.gameObject.SetActive(false);
			}
		}

		// Forced collection runs once the cutscene has ended, before control returns through the
		// callback.
		System.GC.Collect();
		callback();
	}
}
}
