/*
 * Shows an event-dungeon menu for the account's current event group. Opening the menu reads that
 * group code, fills the stage list, loads the banner and asks for inventory data, which rebuilds
 * the payment list when it arrives. Choosing a stage stores its dungeon code in
 * _currentSelectStageCode and fills the detail labels. The enter and reward-popup handlers read
 * that stored code later. A code of zero means no stage has been chosen.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Rs2 {
	public class DialogEventDungeon : DialogBase
	{
		#region private method
		public override void onActivateDialogMenu()
		{
			base.onActivateDialogMenu ();
			base.uiUpdate ();
			// The title text is set before openEventDungeon so the frame is labelled before the
			// lists are filled.
			init (L10n.getText ("txt_ui_eventdungeon"), gameObject);
			openEventDungeon ();
		}
        #endregion

		#region protected & public method
		public void openEventDungeon()
		{
			// Must be set first, because the banner lookup and the payment-list callback both read
			// _currentEventCode.
			_currentEventCode = Singleton<Account>.instance.currentEventGroupCode;
			guiLinker.eventName.text = L10n.getDataCodeName (_currentEventCode);
			updateContents (_currentEventCode);
			updateEventTexture ();
            // updateEventPaymenList is passed as the completion callback, so the payment grid is
            // rebuilt only after the inventory request returns.
            Singleton<Account>.instance.reqInventoryInfo(updateEventPaymenList);
		}
		#endregion

		#region private method
        private void updateContents(DataCode.Value eventGroupCode)
		{
			// Both the grid and _eventStageItems are cleared so that selectDungeon only unfocuses
			// buttons in the current list.
			var eventList = BaseDataTable<EventDungeonTable, EventDungeonTemplate, DataCode.Value>.instance.getEventDungeon (eventGroupCode);
            eventStageGrid.removeAllItem();
			_eventStageItems.Clear ();
			for (int index = 0; index < eventList.Count; ++index)
			{
				// Only the first entry is auto-selected. With three dungeons, index 0 fills the
				// detail labels and gets focus, and the other two are added unfocused. An empty
				// list selects nothing and leaves the previous stage code in place.
				addDungeon (eventList[index], index == 0);
			}
            eventStageGrid.reposition();
			eventStageScrollView.ResetPosition ();
		}

		private void addDungeon(EventDungeonTemplate template, bool select)
		{
			var eventItem = eventStageGrid.addItem (false);
			var dunBtn = eventItem.GetComponent<EventStageItem>();
			_eventStageItems.Add (dunBtn);
			dunBtn.set (template);
			// Clicking a stage button routes back to selectDungeon through this delegate.
			dunBtn.eventSelect = this.selectDungeon;
			if (select) {
				selectDungeon (template);
			}
			// This must come after selectDungeon, which clears focus on every item, including the
			// one just added. Calling it earlier would leave the first stage unfocused.
			dunBtn.setFocus(select);
		}

		private void selectDungeon(EventDungeonTemplate template)
		{
			// This stored code is what gevEnter and gevShowRewardItem act on.
			_currentSelectStageCode = template.eventDungeonCode;
			for (int index = 0; index < _eventStageItems.Count; ++index) {
				_eventStageItems [index].setFocus (false);
			}

			guiLinker.stageName.text = L10n.getDataCodeName (template.eventDungeonCode);
			guiLinker.recommendLevel.text = template.recommendLevel.ToString ();
			var sceneTemplate = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate (template.sceneCode);
            // If the scene has no template, the exp and candy labels keep whatever text they
            // already had.
            if (sceneTemplate != null) {
				guiLinker.gainExp.text = L10n.toIntString (sceneTemplate.entry.clear_exp);
                guiLinker.useCandy.text = sceneTemplate.enterFatigueCost.ToString();
            }
		}

        private void updateEventPaymenList()
        {
            // The list is keyed by _currentEventCode, so it follows the event chosen in
            // openEventDungeon.
            var list = BaseDataTable<EventShopTable, EventShopTemplate, DataCode.Value>.instance.getEventShopPaymentList(_currentEventCode);
            eventPaymentGrid.removeAllItem();
            for (int index = 0; index < list.Count; ++index)
            {
                var item = eventPaymentGrid.addItem(false);
                var payment = item.GetComponent<EventPaymentItem>();
                payment.setItem (list[index]);
            }
            eventPaymentGrid.reposition ();
            eventPaymentScrollView.ResetPosition();
        }

		private void updateEventTexture()
		{
			// The banner is loaded only once per dialog instance, so later opens keep the first
			// banner. If the load returned null, the next open tries again.
			if (guiLinker.eventTexture.mainTexture != null ) {
				return;
			}
			// The path is "BannerImgs/" plus the event code's sub-description. Resources.Load
			// returns null when no texture is at that path.
			string eventBannerTexPath = "BannerImgs/" + L10n.getDataCodeSubDesc (_currentEventCode);
			Texture2D eventTexture = Resources.Load<Texture2D> (eventBannerTexPath);

			guiLinker.eventTexture.mainTexture = eventTexture;
		}
        #endregion

        #region Events
        public void gevEnter()
		{
			// Zero means no stage has been selected yet.
			if ((int)_currentSelectStageCode == 0) {
				return;
			}
			// The template is looked up again from the table by dungeon code, because only the
			// code is kept. The battle-info dialog needs its scene code and event group code.
			var bannerTemplate = BaseDataTable<EventDungeonTable, EventDungeonTemplate, DataCode.Value>.instance.getEventDungeonByDungeonCode (_currentSelectStageCode);
			if (bannerTemplate == null) {
				return ;
			}
			MonoSingleton<DialogMenuManager>.instance.openEventDungeonBattleInfo (bannerTemplate.sceneCode, (int)bannerTemplate.eventGroupCode);

		}

        public void gevShowRewardItem()
        {
            if ((int)_currentSelectStageCode == 0)
            {
                return;
            }
            // The popup is activated before its grid is rebuilt from the selected stage's reward
            // list.
            guiLinker.rewardItem.SetActive(true);

            var itemList = BaseDataTable<EventDungeonRewardTable, EventDungeonRewardTemplate, int>.instance.getEventRewardList(_currentSelectStageCode);

            eventRewardGrid.removeAllItem();
            for (int index = 0; index < itemList.Count; ++index)
            {
                GameObject gobj = eventRewardGrid.addItem(false);
                var eventRewardItem           = gobj.GetComponent<EventStageRewardItem>();
                eventRewardItem.set(itemList[index].rewardCode);
            }
            eventRewardGrid.reposition();
            eventRewardScrollView.ResetPosition();
        }

        public void gevRewardPopupClose()
        {
            guiLinker.rewardItem.SetActive(false);
        }

        public void gevEventShop()
        {
            // The event shop opens independently of the selected stage.
            MonoSingleton<DialogMenuManager>.instance.openEventShop();
        }
		#endregion

		#region Serialized private
        [SerializeField] private DialogEventDungeon.GUIEventDungeon guiLinker;
        [SerializeField] private GridController eventStageGrid;
        [SerializeField] private UIScrollView eventStageScrollView;
        [SerializeField] private GridController eventPaymentGrid;
        [SerializeField] private UIScrollView eventPaymentScrollView;
        [SerializeField] private GridController eventRewardGrid;
        [SerializeField] private UIScrollView eventRewardScrollView;
        #endregion

        #region private member variable
        List<EventStageItem> _eventStageItems = new List<EventStageItem>();
        DataCode.Value _currentSelectStageCode;
        DataCode.Value _currentEventCode;
        #endregion

		// -------------------------------------------------------------
		// GUI Field

		[Serializable]
	    public struct  GUIEventDungeon
	    {
	      public UILabel            eventName;
	      public UITexture          eventTexture;
          public UILabel            stageName;
          public UILabel            recommendLevel;
          public UILabel            gainExp;
          public UILabel            useCandy;
           /// <summary>
           /// This is the reward popup root, shown by gevShowRewardItem and hidden by
           /// gevRewardPopupClose.
           /// </summary>
           public GameObject         rewardItem;
		};
    }
}
