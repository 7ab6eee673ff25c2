/*
 * Opens menu dialogs by SceneSubType and keeps one instance of each. Every public open method goes
 * through openSubDialog and getSubDialog. On the first request for a type, these load a named GUI
 * prefab through loadMenuUIResource and createMenu, place it under menuTransform, and store it in
 * dicSubDialogs; later requests reuse that object. openDialogMenuInGameScene rebuilds a chain of
 * menus in a fixed order, so the menus beneath the target open before it. setCurrentMenu tracks
 * the current and previous menu and drives the invitation mark and the lobby buff icon list, using
 * the stage type that openWorldMap records.
 */
using UnityEngine;
using System.Collections.Generic;
using Rs2.Protocol;

namespace Rs2
{
	public class DialogMenuManager : MonoSingleton<DialogMenuManager>
	{
		/// <summary>
		/// Parent transform for every dialog instantiated in createMenu.
		/// </summary>
		[SerializeField]
		public Transform menuTransform;
		
		/// <summary>
		/// Handed to each new dialog through setDialogUI in createMenu, before createDialogMenu
		/// runs.
		/// </summary>
		public DialogGameInfoUI gameInfoUI;			//	gameInfoUI.

		/// <summary>
		/// Replaced with the cached shop dialog whenever openShopMenu runs; the value comes from an
		/// "as" cast, so it is null if the cached object is not a DialogShop.
		/// </summary>
		public DialogShop			dialogShop;
		/// <summary>
		/// Assigned by openSalesPopupMenu from the cached SalesPopupMenu dialog.
		/// </summary>
		public DialogSalesPopup		dialogSalesPopup;
		/// <summary>
		/// Assigned by openCostumeMenu from the cached CostumeMenu dialog.
		/// </summary>
		public DialogCostume		dialogCostume;

		/// <summary>
		/// Written only by setNextMenu; this class reads it only through the nextMenu property.
		/// </summary>
		private SceneSubType _nextMenu;				//	next menu.
		/// <summary>
		/// setCurrentMenu moves the old value into _prevMenu before overwriting it, so _prevMenu is
		/// always the menu set just before the current one.
		/// </summary>
		private SceneSubType _currentMenu;			//	current menu.
		private SceneSubType _prevMenu;				//	prev menu.
		/// <summary>
		/// Set by openWorldMap and read by setCurrentMenu when the current menu is WorldMapMenu, to
		/// choose where the buff list goes.
		/// </summary>
		private StageType.Value _stageType;			//	stag type.

		public SceneSubType nextMenu { get { return _nextMenu; } }
		public SceneSubType currnetMenu { get { return _currentMenu; } }
		public SceneSubType prevMenu { get { return _prevMenu; } }

		/// <summary>
		/// Cache of created dialogs, one per sub type. Nothing in this class removes entries, so a
		/// dialog keeps its state between openings.
		/// </summary>
		private Dictionary<SceneSubType, DialogBase> dicSubDialogs = new Dictionary<SceneSubType, DialogBase>();

