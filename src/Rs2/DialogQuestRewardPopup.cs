/*
 * Shows a quest-completion popup: initialize fills a localized completion line and the reward
 * slots from the reward list, then plays a success sound, and gevConfirm closes the popup. The
 * quest code stored by initialize is read again on confirm to decide whether the job-change menus
 * should open, so initialize must run before gevConfirm.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Rs2
{
    public class DialogQuestRewardPopup : MonoBehaviour
	{
		/// <summary>
		/// Inspector-assigned references to the completion label and reward slots that initialize
		/// writes into.
		/// </summary>
		[SerializeField] GUIQuestRewardPopup guiLinker = null;

        DataCode.Value _questCode;
		/// <summary>
		/// Stored by initialize and invoked from gevConfirm before the popup is destroyed; it may
		/// be null, which the confirm handler checks.
		/// </summary>
		System.Action colseCallback;




		void Awake() {
			GUIDepthObject guiDepthObject = this.gameObject.GetComponent<GUIDepthObject>();
			guiDepthObject.closeEvent = () => {
			};
		}



        public void initialize (DataCode.Value questCode, List<Rs2.Protocol.ItemInfo> rewardList, System.Action closeTimeCallback)
		{
            _questCode = questCode;
			colseCallback = closeTimeCallback;

			//title
			this.guiLinker.completeDesc.text = string.Format (L10n.getText ("txt_ui_quest_desc_complete_1"), L10n.getDataCodeName (questCode));

			//Reward
			DialogPostRewardItem[] rewardGuiItems = guiLinker.rewardItems;
			// With no slot array the method returns here, so the success sound at the end is also
			// skipped.
			if (rewardGuiItems == null) return;

			for (int i = 0; i < rewardGuiItems.Length; ++i) {
				// Slots past the reward count are hidden, e.g. 4 slots and 2 rewards show slots 0
				// and 1 and hide 2 and 3; rewards beyond the slot count are not shown.
				if (i >= rewardList.Count) 
				{
					rewardGuiItems[i].gameObject.SetActive (false);
					continue;
				}

				rewardGuiItems[i].gameObject.SetActive (true);
				// itemCode is cast through int into the DataCode.Value type that setData takes.
				rewardGuiItems[i].setData ( (DataCode.Value)((int)(rewardList [i].itemCode)), rewardList [i].itemCount, isQuestReward : true );
			}
            // 사운드
            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Success_001");
		}

		void checkAndOpenJobChangeMenu(){
            var questType = BaseDataTable<QuestTable, QuestTemplate, DataCode.Value>.instance.getQuestType(_questCode);
            // Only the three job quest types go on; each needs the unlock state matching its
            // stage, and the first also needs the jobChange tutorial to have been played.
            if (questType != QuestType.JobQuest1 && questType != QuestType.JobQuest2 && questType != QuestType.JobQuest3) return;

			Account account = Singleton<Account>.instance;
            SupporterManager supporter = Singleton<SupporterManager>.instance;
            Avatar avatar = account.activeAvatar;
            Rs2.Protocol.JobUnlockState jobLockState = avatar.getJobLockState();

            if (questType == QuestType.JobQuest1) {
                if (!Singleton<Account>.instance.isPlayedTutorial(Rs2.Protocol.TutorialCategory.jobChange)) return;
                if (jobLockState != Rs2.Protocol.JobUnlockState.ClearFirst) return;
            } else if (questType == QuestType.JobQuest2) {
                if (jobLockState != Rs2.Protocol.JobUnlockState.ClearSecond) return;
            } else if (questType == QuestType.JobQuest3) {
                if (jobLockState != Rs2.Protocol.JobUnlockState.ClearThird) return;
            }

            // Inventory opens before the job-change menu, for the active avatar and the selected
            // normal party type.
            MonoSingleton<DialogMenuManager>.instance.openInventory(account.activeAvatar.dataCode, supporter.selectedNormalPartyType, InfoTabType.InfoTab);
            MonoSingleton<DialogMenuManager>.instance.openJobChange();
		}
		#region GUI Event Callback
		public void gevConfirm ()
		{
            if (colseCallback != null)
				colseCallback ();

			// Unity defers Destroy to the end of the frame, so the job-change check below still
			// runs.
			GameObject.Destroy (this.gameObject);
            checkAndOpenJobChangeMenu();
		}
        #endregion
    }
}
