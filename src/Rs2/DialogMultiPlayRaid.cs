/*
 * Runs the raid lobby dialog. On activation it loads the raid templates once, builds one stage
 * button per template and fills the board for the selected raid, then asks for the player's rank
 * asynchronously. Button callbacks move selectedIndex and redraw the board. Entering checks the
 * raid coin cap and the ticket cost, stores the raid code on GameManager, and starts party
 * matching behind an inventory-full check. The other handlers open the shops, the help page and
 * the rank popup, or claim the rank reward through SessionManager and then re-request the rank
 * info.
 */
using System.Collections.Generic;
using UnityEngine;
using Rs2.Protocol;

namespace Rs2
{
	public class DialogMultiPlayRaid : DialogBase
	{
		/// <summary>
		/// Widget references assigned in the Unity inspector; being serializable lets the editor
		/// populate them.
		/// </summary>
		[System.Serializable]
		public struct GUIRaid
		{
			public GridController stageBtnGridCtrl;

			public UILabel raidTicket;
			public UITexture raidImage;
			public UILabel monsterName;
			public UILabel rewardDesc;

			public UILabel raidCoin;

			public UILabel raidScore;
			public UILabel raidRank;
			public GameObject raidRankNewReward;

			public GameObject descRoot;
			public UILabel desc;

			public UISprite useRaidTicketIcon;
			public UILabel useRaidTicketCost;

			public GameObject prefabConsumableItemsPopup;
		}

		public GUIRaid guiLinker;

		/// <summary>
		/// Loaded once on first activation and reused after that; its order defines the button
		/// indices and selectedIndex.
		/// </summary>
		List<RaidTemplate> raidTemplateList;
		/// <summary>
		/// Not reset between activations, so the last chosen raid stays selected when the dialog
		/// reopens.
		/// </summary>
		int selectedIndex;
		/// <summary>
		/// Kept parallel to raidTemplateList, so raidButtons[i] displays raidTemplateList[i].
		/// </summary>
		List<MultiPlayRaidStageButtonItem> raidButtons = new List<MultiPlayRaidStageButtonItem>();

		Color defaultRaidTicketTextColor;

		public delegate void dClickRaidParty(bool setRaidParty);
		public dClickRaidParty eventClicked;

		/// <summary>
		/// Popup objects are held between calls and passed by ref to GUIObject.activate.
		/// </summary>
		GameObject shopConsumableItemsPopupObject;
		ShopConsumableItemsPopup shopConsumableItemsPopup;

		GameObject _rewardPopupObject;
		AttendanceAndPvPReward _rewardPopup;

		GameObject _dialogRaidRankObject;
		DialogRaidRank _dialogRaidRank;

		public override void onActivateDialogMenu()
		{
			base.onActivateDialogMenu();

			init(L10n.getText("txt_ui_raid"), gameObject);

			initRaidTableInfo();
			setRaidButtons();

			updateContents();

			MonoSingleton<MultiPlayRaidManager>.instance.restoreRaidLobby();

			if (!Singleton<Account>.instance.isPlayedTutorial(TutorialCategory.raid))
				openHelpPage(TutorialCategory.raid);

			// The coin count is shown at once, while the rank arrives later through the
			// updateRaidRankInfo callback.
			guiLinker.raidCoin.text = L10n.toIntString(Singleton<Account>.instance._raidCoin);
			Singleton<Account>.instance.reqMyRaidRankInfo(updateRaidRankInfo);

			// The rank popup is hidden on every reopen, so it never shows stale rank data over the
			// lobby.
			if (_dialogRaidRankObject != null)
				_dialogRaidRankObject.SetActive(false);
		}

		void initRaidTableInfo()
		{
			if (null == raidTemplateList)
				raidTemplateList = BaseDataTable<RaidTable, RaidTemplate, DataCode.Value>.instance.getAll();

			// Only a negative index is clamped; an index at or past the list count is not adjusted
			// here.
			if (selectedIndex < 0)
				selectedIndex = 0;
		}

		void setRaidButtons()
		{
			// Both collections are cleared together so the index pairing with raidTemplateList
			// holds after the rebuild.
			raidButtons.Clear();
			guiLinker.stageBtnGridCtrl.removeAllItem();

			for (int i = 0; i < raidTemplateList.Count; i++)
			{
				GameObject child = guiLinker.stageBtnGridCtrl.addItem();
				MultiPlayRaidStageButtonItem raidButtonItem = child.GetComponent<MultiPlayRaidStageButtonItem>();

				bool isSelected = i == selectedIndex;
				raidButtonItem.update(i, raidTemplateList[i], isSelected);
				raidButtonItem.raidButtonSelected += raidButtonSelected;
				raidButtons.Add(raidButtonItem);
			}

			guiLinker.stageBtnGridCtrl.reposition();
		}

