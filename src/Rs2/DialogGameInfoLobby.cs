/*
 * Drives the lobby info bar, showing currency, fatigue, candy and avatar labels read from the
 * Account singleton. enableUIUpdate restarts two polling coroutines: one refreshes the fatigue
 * text and the shop-bonus callback every half second, and the other refreshes the sub-cash bar
 * every second and resets cash points when the day changes. gainUIUpdate and useUIUpdate play a
 * sound, then either animate the gold count or refresh a label and pop its scale. Each of these
 * reads the account's already-updated totals. The gev handlers toggle the candy popup, spend a
 * candy through SessionManager, or open shop menus, chat dialogs and the character-select scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Rs2 {
	public class DialogGameInfoLobby : MonoBehaviour {
		/// <summary>
		/// Receives whether the shop bonus cooldown has ended, as checked against server UTC time.
		/// </summary>
		public delegate void dCheckNewIconInLobby(bool check);
		[SerializeField]
		private GUIGameInfo guiLinker;
		[SerializeField]
		private DialogGameInfoUI dialogGameInfoUI;
		[SerializeField]
		private GUICurrentAvatar guiAvatarInfo;
		/// <summary>
		/// Optional listener that updateFatigue calls every half second; it is skipped while null.
		/// </summary>
		public dCheckNewIconInLobby shopCheck;
		/// <summary>
		/// Each handle is stopped before its coroutine is restarted, so only one loop ever writes a
		/// given label.
		/// </summary>
		private Coroutine _updateFatigueCoroutine;
		private Coroutine _updateSubCashCoroutine;
		private Coroutine _goldCountingCoroutine;
		public void enableUIUpdate() {
			// Lobby entry always starts with the candy popup closed.
			guiLinker.candyPopup.SetActive(value: false);
			if (_updateFatigueCoroutine != null) {
				StopCoroutine(_updateFatigueCoroutine);
				_updateFatigueCoroutine = null;
			}
			_updateFatigueCoroutine = StartCoroutine(updateFatigue());
			if (_updateSubCashCoroutine != null) {
				StopCoroutine(_updateSubCashCoroutine);
				_updateSubCashCoroutine = null;
			}
			_updateSubCashCoroutine = StartCoroutine(updateSubCashTime());
			Avatar activeAvatar = Singleton<Account>.instance.activeAvatar;
			guiAvatarInfo.avatarPortrait.spriteName = activeAvatar.portaitName;
			guiAvatarInfo.accountNick.text = Singleton<Account>.instance.accountNick;
			guiAvatarInfo.avatarLevel.text="Lv" + activeAvatar.currentLevel.ToString();
			guiAvatarInfo.expGauge.value = activeAvatar.currentExpRatio;
			// At the level cap the label reads MAX, and the method returns before any percentage
			// is formatted.
			if (activeAvatar.currentLevel == PropertyTable.maxAvatarLevel) {
				guiAvatarInfo.expPercent.text = "MAX";
				return;
			}
			float expPercent = 0f;
			// This cap keeps N2 rounding from showing 100% below the cap; a ratio of 0.99996 gives
			// 99.996, which would otherwise format as "100.00%".
			if (activeAvatar.currentExpRatio >= 0.9999f) {
				expPercent = 99.99f;
			}
			else {
				expPercent = activeAvatar.currentExpRatio * 100f;
			}
			guiAvatarInfo.expPercent.text = string.Format("{0:N2}%", expPercent);
		}
		public void isLobbyMenu(bool isLobby) {
			dialogGameInfoUI.isLobbyMenu(isLobby);
		}
		public void setChatLobbyMessage(ChatLobbyMessage msg) {
			dialogGameInfoUI.setChatLobbyMessage(msg);
		}
		public void updateContent() {
			Account account = Singleton<Account>.instance;
			guiLinker.cashText.text = L10n.toIntString(account.cash);
			guiLinker.subCashText.text = L10n.toIntString(account.subCash);
			// A running count animation is stopped here; otherwise it would keep overwriting the
			// exact total written next.
			if (_goldCountingCoroutine == null) {
				guiLinker.goldText.text = L10n.toIntString(account.gold);
			}
			else {
				StopCoroutine(_goldCountingCoroutine);
				_goldCountingCoroutine = null;
				guiLinker.goldText.text = L10n.toIntString(account.gold);
			}
			updateFatigueText();
		}
		/// <summary>
		/// The amount is used only for gold, while the other types redisplay the account's current
		/// totals. RaidTicket and any unlisted type leave the UI unchanged.
		/// </summary>
		public void gainUIUpdate(ConsumableItemType.Value type, uint amount) {
			switch (type) {
			case ConsumableItemType.Value.Gold:
				addGold(amount);
				break;
			case ConsumableItemType.Value.Cash:
				cashEffect();
				break;
			case ConsumableItemType.Value.SubCash:
				subCashEffect();
				break;
			case ConsumableItemType.Value.Shoes:
				addShoes();
				break;
			case ConsumableItemType.Value.RaidTicket:
				break;
			}
		}
		public void useUIUpdate(ConsumableItemType.Value type, uint amount) {
			switch (type) {
			case ConsumableItemType.Value.Gold:
				useGold(amount);
				break;
			case ConsumableItemType.Value.Cash:
				cashEffect();
				break;
			case ConsumableItemType.Value.SubCash:
				subCashEffect();
				break;
			case ConsumableItemType.Value.Shoes:
				useShoes();
				break;
			case ConsumableItemType.Value.RaidTicket:
				break;
			}
		}
		public void updateCandyCount() {
			// Candies are the inventory item stored under PropertyTable.fatigueCode.
			int itemAmount = Singleton<Account>.instance.inventory.getItemAmount(PropertyTable.fatigueCode);
			guiLinker.candyAmount.text = string.Format(L10n.getText("txt_ui_candy_amout"), itemAmount);
		}
		private void addGold(uint amount) {
			MonoSingleton<AudioManager>.instance.playEffectSound("UI_Sell_001");
			// The new count starts from the current total minus this amount, so any unfinished
			// part of an earlier animation is dropped.
			if (_goldCountingCoroutine != null) {
				StopCoroutine(_goldCountingCoroutine);
				_goldCountingCoroutine = null;
			}
			_goldCountingCoroutine = StartCoroutine(goldCounting(amount, isGain: true));
		}
		private void useGold(uint amount) {
			MonoSingleton<AudioManager>.instance.playEffectSound("UI_Sell_001");
			if (_goldCountingCoroutine != null) {
				StopCoroutine(_goldCountingCoroutine);
				_goldCountingCoroutine = null;
			}
			_goldCountingCoroutine = StartCoroutine(goldCounting(amount, isGain: false));
		}
		private void addShoes() {
			MonoSingleton<AudioManager>.instance.playEffectSound("UI_Take Off_001");
			updateFatigueText();
			gainEffect(guiLinker.fatigueText.gameObject);
		}
		private void useShoes() {
			MonoSingleton<AudioManager>.instance.playEffectSound("UI_Sell_001");
			updateFatigueText();
		}
		private void updateFatigueText() {
			Avatar activeAvatar = Singleton<Account>.instance.activeAvatar;
			// With no active avatar, the label shows "0 / 0".
			ushort fatigue = 0;
			uint maxFatigueLimit = 0u;
			if (activeAvatar != null) {
				fatigue = activeAvatar.fatigue;
				maxFatigueLimit = activeAvatar.getMaxFatigueLimit();
			}
			// The superscript shows whatever GameManager.updateFatigue returns, and it is called
			// again on every refresh.
			guiLinker.fatigueText.text = string.Format("[b]{0} / {1}[/b] [sup]{2}[/sup]", fatigue, maxFatigueLimit, MonoSingleton<GameManager>.instance.updateFatigue());
		}
		private void cashEffect() {
			MonoSingleton<AudioManager>.instance.playEffectSound("UI_Sell_001");
			guiLinker.cashText.text = L10n.toIntString(Singleton<Account>.instance.cash);
			gainEffect(guiLinker.cashText.gameObject);
		}
		private void subCashEffect() {
			MonoSingleton<AudioManager>.instance.playEffectSound("UI_Sell_001");
			guiLinker.subCashText.text = L10n.toIntString(Singleton<Account>.instance.subCash);
			gainEffect(guiLinker.subCashText.gameObject);
		}
		/// <summary>
		/// The target's TweenScale is reused, or added if it is missing. Its curve rises past 1,
		/// dips below it and settles at 1, which gives a bounce.
		/// </summary>
		private void gainEffect(GameObject target) {
			TweenScale tweenScale = target.GetComponent<TweenScale>();
			if ((UnityEngine.Object)tweenScale == (UnityEngine.Object)null) {
				tweenScale = target.AddComponent<TweenScale>();
			}
			tweenScale.duration = 0.3f;
			// The starting scale is taken from the target's scale at the moment of the call.
			tweenScale.from = target.transform.localScale * 1.5f;
			tweenScale.ignoreTimeScale = false;
			tweenScale.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.4069866f, 1.094346f), new Keyframe(0.7382281f, 0.8008013f), new Keyframe(1f, 1f));
			// Resetting first makes each repeated gain replay the pop from its start.
			tweenScale.ResetToBeginning();
			tweenScale.PlayForward();
		}
		/// <summary>
		/// The start value is rebuilt from the final total, and the count moves linearly at amount
		/// per second. For example, with gold at 1500 after a 500 gain, the count starts at 1000,
		/// shows 1125 after 0.25s, and stops at 1500 once it is reached.
		/// </summary>
		private IEnumerator goldCounting(uint amount, bool isGain) {
			uint originalGold = Singleton<Account>.instance.gold;
			uint startGold = 0u;
			if (isGain) {
				startGold = originalGold - amount;
			}
			else {
				startGold = originalGold + amount;
			}
			uint current = startGold;
			float elapsedT = 0f;
			while (true) {
				elapsedT += Time.deltaTime;
				if (isGain) {
					current = startGold + (uint)((float)amount * elapsedT);
					if (current >= originalGold) {
						break;
					}
				}
				else {
					current = startGold - (uint)((float)amount * elapsedT);
					if (current <= originalGold) {
						break;
					}
				}
				// This stops the loop after one second even if the comparison never ends it.
				if (elapsedT >= 1f) {
					break;
				}
				guiLinker.goldText.text = L10n.toIntString(current);
				yield return null;
			}
			// The exact total is always written last, whichever break ended the loop.
			guiLinker.goldText.text = L10n.toIntString(originalGold);
		}
		/// <summary>
		/// Runs until enableUIUpdate stops it, refreshing the fatigue text and the shop callback
		/// every 0.5s.
		/// </summary>
		private IEnumerator updateFatigue() {
			Account account = Singleton<Account>.instance;
			WaitForSeconds wait = new WaitForSeconds(0.5f);
			while (true) {
				updateFatigueText();
				if (shopCheck != null) {
					shopCheck(account.isShopBonusCooltimeOver(TimeManager.serverTimeUTC));
				}
				yield return wait;
			}
		}
		private void updateCashPoint() {
			// The bar adds two points for each hour of the server-time day, counting the current
			// hour, and clamps to the cap. For example, with 10 cash points at hour 13, the total
			// is 10 + 28 = 38.
			float cashPoint = (float)Singleton<Account>.instance.cashPoint + (float)((TimeManager.serverTime.Hour + 1) * 2);
			if (cashPoint > (float)PropertyTable.countMaxCashPoint) {
				cashPoint = (float)PropertyTable.countMaxCashPoint;
			}
			guiLinker.subCashProgressBar.value = cashPoint / (float)PropertyTable.countMaxCashPoint;
		}
		private IEnumerator updateSubCashTime() {
			WaitForSeconds wait = new WaitForSeconds(1f);
			// The update time is cached so the daily reset fires once per rollover and is followed
			// by a re-read of the new time.
			DateTime subCashPointUpdateTime = Singleton<Account>.instance.cashPointUpdateTime;
			while (true) {
				updateCashPoint();
				if (!DateTimeUtil.isToDay(subCashPointUpdateTime)) {
					Singleton<Account>.instance.resetCashPoint();
					updateCashPoint();
					subCashPointUpdateTime = Singleton<Account>.instance.cashPointUpdateTime;
				}
				yield return wait;
			}
		}
		/// <summary>
		/// Tries a fatigue recharge, then toggles the candy popup.
		/// </summary>
		public void gevBuyFatigue() {
			MonoSingleton<ContentManager>.instance.tryRechargeFatigue();
			gevCandy();
		}
		/// <summary>
		/// Toggles the popup first, then refuses when there is no candy or fatigue is already full.
		/// Otherwise it asks for confirmation before spending one candy through the server.
		/// </summary>
		public void gevUseCandy() {
			Account account = Singleton<Account>.instance;
			Avatar avatar = account.activeAvatar;
			gevCandy();
			int amount = account.inventory.getItemAmount(PropertyTable.fatigueCode);
			if (amount <= 0) {
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_nothing_candy"));
			}
			else if (avatar.fatigue >= avatar.getMaxFatigueLimit()) {
				MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_cant_charge_fatigue_full"), L10n.getText("txt_ui_fatigue")));
			}
			else {
				MonoSingleton<CommonMessageBox>.instance.showYesNo(string.Format(L10n.getText("txt_msg_chargecandy"), amount), delegate(MessageBoxAction action) {
					switch (action) {
					case MessageBoxAction.Yes:
						InventoryItem item = account.inventory.getItem(PropertyTable.fatigueCode);
						// The local inventory and fatigue change only after the server reports
						// success. A failure goes to requestErrorAction, which receives the retry
						// callback.
						MonoSingleton<SessionManager>.instance.useItem(account.id, item.itemId, delegate(RequestResultCode requestResultCode, Action retryCallback) {
							if (SessionManager.isOK(requestResultCode)) {
								account.inventory.decreaseAmount(item.itemCode, 1);
								// One candy grants fatigue equal to the avatar's full fatigue
								// limit.
								account.gain(ConsumableItemType.Value.Shoes, avatar.getMaxFatigueLimit());
								amount = Singleton<Account>.instance.inventory.getItemAmount(PropertyTable.fatigueCode);
								guiLinker.candyAmount.text = string.Format(L10n.getText("txt_ui_candy_amout"), amount);
							}
							else {
								MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
							}
						});
						break;
					}
				});
			}
		}
		/// <summary>
		/// The candy count is refreshed only when the popup opens, not when it closes.
		/// </summary>
		public void gevCandy() {
			bool isOpening = !guiLinker.candyPopup.activeSelf;
			guiLinker.candyPopup.SetActive(isOpening);
			if (isOpening) {
				updateCandyCount();
			}
		}
		public void gevBuyGold() {
			MonoSingleton<DialogMenuManager>.instance.openShopMenu(ShopCategory.Gold);
		}
		public void gevBuyCash() {
			MonoSingleton<DialogMenuManager>.instance.openShopMenu(ShopCategory.Cash);
		}
		public void gevOpenChatDialog() {
			dialogGameInfoUI.gevOpenChatDialog();
		}
		/// <summary>
		/// Leaves the lobby for character selection so the player can pick another avatar.
		/// </summary>
		public void gevChangePlayAvatar() {
			MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.CharacterSelect, SceneSubType.None, null, isSceneReplaceable: true);
		}
		public void gevOpenCarrotPointDialog() {
			dialogGameInfoUI.gevOpenCarrotPointDialog();
		}
	}
}
