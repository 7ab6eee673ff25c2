/*
 * Drives the battle lobby menu. On activation it sets the localized title, refreshes the UI, then
 * goes through each menu entry to decide whether its button is open, locked by level, stage or
 * supporter count, or shown as closed content. It also sets the new-flag badges and the raid event
 * effect. Each BattleMenuType value is used as an index into guiLinker's buttons, buttonEffects,
 * locks, levelLimits and newFlags, so the enum order must match those arrays. The gev handlers
 * send clicks to DialogMenuManager and do nothing when that manager has no instance; the PvP, Raid
 * and TotalWar handlers also warn when their content is closed.
 */
namespace Rs2 {
	using UnityEngine;

	public class DialogBattleMenu : DialogBase {
		#region EDITOR_DATA

		[SerializeField]
		private GUIBattleMenu guiLinker;

		[SerializeField]
		private Transform[] _menuPages;

		[SerializeField]
		private GameObject[] enableRaidContent;

		[SerializeField]
		private GameObject[] enableTotalwarContent;

		[SerializeField]
		private GameObject[] enablePvPContent;

		#endregion

		#region STATEMENT

		/// <summary>
		/// Values are array indices into guiLinker. Boundary is a count sentinel, not a menu entry,
		/// so loops over 0..Boundary-1 visit seven entries.
		/// </summary>
		private enum BattleMenuType : int {
			Impregnability = 0,
			FiveTower,
			PvP,
			Expedition,
			Raid,
			DailyDungeon,
			TotalWar,
			Boundary
		}

		#endregion

		#region INHERITANCE

		/// <summary>
		/// The base activation runs first, then the title is set and the UI refreshed, before the
		/// per-button state is computed.
		/// </summary>
		public override void onActivateDialogMenu() {
			base.onActivateDialogMenu();

			init(L10n.getText("txt_ui_battle"), gameObject);

			uiUpdate();

			updateContents();
		}

		public override void onDeactivateDialogMenu() {
			// Only the UIPanel component on the buff icon list's parent object is destroyed, not
			// the object itself. The step is skipped when no list instance exists.
			if (MonoSingleton<BuffIconListInLobby>.hasInstance()) {
				UIPanel panel = MonoSingleton<BuffIconListInLobby>.instance.getParentObject().GetComponent<UIPanel>();

				Destroy(panel);
			}

			base.onDeactivateDialogMenu();
		}

		#endregion

		#region METHOD

		private void updateContents() {
			// Expedition also carries a stage requirement, TotalWar is gated by supporter count,
			// and every other entry is gated by level alone.
			for (int i = 0; i < (int)BattleMenuType.Boundary; i++) {
				switch ((BattleMenuType)i) {
					case BattleMenuType.Expedition: {
						updateButton((BattleMenuType)i, DataCode.Value.SceneCode_1_2);
					} break;

					case BattleMenuType.TotalWar: {
						updateButtonLimitBySupporters((BattleMenuType)i);
					} break;

					default: {
						updateButton((BattleMenuType)i);
					} break;
				}
			}

			Account account = Singleton<Account>.instance;

			bool isEnableReward = false;

			// The PvP badge shows only when the avatar meets the PvP level limit and rank info
			// exists; it then mirrors isRewarded directly.
			if (true == enoughLevelLimit(SceneSubType.PvPMenu)) {
				if (null != account.pvpRankInfo) {
					isEnableReward = account.pvpRankInfo.isRewarded;
				}
			}

			updateNewFlag(BattleMenuType.PvP, isEnableReward);

			// The Expedition badge needs both the account flag and a cleared SceneCode_1_2 stage.
			updateNewFlag(BattleMenuType.Expedition, account.expeditionFlag && account.activeAvatar.isClearedStageBySceneCode(DataCode.Value.SceneCode_1_2));

			raidEventEffect();
		}