		void updateContents()
		{
			uiUpdate();
			updateBoard();
		}

		void updateBoard()
		{
			DataCode.Value raidCode = raidTemplateList[selectedIndex].raidCode;
			RaidTemplate raidTemplate = BaseDataTable<RaidTable, RaidTemplate, DataCode.Value>.instance.getTemplate(raidCode);
			// Only the first scene of the raid supplies the boss name and the gainable equipment
			// grade.
			DataCode.Value sceneCode = raidTemplate.sceneCodeList[0];
			SceneTemplate sceneTemplate = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(sceneCode);

			guiLinker.raidImage.mainTexture = MonoSingleton<ResourceManager>.instance.loadRaidTexture(raidTemplate.bg_texture);
			guiLinker.monsterName.text = L10n.getDataCodeName(sceneTemplate.bossNpcCode);

			guiLinker.rewardDesc.text = string.Format("{0} : {1}\n{2}", L10n.getText("txt_ui_gainable_equipment"), L10n.getGainableEquipmentGrade(sceneTemplate), L10n.getText("txt_msg_raid_reward"));
			guiLinker.desc.text = L10n.getDataCodeDesc(raidCode);
			// The description panel closes whenever the board changes; gevExplain toggles it open.
			guiLinker.descRoot.SetActive(false);

			guiLinker.useRaidTicketCost.text = raidTemplate.ticketCount.ToString();
			updateRaidTicketCount();
		}

		void updateRaidTicketCount()
		{
			int raidTicket = (int)Singleton<Account>.instance.raidTicket;
			guiLinker.raidTicket.text = L10n.toIntString(raidTicket);
			// A count of zero or less turns the label red.
			guiLinker.raidTicket.color = raidTicket > 0 ? defaultRaidTicketTextColor : Color.red;
		}

		/// <summary>
		/// The rank reply can arrive after the dialog has closed or been hidden, so those cases
		/// exit before touching widgets.
		/// </summary>
		void updateRaidRankInfo()
		{
			Account account = Singleton<Account>.instance;

			if (account.raidRankInfoNullOrCheckTime)
				return;

			if (gameObject == null)
				return;

			if (!gameObject.activeInHierarchy)
				return;

			guiLinker.raidScore.text = L10n.toIntString(account.getMyRaidRankScore);
			// The localized text fills {0} with the rank, and the appended {1:F2} shows the ratio
			// with two decimals, for example 3.14159 becomes "(3.14%)".
			guiLinker.raidRank.text = string.Format(L10n.getText("txt_ui_guild_totalwar_rank_1") + "({1:F2}%)", account.getMyRaidRank, account.getMyRaidRankRatio);
			guiLinker.raidRankNewReward.SetActive(account.raidRankInfo.isReward);
		}

		void startPartyMatching()
		{
			MonoSingleton<GameManager>.instance.raidUseAutoSkill = false;
			MonoSingleton<MultiPlayRaidManager>.instance.createRaidLobby(MonoSingleton<GameManager>.instance.raidTableCode);
		}

		/// <summary>
		/// For example, picking the code at index 2 while index 0 is selected turns only button 2
		/// on, sets selectedIndex to 2 and redraws the board. Picking the already selected raid
		/// only re-toggles the buttons.
		/// </summary>
		void raidButtonSelected(DataCode.Value raidCode)
		{
			int prevIndex = -1;
			for (int i = 0; i < raidTemplateList.Count; i++)
			{
				if (raidTemplateList[i].raidCode == raidCode)
				{
					raidButtons[i].setToggle(true);
					prevIndex = i;
					continue;
				}

				raidButtons[i].setToggle(false);
			}

			// For an unknown code every button ends up off and the selection is left as it was.
			if (prevIndex == -1)
				return;

			if (prevIndex == selectedIndex)
				return;

			selectedIndex = prevIndex;

			updateBoard();
		}

		public void gevManageEquipment()
		{
			Account account = Singleton<Account>.instance;
			SupporterManager supporter = Singleton<SupporterManager>.instance;
			MonoSingleton<DialogMenuManager>.instance.openInventory(account.activeAvatar.dataCode, supporter.selectedNormalPartyType, InfoTabType.BagTab);
		}

