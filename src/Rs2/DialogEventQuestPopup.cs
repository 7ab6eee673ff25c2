/*
 * Shows a popup of event quests and how many have been cleared. Opening the popup asks the quest
 * manager for event quests, and updateContents rebuilds the grid when the answer arrives. For each
 * active shared quest, it creates an item, attaches that quest's personal progress and counts
 * clears. Textures reported by items are cached by quest code, so later rebuilds reuse them.
 * Claiming a reward calls the server, and a successful claim reopens the list to refresh it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Rs2 {
	public class DialogEventQuestPopup : MonoBehaviour {

        [SerializeField] private GridController gridCtrlr;
        [SerializeField] private UIScrollView   scrollView;
        // -------------------------------------------------------------
        [SerializeField]
        private GUIEvenQuest guiLinker;

        Dictionary<int, Texture> _textureList = new Dictionary<int, Texture>();

        private void Awake()
        {
            // The popup's own close event is routed to gevClose.
            var gui = gameObject.GetComponent<GUIDepthObject>();
            gui.closeEvent = this.gevClose;
        }
        
		public void openEventQuestPopup()
		{
			// updateContents is passed as the callback and runs when the event quest data is
			// ready.
			Singleton<Account>.instance.questMgr.reqEventQuest (true, this.updateContents);

		}


		private void updateContents()
		{
			var eventQuestList = Singleton<Account>.instance.questMgr.eventQuest;

			int currentComplete =0;
			gridCtrlr.removeAllItem ();
			for (int index = 0; index < eventQuestList.common_list.Count; ++index) {
				var info = eventQuestList.common_list [index];
				// Inactive quests get no item but are still counted in the total. With 5 quests, 1
				// inactive and 2 cleared, the label reads "2/5".
				if (!info.isActive) {
					continue;
				}
                var item = setQuestItem(info);
				if (updateQuestinfo (item)) {
					++currentComplete;
				}
			}
			scrollView.ResetPosition ();
			gridCtrlr.reposition ();
			guiLinker.count.text = string.Format ("{0}/{1}", currentComplete, eventQuestList.common_list.Count);
		}

		private EventQuestItem setQuestItem(Rs2.Protocol.CommonEventQuestInfo questinfo)
		{
			var item = gridCtrlr.addItem(false);
			var eventQuestItem = item.GetComponent<EventQuestItem>();
            Texture texture = null;

			// A cached texture is passed to init when one exists; otherwise null is passed.
			if ( _textureList.ContainsKey (questinfo.quest_code)) {
                texture = _textureList[questinfo.quest_code];
			}

            // Items report back through these callbacks: saveTexture caches a texture, and
            // reqEventQuestReward claims a reward.
            eventQuestItem.callback += saveTexture;
			eventQuestItem.rewardCallback += reqEventQuestReward;
			eventQuestItem.init (questinfo, texture);

			return eventQuestItem;
		}

		private bool updateQuestinfo(EventQuestItem questitem )
		{
			var personalList = Singleton<Account>.instance.questMgr.eventQuest;

			for (int index = 0; index < personalList.personal_list.Count; ++index) {
				var info = personalList.personal_list [index];
				// Only the first personal entry with a matching quest code is used. If none
				// matches, the item is not updated and the quest counts as not cleared.
				if (info.quest_code != questitem.eventQuestCode) {
					continue;
				}
				questitem.updateInfo (info);
				// Only is_cleared equal to 1 counts as complete.
				if (info.is_cleared == 1) {
					return true;
				}
				break;
			}
			return false;
		}

		// 텍스처 객체를 가진다.
		private void saveTexture(int questcode, Texture texture)
		{
			// Dictionary.Add throws if the quest code is already cached, so each code can be
			// stored only once over the popup's lifetime.
			_textureList.Add (questcode, texture);
		}

		private void reqEventQuestReward(int questcode)
		{
			Account account = Singleton<Account>.instance;
			MonoSingleton<SessionManager>.instance.recvEventQuestReward (account.id, questcode, delegate(RequestResultCode requestResultCode, Protocol.PostRewardResult value, Action retryCallback) {
				if ( SessionManager.isOK (requestResultCode) ) {
					// Reopening requests the quest list again, which rebuilds the grid with the
					// new reward state.
					openEventQuestPopup();
					// 보상 정보 주고..
					DialogLobby.instance.checkEventQuest();
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_quest_desc_reward"), null);
                }
				else {
					// On failure, the session manager handles the error and receives
					// retryCallback.
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
				}
			});

		}
        #region Events

        public void gevClose()
        {
            // Deactivating keeps the texture cache, so the next open reuses it.
            gameObject.SetActive(false);
        }

        #endregion
    }
}