		/// <summary>
		/// Works like updateButton, but the threshold is the account's supporter count. Any type
		/// other than TotalWar leaves limitType at None.
		/// </summary>
		private void updateButtonLimitBySupporters(BattleMenuType type) {
			SceneSubType limitType = SceneSubType.None;

			if (type == BattleMenuType.TotalWar) {
				limitType = SceneSubType.TotalWarLobby;
			}

			bool isLimitedOpenContent = MonoSingleton<GameManager>.instance.isLimitedContents(limitType);

			int limitCount = ContentHelper.Etc.getSupporterCountLimit(limitType);

			string limitText = string.Format(L10n.getText("txt_ui_open_supporter_limit_1"), limitCount);

			// For closed content the button stays enabled so its click handler can show the
			// closed-content warning. The lock is shown, the effect is hidden and no limit text is
			// written.
			if (true == isLimitedOpenContent) {
				guiLinker.buttons[(int)type].enabled = true;

				guiLinker.buttonEffects[(int)type].SetActive(false);

				guiLinker.locks[(int)type].SetActive(true);

				guiLinker.levelLimits[(int)type].text = string.Empty;

				return;
			}

			// Example: a limit of 5 with 4 supporters gives isEnable false, so the button is
			// disabled, the lock is shown and the formatted limit text is displayed.
			bool isEnable = Singleton<Account>.instance.supporterCount >= limitCount;

			{
				guiLinker.buttons[(int)type].enabled = isEnable;
			}

			{
				// isLimitedOpenContent is already false past the early return, so the effect
				// follows isEnable.
				guiLinker.buttonEffects[(int)type].SetActive(isEnable && !isLimitedOpenContent);

				guiLinker.locks[(int)type].SetActive(!isEnable);
			}

			{
				guiLinker.levelLimits[(int)type].text = false == isLimitedOpenContent ? limitText : string.Empty;
			}

			if (true == isEnable) {
				return;
			}

			// Only locked buttons reach this point; their child position tweens are stopped and
			// rewound. Enabled buttons returned above and keep their tweens as they are.
			TweenPosition[] positions;
			{
				positions = guiLinker.buttons[(int)type].gameObject.GetComponentsInChildren<TweenPosition>();

				for (int i = 0; i < positions.Length; i++) {
					positions[i].enabled = !isEnable;

					if (false == isEnable) {
						positions[i].ResetToBeginning();
					}
				}
			}
		}

		/// <summary>
		/// TotalWar has no case in the switch, so it would keep limitType None; it is routed to
		/// updateButtonLimitBySupporters instead.
		/// </summary>
		private void updateButton(BattleMenuType type, DataCode.Value limitStageCode = DataCode.Value.Invalid) {
			SceneSubType limitType = SceneSubType.None;

			switch (type) {
				case BattleMenuType.Impregnability: {
					limitType = SceneSubType.Impregnability;
				} break;

				case BattleMenuType.FiveTower: {
					limitType = SceneSubType.FiveTowerMenu;
				} break;

				case BattleMenuType.PvP: {
					limitType = SceneSubType.PvPMenu;
				} break;

				case BattleMenuType.Expedition: {
					limitType = SceneSubType.ExpeditionMenu;
				} break;

				case BattleMenuType.Raid: {
					limitType = SceneSubType.RaidMenu;
				} break;

				case BattleMenuType.DailyDungeon: {
					limitType = SceneSubType.DailyWorldMapMenu;
				} break;
			}

			bool isLimitedOpenContent = MonoSingleton<GameManager>.instance.isLimitedContents(limitType);

			int limitLevel = ContentHelper.Etc.getLevelLimit(limitType);

			bool isLockedByStage = false;

			string limitText = string.Empty;

			// Level text is used when a level limit is positive or the stage code's numeric value
			// is 0, and then the stage is never checked. Example: Expedition with a level limit of
			// 0 and a non-zero SceneCode_1_2 takes the else branch and is locked until that stage
			// is cleared.
			if (0 < limitLevel || ((int)limitStageCode == 0)) {
				limitText = string.Format(L10n.getText("txt_ui_open_level_limit"), limitLevel);
			} else {
				isLockedByStage = !Singleton<Account>.instance.activeAvatar.isClearedStageBySceneCode(limitStageCode);

				if (true == isLockedByStage) {
					// The stage label is built as "region-index" from the scene code.
					string stageName = string.Format("{0}-{1}", SceneCode.getRegion(limitStageCode), SceneCode.getIndex(limitStageCode));

					limitText = string.Format(L10n.getText("txt_ui_open_scene_limit"), stageName);
				}
			}

			if (true == isLimitedOpenContent) {
				guiLinker.buttons[(int)type].enabled = true;

				guiLinker.buttonEffects[(int)type].SetActive(false);

				guiLinker.locks[(int)type].SetActive(true);

				guiLinker.levelLimits[(int)type].text = string.Empty;

				return;
			}

			// Both conditions must hold. Example: level 9 against a limit of 10 disables the
			// button even when no stage lock applies.
			bool isEnable = Singleton<Account>.instance.activeAvatar.currentLevel >= limitLevel && !isLockedByStage;

			{
				guiLinker.buttons[(int)type].enabled = isEnable;
			}

			{
				guiLinker.buttonEffects[(int)type].SetActive(isEnable && !isLimitedOpenContent);

				guiLinker.locks[(int)type].SetActive(!isEnable);
			}

			{
				guiLinker.levelLimits[(int)type].text = false == isLimitedOpenContent ? limitText : string.Empty;
			}

			if (true == isEnable) {
				return;
			}

			TweenPosition[] positions;
			{
				positions = guiLinker.buttons[(int)type].gameObject.GetComponentsInChildren<TweenPosition>();

				for (int i = 0; i < positions.Length; i++) {
					positions[i].enabled = !isEnable;

					if (false == isEnable) {
						positions[i].ResetToBeginning();
					}
				}
			}
		}

		/// <summary>
		/// Toggles the badge object at the entry's enum index.
		/// </summary>
		private void updateNewFlag(BattleMenuType type, bool value) {
			guiLinker.newFlags[(int)type].SetActive(value);
		}

