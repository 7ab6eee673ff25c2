/*
 * Runs the tower dialog, where the player picks a floor of a tower and starts it.
 * setTowerByTowerIndex works out the floor to highlight, the last cleared floor and the highest
 * floor that can be entered. It then rebuilds the floor table and calls updateContents, which
 * fills the detail panel for selectedFloor; clicks on floor rows come back through selectFloor to
 * that same method. onActivateDialogMenu refreshes the supporters, auto-skill, key counters and
 * friend-supporter UI, and starts a one-second free-key countdown that onDeactivateDialogMenu
 * stops. gevPressedEnter runs the entry checks in order before reqAddmisionToFloor starts the game
 * online or offline.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Rs2;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
	public class DialogTowerMenu : DialogBase
	{
		/// <summary>
		/// Set in Awake to the most recently awakened dialog, so other code can reach the open menu
		/// without holding a reference.
		/// </summary>
		public static DialogTowerMenu instance = default(DialogTowerMenu);

		[SerializeField]
		private GUITower guiLinker = default(GUITower);

		[SerializeField]
		private GUIFriendSupporterInfo guiFriend = default(GUIFriendSupporterInfo);

		[SerializeField]
		private GameObject[] enablePetContent = default(GameObject[]);

		/// <summary>
		/// Templates of every floor of the shown tower, in the order getTemplateListByTower returns
		/// them; updateContents reads floor N at index N - 1.
		/// </summary>
		private List<TowerTemplate> floorTemplateList = new List<TowerTemplate>();

		/// <summary>
		/// One row per entry of floorTemplateList, in the same order, so the same index finds both
		/// a floor's template and its row.
		/// </summary>
		private List<TowerFloorItem> floorItems = new List<TowerFloorItem>();

		/// <summary>
		/// Highlight sprite, created on first activation and then re-parented under whichever floor
		/// row is selected.
		/// </summary>
		private UISprite selectedMark = default(UISprite);

		/// <summary>
		/// One-based floor number; it must lie within 1..floorTemplateList.Count whenever
		/// updateContents runs.
		/// </summary>
		private int selectedFloor = default(int);

		/// <summary>
		/// Set on each activation and cleared by the first adjustScrollView call, so the list jumps
		/// to the selected floor once per opening and later clicks leave the scroll position alone.
		/// </summary>
		private bool autoScroll = default(bool);

		private TowerTemplate selectedFloorTemplate = default(TowerTemplate);

		/// <summary>
		/// Heights of the three table prefab kinds, measured in Awake and summed by
		/// adjustScrollView into the table's full length.
		/// </summary>
		private float bottomHeight = default(float);

		private float middleHeight = default(float);

		private float topHeight = default(float);

		/// <summary>
		/// Top floor of the shown tower from TowerTable; it caps both selectedFloor and
		/// availableFloor.
		/// </summary>
		private int maxFloor = default(int);

		/// <summary>
		/// Handle of the running free-key countdown, kept so a restart or a deactivation can stop
		/// it.
		/// </summary>
		private Coroutine _freeKeyCoroutine = default(Coroutine);

		private GameObject shopConsumableItemsPopupObject = default(GameObject);

		private ShopConsumableItemsPopup shopConsumableItemsPopup = default(ShopConsumableItemsPopup);

		private Account _account = default(Account);

		private AddFriendSupporterButton _addFriendSupporterButton = default(AddFriendSupporterButton);

		private GameObject _addFriendSupporterButtonObject = default(GameObject);

		private FriendSupporterPopup _friendSupporterPopup = default(FriendSupporterPopup);

		private GameObject _friendSupporterPopupObject = default(GameObject);

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Awake()
		{
			instance = this;
			// A missing prefab or widget yields 0 here and shortens the table length computed in
			// adjustScrollView.
			bottomHeight = getFloorHeight(TowerFloorType.Bottom);
			middleHeight = getFloorHeight(TowerFloorType.Middle);
			topHeight = getFloorHeight(TowerFloorType.Top);
			_account = Singleton<Account>.instance;
			if (enablePetContent == null)
			{
				return;
			}
			// Pet-only widgets are shown or hidden as a group by the global pet flag.
			for (int i = 0; i < enablePetContent.Length; i++)
			{
				enablePetContent[i].SetActive(PropertyTable.enablePetContent);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void onActivateDialogMenu()
		{
			base.onActivateDialogMenu();
			// Stays empty when no floor has been chosen yet; updateContents sets the real title
			// later.
			string towerName = string.Empty;
			if (selectedFloorTemplate != null)
			{
				// The title uses the tower's code rebuilt for floor 1, so every floor of a tower
				// shares one name.
				DataCode.Value towerCode = TowerCode.makeTowerCode((ushort)TowerCode.getTowerId(selectedFloorTemplate.towerCode), 1);
				towerName = L10n.getDataCodeName(towerCode);
			}
			init(towerName, base.gameObject);
			updateSupporter(guiLinker.supporters[0], NormalPartySlot.Main, Singleton<Account>.instance.mainSupporter);
			updateSupporter(guiLinker.supporters[1], NormalPartySlot.Sub, Singleton<Account>.instance.subSupporter);
			if (null == selectedMark)
			{
				GameObject markObject = NGUITools.AddChild(base.gameObject, guiLinker.selectMark);
				selectedMark = markObject.GetComponent<UISprite>();
			}
			uint autoSkillCost = PropertyTable.autoSkillCost;
			guiLinker.autoCost.text = autoSkillCost.ToString();
			// The toggle starts on only if auto-skill was saved as on for towers and the player
			// can still pay its gold cost, so a saved choice is dropped when gold runs short.
			bool useAutoSkill = isUseAutoSkill(AutoValueType.Tower) && enoughGold(autoSkillCost);
			guiLinker.toggleAutoSkill.Set(useAutoSkill, true);
			// Re-armed on every activation so the next updateContents scrolls the list to the
			// selected floor.
			autoScroll = true;
			if (!Singleton<Account>.instance.isPlayedTutorial(TutorialCategory.tower))
			{
				openHelpPage(TutorialCategory.tower, 0);
			}
			updateChargedKeyLabel();
			// Either shows the full key count or starts the countdown coroutine, which
			// onDeactivateDialogMenu later stops.
			startUpdateFreeKeyLabel();
			showFriendSupporterInfo();
			updatePetCautionAPFlag();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void onDeactivateDialogMenu()
		{
			base.onDeactivateDialogMenu();
			// Stops the countdown so it doesn't keep rewriting labels while the dialog is hidden.
			clearFreeKeyCoroutine();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void revertPartyInfo()
		{
			base.revertPartyInfo();
			updateSupporter(guiLinker.supporters[0], NormalPartySlot.Main, Singleton<Account>.instance.mainSupporter);
			updateSupporter(guiLinker.supporters[1], NormalPartySlot.Sub, Singleton<Account>.instance.subSupporter);
		}

		/// <summary>
		/// Computes selectedFloor (the highlighted row), clearedFloor and availableFloor (passed to
		/// every row's setData), and maxFloor. A non-zero towerIndex takes priority; otherwise a
		/// kept selectedFloorTemplate, then a pending next-floor try, then the tower of
		/// GameManager.currentTowerCode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void setTowerByTowerIndex(int towerIndex = 0)
		{
			selectedFloor = 0;
			int clearedFloor = 0;
			int availableFloor = 0;
			Account account = Singleton<Account>.instance;
			if (towerIndex != 0)
			{
				// The cleared list maps a tower index to its highest cleared floor, and the floor
				// above it is selected, capped at the top. For example, 7 cleared of 10 gives
				// selected and available 8; 10 cleared gives 11, capped to 10; no entry gives 1.
				Dictionary<int, int> clearedList = account.clearedTowersManager.getClearedList();
				if (clearedList.ContainsKey(towerIndex))
				{
					selectedFloor = clearedList[towerIndex];
				}
				clearedFloor = selectedFloor;
				selectedFloor++;
				maxFloor = BaseDataTable<TowerTable, TowerTemplate, DataCode.Value>.instance.getMaxFloor(towerIndex);
				if (maxFloor < selectedFloor)
				{
					selectedFloor = maxFloor;
				}
				availableFloor = selectedFloor;
			}
			else if (selectedFloorTemplate != null)
			{
				// Returning to a floor already chosen reselects that same floor, while
				// clearedFloor and availableFloor stay 0 for the rows.
				towerIndex = selectedFloorTemplate.towerID;
				selectedFloor = selectedFloorTemplate.floor;
				maxFloor = BaseDataTable<TowerTable, TowerTemplate, DataCode.Value>.instance.getMaxFloor(towerIndex);
			}
			else if (MonoSingleton<GameManager>.instance.playTryType == PlayTryType.NextFloor)
			{
				// Next-floor try after a play: the floor just played becomes clearedFloor, and the
				// floor above it is selected.
				DataCode.Value currentTowerCode = MonoSingleton<GameManager>.instance.currentTowerCode;
				TowerTemplate template = BaseDataTable<TowerTable, TowerTemplate, DataCode.Value>.instance.getTemplate(currentTowerCode);
				int maxClearedFloor = 0;
				if (template != null)
				{
					towerIndex = template.towerID;
					selectedFloor = template.floor;
					maxClearedFloor = account.clearedTowersManager.getMaxClearedFloor(template);
				}
				maxFloor = BaseDataTable<TowerTable, TowerTemplate, DataCode.Value>.instance.getMaxFloor(towerIndex);
				if (maxFloor > selectedFloor)
				{
					clearedFloor = selectedFloor;
					selectedFloor++;
					// Enterable floors stop one above the highest cleared floor, capped at the
					// top. For example, after playing floor 3 with 3 cleared and a top of 10, both
					// selected and available are 4.
					availableFloor = maxClearedFloor + 1;
					if (maxFloor < selectedFloor)
					{
						selectedFloor = maxFloor;
					}
					if (availableFloor > maxFloor)
					{
						availableFloor = maxFloor;
					}
				}
				else
				{
					// The played floor was the top, so there is no next floor: the try type is
					// reset so it isn't reused, and the cleared-list logic of the explicit-tower
					// case runs instead.
					MonoSingleton<GameManager>.instance.playTryType = PlayTryType.None;
					Dictionary<int, int> clearedList = account.clearedTowersManager.getClearedList();
					if (clearedList.ContainsKey(towerIndex))
					{
						selectedFloor = clearedList[towerIndex];
					}
					clearedFloor = selectedFloor;
					selectedFloor++;
					maxFloor = BaseDataTable<TowerTable, TowerTemplate, DataCode.Value>.instance.getMaxFloor(towerIndex);
					if (maxFloor < selectedFloor)
					{
						selectedFloor = maxFloor;
					}
					availableFloor = selectedFloor;
				}
			}
			else
			{
				// Default case: show the tower of the current tower code with that code's own
				// floor selected. If the code has no template, towerIndex and selectedFloor stay
				// 0.
				DataCode.Value currentTowerCode = MonoSingleton<GameManager>.instance.currentTowerCode;
				TowerTemplate template = BaseDataTable<TowerTable, TowerTemplate, DataCode.Value>.instance.getTemplate(currentTowerCode);
				int maxClearedFloor = 0;
				if (template != null)
				{
					towerIndex = template.towerID;
					selectedFloor = template.floor;
					maxClearedFloor = account.clearedTowersManager.getMaxClearedFloor(template);
				}
				clearedFloor = selectedFloor;
				availableFloor = maxClearedFloor + 1;
				maxFloor = BaseDataTable<TowerTable, TowerTemplate, DataCode.Value>.instance.getMaxFloor(towerIndex);
				if (availableFloor > maxFloor)
				{
					availableFloor = maxFloor;
				}
			}
			// The list is rebuilt from scratch: old rows are removed, the background is reloaded
			// by tower index, and the cleared panel is hidden until updateContents decides.
			guiLinker.table.removeAllItem();
			floorItems.Clear();
			string format = string.Format("FTower_UIBG{0}", towerIndex);
			guiLinker.floorTexture.enabled = true;
			guiLinker.floorTexture.mainTexture = MonoSingleton<ResourceManager>.instance.loadTowerTexture(format);
			guiLinker.clearedInfo.SetActive(false);
			floorTemplateList.Clear();
			floorTemplateList.AddRange(BaseDataTable<TowerTable, TowerTemplate, DataCode.Value>.instance.getTemplateListByTower(towerIndex));
			// Row kinds: item 0 comes before the floors, one kind-1 row follows per floor
			// template, and item 2 comes after; only kind 1 carries a TowerFloorItem.
			guiLinker.table.addItem(0, false);
			for (int i = 0; i < floorTemplateList.Count; i++)
			{
				GameObject itemObject = guiLinker.table.addItem(1, false);
				TowerFloorItem towerFloorItem = itemObject.GetComponent<TowerFloorItem>();
				// Clicking a row calls back into selectFloor with that row's floor number.
				towerFloorItem.selectFloor += selectFloor;
				towerFloorItem.setData(clearedFloor, availableFloor, maxFloor, floorTemplateList[i]);
				floorItems.Add(towerFloorItem);
			}
			guiLinker.table.addItem(2, false);
			// Layout and scroll are reset on the freshly built table before updateContents lets
			// adjustScrollView position it.
			guiLinker.table.reposition();
			guiLinker.scrollView.ResetPosition();
			updateContents();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void clearSelectedFloorInfo()
		{
			// After this, setTowerByTowerIndex(0) no longer reselects the old floor and falls back
			// to GameManager state.
			selectedFloorTemplate = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void updateContents()
		{
			base.uiUpdate();
			GameObject markObject = selectedMark.gameObject;
			markObject.SetActive(false);
			// This throws if selectedFloor is 0 or above the list count, so callers keep it within
			// 1..Count. A null template returns early and leaves the mark hidden.
			selectedFloorTemplate = floorTemplateList[selectedFloor - 1];
			if (selectedFloorTemplate == null)
			{
				return;
			}
			// The mark is re-parented under the selected row with zero offset and unit scale, so
			// it sits exactly on that row.
			if (selectedFloor <= floorItems.Count)
			{
				Transform markTransform = selectedMark.transform;
				markTransform.parent = floorItems[selectedFloor - 1].transform;
				markTransform.localPosition = Vector.zero3;
				markTransform.localScale = Vector.one3;
				markObject.SetActive(true);
				selectedMark.enabled = true;
			}
			DataCode.Value towerCode = TowerCode.makeTowerCode((ushort)TowerCode.getTowerId(selectedFloorTemplate.towerCode), 1);
			string towerName = L10n.getDataCodeName(towerCode);
			init(towerName, base.gameObject);
			// The title joins the tower name, the ordinal from toOrderString and the localized
			// floor word.
			guiLinker.floorName.text = string.Format("{0} {1}{2}", towerName, ContentHelper.Etc.toOrderString(selectedFloor), L10n.getText("txt_ui_floor"));
			// The limit in seconds is added to DateTime's zero value so that Hour and Minute can
			// fill the localized format; for example, 5400 seconds gives 1 and 30.
			DateTime dateTime = default(DateTime);
			DateTime limitTime = dateTime.AddSeconds(selectedFloorTemplate.timeLimitSec);
			guiLinker.limitTime.text = string.Format(L10n.getText("txt_ui_time_type_01"), limitTime.Hour, limitTime.Minute);
			// Every monster slot is hidden first; setMonsterInfo only turns on the slots it fills,
			// so slots without a monster stay hidden.
			for (int i = 0; i < guiLinker.monsters.Length; i++)
			{
				guiLinker.monsters[i].gameObject.SetActive(false);
			}
			List<TowerMonsterInfo> monsterInfos = selectedFloorTemplate.getMonsterInfos();
			// At most three monsters are shown; an index past the list passes null and leaves that
			// slot hidden.
			for (int i = 0; i < 3; i++)
			{
				setMonsterInfo(i, (monsterInfos.Count <= i) ? null : monsterInfos[i]);
			}
			Account account = Singleton<Account>.instance;
			// A cleared floor hides the tower art, shows the cleared message and disables the
			// enter button further down.
			bool isCleared = account.clearedTowersManager.isClearedFloor(selectedFloorTemplate);
			guiLinker.floorTexture.enabled = !isCleared;
			guiLinker.clearedInfo.SetActive(isCleared);
			if (isCleared)
			{
				guiLinker.clearedLabel.text = string.Format(L10n.getText("txt_msg_tower_cleared"), ContentHelper.Etc.toOrderString(selectedFloor));
			}
			DataCode.Value reward_code = selectedFloorTemplate.reward_code;
			int reward_amount_min = (int)selectedFloorTemplate.reward_amount_min;
			int reward_amount_max = (int)selectedFloorTemplate.reward_amount_max;
			guiLinker.rewardSprite.atlas = ContentHelper.Item.getAtlas(reward_code);
			guiLinker.rewardSprite.spriteName = ContentHelper.Item.getIconName(reward_code);
			guiLinker.rewardGrade.spriteName = ContentHelper.Item.getGradeSpriteName(reward_code);
			// A range is shown when min and max differ, such as name x1,000~2,000; otherwise a
			// single amount is shown.
			if (reward_amount_min != reward_amount_max)
			{
				guiLinker.rewardAmount.text = string.Format("{0}x{1:N0}~{2:N0}", ContentHelper.Item.getItemName(reward_code), reward_amount_min, reward_amount_max);
			}
			else
			{
				guiLinker.rewardAmount.text = string.Format("{0}x{1:N0}", ContentHelper.Item.getItemName(reward_code), reward_amount_min);
			}
			guiLinker.enterButton.isEnabled = !isCleared;
			guiLinker.tryButton.text = L10n.getText("txt_ui_challenge");
			guiLinker.fatigueCost.text = selectedFloorTemplate.entry.fatigue_cost.ToString();
			// Only the first call after an activation actually scrolls.
			adjustScrollView();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void updatePetCautionAPFlag()
		{
			bool active = false;
			if (Singleton<Account>.instance.mainPet != null)
			{
				// The caution icon shows when either equipped pet has 3 or fewer active points; an
				// empty pet slot doesn't count.
				active |= (Singleton<Account>.instance.mainPet.activePoint <= 3);
			}
			if (Singleton<Account>.instance.subPet != null)
			{
				active |= (Singleton<Account>.instance.subPet.activePoint <= 3);
			}
			guiLinker.petCautionAP.SetActive(active);
		}

		/// <summary>
		/// Scrolls so the selected floor sits about three rows up. Floors 1 to 3 need no scroll,
		/// and floor numbers beyond the list are ignored; either way the one-shot flag is already
		/// spent.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void adjustScrollView()
		{
			if (!autoScroll)
			{
				return;
			}
			autoScroll = false;
			if (3 >= selectedFloor)
			{
				return;
			}
			if (floorTemplateList.Count < selectedFloor)
			{
				return;
			}
			// Screen aspect relative to a 1280-wide, 720-high reference: 1 for that screen, larger
			// for relatively taller ones.
			float screenRatio = (float)Screen.height / (float)Screen.width * 1280f / 720f;
			// Each floor row is counted as 120 units; for example, floor 5 scrolls by 240.
			float scrollOffset = (float)(selectedFloor - 3) * 120f;
			// Full table length plus a margin that shrinks as screenRatio grows; the table is
			// placed this far below the panel origin.
			float tableOffset = bottomHeight + middleHeight * (float)floorTemplateList.Count + topHeight + 360f / screenRatio;
			Transform scrollTransform = guiLinker.scrollView.transform;
			float x = guiLinker.scrollView.transform.localPosition.x;
			// The panel moves down by the offset while clipOffset moves up by the same amount,
			// which is how NGUI scrolls a panel: the clip window stays fixed on screen while the
			// content slides.
			float panelY = -scrollOffset;
			scrollTransform.localPosition = new Vector3(x, panelY, guiLinker.scrollView.transform.localPosition.z);
			guiLinker.scrollView.transform.GetComponent<UIPanel>().clipOffset = new Vector2(0f, scrollOffset);
			guiLinker.table.transform.localPosition = new Vector3(0f, 0f - tableOffset, 0f);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private float getFloorHeight(TowerFloorType floorType)
		{
			// The TowerFloorType value is used as an index into the table's prefab array; the
			// method returns 0 when the array is too short or the prefab has no UIWidget.
			if (guiLinker.table.prefabObjects.Length > (int)floorType)
			{
				UIWidget widget = guiLinker.table.prefabObjects[(int)floorType].GetComponent<UIWidget>();
				if (null == widget)
				{
					return 0f;
				}
				return widget.height;
			}
			return 0f;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void setMonsterInfo(int monsterIndex, TowerMonsterInfo monsterInfo)
		{
			// Null info or an unknown monster code leaves the slot hidden, since updateContents
			// hid every slot beforehand.
			if (monsterInfo == null)
			{
				return;
			}
			NpcTemplate template = BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate(monsterInfo.monsterCode);
			if (template == null)
			{
				return;
			}
			guiLinker.monsters[monsterIndex].gameObject.SetActive(true);
			guiLinker.monsters[monsterIndex].mainTexture = MonoSingleton<ResourceManager>.instance.loadCardIconTexture(template.iconName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void selectFloor(int floor)
		{
			// Floor numbers outside 1..floorTemplateList.Count are ignored, so updateContents
			// never indexes past the list.
			if (0 < floor && floorTemplateList.Count >= floor)
			{
				selectedFloor = floor;
				updateContents();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void updateSupporter(DialogMainSupporter dlgSupporter, NormalPartySlot slot, Supporter supporterData)
		{
			// An empty party slot hides its supporter widget instead of showing old data.
			if (supporterData == null)
			{
				dlgSupporter.gameObject.SetActive(false);
				return;
			}
			dlgSupporter.gameObject.SetActive(true);
			dlgSupporter.regist(slot, supporterData.dataCode);
			dlgSupporter.update(supporterData, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void updateChargedKeyLabel()
		{
			guiLinker.chargedKeyLabel.text = Singleton<Account>.instance.towerChargedKeyCount.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void startUpdateFreeKeyLabel()
		{
			Account account = Singleton<Account>.instance;
			// A full free-key count needs no countdown, so only the count and a red key are shown.
			if (!MonoSingleton<TowerKeyManager>.instance.isFullFreeTowerKey)
			{
				updateFreeKeyLabelCoroutine();
				return;
			}
			guiLinker.freeKeyLabel.text = string.Format("{0}/{1}", account.towerFreeKeyCount, account.towerMaxFreeKeyCount);
			guiLinker.enterKey.spriteName = "Key_Red";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void updateFreeKeyLabelCoroutine()
		{
			// Any earlier countdown is stopped so only one coroutine updates the labels.
			clearFreeKeyCoroutine();
			// Unity's overloaded null check skips starting a coroutine on a destroyed component,
			// for example when this runs from a server callback after the dialog is gone.
			if (null != this)
			{
				_freeKeyCoroutine = StartCoroutine(updateFreeKeyLabel());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void clearFreeKeyCoroutine()
		{
			if (_freeKeyCoroutine != null)
			{
				StopCoroutine(_freeKeyCoroutine);
				_freeKeyCoroutine = null;
			}
		}

		private IEnumerator updateFreeKeyLabel()
		{
			// One WaitForSeconds is reused for every tick.
			WaitForSeconds wait = new WaitForSeconds(1f);
			Account account = Singleton<Account>.instance;
			TimeSpan restTime;
			do
			{
				restTime = MonoSingleton<TowerKeyManager>.instance.getRestTimeToUpdate();
				guiLinker.freeKeyLabel.text = string.Format("{0}/{1}\n{2:D2}:{3:D2}:{4:D2}", account.towerFreeKeyCount, account.towerMaxFreeKeyCount, restTime.Hours, restTime.Minutes, restTime.Seconds);
				// The key is red when a free key can be used now and blue otherwise.
				if (MonoSingleton<TowerKeyManager>.instance.enableUseFreeKey)
				{
					guiLinker.enterKey.spriteName = "Key_Red";
				}
				else
				{
					guiLinker.enterKey.spriteName = "Key_Blue";
				}
				yield return wait;
			}
			while (0.0 < restTime.TotalSeconds);
			// Once the wait reaches zero, fresh key counts are requested; the callback,
			// startUpdateFreeKeyLabel, starts a new countdown unless keys are now full.
			guiLinker.freeKeyLabel.text = string.Format("{0}/{1}", account.towerFreeKeyCount, account.towerMaxFreeKeyCount);
			MonoSingleton<TowerKeyManager>.instance.reqUpdateTowerKeyCounts(startUpdateFreeKeyLabel, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void showBuyTowerKeyPopup()
		{
			DataCode.Value keyItemCode = ConsumableItemCode.getDataCode(8, 2);
			ConsumableItemTemplate template = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(keyItemCode);
			// The shop opens only while charged keys are below the item's stack limit; its
			// callback refreshes the charged-key label after a purchase.
			if (template.entry.max_stack_count > Singleton<Account>.instance.towerChargedKeyCount)
			{
				shopConsumableItemsPopup = GUIObject.activate<ShopConsumableItemsPopup>(ref shopConsumableItemsPopupObject, guiLinker.prefabConsumableItemsPopup, base.transform);
				shopConsumableItemsPopup.gameObject.SetActive(true);
				shopConsumableItemsPopup.update(ConsumableItemType.Value.RaidTicket, 2, updateChargedKeyLabel);
				return;
			}
			MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_mxg_cant_buy_have_full"));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void createFriendSupporterButton()
		{
			_addFriendSupporterButton = GUIObject.activate<AddFriendSupporterButton>(ref _addFriendSupporterButtonObject, "AddFriendSupporterButton", guiFriend.addFriendSupporterButtonTransform);
			_addFriendSupporterButton.setButtonUI();
			// Clicking the button opens the friend supporter popup.
			_addFriendSupporterButton.setClickAction(openFreindSupporterPopup);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void openFreindSupporterPopup()
		{
			_friendSupporterPopup = GUIObject.activate<FriendSupporterPopup>(ref _friendSupporterPopupObject, "FriendSupporterPopup", guiFriend.friendSupporterPopupTransform);
			_friendSupporterPopup.open();
			// Closing the popup runs showFriendSupporterInfo again, so the button reflects the new
			// choice.
			_friendSupporterPopup.setCloseAction(showFriendSupporterInfo);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void showFriendSupporterInfo()
		{
			// When friend supporters are enabled but none is set, the account picks one first and
			// the button is created in its callback; otherwise the button is created at once.
			if (Singleton<AccountSettingManager>.instance.setting.useFriendSupporter && !_account.hasFriendSupporterData())
			{
				_account.setFriendSupporterAutomatically(createFriendSupporterButton);
				return;
			}
			createFriendSupporterButton();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void reqAddmisionToFloor()
		{
			// Online, the toggle choice is saved for towers and the server start request is sent.
			// Offline, the tower code and fatigue cost are applied locally and the scene is played
			// directly.
			if (MonoSingleton<GameManager>.hasInstance() && MonoSingleton<GameManager>.instance.isOnline)
			{
				bool useAutoSkill = guiLinker.toggleAutoSkill.value;
				setAutoSkill(AutoValueType.Tower, useAutoSkill);
				MonoSingleton<GameManager>.instance.reqTowerGameStart(selectedFloorTemplate.towerCode, useAutoSkill);
				return;
			}
			MonoSingleton<GameManager>.instance.currentTowerCode = selectedFloorTemplate.towerCode;
			Singleton<Account>.instance.activeAvatar.decreaseFatigue(selectedFloorTemplate.entry.fatigue_cost);
			MonoSingleton<GameManager>.instance.playGame(selectedFloorTemplate.sceneCode, guiLinker.toggleAutoSkill.value, TeamType.none);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevPressedInventory()
		{
			Account account = Singleton<Account>.instance;
			MonoSingleton<DialogMenuManager>.instance.openInventory(account.activeAvatar.dataCode, Singleton<SupporterManager>.instance.selectedNormalPartyType, InfoTabType.InfoTab);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevPressedSupporter()
		{
			MonoSingleton<DialogMenuManager>.instance.openSupporter(Singleton<SupporterManager>.instance.selectedNormalPartyType);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevPressedBag()
		{
			Account account = Singleton<Account>.instance;
			MonoSingleton<DialogMenuManager>.instance.openInventory(account.activeAvatar.dataCode, Singleton<SupporterManager>.instance.selectedNormalPartyType, InfoTabType.BagTab);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevToggleUseAutoSkill()
		{
			// Turning the toggle off needs no check; turning it on without enough gold shows a
			// message whose close handler switches it back off.
			if (!guiLinker.toggleAutoSkill.value)
			{
				return;
			}
			if (!enoughGold(PropertyTable.autoSkillCost))
			{
				MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_gold"), new Action<MessageBoxAction>(onNotEnoughGoldClosed));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevPressedEnter()
		{
			Account account = Singleton<Account>.instance;
			SupporterManager supporterManager = Singleton<SupporterManager>.instance;
			// Entry checks run in order and stop at the first failure: full equipment, full
			// prefixes, no selected floor, then the online-only floor-order and level checks, then
			// keys.
			if (account.isFullEquip())
			{
				MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_full_inven_equip_prefix"), L10n.getText("txt_ui_shorcut_to_inventory"), string.Empty, delegate(MessageBoxAction actionType)
				{
					if (actionType == MessageBoxAction.Yes)
					{
						MonoSingleton<DialogMenuManager>.instance.openInventory(account.activeAvatar.dataCode, supporterManager.selectedNormalPartyType, InfoTabType.BagTab);
					}
				});
				return;
			}
			if (account.isFullPrefix())
			{
				MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_full_prefix"), L10n.getText("txt_ui_shorcut_to_inventory"), string.Empty, delegate(MessageBoxAction actionType)
				{
					if (actionType == MessageBoxAction.Yes)
					{
						MonoSingleton<DialogMenuManager>.instance.openInventory(account.activeAvatar.dataCode, supporterManager.selectedNormalPartyType, InfoTabType.PrefixTab);
					}
				});
				return;
			}
			if (selectedFloorTemplate == null)
			{
				return;
			}
			if (MonoSingleton<GameManager>.instance.isOnline)
			{
				int maxClearedFloor = account.clearedTowersManager.getMaxClearedFloor(selectedFloorTemplate);
				// Floors more than one above the highest cleared floor are refused; for example, 4
				// cleared allows floor 5 but not floor 6.
				if (selectedFloorTemplate.floor > maxClearedFloor + 1)
				{
					MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_tower_clear_previous_floor"));
					return;
				}
				if (selectedFloorTemplate.levelLimit > account.activeAvatar.currentLevel)
				{
					MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_disable_enterance_level"));
					return;
				}
			}
			// With any key, checkMaxAmountAllProperties runs first and receives
			// reqAddmisionToFloor as the step to run next; with none, the player is offered the
			// key shop.
			if (0 < account.towerKeyCounts)
			{
				Singleton<Account>.instance.checkMaxAmountAllProperties(reqAddmisionToFloor);
				return;
			}
			MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_not_enough_tower_keys"), delegate(MessageBoxAction actionType)
			{
				if (actionType == MessageBoxAction.Yes)
				{
					showBuyTowerKeyPopup();
				}
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevAutoSkillSetting()
		{
			MonoSingleton<AutoSkillSettingController>.instance.openAutoSkillSetting(base.transform);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevHelpTutorial_Tower()
		{
			openHelpPage(TutorialCategory.tower, 0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevBuyTowerKey()
		{
			showBuyTowerKeyPopup();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void gevPetManagement()
		{
			MonoSingleton<DialogMenuManager>.instance.openPetManagement(null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void onNotEnoughGoldClosed(MessageBoxAction action)
		{
			// Forces the toggle off after the not-enough-gold message, so a later entry doesn't
			// request auto-skill.
			guiLinker.toggleAutoSkill.Set(false, true);
		}
	}
}
