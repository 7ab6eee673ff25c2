/*
 * Drives the town quest dialog, filling one scrolling list with quests of the kind chosen by the
 * current square event type, and for event quests also with season bundles. The event type must be
 * set through initEventType, which calls updateContents. That call rebuilds the NPC portrait,
 * title, greeting, list and timers from the Account quest manager. Selecting a row stores its code
 * in currQuestCode, which the state button, shortcut button and every accept, retire, clear or
 * bundle request then act on. Each server reply updates the quest manager first and then rebuilds
 * the list and the NPC comment.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Rs2
{
	public class DialogQuestPopup : DialogBase
	{
		/// <summary>
		/// Comment categories for NPC lines; the numeric values 1 through 6 are fed into
		/// makeQuestDialogCode, and Boundary marks the end for the loop in Awake.
		/// </summary>
		private enum QuestCommentType
		{
			Greeting = 1,
			Accept,
			GiveUp,
			Complete,
			NotEnoughLevelForJobChange,
			AllCompleteJobChange,
			Boundary,
		}

		/// <summary>
		/// Equality comparer for the per-quest-type comment dictionaries; it compares enum values
		/// directly and hashes through the enum's own GetHashCode.
		/// </summary>
		private class QuestCommentTypeComparer : IEqualityComparer <QuestCommentType>
		{
			public virtual bool Equals (QuestCommentType x, QuestCommentType y)
			{
				return x == y;
			}

			public virtual int GetHashCode (QuestCommentType obj)
			{
				return obj.GetHashCode ();
			}
		}

		[SerializeField]
		private GUIQuestPopup guiLinker;
		[SerializeField]
		private GameObject prefabRewardPopup;

		/// <summary>
		/// Chooses which quest list, title, NPC and comments are shown; SquareEventType.Boundary
		/// makes updateContents stop after the base refresh.
		/// </summary>
		private SquareEventType currEventType;
		/// <summary>
		/// Sorted quest list behind the current rows; a row's index equals its position here, which
		/// setComment(int) relies on.
		/// </summary>
		private List<QuestInfo> currQuestList;
		/// <summary>
		/// Quest or bundle code of the selected row and the target of every request;
		/// DataCode.Value.Invalid means nothing is selected.
		/// </summary>
		private DataCode.Value currQuestCode;

		/// <summary>
		/// Localized NPC lines, keyed first by quest type and then by comment type, each holding
		/// every line found for that pair.
		/// </summary>
		private Dictionary<QuestType, Dictionary<QuestCommentType, List<string>>> comments;
		/// <summary>
		/// Handle of the running event end-time check, kept so a restart can stop the old one and
		/// only one runs at a time.
		/// </summary>
		private Coroutine checkEndTimeCoroutine;
		/// <summary>
		/// Handle of the running daily reset countdown, kept for the same single-instance reason.
		/// </summary>
		private Coroutine updateResetTimeCoroutine;

		#region MonoBehaviour

		/// <summary>
		/// Loads all NPC lines once. For each quest type byte 0 to 6 and each comment type from
		/// Greeting to AllCompleteJobChange, it reads codes with index 1 to 14 and stops at the
		/// first code that has no text. A pair with no text still gets an empty list, so lookups by
		/// key do not fail.
		/// </summary>
		void Awake ()
		{
			comments = new Dictionary<QuestType, Dictionary<QuestCommentType, List<string>>> ();
			for (byte i = 0; i < 7; ++i) {
				var commentsDic = new Dictionary<QuestCommentType, List<string>> (new QuestCommentTypeComparer ());
				for (var j = 1; j < (int)QuestCommentType.Boundary; ++j) {
					var commentsList = new List<string> ();
					var commentType = (QuestCommentType)j;
					for (var k = 1; k < 15; ++k) {
						var dataCode = makeQuestDialogCode (i, j, k);
						if (!L10n.hasDataCodeDesc (dataCode)) {
							break;
						}
						commentsList.Add (L10n.getDataCodeDesc (dataCode));
					}
					commentsDic.Add (commentType, commentsList);
				}
				comments.Add ((QuestType)i, commentsDic);
			}

			guiLinker.shortcutButtonLabel.text = L10n.getText ("txt_ui_shortcut");
		}

		/// <summary>
		/// Returning from another dialog rebuilds everything, so quest states changed elsewhere are
		/// shown.
		/// </summary>
		public override void backFromOtherDialogMenu ()
		{
			updateContents ();
		}

		public override void onActivateDialogMenu ()
		{
			base.onActivateDialogMenu ();
			// Nothing is selected when the dialog opens, so both action buttons start hidden.
			init (L10n.getText ("txt_ui_quest_town_quests"), gameObject);

			guiLinker.stateButton.SetActive (false);
			guiLinker.shortcutButton.SetActive (false);

			Singleton<Account>.instance.seasonBundleController.checkSeasonBundleUpdateTime (false, null);
		}

		public override void onDeactivateDialogMenu ()
		{
			// Quest new flags are updated before the base deactivation runs.
			MonoSingleton<SquareManager>.instance.updateQuestNewFlags (null);
			base.onDeactivateDialogMenu ();
		}
		#endregion

		/// <summary>
		/// Entry point that fixes the event type and builds the contents. For the job change event
		/// it also moves a running tutorial on by one step.
		/// </summary>
		public void initEventType (SquareEventType eventType)
		{
			currEventType = eventType;
			updateContents ();
			if (currEventType == SquareEventType.JobChangeQuest) {
				if (MonoSingleton<TutorialManager>.hasInstance () && MonoSingleton<TutorialManager>.instance.isPlaying ()) {
					MonoSingleton<TutorialManager>.instance.tryNextStep ();
				}
			}
		}

		/// <summary>
		/// Online, it selects the first template of type JobQuest1 in table order, or Invalid if
		/// there is none, and sends an accept request for it. Offline, it only moves a running job
		/// change tutorial on.
		/// </summary>
		public void jobChangeQuestAccpet ()
		{
			if (MonoSingleton<GameManager>.instance.isOnline) {
				var code = DataCode.Value.Invalid;
				foreach (var each in BaseDataTable<QuestTable, QuestTemplate, DataCode.Value>.instance.templates) {
					if (each.entry.quest_type != (byte)QuestType.JobQuest1) {
						continue;
					}

					code = each.questCode;
					break;
				}
				currQuestCode = code;
				reqAcceptQuest ();
			} else if (currEventType == SquareEventType.JobChangeQuest) {
				if (MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying()) {
					MonoSingleton<TutorialManager>.instance.tryNextStep ();
				}
			}
		}

		/// <summary>
		/// Full refresh in a fixed order: the timer for the event type, then the visible objects,
		/// NPC, title, help button and list. Only after the list is built are new items marked as
		/// identified. The help page opens automatically the first time the town or challenge view
		/// is shown.
		/// </summary>
		private void updateContents ()
		{
			// The base refresh runs even for Boundary, which then returns before anything
			// quest-specific.
			base.uiUpdate ();
			if (currEventType == SquareEventType.Boundary) {
				return;
			}

			switch (currEventType) {
			case SquareEventType.DailyQuest:
				startResetTimeCoroutine ();
				break;
			case SquareEventType.EventQuest:
				startCheckEventEndTimeCoroutine ();
				break;
			}

			updateHidableObject ();
			updateNpcImage ();
			updateTitle ();
			updateHelpBtn ();
			updateScrollItems ();

			Account account = Singleton<Account>.instance;
			switch (currEventType) {
			case SquareEventType.DailyQuest:
				account.questMgr.setIdentifiedNewTowns ();
				if (!account.isPlayedTutorial (Rs2.Protocol.TutorialCategory.townQuest)) {
					gevShowHelpPage ();
				}
				break;
			case SquareEventType.ChallengeQuest:
				account.questMgr.setIdentitiedNewChallenges ();
				if (!account.isPlayedTutorial (Rs2.Protocol.TutorialCategory.challengeQuest)) {
					gevShowHelpPage ();
				}
				break;
			case SquareEventType.EventQuest:
				account.questMgr.setIdentitiedNewEvents ();
				break;
			}
		}

		/// <summary>
		/// Each object in notDailyQuestObjects is active only when the event type is DailyQuest and
		/// hidden for every other type.
		/// </summary>
		private void updateHidableObject ()
		{
			var show = SquareEventType.DailyQuest == currEventType;
			var arr = guiLinker.notDailyQuestObjects;
			for (var i = 0; i < arr.Length; ++i) {
				arr [i].SetActive (show);
			}
        }

		/// <summary>
		/// Shows the NPC set for this event type, with its name, a greeting line and a portrait.
		/// The portrait texture is turned off when the template has no portrait name.
		/// </summary>
		private void updateNpcImage ()
		{
            SquareNpcGenInfo info = MonoSingleton<SquareManager>.instance.getSquareNpcGenInfo(currEventType);
			guiLinker.npcName.text = L10n.getDataCodeName ((DataCode.Value)info.npcCode);
			setGreetingComment ();
			NpcTemplate npcTemplate = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate ((DataCode.Value)info.npcCode);

			string portraitName = npcTemplate.entry.dialog_portrait_name;
			if (!string.IsNullOrEmpty (portraitName)) {
                guiLinker.npcTexture.enabled = true;
                guiLinker.npcTexture.mainTexture = MonoSingleton<ResourceManager>.instance.loadTalkTexture(portraitName);
			} else {
				guiLinker.npcTexture.enabled = false;
			}
		}

		/// <summary>
		/// Maps the event type to a localization key; any other type keeps an empty key.
		/// </summary>
		private void updateTitle ()
		{
			var title = string.Empty;
			switch (currEventType) {
			case SquareEventType.DailyQuest:
				title = "txt_ui_quest_title_town_quest";
				break;
			case SquareEventType.ChallengeQuest:
				title = "txt_ui_quest_title_challenge_quest";
				break;
			case SquareEventType.JobChangeQuest:
				title = "txt_ui_quest_title_job_quest";
				break;
			case SquareEventType.EventQuest:
				title = "txt_ui_quest_title_event_quest";
				break;
			}
			guiLinker.title.text = L10n.getText (title);
		}

		/// <summary>
		/// The help button appears only for the town, challenge and job change views, the same
		/// three that gevShowHelpPage handles.
		/// </summary>
		private void updateHelpBtn ()
		{
			bool active;
			switch(currEventType) {
			default:
				active = false;
				break;
			case SquareEventType.DailyQuest:
			case SquareEventType.ChallengeQuest:
			case SquareEventType.JobChangeQuest:
				active = true;
				break;
			}
			guiLinker.helpButton.gameObject.SetActive (active);
		}

		/// <summary>
		/// Adds one quest row. The index is appended to the object name and passed back through the
		/// click event, so it must match the row's position in currQuestList.
		/// </summary>
		private void addItemToScroll (QuestInfo qInfo, int index)
		{
			var newObj = guiLinker.gridCtrl.addItem (false);
			newObj.name = string.Format ("{0}_{1}", newObj.name, index);

			var item = newObj.GetComponent<DialogQuestListItem> ();
			item.setItem (qInfo);
			item.questItemPressed += this.questItemPressed;

			var gridClick = newObj.GetComponent<GridItemClick> ();
			gridClick.eventClicked += this.questItemSelected;
		}

		/// <summary>
		/// Adds one bundle row, and destroys it at once when the row rejects the bundle data.
		/// </summary>
		private void addBundleItemToScroll (Rs2.Protocol.SeasonBundleInfo bundleInfo, int index)
		{
			var newObj = guiLinker.gridCtrl.addItem (false);
			newObj.name = string.Format ("{0}_{1}", newObj.name, index);

			var item = newObj.GetComponent<DialogQuestListItem> ();
			if (!item.setItem (bundleInfo)) {
				NGUITools.Destroy (newObj);
				return;
			}

			item.bundleItemPressed += this.bundleItemPressed;
		}

		/// <summary>
		/// Rebuilds every row. The job change view uses the first of JobQuest1, JobQuest2 and
		/// JobQuest3 that QuestManager.enableJobQuest allows. If none is allowed, questType stays
		/// Boundary and no quest rows are added. The event view then appends every season bundle
		/// after its quests, and bundle indexes start again from 0.
		/// </summary>
		private void updateScrollItems ()
		{
			if (currQuestList != null) {
				currQuestList.Clear ();
				currQuestList = null;
			}
			guiLinker.gridCtrl.removeAllItem ();

			QuestManager mgr = Singleton<Account>.instance.questMgr;
			QuestType questType = QuestType.Boundary;
			switch(currEventType) {
			case SquareEventType.DailyQuest:
				questType = QuestType.TownQuest;
				break;
			case SquareEventType.ChallengeQuest:
				questType = QuestType.ChallengeQuest;
				break;
			case SquareEventType.JobChangeQuest:
				if (QuestManager.enableJobQuest (QuestType.JobQuest1)) {
					questType = QuestType.JobQuest1;
				} else if (QuestManager.enableJobQuest (QuestType.JobQuest2)) {
					questType = QuestType.JobQuest2;
				} else if (QuestManager.enableJobQuest (QuestType.JobQuest3)) {
					questType = QuestType.JobQuest3;
				}
				break;
			case SquareEventType.EventQuest:
				questType = QuestType.EventQuest;
				break;
			}

			if (questType != QuestType.Boundary) {
				currQuestList = mgr.getListByType (questType);
				currQuestList.Sort (compareQuestState);

				var j = 0;
				while (j < currQuestList.Count) {
					var each = currQuestList [j];
					addItemToScroll (each, j);
					j++;
				}
			}

			if (currEventType == SquareEventType.EventQuest) {
				List<Rs2.Protocol.SeasonBundleInfo> seasonBundleList = Singleton<Account>.instance.seasonBundleController.seasonBundleList;
				var bundleIndex = 0;
				while (bundleIndex < seasonBundleList.Count) {
					addBundleItemToScroll (seasonBundleList [bundleIndex], bundleIndex);
					bundleIndex++;
				}
			}

			guiLinker.gridCtrl.reposition ();

			//퀘스트 윈도우 처음에는 스크롤바를 맨 위에
			guiLinker.scrollView.ResetPosition ();
		}

		/// <summary>
		/// Orders quests by numeric state, but state value 2 is treated as -1 so those quests come
		/// first. Example: states 0, 2, 1 become keys 0, -1, 1 and sort as 2, 0, 1. Equal states
		/// return 0, and List.Sort is not stable, so their relative order may change.
		/// </summary>
		private int compareQuestState (QuestInfo ls, QuestInfo rs)
		{
			var left = (int)ls.questState;
			var right = (int)rs.questState;
			if (left == 2) {
				left = -1;
			}
			if (right == 2) {
				right = -1;
			}

			if (left > right) {
				return 1;
			} else if (left < right) {
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Callback for a reloaded town quest list; it restarts the countdown for the new reset
		/// time and then redraws the rows.
		/// </summary>
		private void resetTimeAndUpdateScroll ()
		{
			startResetTimeCoroutine ();
			updateScrollItems ();
		}

		/// <summary>
		/// Stops any running countdown before starting a new one, so repeated refreshes never leave
		/// two coroutines writing the label.
		/// </summary>
		private void startResetTimeCoroutine ()
		{
			if (updateResetTimeCoroutine != null) {
				StopCoroutine (updateResetTimeCoroutine);
				updateResetTimeCoroutine = null;
			}
			updateResetTimeCoroutine = StartCoroutine (updateResetTime ());
		}

		/// <summary>
		/// Shows the whole minutes left until the quest manager's next update time. The cast
		/// truncates, so 59.9 minutes shows as 59. When the time has passed, it shows 0 and, if
		/// online, requests a fresh list whose callback starts a new countdown. This coroutine then
		/// ends.
		/// </summary>
		private System.Collections.IEnumerator updateResetTime ()
		{
			var delay = new WaitForSeconds (0.25f); // 0.25초마다

			while (true) {
				var restTime = Singleton<Account>.instance.questMgr.nextUpdateTime - TimeManager.serverTime;
				if (restTime.TotalMinutes < (double)0) {
					guiLinker.restTime.text = string.Format (L10n.getText ("txt_ui_timetype_min"), 0);
					if (MonoSingleton<GameManager>.instance.isOnline) {
						Singleton<Account>.instance.questMgr.reqQuestList (resetTimeAndUpdateScroll, true);
					}
					yield break;
				}

				guiLinker.restTime.text = string.Format (L10n.getText ("txt_ui_timetype_min"), (int)restTime.TotalMinutes);

				yield return delay;
			}
		}

		/// <summary>
		/// Reports whether any event-type quest in the current list has reached its end time,
		/// comparing both times in UTC. An unbuilt list counts as having none.
		/// </summary>
		private bool hasAnyEndedEvent ()
		{
			if (currQuestList == null) {
				return false;
			}

			for (int i = 0; i < currQuestList.Count; i++) {
				var each = currQuestList [i];
				if (each.questType != (byte)QuestType.EventQuest) {
					continue;
				}

				if (TimeManager.serverTimeUTC >= each.endTime.ToUniversalTime ()) {
					return true;
				}
			}
			return false;
		}

		private void resetEventTimeAndUpdateScroll ()
		{
			startCheckEventEndTimeCoroutine ();
			updateScrollItems ();
		}

		/// <summary>
		/// Same single-instance restart as startResetTimeCoroutine, applied to the event end-time
		/// check.
		/// </summary>
		private void startCheckEventEndTimeCoroutine ()
		{
			if (checkEndTimeCoroutine != null) {
				StopCoroutine (checkEndTimeCoroutine);
				checkEndTimeCoroutine = null;
			}
			checkEndTimeCoroutine = StartCoroutine (checkEventEndTime ());
		}

		/// <summary>
		/// Waits one second before each check, so an expired event is noticed up to about a second
		/// late. It then restarts itself and rebuilds the rows through
		/// resetEventTimeAndUpdateScroll.
		/// </summary>
		private System.Collections.IEnumerator checkEventEndTime ()
		{
			var delay = new WaitForSeconds (1f);

			while (true) {
				yield return delay;

				if (hasAnyEndedEvent ()) {
					break;
				}
			}

			resetEventTimeAndUpdateScroll ();
		}

		/// <summary>
		/// Code 0 is never valid. Quests that are not event quests are valid once their template
		/// exists. Event quests also need a stored QuestInfo whose end time has not passed.
		/// </summary>
		private bool isValidQuest (DataCode.Value questCode)
		{
			if ((int)questCode == 0) {
				return false;
			}

			var tpl = BaseDataTable<QuestTable, QuestTemplate, DataCode.Value>.instance.getTemplate (questCode);
			if (tpl.entry.quest_type != (byte)QuestType.EventQuest) {
				return true;
			}

			// 이벤트 퀘스트는 저장된 QuestInfo의 endTime가 지나면 사라지므로 체크해준다
			var questInfo = Singleton<Account>.instance.questMgr.getQuestInfo (questCode);
			if (questInfo == null) {
				return false;
			}

			// 이벤트 퀘스트에만 종료시간이 있으므로 종료 시간만 체크해준다
			if (TimeManager.serverTimeUTC >= questInfo.endTime.ToUniversalTime ()) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// A click on a quest that is no longer valid rebuilds the list so the stale row
		/// disappears, instead of selecting it.
		/// </summary>
		private void questItemPressed (DataCode.Value questCode, bool enable)
		{
			if (isValidQuest (questCode)) {
				currQuestCode = questCode;
				setButtonState (enable);
			} else {
				updateScrollItems ();
			}
		}

		/// <summary>
		/// Bundle rows skip quest validation and only show the bundle's description and the receive
		/// button.
		/// </summary>
		private void bundleItemPressed (DataCode.Value questCode, bool enable)
		{
			currQuestCode = questCode;
			setBundleSelectComment (currQuestCode);
			setBundleButton ();
		}

		/// <summary>
		/// Sets the action buttons for the selected quest. A missing QuestInfo or enable set to
		/// false clears the selection, the highlight and the comment. Otherwise the state decides
		/// the sprite, label and whether the button can be pressed. Challenge quests in progress
		/// and cleared quests are shown but cannot be pressed. The receive button is hidden first
		/// and shown again only for HasReward.
		/// </summary>
		private void setButtonState (bool enable)
		{
			var qInfo = Singleton<Account>.instance.questMgr.getQuestInfo (currQuestCode);
			guiLinker.receiveButton.SetActive (false);

			if (qInfo == null || !enable) {
				guiLinker.stateButton.SetActive (false);
				guiLinker.shortcutButton.SetActive (false);
				currQuestCode = DataCode.Value.Invalid;
				selectedEffect ();
				setGreetingComment ();
				return;
			}

			var currState = qInfo.questState;
			guiLinker.stateButton.SetActive (true);
			// The shortcut only applies while a quest is accepted and has a nonzero shortcut type.
			if (currState == QuestState.Accepted && qInfo.shortcutType != 0) {
				guiLinker.shortcutButton.SetActive (true);
			} else {
				guiLinker.shortcutButton.SetActive (false);
			}

			var btnImg = guiLinker.stateButtonSprite;
			var label = guiLinker.stateButtonLabel;
			var button = btnImg.gameObject.GetComponent<UIButton> ();
			button.isEnabled = true;
			selectedEffect ();

			switch (currState) {
			case QuestState.Default:
				btnImg.spriteName = "REN_Main_BTN2";
				label.text = L10n.getText ("txt_ui_accept");
				break;
			case QuestState.Accepted:
				if (qInfo.questType == (byte)QuestType.ChallengeQuest) {
					btnImg.spriteName = "REN_Main_BTN4";
					label.text = L10n.getText ("txt_ui_progress");
					button.isEnabled = false;
				} else {
					btnImg.spriteName = "REN_Main_BTN2";
					label.text = L10n.getText ("txt_ui_give_up");
				}
				break;
			case QuestState.HasReward:
				btnImg.spriteName = "REN_Main_BTN1";
				guiLinker.receiveButton.SetActive (true);
				label.text = L10n.getText ("txt_ui_receive");
				break;
			case QuestState.Cleared:
				btnImg.spriteName = "REN_Main_BTN4";
				label.text = L10n.getText ("txt_ui_complete");
				button.isEnabled = false;
				break;
			}

			// The chosen sprite is copied into normalSprite so the UIButton keeps it in its normal
			// state.
			button.normalSprite = btnImg.spriteName;
		}

		/// <summary>
		/// Looks up the bundle by the selected code. A missing or uncleared bundle shows the
		/// receive and state buttons; a cleared bundle hides them. The label is "receive" in both
		/// cases.
		/// </summary>
		private void setBundleButton ()
		{
			var seasonBundleInfo = Singleton<Account>.instance.seasonBundleController.getItemByQuestId ((int)currQuestCode);

			var spriteBtn = guiLinker.stateButtonSprite;
			var label = guiLinker.stateButtonLabel;
			var button = spriteBtn.gameObject.GetComponent<UIButton> ();

			if (seasonBundleInfo == null || !seasonBundleInfo.isCleared) {
				guiLinker.receiveButton.SetActive (true);
				guiLinker.stateButton.SetActive (true);
				guiLinker.shortcutButton.SetActive (false);
				button.isEnabled = true;
			} else {
				guiLinker.receiveButton.SetActive (false);
				guiLinker.stateButton.SetActive (false);
				guiLinker.shortcutButton.SetActive (false);
			}

			spriteBtn.spriteName = "REN_Main_BTN1";
			label.text = L10n.getText ("txt_ui_receive");
			button.normalSprite = spriteBtn.spriteName;

			selectedEffect ();
		}

		/// <summary>
		/// Passes currQuestCode to every row so each one can set its own highlight; Invalid matches
		/// no row.
		/// </summary>
		private void selectedEffect ()
		{
			var itemList = guiLinker.gridCtrl.GetComponentsInChildren<DialogQuestListItem> ();
			foreach (var each in itemList) {
				if (each == null) {
					continue;
				}
				each.selectItem (currQuestCode);
			}
		}

		private void questItemSelected (int index)
		{
			setComment (index);
		}

		/// <summary>
		/// Chooses the job change greeting by the numeric job lock state. Below 2 it uses JobQuest1
		/// lines with a level 20 limit, below 4 JobQuest2 lines with level 50, and below 6
		/// JobQuest3 lines with level 200. Example: lock state 3 at level 45 gives the
		/// not-enough-level line for JobQuest2. From 6 up, the three Clear states give the
		/// all-complete text. Every other event type uses a plain greeting.
		/// </summary>
		private void setGreetingComment ()
		{
			switch (currEventType) {
			case SquareEventType.JobChangeQuest:
				var avatar = Singleton<Account>.instance.activeAvatar;
				var lvl = avatar.currentLevel;
				var lockState = avatar.getJobLockState ();
				if (2 <= (int)lockState) {
					if (4 <= (int)lockState) {
						if (6 <= (int)lockState) {
							if (lockState == Rs2.Protocol.JobUnlockState.ClearFirst
								|| lockState == Rs2.Protocol.JobUnlockState.ClearSecond
								|| lockState == Rs2.Protocol.JobUnlockState.ClearThird) {
								guiLinker.comment.text = getComment (QuestCommentType.AllCompleteJobChange);
							} else {
								guiLinker.comment.text = getComment (QuestCommentType.Greeting);
							}
						} else {
							if (200 <= lvl) {
								guiLinker.comment.text = getComment (QuestCommentType.Greeting, QuestType.JobQuest3);
							} else {
								guiLinker.comment.text = getComment (QuestCommentType.NotEnoughLevelForJobChange, QuestType.JobQuest3);
							}
						}
					} else {
						if (50 <= lvl) {
							guiLinker.comment.text = getComment (QuestCommentType.Greeting, QuestType.JobQuest2);
						} else {
							guiLinker.comment.text = getComment (QuestCommentType.NotEnoughLevelForJobChange, QuestType.JobQuest2);
						}
					}
				} else {
					if (20 <= lvl) {
						guiLinker.comment.text = getComment (QuestCommentType.Greeting, QuestType.JobQuest1);
					} else {
						guiLinker.comment.text = getComment (QuestCommentType.NotEnoughLevelForJobChange, QuestType.JobQuest1);
					}
				}
				break;
			default:
				guiLinker.comment.text = getComment (QuestCommentType.Greeting);
				break;
			}
		}

		private void setBundleSelectComment (DataCode.Value questCode)
		{
			guiLinker.comment.text = L10n.getDataCodeDesc (questCode);
		}

		/// <summary>
		/// The index comes from the row's click event and points into currQuestList, so it is valid
		/// only for the list the rows were built from.
		/// </summary>
		private void setComment (int index)
		{
			var questInfo = currQuestList [index];
			guiLinker.comment.text = L10n.getDataCodeDesc ((DataCode.Value)questInfo.entry.quest_code);
		}

		/// <summary>
		/// Picks the NPC reaction to a state change; HasReward leaves the comment unchanged. Job
		/// quests use their own line sets, and everything else passes QuestType.None. The Default
		/// state, reached after a retire, uses GiveUp lines. A line that contains {0} is filled
		/// with the quest's name.
		/// </summary>
		private void setComment (DataCode.Value questCode, QuestState state)
		{
			if (state == QuestState.HasReward) {
				return;
			}

			var template = BaseDataTable<QuestTable, QuestTemplate, DataCode.Value>.instance.getTemplate (questCode);
			var questType = QuestType.None;
			var templateType = (QuestType)template.entry.quest_type;
			if (templateType == QuestType.JobQuest1 || templateType == QuestType.JobQuest2 || templateType == QuestType.JobQuest3) {
				questType = templateType;
			}

			var commentType = QuestCommentType.Boundary;
			switch (state) {
			case QuestState.Default:
				commentType = QuestCommentType.GiveUp;
				break;
			case QuestState.Accepted:
				commentType = QuestCommentType.Accept;
				break;
			case QuestState.Cleared:
				commentType = QuestCommentType.Complete;
				break;
			}

			var comment = getComment (commentType, questType);
			if (comment.Contains ("{0}")) {
				guiLinker.comment.text = string.Format (comment, L10n.getDataCodeName (questCode));
			} else {
				guiLinker.comment.text = comment;
			}
		}

		/// <summary>
		/// Picks the line set by event type, then a random line of the requested kind. In the job
		/// change view the set comes from the questType argument, and AllCompleteJobChange returns
		/// a fixed text before any lookup. An empty string is returned when no set was chosen or
		/// the kind is missing.
		/// </summary>
		private string getComment (QuestCommentType cmtType, QuestType questType = QuestType.None)
		{
			Dictionary<QuestCommentType, List<string>> commentDic = null;
			switch(currEventType) {
			case SquareEventType.DailyQuest:
				if (comments.ContainsKey (QuestType.TownQuest)) {
					commentDic = comments [QuestType.TownQuest];
				}
				break;
			case SquareEventType.ChallengeQuest:
				if (comments.ContainsKey (QuestType.ChallengeQuest)) {
					commentDic = comments [QuestType.ChallengeQuest];
				}
				break;
			case SquareEventType.JobChangeQuest:
				if (cmtType == QuestCommentType.AllCompleteJobChange) {
					return L10n.getText ("txt_ui_quest_all_complete_job_change");
				}
				commentDic = comments [questType];
				break;
			case SquareEventType.EventQuest:
				commentDic = comments [QuestType.EventQuest];
				break;
			}

			if (commentDic == null) {
				return string.Empty;
			}
			if (!commentDic.ContainsKey (cmtType)) {
				return string.Empty;
			}
			return RandomUtil.selectRandomly <string> (commentDic [cmtType]);
		}

		/// <summary>
		/// The reward popup is created under this dialog's parent, and closeTimeCallback runs when
		/// it closes.
		/// </summary>
		private void openRewardPopup (DataCode.Value questCode, List<Rs2.Protocol.ItemInfo> rewardList, System.Action closeTimeCallback)
		{
			var parentObj = gameObject.transform.parent;
			var newObj = Unity.instantiate (prefabRewardPopup, parentObj);
			var rewardPopup = newObj.GetComponent<DialogQuestRewardPopup> ();
			rewardPopup.initialize (questCode, rewardList, closeTimeCallback);
		}

		/// <summary>
		/// Maps the four level-gated shortcuts to a scene type and a display name; other shortcut
		/// types keep None and an empty name. The callback runs only when the avatar's level
		/// reaches that scene's limit; otherwise a message box names the content.
		/// </summary>
		private void checkContentsLevel (ShortCutType shortCut, System.Action callback)
		{
			var level = Singleton<Account>.instance.activeAvatar.currentLevel;
			var subtSceneType = SceneSubType.None;
			var contentsName = string.Empty;

			switch (shortCut) {
			case ShortCutType.DailyDungeon:
				subtSceneType = SceneSubType.DailyDungeonsMenu;
				contentsName = L10n.getText ("txt_ui_daily_dungeon");
				break;
			case ShortCutType.Raid:
				subtSceneType = SceneSubType.RaidMenu;
				contentsName = L10n.getText ("txt_ui_raid");
				break;
			case ShortCutType.Tower:
				subtSceneType = SceneSubType.FiveTowerMenu;
				contentsName = L10n.getText ("txt_ui_five_towers");
				break;
			case ShortCutType.Dual:
				subtSceneType = SceneSubType.PvPMenu;
				contentsName = L10n.getText ("txt_ui_pvp");
				break;
			default:
				break;
			}

			if (ContentHelper.Etc.getLevelLimit (subtSceneType) <= level) {
				if (callback != null) {
					callback ();
				}
				return;
			}

			MonoSingleton<CommonMessageBox>.instance.showOk (string.Format (L10n.getText ("txt_msg_not_enough_level_to_enter"), contentsName), null);
		}

		/// <summary>
		/// Accept, retire and clear requests all send currQuestCode, so the selection must be set
		/// before calling any of them.
		/// </summary>
		private void reqAcceptQuest ()
		{
			var account = Singleton<Account>.instance;
			MonoSingleton<SessionManager>.instance.acceptQuest (account.id, account.activeAvatar.id, currQuestCode, ackAcceptQuest);
		}

		/// <summary>
		/// On success the quest manager is updated before the rows are rebuilt, so the new state
		/// shows. The comment uses the code from the reply, but the button state is read again
		/// through currQuestCode. On failure, requestErrorAction gets the retry callback and a
		/// fallback that refreshes this quest from the server.
		/// </summary>
		private void ackAcceptQuest (RequestResultCode requestResultCode, Rs2.Protocol.QuestBaseResult value, System.Action retryCallback)
		{
			if (SessionManager.isOK (requestResultCode)) {
				var questCode = value.questDataCode;
				Singleton<Account>.instance.questMgr.acceptedQuest (questCode);
				updateScrollItems ();
				setComment (questCode, QuestState.Accepted);
			} else {
				MonoSingleton<SessionManager>.instance.requestErrorAction (requestResultCode, retryCallback, () => {
					reqRefreshQuestInfo ();
				});
				return;
			}

			if (currEventType == SquareEventType.JobChangeQuest) {
				if (MonoSingleton<TutorialManager>.hasInstance () && MonoSingleton<TutorialManager>.instance.isPlaying ()) {
					MonoSingleton<TutorialManager>.instance.tryNextStep ();
				}
			}
			setButtonState (true);
		}

		private void reqRetireQuest ()
		{
			var account = Singleton<Account>.instance;
			MonoSingleton<SessionManager>.instance.retireQuest (account.id, account.activeAvatar.id, currQuestCode, ackRetireQuest);
		}

		/// <summary>
		/// Success moves the quest back to Default in the quest manager, shows the give-up line and
		/// redraws the buttons for the selected quest.
		/// </summary>
		private void ackRetireQuest (RequestResultCode requestResultCode, Rs2.Protocol.QuestBaseResult value, System.Action retryCallback)
		{
			if (SessionManager.isOK (requestResultCode)) {
				Singleton<Account>.instance.questMgr.retiredQuest (value.questDataCode);
				updateScrollItems ();
				setComment (value.questDataCode, QuestState.Default);
				setButtonState (true);
			} else {
				MonoSingleton<SessionManager>.instance.requestErrorAction (requestResultCode, retryCallback, () => {
					reqRefreshQuestInfo ();
				});
			}
		}

		private void reqClearQuest ()
		{
			var account = Singleton<Account>.instance;
			MonoSingleton<SessionManager>.instance.clearQuest (account.id, account.activeAvatar.id, currQuestCode, ackClearQuest);
		}

		/// <summary>
		/// After the reward is recorded, the rest of the update waits until the reward popup
		/// closes. It then shows the job change alert, grants cash points, rebuilds the rows and
		/// clears the selection through setButtonState(false).
		/// </summary>
		private void ackClearQuest (RequestResultCode requestResultCode, Rs2.Protocol.QuestClearResult value, System.Action retryCallback)
		{
			if (SessionManager.isOK (requestResultCode)) {
				var account = Singleton<Account>.instance;
				account.questMgr.rewardedQuest (value);

				openRewardPopup (value.questDataCode, value.reward_list, () => {
					AlertMessage.showJobChangeQuestClear (BaseDataTable<QuestTable, QuestTemplate, DataCode.Value>.instance.getQuestType (currQuestCode));
					account.rewardCashPoints (value.reward_list);
					updateScrollItems ();
					setComment (value.questDataCode, QuestState.Cleared);
					setButtonState (false);
				});
			} else {
				MonoSingleton<SessionManager>.instance.requestErrorAction (requestResultCode, retryCallback, () => {
					reqRefreshQuestInfo ();
				});
			}
		}

		/// <summary>
		/// Resyncs after a failed request, depending on the template type of the selected quest.
		/// JobQuest1 only rebuilds the rows. Town quests reload the whole list and restart the
		/// countdown. Every other type fetches just this quest.
		/// </summary>
		private void reqRefreshQuestInfo ()
		{
			QuestTemplate tpl = BaseDataTable<QuestTable, QuestTemplate, DataCode.Value>.instance.getTemplate (currQuestCode);
			var account = Singleton<Account>.instance;
			QuestType type = (QuestType)tpl.entry.quest_type;
			if (type == QuestType.JobQuest1) {
				updateScrollItems ();
				return;
			}
			if (type == QuestType.TownQuest) {
				account.questMgr.reqQuestList (() => {
					resetTimeAndUpdateScroll ();
				}, true);
				return;
			}

			MonoSingleton<SessionManager>.instance.getQuest (account.id, account.activeAvatar.id, currQuestCode, ackRefreshQuestInfo, true);
		}

		private void ackRefreshQuestInfo (RequestResultCode requestResultCode, Rs2.Protocol.QuestData value, System.Action retryCallback)
		{
			if (SessionManager.isOK (requestResultCode)) {
				Singleton<Account>.instance.questMgr.updateQuest (value);
				updateScrollItems ();
			} else {
				MonoSingleton<SessionManager>.instance.requestErrorAction (requestResultCode, retryCallback, null);
			}
		}

		/// <summary>
		/// Packs a quest type, comment type and index above the minimum QuestDialog code. Example:
		/// type 1, comment 2, index 3 gives the minimum + 2048 + 64 + 3 = the minimum + 2115. The
		/// index must stay below 32 and the comment type below 64, or the fields overlap; Awake's
		/// values of at most 14 and 6 fit.
		/// </summary>
		public DataCode.Value makeQuestDialogCode (int questType, int commentType, int index)
		{
			return (DataCode.Value)((int)DataCode.getMinDataCode (CodeType.Value.QuestDialog)
			+ (questType << 11)
			+ (commentType << 5)
			+ index);
		}

		private void reqSeasonBundelComplete ()
		{
			var account = Singleton<Account>.instance;
			MonoSingleton<SessionManager>.instance.completeSeasonBundle (account.id, currQuestCode, ackSeasonBundelComplete);
		}

		/// <summary>
		/// On success both buttons are hidden, and the rows are rebuilt only after the bundle list
		/// has been reloaded.
		/// </summary>
		private void ackSeasonBundelComplete (RequestResultCode requestResultCode, Rs2.Protocol.PublicResult value, System.Action retryCallback)
		{
			if (SessionManager.isOK (requestResultCode)) {
				guiLinker.receiveButton.SetActive (false);
				guiLinker.stateButton.SetActive (false);

				Singleton<Account>.instance.seasonBundleController.reqSeasonBundleList (() => {
					updateScrollItems ();
				});
			} else {
				MonoSingleton<SessionManager>.instance.requestErrorAction (requestResultCode, retryCallback, null);
			}
		}

		//------------------------------------------
		// Game Event
		//------------------------------------------
		public void gevRefreshQuests ()
		{
		}

		/// <summary>
		/// In the event view the button always completes the selected bundle. Otherwise an expired
		/// quest triggers a rebuild. For a valid quest the state decides the action: accept, retire
		/// after a yes/no confirmation, or claim the reward. A cleared quest does nothing.
		/// </summary>
		public void gevQuestItemButtonPressed ()
		{
			if (currEventType == SquareEventType.EventQuest) {
				reqSeasonBundelComplete ();
				return;
			}

			if (!isValidQuest (currQuestCode)) {
				updateScrollItems ();
				return;
			}

			var questInfo = Singleton<Account>.instance.questMgr.getQuestInfo (currQuestCode);
			if (questInfo == null) {
				return;
			}

			switch (questInfo.questState) {
			case QuestState.Default:
				reqAcceptQuest ();
				break;
			case QuestState.Accepted:
				MonoSingleton<CommonMessageBox>.instance.showYesNo (L10n.getText ("txt_ui_quest_confirm_retire"), (value) => {
					if (value == MessageBoxAction.Yes) {
						reqRetireQuest ();
					}
				});
				break;
			case QuestState.HasReward:
				reqClearQuest ();
				break;
			}
		}

		/// <summary>
		/// Opens the content named by the selected quest's shortcut type. Level-gated content opens
		/// only through checkContentsLevel. This dialog closes after every branch, including when
		/// the level check only shows its message box.
		/// </summary>
		public void gevOpenShortCut ()
		{
			var account = Singleton<Account>.instance;
			var supporterManager = Singleton<SupporterManager>.instance;
			var questInfo = account.questMgr.getQuestInfo (currQuestCode);

			var shortCutType = questInfo.shortcutType;
			switch (shortCutType) {
			case ShortCutType.WorldMap:
				MonoSingleton<DialogMenuManager>.instance.openWorldMap (StageType.Value.Mission);
				break;
			case ShortCutType.Supporter:
				MonoSingleton<DialogMenuManager>.instance.openSupporter (supporterManager.selectedNormalPartyType);
				break;
			case ShortCutType.DailyDungeon:
				checkContentsLevel (shortCutType, () => {
					MonoSingleton<DialogMenuManager>.instance.openDailyDungeonsMenu ();
				});
				break;
			case ShortCutType.Raid:
				checkContentsLevel (shortCutType, () => {
					MonoSingleton<DialogMenuManager>.instance.openRaid ();
				});
				break;
			case ShortCutType.Tower:
				checkContentsLevel (shortCutType, () => {
					MonoSingleton<DialogMenuManager>.instance.openFiveTowerMenu ();
				});
				break;
			case ShortCutType.Dual:
				checkContentsLevel (shortCutType, () => {
					MonoSingleton<DialogMenuManager>.instance.openPvPMenu ();
				});
				break;
			case ShortCutType.Expedition:
				MonoSingleton<DialogMenuManager>.instance.openExpedition ();
				break;
			}
			closeDialogMenu ();
		}

		/// <summary>
		/// Opens page 0 of the help category for the town, challenge or job change view; the event
		/// view has no help page.
		/// </summary>
		public void gevShowHelpPage ()
		{
			switch (currEventType) {
			case SquareEventType.DailyQuest:
				openHelpPage (Rs2.Protocol.TutorialCategory.townQuest, 0);
				break;
			case SquareEventType.ChallengeQuest:
				openHelpPage (Rs2.Protocol.TutorialCategory.challengeQuest, 0);
				break;
            case SquareEventType.JobChangeQuest:
                openHelpPage(Rs2.Protocol.TutorialCategory.jobChangeQuest, 0);
                break;
			}
		}
	}
}
