/*
 * Runs the prefix panel. It lists prefix scrolls from the account's prefix inventory, or in
 * catalog mode one entry per prefix-table group. It filters the list by grade, sorts it and builds
 * a grid row for each entry. The player can pick a scroll and attach it to a slot of an equipment
 * or costume item, pay to detach a filled slot, or sell a scroll. An open call must run first,
 * because it stores the host, item slot, tooltip and callback that the later handlers read. The
 * show*Result methods apply a finished attach, detach or sale locally, then redraw the list and
 * refresh the tooltip.
 */
using Rs2.Protocol;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
	public class PrefixController : MonoBehaviour
	{
		[SerializeField]
		private GUIPrefixController guiLinker;

		[SerializeField]
		private UILabel emptyItemLabel;

		/// <summary>
		/// Rows currently shown after filtering and sorting. createItems adds grid items in this
		/// list's order, and selectPrefixScroll(int) indexes it directly.
		/// </summary>
		private List<ScrollSlot> _scrollList;
		/// <summary>
		/// Decides which request reqAttachPrefix and reqDetachPrefix send. Only the id matching
		/// this host is set by the open call.
		/// </summary>
		private PrefixHost _prefixHost;

		private DataCode.Value _wornCostumeCode;

		private ulong _equipmentItemId;

		/// <summary>
		/// The slots edited here. Attach and detach results change them directly, and the tooltip
		/// is redrawn from them.
		/// </summary>
		private ItemPrefixSlot _itemPrefixSlot;	// 아이템의 데이터

		/// <summary>
		/// Display record for the prefix already in the opened slot, or null when that slot is
		/// empty.
		/// </summary>
		private PrefixData _equippedData;
		/// <summary>
		/// Scroll picked in the list. Null means no pick, which gevPrefixAttach treats as a detach
		/// request when the slot is filled.
		/// </summary>
		private PrefixData _selectedData;
		/// <summary>
		/// Set through setSkipPrefixScroll. update() reselects it after every rebuild, and does
		/// nothing while it is null.
		/// </summary>
		private PrefixData _skipData;

		private ItemTooltip _itemTooltip;

		/// <summary>
		/// Grade.Invalid means no filtering, so every grade is shown.
		/// </summary>
		private PrefixData.Grade _filterGrade;

		/// <summary>
		/// Callback supplied by the opener. It is invoked with false after an attach, a detach and
		/// slotUpdate.
		/// </summary>
		private Action<bool> _actionSlotUpdate;

		private PrefixMenu _prefixMenu;
		/// <summary>
		/// Built lazily on the first catalog open and reused afterwards.
		/// </summary>
		private List<PrefixData> _prefixCatalogList;

		/// <summary>
		/// Makes the tutorial scroll replace the inventory only on the first update during the
		/// tutorial. Nothing in this class sets it back to false.
		/// </summary>
		private bool tutorialAttached;
		/// <summary>
		/// True only while a TutorialManager exists and is running the prefix composite tutorial.
		/// </summary>
		private bool isPlayingTutorial => MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying(TutorialCategory.prefixComposite);

		void Awake()
		{
			guiLinker.menuLabel.text = L10n.getText("txt_ui_prefix");
			guiLinker.scrollviewLabel.text = L10n.getText("txt_prefix_scroll_list");
		}

		// 인벤토리 서버에서 받아오기
		void getPrefixInventoryData()
		{
			// A clean cached inventory is only redrawn. A dirty one is fetched from the server
			// when online, with initInventory as the completion callback; when offline it is
			// rebuilt from local data at once.
			if (!Singleton<Account>.instance.prefixInventory.isDirty)
			{
				updateInventory();
			}
			else if (MonoSingleton<GameManager>.instance.isOnline)
			{
				MonoSingleton<ContentManager>.instance.reqGetPrefixScrollList(initInventory);
			}
			else
			{
				initInventory();
			}
		}

		// 장비에서 불렀을 때
		public void openEquipedPrefix(EquipmentItem equip, PrefixSlot slot, ItemTooltip tooltip, Action<bool> slotUpdate)
		{
			// Host and item id are stored before openPrefix, so later attach and detach requests
			// target this equipment.
			_prefixHost = PrefixHost.Equipment;

			_equipmentItemId = equip.itemId;

			openPrefix(equip.prefixSlot, slot, tooltip, slotUpdate);
		}

		// 코스튬에서 불렀을 때
		public void openCostumePrefix(CostumeItem costume, PrefixSlot slot, ItemTooltip tooltip, Action<bool> slotUpdate)
		{
			_prefixHost = PrefixHost.Costume;

			_wornCostumeCode = costume.itemCode;

			openPrefix(costume.prefixSlot, slot, tooltip, slotUpdate);
		}

		public void openPrefixCatalog()
		{
			// Catalog mode hides attach, close and popupList, because catalog entries are only for
			// display.
			guiLinker.btnAttach.SetActive(false);
			guiLinker.btnClose.SetActive(false);
			guiLinker.popupList.SetActive(false);

			_prefixMenu = PrefixMenu.Catalog;

			getPrefixInCatalog();
		}

		// 판매 결과
		public void showSellResult(PrefixSellResult result)
		{
			// When the sold scroll is the current pick, the selection is dropped and the manager
			// display is reset. The long cast matches the result's uid type.
			if (_selectedData != null)
			{
				if ((long)_selectedData.itemId == result.uid)
				{
					_selectedData = null;
					guiLinker.prefixManager.init();
				}
			}

			// refresh inventory
			Singleton<Account>.instance.prefixInventory.removeScroll((ulong)result.uid);

			// Rebuilt through initInventory so new-item markers are refreshed along with the
			// removal.
			initInventory();
		}

		// 부착 결과
		public void showAttachedResult(ulong prefixId, PrefixSlot slot)
		{
			AvatarBase avatarBase = _itemTooltip._avatarBase;

			// Captured before the slot changes, so the power difference after the attach can be
			// shown.
			int beforeBattlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(avatarBase);
			// The slot is updated locally from the chosen scroll's code and blessed type rather
			// than being read back.
			_itemPrefixSlot.attachPrefix((sbyte)slot, new Prefix((uint)_selectedData.prefixCode, _selectedData.blessedType));

			// Cleared before update(), so createItems highlights no row for a scroll that was just
			// consumed.
			_selectedData = null;

			// refresh inventory
			Singleton<Account>.instance.prefixInventory.removeScroll(prefixId);

			// Update Tooltip
			_itemTooltip.updatePrefixedName();
			_itemTooltip.updatePrefixUI(_itemPrefixSlot, true);
			_itemTooltip.updateBattlePower();

			update();

			if (_actionSlotUpdate != null)
			{
				_actionSlotUpdate(false);
			}

			// Example: a power of 1200 before and 1350 after gives a combat power alert of 150.
			// The alert is passed as the callback of the representative-character check.
			int currentBattlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(avatarBase);

			// 장착을 한 아바타가 현재 대표캐릭터인지 확인하고 맞다면 전투력 계산
			Singleton<Account>.instance.checkUpdateRepresentativeSupporter(avatarBase,
				() =>
				{
					AlertMessage.showCombatPower(currentBattlePower - beforeBattlePower);
				});
		}

		// 장착 해지 결과
		public void showDetachedResult(PrefixScroll prefix, sbyte slot)
		{
			AvatarBase avatarBase = _itemTooltip._avatarBase;

			int beforeBattlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(avatarBase);
			// Unlike an attach, the inventory is not edited here. It is marked dirty, so
			// getPrefixInventoryData reloads it (from the server when online) and the list is
			// redrawn.
			_itemPrefixSlot.detachPrefix(slot);

			// refresh inventory
			Singleton<Account>.instance.prefixInventory.dirty();
			getPrefixInventoryData();

			// Update Tooltip
			_itemTooltip.updatePrefixedName();
			_itemTooltip.updatePrefixUI(_itemPrefixSlot, true);
			_itemTooltip.updateBattlePower();

			if (_actionSlotUpdate != null)
			{
				_actionSlotUpdate(false);
			}

			int currentBattlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(avatarBase);

			// 장착을 한 아바타가 현재 대표캐릭터인지 확인하고 맞다면 전투력 계산
			Singleton<Account>.instance.checkUpdateRepresentativeSupporter(avatarBase,
				() =>
				{
					AlertMessage.showCombatPower(currentBattlePower - beforeBattlePower);
				});
		}

		public void slotUpdate()
		{
			// Reloads the list and then notifies the opener that its slot may have changed.
			getPrefixInventoryData();

			if (_actionSlotUpdate != null)
			{
				_actionSlotUpdate(false);
			}
		}

		public void attachPrefixForTutorial()
		{
			// The tutorial always uses the first slot.
			gevPrefixAttach(PrefixSlot.First);
		}

		//////////////////////////////////////////////////////////////////////////////////
		// Private

		// 프리픽스 메뉴 열기
		void openPrefix(ItemPrefixSlot itemPrefixSlot, PrefixSlot slot, ItemTooltip tooltip, Action<bool> slotUpdate)
		{
			// These are stored first, because the slot display, the filter redraw and later
			// handlers all read them.
			_itemPrefixSlot = itemPrefixSlot;
			_actionSlotUpdate = slotUpdate;
			_itemTooltip = tooltip;

			// Manager mode must be set before the inventory redraw, so rows are built with sell
			// buttons and selection.
			openManagerMenu();

			// A missing array, a missing entry or a prefixCode of 0 all count as an empty slot.
			if (null == _itemPrefixSlot.prefix ||
				null == _itemPrefixSlot.prefix[(int)slot] ||
				_itemPrefixSlot.prefix[(int)slot].prefixCode == 0)
			{
				emptyPrefixSlot();
			}
			else
			{
				insertPrefixSlot(_itemPrefixSlot, slot);
			}

			getPrefixInventoryData();

			guiLinker.btnAttach.SetActive(true);
			guiLinker.btnClose.SetActive(true);
			guiLinker.popupList.SetActive(true);

			// setGradeFilter returns early when the filter is already Invalid. Otherwise it resets
			// the filter and redraws once more.
			gevFilterTotal();

			// The help button appears only for tooltips opened from a costume or character slot.
			if (tooltip.tooltipSource == TooltipSource.CostumeSlot ||
				tooltip.tooltipSource == TooltipSource.CharacterSlot)
			{
				guiLinker.helpTooltipButton.SetActive(true);
			}
			else
			{
				guiLinker.helpTooltipButton.SetActive(false);
			}
		}

		// 접두사 캐탈로그에서 접두사 목록
		void getPrefixInCatalog()
		{
			// One catalog entry per template group, taken from the first template met for that
			// group. For example, templates A and B in group 3 and C in group 5 yield entries for
			// A and C. Order does not matter here because sortScrolls orders catalog rows by
			// prefixCode.
			if (_prefixCatalogList == null)
			{
				// 그룹 체크
				Dictionary<int, DataCode.Value> tmp = new Dictionary<int, DataCode.Value>();
				foreach (PrefixTemplate template in BaseDataTable<PrefixTable, PrefixTemplate, DataCode.Value>.instance.templates)
				{
					int group = template.group;
					if (!tmp.ContainsKey(group))
					{
						tmp.Add(group, template.prefixCode);
					}
				}

				_prefixCatalogList = new List<PrefixData>();

				foreach (var item in tmp)
				{
					// 인스턴스 넣어주기
					_prefixCatalogList.Add(new PrefixData(item.Value, 0, 0));
				}
			}

			updateInventory();
		}

		// 지정된 슬롯에 프리픽스를 넣어준다.
		void insertPrefixSlot(ItemPrefixSlot itemPrefixSlot, PrefixSlot slot)
		{
			var _prefixData = itemPrefixSlot.prefix;
			// The enum value converts to the index into the slot's prefix array.
			int prefixIndex = Convert.ToInt32(slot);

			_equippedData = new PrefixData((DataCode.Value)_prefixData[prefixIndex].prefixCode, 0, _prefixData[prefixIndex].blessedType);
			// Marks the record as equipped so the manager display can show it as the current
			// prefix.
			_equippedData.isEquipped = true;
			guiLinker.prefixManager.updateData(_equippedData);
		}

		void emptyPrefixSlot()
		{
			_equippedData = null;
			_selectedData = null;
			guiLinker.prefixManager.init();
		}

		// 프리픽스 초기화
		private void initInventory()
		{
			// New-item keys are refreshed before the redraw, so update() marks the right rows as
			// new.
			Singleton<Account>.instance.prefixInventory.updateNewItems();
			updateInventory();
		}

		// 인벤토리 초기화
		void updateInventory()
		{
			guiLinker.filterPopup.SetActive(false);
			// The filter label shows the current grade's text in that grade's colour.
			guiLinker.filterLabel.text = Colors.makeColorNGUIText(PrefixData.getText(_filterGrade), Colors.getPrefixGradeColor(_filterGrade));

			update();
		}

		// 스크롤
		void update()
		{
			PrefixData[] scrolls;

			// Destroy GridSlots
			GridController control = guiLinker.controllerTotalPrefixList;
			// Old grid items are destroyed first, because createItems adds a fresh item for every
			// row.
			control.removeAllItem();

			if (_scrollList == null)
			{
				_scrollList = new List<ScrollSlot>();
			}
			else
			{
				_scrollList.Clear();
			}

			PrefixMenu menu = _prefixMenu;

			// 스크롤 불러오기
			if (menu == PrefixMenu.Catalog)
			{
				scrolls = _prefixCatalogList.ToArray();
			}
			else
			{
				// 튜토리얼 예외의 경우
				if (isPlayingTutorial && !tutorialAttached)
				{
					scrolls = getPrefixForTutorial();
					tutorialAttached = true;
				}
				else
				{
					scrolls = Singleton<Account>.instance.prefixInventory.getScrollsData();
				}
			}

			int count = scrolls.Length;

			for (int i = 0; i < count; ++i)
			{
				PrefixData data = scrolls[i];

				// Filter
				if (_filterGrade == PrefixData.Grade.Invalid ||
					(int)data.prefixGrade == (int)_filterGrade)
				{
					ScrollSlot slot = new ScrollSlot();
					slot.prefixData = data;
					_scrollList.Add(slot);
				}

				// This is set for every scroll, including filtered-out ones. The row holds the
				// same object, so Sort below already sees the new flag.
				data.isNew = Singleton<Account>.instance.prefixInventory.isNewItemKey(data.itemId);
			}

			// 정렬 비교 함수
			_scrollList.Sort(sortScrolls);

			if (_scrollList.Count <= 0)
			{
				// With no rows the empty label is shown and no grid items are created.
				emptyItemLabel.text = L10n.getText("txt_ui_inventory_no_prefix");
			}
			else
			{
				createItems();
				emptyItemLabel.text = string.Empty;
			}

			// 스크롤
			guiLinker.scrollPrefix.ResetPosition();

			SaveScrollAmount savedAmount = guiLinker.scrollPrefix.GetComponent<SaveScrollAmount>();
			// The saved scroll amount is restored after the reset only when the component is
			// present.
			if (null != savedAmount)
			{
				savedAmount.applySavedScrollAmount(true);
			}

			// Reselects and scrolls to the remembered scroll, if it is still listed.
			selectPrefixScroll(_skipData);
		}

		// 리스트 슬롯 생성
		void createItems()
		{
			GameObject item;
			GridItemClick grid;

			for (int i = 0, count = _scrollList.Count; i < count; ++i)
			{
				item = guiLinker.controllerTotalPrefixList.addItem(false);
				// The name gets an index suffix, so the items are distinct; for example, row 3 of
				// "Slot" becomes "Slot_3".
				item.name = string.Format("{0}_{1}", item.name, i);
				grid = item.GetComponent<GridItemClick>();
				grid.eventClicked += eventItemClick;
				_scrollList[i].prefixItemSlot = item.GetComponent<PrefixItemSlot>();

				if (_prefixMenu == PrefixMenu.Manager)
				{
					_scrollList[i].prefixItemSlot.updateData(_scrollList[i].prefixData);
					_scrollList[i].prefixItemSlot.eventSell += sellScroll;

					// Rows are matched to the pick by itemId, so the highlight survives a rebuild.
					if (_selectedData != null &&
						_scrollList[i].prefixData.itemId == _selectedData.itemId)
					{
						_scrollList[i].prefixItemSlot.selectScroll(true);
					}
				}
				else if (_prefixMenu == PrefixMenu.Catalog)
				{
					_scrollList[i].prefixItemSlot.updataDataInCatalog(_scrollList[i].prefixData);

					// In catalog mode the first row is selected as soon as it exists. At that
					// moment later rows have no slot yet, which the null check in
					// selectPrefixScroll allows for.
					if (i == 0)
					{
						eventItemClick(0);
					}
				}
			}

			guiLinker.controllerTotalPrefixList.reposition();
		}

		// 리스트 신규, 희귀도, 인덱스 정렬
		int sortScrolls(ScrollSlot lhs, ScrollSlot rhs)
		{
			// 착용된 것이 가장 상단에 옴
			if (lhs.prefixData.isEquipped && !rhs.prefixData.isEquipped)
			{
				return -1;
			}
			else if (!lhs.prefixData.isEquipped && rhs.prefixData.isEquipped)
			{
				return 1;
			}

			if (_prefixMenu == PrefixMenu.Catalog)
			{
				// 앱 초기화를 하면 catalog 정렬이 변경됨으로 prefixCode만으로는 정렬이 되지 않으므로, catalog인 경우에는 index로 먼저 정렬
				return compareIndexCatalog(lhs.prefixData, rhs.prefixData);
			}
			else
			{
				return compareIsNew(lhs.prefixData, rhs.prefixData);
			}
		}

		// 신규 상품 구분
		int compareIsNew(PrefixData lhs, PrefixData rhs)
		{
			// New scrolls come before old ones. Two new scrolls compare equal and are not ordered
			// further. Two old ones fall through to the grade comparison.
			if (lhs.isNew)
			{
				if (rhs.isNew)
				{
					// 서로가 신규 상품일 경우
					return 0;
				}
				else
					return -1;
			}
			else
			{
				// 신규 상품이 아닐 경우
				if (rhs.isNew)
				{
					return 1;
				}
				else
				{
					return compareGrade(lhs, rhs);
				}
			}
		}

		// Grade 비교
		int compareGrade(PrefixData lhs, PrefixData rhs)
		{
			// Higher grade first. On equal grades, the catalog compares blessed type, and the
			// manager compares prefixCode descending and then blessed type.
			if (lhs.grade > rhs.grade)
			{
				return -1;
			}
			else if (lhs.grade < rhs.grade)
			{
				return 1;
			}
			else
			{
				if (_prefixMenu == PrefixMenu.Catalog)
				{
					return compareBlessed(lhs, rhs);
				}

				return compareIndex(lhs, rhs);
			}
		}

		// Index 비교
		int compareIndex(PrefixData lhs, PrefixData rhs)
		{
			// Descending prefixCode, so a code of 30 sorts before 12.
			if (lhs.prefixCode > rhs.prefixCode)
			{
				return -1;
			}
			else if (lhs.prefixCode < rhs.prefixCode)
			{
				return 1;
			}
			else
			{
				if (_prefixMenu == PrefixMenu.Catalog)
				{
					return compareGrade(lhs, rhs);
				}

				return compareBlessed(lhs, rhs);
			}
		}

		int compareIndexCatalog(PrefixData lhs, PrefixData rhs)
		{
			// Ascending counterpart of compareIndex, used only by the catalog.
			if (lhs.prefixCode > rhs.prefixCode)
			{
				return 1;
			}
			else if (lhs.prefixCode < rhs.prefixCode)
			{
				return -1;
			}
			else
			{
				return 0;
			}
		}

		// Blessed 비교(버프를 받는 순위)
		int compareBlessed(PrefixData lhs, PrefixData rhs)
		{
			// Higher blessed type first: lhs 1 and rhs 3 return 2, so rhs sorts ahead.
			return (int)rhs.blessedType - (int)lhs.blessedType;
		}

		void openManagerMenu()
		{
			_prefixMenu = PrefixMenu.Manager;
		}

		// 선택
		void selectPrefixScroll(int index)
		{
			// The pick and its display are set before the toggle below. Clicking an already
			// selected row then clears the pick again.
			_selectedData = _scrollList[index].prefixData;
			guiLinker.prefixManager.updateData(_selectedData);

			if (_prefixMenu == PrefixMenu.Catalog)
			{
				// GUI 처리
				setCatalogPrefixLevel(_selectedData);
			}

			for (int i = 0, count = _scrollList.Count; i < count; ++i)
			{
				if (i == index)
				{
					// 적용하려는 프리픽스를 선택했으면 적용 취소
					if (_scrollList[i].prefixItemSlot.isSelected)
					{
						_scrollList[i].prefixItemSlot.selectScroll(false);

						// 이펙트 제거 후 저장중인 데이터 해제
						attachScroll(false);
						_selectedData = null;
					}
					else
					{
						_scrollList[i].prefixItemSlot.selectScroll(true);
						attachScroll(true);
					}
				}
				else if (null != _scrollList[i].prefixItemSlot)
				{
					_scrollList[i].prefixItemSlot.selectScroll(false);
				}
			}
		}

		public void setSkipPrefixScroll(PrefixData data)
		{
			_skipData = data;
		}

		// 일치하는 prefix 스크롤 찾기
		public void selectPrefixScroll(PrefixData data)
		{
			// A null record means nothing is remembered, so there is nothing to select.
			if (data == null)
			{
				return;
			}

			for (int i = 0, count = _scrollList.Count; i < count; ++i)
			{
				// The first row with the same itemId is selected, and the view scrolls to it.
				if (_scrollList[i].prefixData.itemId == data.itemId)
				{
					selectPrefixScroll(i);

					guiLinker.scrollPrefix.ResetPosition();
					var scrollPos = _scrollList[i].prefixItemSlot.transform.localPosition;
					// After the reset, moving by the negated local position brings the row to the
					// view's origin.
					guiLinker.scrollPrefix.MoveRelative(-scrollPos);
					guiLinker.scrollPrefix.RestrictWithinBounds(true); // 우측 상단에 생기는 잔상을 방지하기위해 호출한다.

					break;
				}
			}
		}

		private void sellScroll(PrefixData prefixData)
		{
			// Selling is blocked while the manager effect plays, as are most other actions here.
			if (guiLinker.prefixManager.isEffectPlaying())
			{
				return;
			}

			// The scroll's price is inserted into the localized prompt, and the sell request is
			// sent only on Yes.
			MonoSingleton<CommonMessageBox>.instance.showYesNo(string.Format(L10n.getText("txt_prefix_sell"), prefixData.getPrefixPrice), (clickedType) =>
			{
				if (clickedType == MessageBoxAction.Yes)
				{
					MonoSingleton<ContentManager>.instance.reqSellPrefix(this, prefixData.itemId);
				}
			});
		}

		// 선택시 효과 부르기
		void attachScroll(bool enable)
		{
			// 효과
			if (_itemTooltip == null)
			{
				return;
			}
			_itemTooltip.effectSelection(enable);
		}

		private void detachEffectEnd()
		{
			// Clears the slot display and pick, then reloads the inventory from scratch.
			emptyPrefixSlot();

			// 인벤토리 재 갱신
			Singleton<Account>.instance.prefixInventory.dirty();
			getPrefixInventoryData();
		}

		private IEnumerator attractCustomersToGoldShop(uint amount)
		{
			// Waits 0.2 seconds before offering the gold purchase prompt.
			yield return new WaitForSeconds(0.2f);

			CommonMessageBox messageBox = MonoSingleton<CommonMessageBox>.instance;

			messageBox.showYesNo(L10n.getText("txt_prefix_not_enough_gold"), (clickedType) =>
			{
				if (clickedType == MessageBoxAction.Yes)
				{
					MonoSingleton<ContentManager>.instance.dialogUI.gevBuyGold();
				}
			});

			yield break;
		}

		void setGradeFilter(PrefixData.Grade grade)
		{
			guiLinker.filterPopup.SetActive(false);

			// Picking the current filter again only closes the popup. It does not redraw the list.
			if (_filterGrade == grade)
			{
				// 이전 선택 값이 달라야 리스트를 다시 갱신한다.
				return;
			}

			_filterGrade = grade;

			updateInventory();
		}

		// 컨텐츠 도감에서 GUI 수정 대응
		void setCatalogPrefixLevel(PrefixData data)
		{
			if (data == null)
			{
				return;
			}

			// A copy with the same code and blessed type is built for display. The second argument
			// is 0, as in the other display records here.
			PrefixData toDisplayData = new PrefixData(data.prefixCode, 0, data.blessedType);

			guiLinker.prefixManager.updateCatalogData(toDisplayData);
		}

		void reqAttachPrefix(PrefixSlot slot)
		{
			// Sends the chosen scroll's id with either the equipment item id or the worn costume
			// code. Any other host value sends nothing.
			switch (_prefixHost)
			{
				case PrefixHost.Equipment:
					MonoSingleton<ContentManager>.instance.reqAttachPrefix(this, _selectedData.itemId, _equipmentItemId, slot);
					break;

				case PrefixHost.Costume:
					MonoSingleton<ContentManager>.instance.reqAttachPrefixCostume(this, _selectedData.itemId, _wornCostumeCode, slot);
					break;
			}
		}

		void reqDetachPrefix(PaymentMethod paymentMethod, PrefixSlot slot)
		{
			// Same host choice as reqAttachPrefix, plus the payment method the player picked.
			switch (_prefixHost)
			{
				case PrefixHost.Equipment:
					MonoSingleton<ContentManager>.instance.reqDetachPrefix(this, _equipmentItemId, slot, paymentMethod);
					break;

				case PrefixHost.Costume:
					MonoSingleton<ContentManager>.instance.reqDetachPrefixCostume(this, _wornCostumeCode, slot, paymentMethod);
					break;
			}
		}

		/*
		 * 튜토리얼 진행 중에 부르는 프리픽스
		 */
		private PrefixData[] getPrefixForTutorial()
		{
			List<PrefixData> list = new List<PrefixData>();

			// Returns null when no TutorialController exists. Otherwise it returns one scroll
			// built from the tutorial's output code.
			if (!MonoSingleton<TutorialController>.hasInstance())
			{
				return null;
			}

			DataCode.Value tutoPrefix = MonoSingleton<ContentManager>.instance.getOutputDataCode(TutorialCategory.prefixComposite);

			list.Add(new PrefixData(tutoPrefix, 0, 0));

			return list.ToArray();
		}

		/*
		 * 슬롯의 이름 구하기
		 */
		string getPrefixName(PrefixSlot slot)
		{
			// PrefixSlot.First reads the tooltip's first prefix name. Every other slot reads the
			// second.
			if (slot == PrefixSlot.First)
			{
				GuiItemPrefix gui = _itemTooltip.info.getPrefixFirst();
				return gui.name.text;
			}
			else
			{
				GuiItemPrefix gui = _itemTooltip.info.getPrefixSecond();
				return gui.name.text;
			}
		}

		/*
		 * 부착하기
		 */
		void attachPrefix(PrefixSlot slot)
		{
			// With no scroll picked, nothing happens.
			if (_selectedData == null)
			{
				return;
			}

			string message = string.Empty;

			// 프리픽 슬롯이 이미 차있는지 확인
			if (_itemPrefixSlot.isPrefixSlotIsFilled((sbyte)slot))
			{
				message = L10n.getText("txt_prefix_already_attached");
			}
			else
			{
				message = string.Format(L10n.getText("txt_prefix_attach_msg"), _selectedData.getNameWithLevel());
			}

			MonoSingleton<CommonMessageBox>.instance.showYesNo(message, (clickedType) =>
			{
				if (clickedType == MessageBoxAction.Yes)
				{
					// In the tutorial no request is sent. The result is applied locally to the
					// first slot with prefix id 0.
					if (isPlayingTutorial)
					{
						showAttachedResult(0, PrefixSlot.First);
					}
					else
					{
						reqAttachPrefix(slot);
					}

					return;
				}

				// 리스트 선택 차단
				if (_scrollList == null)
				{
					return;
				}

				for (int i = 0, count = _scrollList.Count; i < count; ++i)
				{
					if (null == _scrollList[i].prefixItemSlot)
					{
						continue;
					}

					_scrollList[i].prefixItemSlot.selectScroll(false);
					_selectedData = null;
				}

				if (_itemTooltip == null)
				{
					return;
				}

				// 이펙트 해제
				_itemTooltip.effectSelection(false);
			});
		}

		/*
		 * 유료로 뺄지 확인
		 */
		void detachPrefix(PrefixSlot slot)
		{
			// Looks up the template for the code in the slot. An unknown code ends silently with
			// no dialog.
			PrefixTemplate _temp = BaseDataTable<PrefixTable, PrefixTemplate, DataCode.Value>
									   .instance
									   .getTemplate(_itemPrefixSlot.prefix[(int)slot].asDataCode);
			if (_temp == null)
			{
				return;
			}

			// The grade picks the cost keys; for example, grade 2 reads
			// cost.prefix_detach_subcash_2 and cost.prefix_detach_cash_2.
			int grade = (int)_temp.grade; // base 0

			/*
			 * 컨텐츠 정보
			 * 유료 해체 비용을 지불해서 접두사를 해체해 보세요
			 * 소스 - (( 붙인 접두사 명 + 접두사를 해체하시겠습니까? )  )
			 */
			string message = string.Format("{0} {1}"
											, getPrefixName(slot)
											, L10n.getText("txt_prefix_detach_msg"));

			MonoSingleton<CommonPayBox>
				.instance
				.multiplePurchaseTextOnly(PaymentMethod.SubCash
										  , PropertyTable.getUint32("cost.prefix_detach_subcash_" + (grade))
										  , PaymentMethod.Cash
										  , PropertyTable.getUint32("cost.prefix_detach_cash_" + (grade))
										  , L10n.getText("txt_ui_purchase_prefix_detach")
										  , message
										  , (clickedType) =>
										  {
											  // Option one pays with SubCash and option two with
											  // Cash. Any other result sends no request.
											  switch (clickedType)
											  {
												  case PaymentMessageBoxAction.UsePaymentType1:
													  {
														  reqDetachPrefix(PaymentMethod.SubCash, slot);
													  }
													  break;

												  case PaymentMessageBoxAction.UsePaymentType2:
													  {
														  reqDetachPrefix(PaymentMethod.Cash, slot);
													  }
													  break;
											  }
										  }
										  , null
										  , string.Empty);
		}
		//////////////////////////////////////////////////////////////////////////////////
		// UGUI Event

		public void gevOpenFilterPopup()
		{
			// Toggles the grade filter popup open or closed.
			guiLinker.filterPopup.SetActive(!guiLinker.filterPopup.activeSelf);
		}

		public void gevFilterTotal()
		{
			setGradeFilter(PrefixData.Grade.Invalid);
		}

		public void gevFilterNormal()
		{
			setGradeFilter(PrefixData.Grade.Normal);
		}

		public void gevFilterMasterpiece()
		{
			setGradeFilter(PrefixData.Grade.Masterpiece);
		}

		public void gevFilterArtifact()
		{
			setGradeFilter(PrefixData.Grade.Artifact);
		}

		public void gevFilterLegend()
		{
			setGradeFilter(PrefixData.Grade.Legend);
		}

		// back to manager
		public void gevBacktoPrefixManager()
		{
			// Returns from the catalog by switching mode and redrawing the current inventory
			// without reloading it.
			openManagerMenu();
			updateInventory();
		}

		// prefix attach
		public void gevPrefixAttach(PrefixSlot slot)
		{
			if (guiLinker.prefixManager.isEffectPlaying())
			{
				return;
			}

			// Example: with nothing picked and a filled First slot, the detach dialog opens. With
			// a scroll picked, the attach dialog opens even on a filled slot and shows the
			// already-attached warning.
			if (_selectedData == null &&
				_itemPrefixSlot.isPrefixSlotIsFilled((sbyte)slot))
			{
				detachPrefix(slot);
			}
			else
			{
				attachPrefix(slot);
			}
		}

		// 메뉴 닫기
		public void gevClosePrefixPopup()
		{
			if (guiLinker.prefixManager.isEffectPlaying())
			{
				return;
			}

			// The tooltip is refreshed before closing, so it reflects the final slot state.
			_itemTooltip.updatePrefixUI(_itemPrefixSlot, true);

			_itemTooltip.updateBattlePower();

			// Clears the new-item keys, so update() will not mark these scrolls as new the next
			// time.
			Singleton<Account>.instance.prefixInventory.removeNewItemKeys();

			gameObject.SetActive(false);

			_itemTooltip.gevClose();
		}

		public void gevHelpTutorial_Prefix()
		{
			// Finds the equipment dialog in the scene to start its prefix attach help.
			DialogEquipment dlg = UnityEngine.Object.FindObjectOfType<DialogEquipment>();

			dlg.helpTutorial_PrefixAttach();
		}

		public void tutorialFirstEventItemClick()
		{
			// Selects the first row through the same guarded path as a click.
			eventItemClick(0);
		}

		public void eventItemClick(int index)
		{
			// Clicks are ignored while the manager effect plays, so the pick cannot change
			// mid-effect.
			if (guiLinker.prefixManager.isEffectPlaying())
			{
				return;
			}

			selectPrefixScroll(index);
		}

		public void gevPrefixEnchantMenu()
		{
			if (guiLinker.prefixManager.isEffectPlaying())
			{
				return;
			}

			// Only redraws the list from the cached inventory.
			updateInventory();
		}
	}
}
