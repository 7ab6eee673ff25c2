/*
 * Runs the fishing dialog's screen. On activation it sets the title, restores the auto-bait toggle
 * from PlayerPrefs, labels the fish slots and fills their counts from the account. startFishing
 * records the start and fish-up times and starts a coroutine that drains the progress bar until
 * server time passes the fish-up time. The coroutine clears its own handle when it ends, and
 * endFishing stops it early. setFish stores a catch on the account, announces it and refreshes the
 * counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Rs2.Protocol;

namespace Rs2 {
	public class DialogFishing : DialogBase {
		[SerializeField]
		private GUIDialogFishing guiLinker;

		private DateTime _fishUpTime, _chanceTime, _startTime;
		private Coroutine _uiUpdateCoroutune;
		private int _currentCount = 0;
		public bool successChance = false;

		/// <summary>
		/// Stays true while server time is still before the fish-up time, and keeps the progress
		/// coroutine looping until then.
		/// </summary>
		private bool isFishing => _fishUpTime > TimeManager.serverTime;
		public bool isAutoByeBalt => guiLinker.autoToggle.value;

		public override void onActivateDialogMenu() {
			base.onActivateDialogMenu();
			init(L10n.getText(msg.txt_ui_fishing), gameObject);
			uiUpdate();
			setAutoFishing();
			setFishName();
			updateFishAmount();
		}

		public override void closeDialogMenu() {
			// The dialog is not popped here; closing happens only if the player answers Yes.
			MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText(msg.txt_msg_fishing_exit), (MessageBoxAction action) => {
				if (action == MessageBoxAction.Yes) {
					MonoSingleton<FishingController>.instance.closeFishing();
				}
			});
		}

		public override void backFromOtherDialogMenu() {
			// On returning from another dialog, this one pops itself if the controller is no
			// longer fishing.
			if (!MonoSingleton<FishingController>.instance.isFishing) {
				closeFishing();
			}
		}

		public void closeFishing() {
			Singleton<DialogBaseOrderController>.instance.pop(this);
		}

		public void startFishing(DateTime fishuptime, int curCount, int maxCount) {
			_startTime = TimeManager.serverTime;
			_fishUpTime = fishuptime;
			int _count = (int)PropertyTable.getUint32("count.fish.bait");
			// Shows maxCount minus curCount over the configured bait count, e.g. max 10, cur 3 and
			// bait 20 give "7/20".
			guiLinker.fishingCount.text = $"{(maxCount - curCount)}/{_count}";
			guiLinker.progreesBarTimer.value = 0;
			successChance = false;

			// The handle is kept so stopUiUpdate can stop this coroutine later.
			_uiUpdateCoroutune = StartCoroutine(progressBarUpdate());
		}

		public void endFishing() {
			stopUiUpdate();
		}

		private IEnumerator progressBarUpdate() {
			TimeSpan time, _timeleft;
			float _fillAmount;
			while (isFishing) {
				_timeleft = _fishUpTime - TimeManager.serverTime;
				time = _fishUpTime - _startTime;
				// Remaining time over total duration, so the bar runs from full toward empty, e.g.
				// 12s left of 30s gives 0.4.
				_fillAmount = (float)_timeleft.Ticks / (float)time.Ticks;
				guiLinker.progreesBarTimer.value = _fillAmount;
				yield return null;
			}
			// Clears the stored handle once the timer finishes by itself.
			stopUiUpdate();
			yield break;
		}

		public void setFish(Fish fish) {
			// A false result means the account did not take the fish; the overfish notice is shown
			// after the catch announcement.
			bool ret = Singleton<Account>.instance.setFish(fish);

			DataCode.Value _code = ContentHelper.Fish.getFishCode((PaymentMethod)fish.type);

			FishTemplate fishTemplate = null;
			// Type 0 skips the lookup, so it is reported as a lost catch, the same as a code with
			// no template.
			if(fish.type != 0) {
				fishTemplate = BaseDataTable<FishTable, FishTemplate, DataCode.Value>.instance.getTemplate(_code);
			}
			if(fishTemplate == null) {
				AlertMessage.showBottomMessage(L10n.getText(msg.txt_msg_fishing_lose), Color.white, 1);
				return;
			}
			string _name = Colors.makeColorNGUIText(L10n.getDataCodeName(_code), Color.white);
			string _color = ContentHelper.Fish.getFishGradeName((PaymentMethod)fish.type);
			AlertMessage.showTopMessage($"{string.Format(L10n.getText(msg.txt_msg_fishing_name), _name)}", _color, null);
			updateFishAmount();
			if (!ret) {
				AlertMessage.showBottomMessage(string.Format(L10n.getText(msg.txt_msg_fishing_overfish), _name), Color.white, 1);
			}
		}

		public void chanceEffectEnable(bool enable) {
			guiLinker.chanceObject.SetActive(enable);
		}

		private void setFishName() {
			for (int i = 0; i < guiLinker.fishAmount.Length; i++) {
				DataCode.Value _code = ContentHelper.Fish.getFishCode((PaymentMethod)guiLinker.fishAmount[i].fishcode);
				FishTemplate fishTemplate = BaseDataTable<FishTable, FishTemplate, DataCode.Value>.instance.getTemplate(_code);
				if (fishTemplate == null)
					continue;
				guiLinker.fishAmount[i].name.text = L10n.getDataCodeName(_code);
			}
		}

		private void updateFishAmount() {
			List<Fish> fishs;
			fishs = Singleton<Account>.instance.getFishList();
			// Each fish updates every slot with a matching code; slots without a matching fish
			// keep their previous text.
			for (int i = 0; i < fishs.Count; i++) {
				for (int j = 0; j < guiLinker.fishAmount.Length; j++) {
					if (fishs[i].type == guiLinker.fishAmount[j].fishcode)
						guiLinker.fishAmount[j].amount.text = "x " + fishs[i].value.ToString();
				}
			}
		}

		private void stopUiUpdate() {
			// The null check allows repeat calls, e.g. endFishing after the coroutine has already
			// ended.
			if(_uiUpdateCoroutune != null) {
				StopCoroutine(_uiUpdateCoroutune);
			}
			_uiUpdateCoroutune = null;
		}

		private void setAutoFishing() {
			if (PlayerPrefs.HasKey("AUTOFISHINGKEY")) {
				// Only a stored 1 turns the toggle on; any other value leaves it unchanged.
				if (PlayerPrefs.GetInt("AUTOFISHINGKEY") == 1) {
					guiLinker.autoToggle.value = true;
				}
			}
		}

		public void gevChance() {
			// successChance stays set until the next startFishing resets it.
			successChance = true;
			chanceEffectEnable(false);
			guiLinker.flash.SetActive(true);
			AlertMessage.showBottomMessage(L10n.getText(msg.txt_msg_fishing_chance), Color.white, 1);
		}

		public void gevHideFishingNet() {
			guiLinker.fishingNetButton.SetActive(true);
			guiLinker.fishingNetList.SetActive(false);
		}

		public void gevShowFishingNet() {
			guiLinker.fishingNetButton.SetActive(false);
			guiLinker.fishingNetList.SetActive(true);
		}

		public void gevAutoBuyBalt() {
			// Stores the toggle as 1 or 0, and setAutoFishing reads it back when the dialog next
			// opens.
			PlayerPrefs.SetInt("AUTOFISHINGKEY", isAutoByeBalt ? 1 : 0);
		}
	}
}