		/// <summary>
		/// Rebuilds the menu chain for a target sub type when returning to a menu. Audio and UI
		/// sound effects for the active avatar are set up first, before any dialog opens.
		/// </summary>
		public void openDialogMenuInGameScene(SceneSubType type)
		{
			MonoSingleton<AudioManager>.instance.stopAmbientSounds();
			AudioManager.playBgm("BGMs_Lobby_001");
			MonoSingleton<ResourceManager>.instance.loadSfxForUI(Singleton<Account>.instance.activeAvatar.playerTemplate);

			// clear() runs only when the order controller reports the target type as opened
			// before; otherwise the existing order is kept and the menus below are opened on top
			// of it.
			if(Singleton<DialogBaseOrderController>.instance.hadOpenedMenu(type) == true)
				Singleton<DialogBaseOrderController>.instance.clear();

			// Parent menus open before the target, in call order. For example, TowerMenu opens
			// BattleMenu, then FiveTowerMenu, then TowerMenu, so the tower dialog opens last.
			// CashFieldMenu, UserInfoMenu and unlisted types open nothing here.
			switch(type)
			{
				case SceneSubType.InventoryMenu :
					// The world map opens with the scene's current stage type, which also updates
					// _stageType. The inventory then opens over it on the bag tab.
					openWorldMap(MonoSingleton<SceneManager>.instance.currentStageType);
					openInventory(Singleton<Account>.instance.activeAvatar.dataCode, Singleton<SupporterManager>.instance.selectedNormalPartyType, InfoTabType.BagTab);
				break;
				// The shop is reached through the battle menu and raid dialogs and opens on the
				// Item category.
				case SceneSubType.ShopMenu : openBattleMenu(); openRaid(); openShopMenu(ShopCategory.Item); break;
				case SceneSubType.CashFieldMenu : break;
				case SceneSubType.UserInfoMenu : break;
				case SceneSubType.FiveTowerMenu : openBattleMenu(); openFiveTowerMenu(); break;
				case SceneSubType.JobChangeMenu :
					openInventory(Singleton<Account>.instance.activeAvatar.dataCode, Singleton<SupporterManager>.instance.selectedNormalPartyType, InfoTabType.InfoTab);
					openJobChange();
				break;
				case SceneSubType.TowerMenu : openBattleMenu(); openFiveTowerMenu(); openTowerMenu(); break;
				// Opens with the Mission stage type, whatever stage the scene is in.
				case SceneSubType.WorldMapMenu : openWorldMap(StageType.Value.Mission); break;
				// The world map opens last, with DailyDungeon, so _stageType is DailyDungeon when
				// that menu becomes current.
				case SceneSubType.DailyWorldMapMenu : openBattleMenu(); openDailyDungeonsMenu(); openWorldMap(StageType.Value.DailyDungeon); break;
				case SceneSubType.RaidMenu : openBattleMenu(); openRaid(); break;
				// The raid lobby state is restored only after the battle and raid dialogs exist.
				case SceneSubType.RaidPartyMatchingMenu : openBattleMenu(); openRaid(); MonoSingleton<MultiPlayRaidManager>.instance.restoreRaidLobby(); break;
				case SceneSubType.PvPMenu : openBattleMenu(); openPvPMenu(); break;
				case SceneSubType.EventDungeon : openEventDungeon(); break;
				case SceneSubType.ExpeditionMenu : openBattleMenu(); openExpeditionList(); break;
				case SceneSubType.GuildTotalWarLobby :
				{
					// Guild members get the guild main dialog and then the total war lobby. Anyone
					// else is sent to the Lobby scene with no sub menu.
					if( Singleton<Account>.instance.isGuildJoined() == true )
					{
						openGuildMain(isOverwritePrevMenu: false);
						openGuildTotalWarLobby();
					}
					else
						MonoSingleton<SceneManager>.instance.ChangeScene(SceneType.Lobby, SceneSubType.None, null, true);
				}
				break;
				case SceneSubType.TotalWarLobby : openBattleMenu(); openTotalWarLobby(); break;
			}
		}

		public void setNextMenu(SceneSubType type)
		{
			_nextMenu = type;
		}

		/// <summary>
		/// Records the new current menu, then updates the invitation mark and the buff icon list to
		/// match it.
		/// </summary>
		public void setCurrentMenu(SceneSubType type)
		{
			_prevMenu = _currentMenu;
			_currentMenu = type;

			// The mark is shown in the square when the menu is the default SceneSubType value, and
			// for the fishing, world map, daily world map, daily dungeons and battle menus. Every
			// other menu hides it.
			if((_currentMenu == default(SceneSubType) && MonoSingleton<SceneManager>.instance.isSquare) ||
				_currentMenu == SceneSubType.FishingMenu || _currentMenu == SceneSubType.WorldMapMenu ||
				_currentMenu == SceneSubType.DailyWorldMapMenu || _currentMenu == SceneSubType.DailyDungeonsMenu || _currentMenu == SceneSubType.BattleMenu)
				InvitationMark.showMark();
			else
				InvitationMark.hideMark(false);

			// The invitation mark above is still updated when no buff list instance exists; only
			// the buff list handling is skipped.
			if(MonoSingleton<BuffIconListInLobby>.hasInstance() == false)
				return;

			if(_currentMenu == default(SceneSubType) && MonoSingleton<SceneManager>.instance.isSquare)
			{
				MonoSingleton<BuffIconListInLobby>.instance.showList(BuffIconListPosition.Lobby);
			}
			else if(_currentMenu == SceneSubType.WorldMapMenu)
			{
				// Each call adds another UIPanel to the list's parent with depth 130. The
				// sortingOrder here is 1, while the daily dungeon and battle branch uses 2.
				UIPanel uiPanel = MonoSingleton<BuffIconListInLobby>.instance.getParentObject().AddComponent<UIPanel>();
				uiPanel.depth = 130;
				uiPanel.sortingOrder = 1;
				uiPanel.gameObject.SetActive(false);
				uiPanel.gameObject.SetActive(true);

				// Example: openWorldMap(StageType.Value.DailyDungeon) followed by
				// setCurrentMenu(WorldMapMenu) gives AlignLeft. The default stage value or
				// ExpeditionBattle gives the WorldMap position. Any other stage type makes no
				// showList call here.
				if(_stageType == default(StageType.Value) || _stageType == StageType.Value.ExpeditionBattle)
					MonoSingleton<BuffIconListInLobby>.instance.showList(BuffIconListPosition.WorldMap);
				else if(_stageType == StageType.Value.DailyDungeon)
					MonoSingleton<BuffIconListInLobby>.instance.showList(BuffIconListPosition.AlignLeft);
			}
			else if(_currentMenu == SceneSubType.DailyDungeonsMenu || _currentMenu == SceneSubType.BattleMenu)
			{
				UIPanel uiPanel = MonoSingleton<BuffIconListInLobby>.instance.getParentObject().AddComponent<UIPanel>();
				uiPanel.depth = 130;
				uiPanel.sortingOrder = 2;
				uiPanel.gameObject.SetActive(false);
				uiPanel.gameObject.SetActive(true);

				MonoSingleton<BuffIconListInLobby>.instance.showList(BuffIconListPosition.AlignLeft);
			}
			else
			{
				// Any menu not matched above hides the list.
				MonoSingleton<BuffIconListInLobby>.instance.hideList();
			}
		}