		public void gevEnter()
		{
			if (!MonoSingleton<DialogMenuManager>.hasInstance())
				return;

			if (Singleton<Account>.instance.isMaxRaidCoin())
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_raid_maxraidcoin"), null);
				return;
			}

			// Clearing the code first means any early return below leaves no raid chosen on
			// GameManager.
			MonoSingleton<GameManager>.instance.raidTableCode = DataCode.Value.Invalid;

			RaidTemplate raidTemplate = raidTemplateList[selectedIndex];

			// For example, a cost of 2 with 1 ticket held offers the item shop instead of
			// entering.
			if (raidTemplate.ticketCount > Singleton<Account>.instance.raidTicket)
			{
				MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_not_enough_raid_ticket"), (messageBoxAction) =>
				{
					if (messageBoxAction == MessageBoxAction.Yes)
						MonoSingleton<DialogMenuManager>.instance.openShopMenu(ShopCategory.Item);
				});

				return;
			}

			// Must precede the next call, because startPartyMatching reads raidTableCode to create
			// the lobby.
			MonoSingleton<GameManager>.instance.raidTableCode = raidTemplate.raidCode;
			MonoSingleton<GameManager>.instance.checkFullInvenAndRun(startPartyMatching);
		}

		public void gevExplain()
		{
			guiLinker.descRoot.SetActive(!guiLinker.descRoot.activeSelf);
		}

		public void gevAddRaidTicket()
		{
			ConsumableItemTemplate consumableItemTemplate = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(PropertyTable.raidTicketCode);
			
			// Purchase is refused once held tickets reach the item's max stack count.
			if (consumableItemTemplate.entry.max_stack_count <= Singleton<Account>.instance.raidTicket)
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_mxg_cant_buy_have_full"), null);
				return;
			}

			shopConsumableItemsPopup = GUIObject.activate<ShopConsumableItemsPopup>(ref shopConsumableItemsPopupObject, guiLinker.prefabConsumableItemsPopup, transform);
			shopConsumableItemsPopup.gameObject.SetActive(true);
			// Opens the popup for raid tickets with 1 as its count argument. The same refresh
			// method is also set as refreshTickCount, so the ticket label updates after a
			// purchase.
			shopConsumableItemsPopup.update(ConsumableItemType.Value.RaidTicket, 1, updateRaidTicketCount);
			shopConsumableItemsPopup.refreshTickCount = updateRaidTicketCount;
		}

		public void gevHelpTutorial_Raid()
		{
			openHelpPage(TutorialCategory.raid);
		}

		public void gevRaidShop()
		{
			MonoSingleton<DialogMenuManager>.instance.openRaidEquipmentShop();
		}

		public void gevRaidRank()
		{
			// Returns silently, with no message, while the rank info is missing or due for a
			// check.
			if (Singleton<Account>.instance.raidRankInfoNullOrCheckTime)
				return;

			_dialogRaidRank = GUIObject.activate<DialogRaidRank>(ref _dialogRaidRankObject, "RaidRankpopup", transform);
			_dialogRaidRank.open();
		}

		public void gevRaidRankReward()
		{
			if (Singleton<Account>.instance.raidRankInfoNullOrCheckTime)
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_raid_rank_check"), null);
				return;
			}

			if (!Singleton<Account>.instance.raidRankInfo.isReward)
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_raid_rank_reward_notting"), null);
				return;
			}

			// The reward is claimed only below the coin cap; at the cap a message is shown
			// instead.
			if (!Singleton<Account>.instance.isMaxRaidCoin())
			{
				MonoSingleton<SessionManager>.instance.getRaidRankReward(Singleton<Account>.instance.id, (requestResultCode, value, retryCallback) =>
					{
						if (!SessionManager.isOK(requestResultCode))
						{
							MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
							return;
						}

						// Runs only on a successful response; failures go to requestErrorAction
						// with the retry callback.
						_rewardPopup = GUIObject.activate<AttendanceAndPvPReward>(ref _rewardPopupObject, "AttendanceAndPvPRewardPopup", transform);
						_rewardPopup.update(value);

						// Coins from the reward are added locally, then the rank is re-requested
						// so the new-reward marker refreshes.
						Singleton<Account>.instance.increaseRaidCoin((uint)value.coin);

						Singleton<Account>.instance.reqMyRaidRankInfo(updateRaidRankInfo);
					});
			}
			else
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_raid_maxraidcoin"), null);
		}
	}
}