		private bool enoughLevelLimit(SceneSubType type) {
			return ContentHelper.Avatar.enoughLevelLimit(type);
		}

		/// <summary>
		/// A single effect object, shown while the account reports a raid event.
		/// </summary>
		private void raidEventEffect() {
			bool Event = Singleton<Account>.instance.isRaidEvent();
			guiLinker.raidEventEffect.SetActive(Event);
		}

		#endregion

		#region EVENT

		/// <summary>
		/// Opens no menu; it only shows an informational message box.
		/// </summary>
		public void gevOpenImpregnability() {
			MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_will_add_function"), null);
		}

		public void gevOpenFiveTower() {
			if (false == MonoSingleton<DialogMenuManager>.hasInstance()) {
				return;
			}

			MonoSingleton<DialogMenuManager>.instance.openFiveTowerMenu();
		}

		public void gevOpenPVP() {
			// do/while(false) lets each break skip to the end. Closed content shows a warning,
			// while a missing manager is ignored silently.
			do {
				if (true == MonoSingleton<GameManager>.instance.isLimitedContents(SceneSubType.PvPMenu)) {
					MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_warning_closed_content"), null);

					break;
				} else if (false == MonoSingleton<DialogMenuManager>.hasInstance()) {
					break;
				}

				// The PvP mode is set to normal on GameManager before the PvP menu opens.
				MonoSingleton<GameManager>.instance.pvpCode = DataCode.Value.PvP_Normal;
				MonoSingleton<DialogMenuManager>.instance.openPvPMenu();
			} while (false);
		}

		public void gevOpenExpedition() {
			if (false == MonoSingleton<DialogMenuManager>.hasInstance()) {
				return;
			}

			// Opening is deferred into the callback given to checkMaxAmountAllProperties, so
			// whether and when it runs depends on that check.
			Singleton<Account>.instance.checkMaxAmountAllProperties(() => {
				MonoSingleton<DialogMenuManager>.instance.openExpedition();
			});
		}

		public void gevOpenRaid() {
			do {
				if (true == MonoSingleton<GameManager>.instance.isLimitedContents(SceneSubType.RaidMenu)) {
					MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_warning_closed_content"), null);

					break;
				} else if (false == MonoSingleton<DialogMenuManager>.hasInstance()) {
					break;
				}

				// Same deferral as Expedition, after the closed-content and manager checks.
				Singleton<Account>.instance.checkMaxAmountAllProperties(() => {
					MonoSingleton<DialogMenuManager>.instance.openRaid();
				});
			} while (false);
		}

		public void gevOpenDailyDungeon() {
			if (false == MonoSingleton<DialogMenuManager>.hasInstance()) {
				return;
			}

			MonoSingleton<DialogMenuManager>.instance.openDailyDungeonsMenu();
		}

		public void gevOpenTotalWar() {
			do {
				if (true == MonoSingleton<GameManager>.instance.isLimitedContents(SceneSubType.TotalWarLobby)) {
					MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_warning_closed_content"), null);

					break;
				} else if (false == MonoSingleton<DialogMenuManager>.hasInstance()) {
					break;
				}

				MonoSingleton<DialogMenuManager>.instance.openTotalWarLobby();
			} while (false);
		}

		public void gevOpenInfo() {
			if (false == MonoSingleton<DialogMenuManager>.hasInstance()) {
				return;
			}

			Account account = Singleton<Account>.instance;

			SupporterManager supporter = Singleton<SupporterManager>.instance;

			// Info and Inventory open the same dialog with the active avatar and the selected
			// normal party; they differ only in the starting tab.
			MonoSingleton<DialogMenuManager>.instance.openInventory(
				account.activeAvatar.dataCode, supporter.selectedNormalPartyType, InfoTabType.InfoTab
			);
		}

		public void gevOpenInventory() {
			do {
				if (false == MonoSingleton<DialogMenuManager>.hasInstance()) {
					break;
				}

				Account account = Singleton<Account>.instance;

				SupporterManager supporter = Singleton<SupporterManager>.instance;

				MonoSingleton<DialogMenuManager>.instance.openInventory(
					account.activeAvatar.dataCode, supporter.selectedNormalPartyType, InfoTabType.BagTab
				);
			} while (false);
		}

		public void gevOpenSkill() {
			if (false == MonoSingleton<DialogMenuManager>.hasInstance()) {
				return;
			}

			// Opens the skill editor on the Normal tab with 0 as the second argument.
			MonoSingleton<DialogMenuManager>.instance.openSkill(SkillEditTab.Normal, 0);
		}

		public void gevOpenSupporter() {
			if (false == MonoSingleton<DialogMenuManager>.hasInstance()) {
				return;
			}

			// Opens the supporter screen for the currently selected normal party type.
			MonoSingleton<DialogMenuManager>.instance.openSupporter(Singleton<SupporterManager>.instance.selectedNormalPartyType);
		}

		#endregion
	}
}