		/// <summary>
		/// Passes the call to the current menu's dialog, but only if that dialog has already been
		/// created; otherwise it does nothing.
		/// </summary>
		public void revertPartyInfo()
		{
			if(dicSubDialogs.ContainsKey(_currentMenu))
				dicSubDialogs[_currentMenu].revertPartyInfo();
		}

		//	invertory open.
		public void openInventory(DataCode.Value avatarCode, PartyType partyType, InfoTabType tabType = InfoTabType.BagTab)
		{
			// The inventory dialog is shared by openInventory, openSupporterInfo and openUserInfo,
			// which differ only in how they set it up after opening.
			DialogEquipment dialog = openSubDialog(SceneSubType.InventoryMenu) as DialogEquipment;

			dialog.setInventoryMenu(avatarCode, partyType, tabType);
			// The callbacks are reassigned on each open because the same cached instance is
			// reused. They let the dialog open job change, skill and supporter menus through this
			// manager.
			dialog.openJobChange = openJobChange;
			dialog.openSkill = openSkill;
			dialog.openSupporter = openSupporter;
		}

		//	supporter info open.
		public void openSupporterInfo(DataCode.Value avatarCode, InfoTabType tabType)
		{
			DialogEquipment dialog = openSubDialog(SceneSubType.InventoryMenu) as DialogEquipment;

			// Same InventoryMenu dialog as openInventory, set up for a supporter's info instead of
			// the avatar's inventory.
			dialog.setSupporterInfo(avatarCode, tabType);

			dialog.openJobChange = openJobChange;
			dialog.openSkill = openSkill;
			dialog.openSupporter = openSupporter;
		}

		//	skill edit menu open.
		//NOTE : upgrade tap index 파라미터 줌.
		public void openSkill(SkillEditTab skillEditTab = SkillEditTab.Normal, int index = 0)
		{
			// skillEditTab and index are forwarded unchanged to the dialog's open.
			DialogSkillEdit dialog = openSubDialog(SceneSubType.SkillEditMenu) as DialogSkillEdit;
			dialog.open(skillEditTab, index);
		}

		//	supporter managment open.
		public void openSupporter(PartyType partyType)
		{
			// Opens the party management dialog for the given party type.
			DialogPartyManagement dialog = openSubDialog(SceneSubType.SupporterMenu) as DialogPartyManagement;
			dialog.openPartyManagement(partyType);
		}

		//	friend menu open.
		public void openFriends()
		{
			openSubDialog(SceneSubType.FriendsMenu);
		}

		//	achievement menu open.
		public void openAchievement()
		{
			openSubDialog(SceneSubType.AchievementMenu);
		}

		public void openCatalogMenu()
		{
			openSubDialog(SceneSubType.CatalogMenu);
		}
		public void openSuppoterCatalog()
		{
			openSubDialog(SceneSubType.SupporterCatalog);
		}
		public void openSupporterCatalogView(NpcTemplate template, ItemGrade.Value filterGrade, RoleType.Value filterRoleType)
		{
			DialogSupporterDetail dialog = openSubDialog(SceneSubType.SupporterCatalogView) as DialogSupporterDetail;
			dialog.openInCatalog(template.npcGroupCode, -1, true, filterGrade, filterRoleType);
		}
		public void openEquipmentCatalog()
		{
			DialogEquipmentCatalog dialog = openSubDialog(SceneSubType.EquipmentCatalog) as DialogEquipmentCatalog;
			// updateContents runs on every open, including when the cached instance is reopened.
			dialog.updateContents();
		}

		public void openPrefixCatalog()
		{
			openSubDialog(SceneSubType.PrefixCatalog);
		}

		public void openBattleMenu()
		{
			openSubDialog(SceneSubType.BattleMenu);
		}

		public void openRaid()
		{
			openSubDialog(SceneSubType.RaidMenu);
		}

		public void openRaidPartyLobby(IMultiPlayRaidManagerCallback raidCallback)
		{
			DialogMultiPlayRaidLobby dialog = openSubDialog(SceneSubType.RaidPartyMatchingMenu) as DialogMultiPlayRaidLobby;
			// The caller's raid callback is handed to the lobby dialog on each open.
			dialog.open(raidCallback);
		}

		public void openPvPMenu()
		{
			// When online, PvP opens only inside the valid PvP time; otherwise a message box
			// appears and no dialog opens. When offline, the dialog opens without the time check.
			if(MonoSingleton<GameManager>.instance.isOnline == true)
			{
				if(TimeManager.isValidPvPTime == true)
					openSubDialog(SceneSubType.PvPMenu);
				else
					MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_alert_pvp_invalid_time"));
			}
			else
			{
				DialogBase dialog = openSubDialog(SceneSubType.PvPMenu);
			}
		}

		public void openExpedition()
		{
			// Offline shows a notice. Online requests expedition info and leaves the choice of
			// dialog to expeditionCheck, which runs as the request's callback.
			if(MonoSingleton<GameManager>.instance.isOnline == false)
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_offline_available_feature"));
			}
			else
			{
				Singleton<Account>.instance.reqExpeditionInfo(expeditionCheck);
			}
		}

		public void openExpeditionList()
		{
			DialogExpedition dialog = openSubDialog(SceneSubType.ExpeditionMenu) as DialogExpedition;
			// Clicking in the expedition list opens the register dialog.
			dialog.eventClicked = openExpeditionRegister;
		}

		/// <summary>
		/// Chooses the expedition dialog from the account's expedition list. A null or empty list
		/// opens the register dialog; a list with at least one entry opens the list dialog.
		/// </summary>
		void expeditionCheck()
		{
			List<ExpeditionInfo> list = Singleton<Account>.instance.expeditions;
			if(list == null)
			{
				openExpeditionRegister();
				return;
			}

			if(list.Count > 0)
				openExpeditionList();
			else
				openExpeditionRegister();
		}

		public void openExpeditionRegister()
		{
			openSubDialog(SceneSubType.ExpeditionRegister);
		}

		public void openPost()
		{
			openSubDialog(SceneSubType.PostMenu);
		}

		public void openJobChange()
		{
			openSubDialog(SceneSubType.JobChangeMenu);
		}

		public void openRouletteMenu()
		{
			// The roulette opens only inside the callback given to checkMaxAmountAllProperties, so
			// it depends on that check calling back.
			Singleton<Account>.instance.checkMaxAmountAllProperties(()=> 
			{
				openSubDialog(SceneSubType.RouletteMenu);
			});
		}

		public void openAttendanceMenu()
		{
			// Attendance needs an online session; offline shows the same notice as expeditions and
			// returns.
			if(MonoSingleton<GameManager>.instance.isOnline == false)
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_offline_available_feature"));
				return;
			}

			openSubDialog(SceneSubType.AttendanceMenu);
		}

		public void openStallMenu()
		{
			openSubDialog(SceneSubType.StallMenu);
		}

		public void openShopMenu(ShopCategory category)
		{
			// The shop field is refreshed from the cache before openShop is given the category.
			dialogShop = openSubDialog(SceneSubType.ShopMenu) as DialogShop;
			dialogShop.openShop(category);
		}
		
		public void openCostumeMenu()
		{
			dialogCostume = openSubDialog(SceneSubType.CostumeMenu) as DialogCostume;
		}

		/// <summary>
		/// Returns the fishing dialog to the caller, or null if the cast fails.
		/// </summary>
		public DialogFishing openFishingMenu()
		{
			return openSubDialog(SceneSubType.FishingMenu) as DialogFishing;
		}

		public void openSalesPopupMenu()
		{
			dialogSalesPopup = openSubDialog(SceneSubType.SalesPopupMenu) as DialogSalesPopup;
		}

		public void openUserInfo(OtherUserInfo userInfo)
		{
			// Without user info or its avatar info nothing opens.
			if(userInfo == null || userInfo.avatarInfo == null)
				return;

			// Viewing your own account opens your inventory on the info tab instead of the
			// other-user view.
			if(userInfo.accountId == Singleton<Account>.instance.id)
			{
				openInventory(Singleton<Account>.instance.activeAvatar.dataCode, Singleton<SupporterManager>.instance.selectedNormalPartyType, InfoTabType.InfoTab);
				return;
			}

			// Same inventory dialog. The other user's info is set first, then the menu is set up
			// with their player data code, the RaidBoundary party and the supporter tab.
			DialogEquipment dialog = openSubDialog(SceneSubType.InventoryMenu) as DialogEquipment;
			dialog.setOtherUserInfo(userInfo);
			dialog.setOtherUserInfoMenu(userInfo.avatarInfo.playerDataCode, PartyType.RaidBoundary, InfoTabType.SupporterTab);
		}

		public void openFiveTowerMenu()
		{
			openSubDialog(SceneSubType.FiveTowerMenu);
		}

		public void openTowerMenu(int towerIndex = 0)
		{
			DialogTowerMenu dialog = openSubDialog(SceneSubType.TowerMenu) as DialogTowerMenu;
			// The null check covers an "as" cast that fails to give a DialogTower Menu.
			if(null != dialog)
				dialog.setTowerByTowerIndex(towerIndex);
		}


		public void openQuestPopup(SquareEventType eventType)
		{
			DialogQuestPopup dialog = openSubDialog(SceneSubType.QuestPopup) as DialogQuestPopup;
			if(null != dialog)
				dialog.initEventType(eventType);
		}

		public void openCarrotPoint()
		{
			// The carrot point dialog opens only in the callback of the CashPoint amount check.
			ContentHelper.Item.checkMaxAmountProperty(ConsumableItemType.Value.CashPoint, 0, () =>
			{
				openSubDialog(SceneSubType.CarrotPointMenu);
			});
		}

		public void openWorldMap(StageType.Value stageType = StageType.Value.Mission)
		{
			// Stored before the dialog opens; setCurrentMenu reads it while the current menu is
			// WorldMapMenu.
			_stageType = stageType;

			DialogWorldMap dialog = openSubDialog(SceneSubType.WorldMapMenu) as DialogWorldMap;
			if(null != dialog)
				dialog.setStageType(stageType);
		}

		public void openDailyDungeonsMenu() 
		{
			openSubDialog(SceneSubType.DailyDungeonsMenu);
		}

		public void openExpeditionBattleInfo(DataCode.Value sceneCode)
		{
			// Both overloads share the ExpeditionBattleInfo dialog. This one opens a hidden stage
			// by scene code; the next one opens an expedition entry with its battle event index.
			DialogExpeditionBattleInfo dialog = openSubDialog(SceneSubType.ExpeditionBattleInfo) as DialogExpeditionBattleInfo;
			if(null != dialog)
				dialog.openHiddenStage(sceneCode);
		}

		public void openExpeditionBattleInfo(Expedition itemData, sbyte battleEventIndex)
		{
			DialogExpeditionBattleInfo dialog = openSubDialog(SceneSubType.ExpeditionBattleInfo) as DialogExpeditionBattleInfo;
			if(null != dialog)
				dialog.openExpedition(itemData, battleEventIndex);
		}

		public void openEventDungeonBattleInfo(DataCode.Value sceneCode, int eventGroupCode)
		{
			// Opens the event dungeon stage for the scene code and event group.
			DialogEventdungeonBattleInfo dialog = openSubDialog(SceneSubType.EventdungeonBattleInfo) as DialogEventdungeonBattleInfo;
			if(null != dialog)
				dialog.openEventStage(sceneCode, eventGroupCode);
		}

		public void openFishShop()
		{
			openSubDialog(SceneSubType.FishShopMenu);
		}

		/// <summary>
		/// Returns the net popup as a plain DialogBase.
		/// </summary>
		public DialogBase openFishingNetPopup()
		{
			return openSubDialog(SceneSubType.FishingNetPopup);
		}

		public void openEquipmentShop()
		{
		}

		public void openSummonShop(SummonShopType type)
		{
			DialogSummonShop dialog = openSubDialog(SceneSubType.SummonShopMenu) as DialogSummonShop;
			dialog.open(type);
		}

		public void openPetManagement(PetData petData = null)
		{
			// With no pets, a yes/no prompt appears and Yes opens the summon shop on the pet type.
			// Otherwise the pet dialog opens with petData, which may be null by default.
			if(Singleton<Account>.instance.petInventory.petCount == 0)
			{
				MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_nothing_pet"), (MessageBoxAction action) =>
				{
					if(action == MessageBoxAction.Yes)
						openSummonShop(SummonShopType.Pet);
				});
			}
			else
			{
				DialogPetManagement dialog = openSubDialog(SceneSubType.PetMenu) as DialogPetManagement;
				dialog.open(petData);
			}
		}

		public void openRaidEquipmentShop()
		{
			DialogRaidShop dialog = openSubDialog(SceneSubType.RaidShop) as DialogRaidShop;
			Avatar avartar = Singleton<Account>.instance.activeAvatar;

			// The raid shop is opened with the active avatar's current level and main weapon equip
			// type.
			dialog.open(avartar.currentLevel, avartar.mainWeaponEquipType);
		}

		//	guild.
		public void openGuildEstablish(bool isOverwritePrevMenu = false)
		{
			// isOverwritePrevMenu is passed through to the dialog's openDialogMenu.
			openSubDialog(SceneSubType.GuildEstablish, isOverwritePrevMenu);
		}
		
		public void openGuildMain(bool isOverwritePrevMenu = false)
		{
			DialogGuildMain dialog = openSubDialog(SceneSubType.GuildMain, isOverwritePrevMenu) as DialogGuildMain;
			// initialize runs on every open of the cached guild dialog.
			dialog.initialize();
		}

		public void openGuildTotalWarLobby()
		{
			DialogGuildTotalWarLobby dialog = openSubDialog(SceneSubType.GuildTotalWarLobby, false) as DialogGuildTotalWarLobby;
			dialog.open();
		}

		public void openGuildTotalWarEditParty(PartyType partyType = PartyType.GuildTotalWarParty1)
		{
			DialogGuildTotalWarEditParty dialog = openSubDialog(SceneSubType.GuildTotalWarEditParty, false) as DialogGuildTotalWarEditParty;
			dialog.open(partyType);
		}

		public void openTotalWarLobby()
		{
			DialogTotalWarLobby dialog = openSubDialog(SceneSubType.TotalWarLobby) as DialogTotalWarLobby;

			dialog.open();
		}

		public void openTotalWarEditParty(PartyType partyType = PartyType.TotalWarParty1)
		{
			DialogTotalWarEditParty dialog = openSubDialog(SceneSubType.TotalWarEditParty) as DialogTotalWarEditParty;
			dialog.open(partyType);
		}

		//	relationship.
		public void openRelationshipMenu()
		{
			DialogRelationShip dialog = openSubDialog(SceneSubType.RelationShip) as DialogRelationShip;
			dialog.updateContents();
		}

		public void openPetGrowth(DialogPetGrowth.PetGrowthType type, PetData petData)
		{
			DialogPetGrowth dialog = openSubDialog(SceneSubType.PetGrowthMenu) as DialogPetGrowth;
			dialog.open(type, petData);
		}

		public void openCompose()
		{
			DialogCompose dialog = openSubDialog(SceneSubType.compose) as DialogCompose;
			dialog.open();
		}
		
		public void openEventShop()
		{
			// When the account reports the event shop as disabled, a notice appears and no dialog
			// opens.
			if(Singleton<Account>.instance.isEnableEventShop() == false)
			{
				// 상점이 비활성인 이벤트이다.
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_eventdungeon_noshop_notice"));
				return;
			}
			DialogEventShop dialog = openSubDialog(SceneSubType.EventShop) as DialogEventShop;
			dialog.openEventShop();
		}
		
		public void openEventDungeon()
		{
			DialogEventDungeon dialog = openSubDialog(SceneSubType.EventDungeon) as DialogEventDungeon;
		}

		public void openAppReviewSurvey()
		{
			// Native rating popup with a localized title, contents, and three button labels.
			MobileNativeRateUs ratingPopup = new MobileNativeRateUs(L10n.getText("txt_msg_survey_title"),
				L10n.getText("txt_msg_survey_contents"),
				L10n.getText("txt_ui_survey_good"),
				L10n.getText("txt_ui_survey_close"),
				L10n.getText("txt_ui_survey_bad"));
			// The Android store link is built from the app's bundle identifier.
			ratingPopup.SetAndroidAppUrl(string.Format("market://details?id={0}", Application.bundleIdentifier));
			
			// RATED and DECLINED both call reqSetDoneSurvey(1). Any other result sends nothing, so
			// the survey is not marked done.
			ratingPopup.OnComplete = (result) => 
			{
				switch(result)
				{
					case MNDialogResult.RATED :
					{
						Singleton<Account>.instance.reqSetDoneSurvey(1);
					}
					break;

					case MNDialogResult.DECLINED :
					{
						Singleton<Account>.instance.reqSetDoneSurvey(1);
					}
					break;
				}
			};
			
			// The popup is shown only after OnComplete is assigned, so the result handler is in
			// place.
			ratingPopup.Start();
		}

		/// <summary>
		/// Returns the cached dialog, or null if the type has not been opened yet. It never creates
		/// one.
		/// </summary>
		public DialogBase getDialogBase(SceneSubType subType)
		{
			if(dicSubDialogs.ContainsKey(subType) == false)
				return null;

			return dicSubDialogs[subType];
		}

		//	sub dialog를 찾거나 없으면 생성.
		DialogBase createMenu(string bundleName)
		{
			// Returns null when the name is null or empty or the prefab fails to load. Otherwise
			// it instantiates the prefab under menuTransform and returns its DialogBase, which is
			// null if the prefab has none. setDialogUI must run before createDialogMenu.
			GameObject findDialogPrefab = null;

			if(string.IsNullOrEmpty(bundleName) == false)
				findDialogPrefab = MonoSingleton<ResourceManager>.instance.loadGuiPrefab(bundleName);

			if(findDialogPrefab == null)
				return null;

			GameObject dialogInstance = Unity.instantiate(findDialogPrefab, menuTransform);
			DialogBase dialog = dialogInstance.GetComponent<DialogBase>();

			if (null != dialog)
			{
				dialog.setDialogUI(gameInfoUI);
				dialog.createDialogMenu();
			}

			return dialog;
		}

		/// <summary>
		/// Maps a sub type to its GUI prefab name. Types without a case, such as CashFieldMenu,
		/// return null.
		/// </summary>
		DialogBase loadMenuUIResource(SceneSubType type)
		{
			switch(type)
			{
				case SceneSubType.InventoryMenu : return createMenu("DialogInventory");				// 아바타(정보,가방)
				case SceneSubType.JobChangeMenu : return createMenu("DialogJobChange");				// 전직
				case SceneSubType.SkillEditMenu : return createMenu("DialogSkill");					// 스킬
				case SceneSubType.SupporterMenu : return createMenu("DialogPartyManagement");		// 파티
				case SceneSubType.FriendsMenu : return createMenu("DialogFriend");					// 친구
				case SceneSubType.AchievementMenu : return createMenu("DialogAchievement");			// 업적
				case SceneSubType.CatalogMenu : return createMenu("DialogCatalog");					// 도감
				case SceneSubType.SupporterCatalog : return createMenu("DialogSupporterCatalog");	// 도감 - 서포터.
				case SceneSubType.SupporterCatalogView : return createMenu("DialogSupporterCatalogView");	// 도감 - 서포터 상세.
				case SceneSubType.EquipmentCatalog : return createMenu("DialogEquipmentCatalog");	// 도감 - 장비.
				case SceneSubType.PrefixCatalog : return createMenu("DialogPrefixCatalog");
				case SceneSubType.ExpeditionMenu : return createMenu("DialogExpedition");					// 대륙(파견)
				case SceneSubType.ExpeditionRegister : return createMenu("DialogExpeditionRegister_N");	// 대륙(전투)
				case SceneSubType.BattleMenu : return createMenu("DialogBattleMenu_N");				// 출격
				case SceneSubType.RaidMenu : return createMenu("DialogMultiPlayRaid");
				case SceneSubType.RaidPartyMatchingMenu : return createMenu("DialogMultiPlayRaidLobby");
				case SceneSubType.PvPMenu : return createMenu("DialogPVP");							// 출격/PVP
				case SceneSubType.PostMenu : return createMenu("DialogPost");						// 잡다구리
				case SceneSubType.RouletteMenu : return createMenu("DialogRoulette");
				case SceneSubType.AttendanceMenu : return createMenu("DialogAttendanceBook");	// 출석
				case SceneSubType.StallMenu : return createMenu("DialogStall");						// 시장(구매대행)
				case SceneSubType.ShopMenu : return createMenu("DialogShop");						// 상점 - 아이템.
				case SceneSubType.UserInfoMenu : return createMenu("DialogViewInfo");
				case SceneSubType.FiveTowerMenu : return createMenu("DialogFiveTowersMenu");		// 5종탑.
				case SceneSubType.TowerMenu : return createMenu("DialogTower");						// 5종탑 상세.(단일탑)
				case SceneSubType.QuestPopup : return createMenu("DialogQuestPopup");
				case SceneSubType.CarrotPointMenu : return createMenu("DialogCarrotPointPopup");	// 당근포인트 경고.

				case SceneSubType.DailyDungeonsMenu : return createMenu("DialogDailyDungeon");		// 신규던전 : 일일 던전.
				case SceneSubType.WorldMapMenu : return createMenu("DialogWorldMap");				// 월드맵.
				case SceneSubType.ExpeditionBattleInfo : return createMenu("DialogExpeditionBattleInfo");
				case SceneSubType.CostumeMenu : return createMenu("Dialog_Costume_New");			// 코스튬.
				case SceneSubType.SalesPopupMenu : return createMenu("DialogSalesPopup");
				case SceneSubType.FishingMenu : return createMenu("DialogFishing");
				case SceneSubType.FishShopMenu : return createMenu("DialogFishShop");
				case SceneSubType.FishingNetPopup : return createMenu("Fishing_List");
				
				case SceneSubType.GuildEstablish : return createMenu("DialogGuildEstablish");
				case SceneSubType.GuildMain : return createMenu("DialogGuildMain");
				case SceneSubType.GuildTotalWarLobby : return createMenu("DialogGuildTotalWarLobby");
				case SceneSubType.GuildTotalWarEditParty : return createMenu("DialogGuildTotalWarEditParty");
				case SceneSubType.TotalWarLobby : return createMenu("DialogTotalWarLobby");
				case SceneSubType.TotalWarEditParty : return createMenu("DialogTotalWarEditParty");
				case SceneSubType.RelationShip : return createMenu("DialogRelationship");
				
				case SceneSubType.RaidShop : return createMenu("DialogRaidShop");
				case SceneSubType.SummonShopMenu : return createMenu("DialogSummonShop");
				case SceneSubType.PetMenu : return createMenu("DialogPet");
				case SceneSubType.PetGrowthMenu : return createMenu("DialogPetGrowth");
				case SceneSubType.compose : return createMenu("DialogCompose");
				case SceneSubType.EventShop : return createMenu("DialogEventShop");
				case SceneSubType.EventDungeon : return createMenu("DialogEventDungeon");
				
				case SceneSubType.EventdungeonBattleInfo : return createMenu("DialogEventDungeonInfo");
			}

			return null;
		}

		DialogBase getSubDialog(SceneSubType type, bool isOverwritePrevMenu) 
		{
			// The buff list is hidden on each open; setCurrentMenu can show it again.
			if(MonoSingleton<BuffIconListInLobby>.hasInstance() == true)
				MonoSingleton<BuffIconListInLobby>.instance.hideList();
			
			// On the first request the dialog is built, stored and given its menu type. This
			// requires loadMenuUIResource to return a dialog for the type, because setMenuType is
			// called on the result directly. Later requests reuse the stored dialog.
			if(dicSubDialogs.ContainsKey(type) == false)
			{
				dicSubDialogs[type] = loadMenuUIResource(type);
				dicSubDialogs[type].setMenuType(type);
			}

			// The cached object is activated before openDialogMenu runs on it.
			dicSubDialogs[type].gameObject.SetActive(true);
			
			dicSubDialogs[type].openDialogMenu(isOverwritePrevMenu);

			return dicSubDialogs[type];
		}

		//	sub dialog 열기.
		DialogBase openSubDialog(SceneSubType type, bool isOverwritePrevMenu = false)
		{
			// Wrapper around getSubDialog. isOverwritePrevMenu defaults to false, as most open
			// methods use it.
			DialogBase dialog = getSubDialog(type, isOverwritePrevMenu);

			return dialog;
		}
	}
}
