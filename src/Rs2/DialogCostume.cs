/*
 * Runs the costume dialog for the active avatar: it builds a grid of the avatar's job costumes,
 * tries the selected one on the close-up player and fills the info panel with buttons, price,
 * options, prefixes and limited or sale bars. On activation it backs up the current costume,
 * rebuilds the grid through apply, then switches the close-up camera to costume mode. Slot clicks
 * come back through itemClicked, which sets _selectCostume and _selectShopItemTempate; every later
 * action reads those two fields. Buy, wear, unwear, enhance and prefix callbacks rebuild the grid
 * with updateCostumeItem and report the battle power change against _beforeBattlePower. A
 * coroutine waits for the nearest future shop time boundary and rebuilds the grid once it passes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Rs2;
using Rs2.Protocol;

namespace Rs2
{
	public class DialogCostume : DialogBase 
	{
		#region Instance fields
		[SerializeField] private GUICostumeInfo guiLinker;
		[SerializeField] private GridController gridController;
		[SerializeField] private GUICostumeBottom guiBottom;

		public ToolTipController tooltipController = null;

		CostumeEnhance _costumeEnhance = null;

		private Avatar _avatar = null;
		private CostumeItem _selectCostume = null;
		private ShopItemTemplate _selectShopItemTempate = null;
		/// <summary>
		/// Battle power taken just before an equip, enhance or detach action; the matching result
		/// callback subtracts it from the new power to show the change.
		/// </summary>
		private int _beforeBattlePower;
		/// <summary>
		/// Local position of the grid's scroll panel, cached in createDialogMenu; moveView scrolls
		/// the panel relative to it.
		/// </summary>
		private Vector3 _gridInitPos;
		private UIPanel _gridMovePanel = null;
		/// <summary>
		/// Hide-costume toggle value captured on activation; on deactivation the server is told
		/// only if the toggle differs from this.
		/// </summary>
		private bool _prevIsHideCostume = false;
		/// <summary>
		/// Cached price label position; non-real-money prices restore it, while real-money prices
		/// move the label to x = 0.
		/// </summary>
		private Vector3 _priceInitPos;

		/// <summary>
		/// Handle of the running checkUpdateCostumeItem coroutine, or null when none runs.
		/// </summary>
		private Coroutine _updateCostume = null;
		/// <summary>
		/// Earliest future shop start, end or discount time. DateTime.MinValue means no boundary is
		/// pending.
		/// </summary>
		private DateTime _updateCostumeTime;

		/// <summary>
		/// Current close-up camera mode. changeCostumeMode does nothing when asked for this same
		/// mode, so deactivation resets it to none.
		/// </summary>
		private CloseupCameraType _costumeCameraType;
		private float _prevZoomValue;
		#endregion

		#region Override methods
		public override void createDialogMenu()
		{
			base.createDialogMenu();

			// These cached positions are read later by moveView and displayButtonInfo, so this
			// method must run before them.
			_gridMovePanel = NGUITools.FindInParents<UIPanel>(gridController.gameObject);
			_gridInitPos = _gridMovePanel.transform.localPosition;
			_priceInitPos = guiLinker.costumePrice.transform.localPosition;
		}

		public override void onActivateDialogMenu()
		{
			base.onActivateDialogMenu();

			// 현재 입고 있는 코스튬 상태로 UI 갱신.
			init(L10n.getText("txt_ui_shop_coustume"), gameObject);
			gameObject.SetActive(true);
			uiUpdate();

			// The avatar is fetched only when none is set, so an avatar passed to apply earlier is
			// kept.
			if(_avatar == null)
			{
				_avatar = Singleton<Account>.instance.activeAvatar;
			}

			// The backup is taken before apply, because apply rebuilds the grid and selects a
			// slot, which tries a costume on the avatar.
			_avatar.backUpCurrentCostumeItem();

			apply(_avatar);

			// The toggle shows the avatar's saved hide state and that state is also kept for
			// comparison on deactivation. The equip-hide toggle is cleared so gevHideEquip below
			// shows the weapon.
			_prevIsHideCostume = guiLinker.costumeHideToggle.value = _avatar.isCostumeHide;
			guiLinker.equipHideToggle.value = false;

			DialogLobby.instance.detailCameraOpen();

			// 코스튬 카메라 변경
			changeCostumeMode(CloseupCameraType.Costume, true);

			// 무기 숨김 해제
			gevHideEquip();
		}

		public override void onDeactivateDialogMenu()
		{
			base.onDeactivateDialogMenu();

			// Setting the mode to none lets the next activation's changeCostumeMode(Costume) pass
			// its same-mode check.
			_costumeCameraType = CloseupCameraType.none;

			DialogLobby.instance.closeupCameraMove(CloseupCameraType.none);

			_selectCostume = null;

			// The hide state is sent to the server once here, not on every toggle click.
			if(_prevIsHideCostume != guiLinker.costumeHideToggle.value)
			{
				reqCostumeHideInfo();
			}

			// Removes the tried-on costume, then respawns the local player and refreshes battle
			// power. The shop watcher stops and its pending time is cleared, so the next
			// activation starts without a stale boundary.
			_avatar.unwearShopCostume();

			MonoSingleton<SquareManager>.instance.respawnLocalPlayer(true);

			MonoSingleton<ContentManager>.instance.changedBattlePower(_avatar);

			// 코스튬 상점 업데이트 코루틴 종료
			stopUpdateCostume();

			// 업데이트 시간 리셋
			_updateCostumeTime = DateTime.MinValue;

			DialogLobby.instance.detailCameraClose();

			gameObject.SetActive(false);
		}
		
		public override void backFromOtherDialogMenu ()
		{
			base.backFromOtherDialogMenu ();
		}
		
		protected override void uiUpdate()
		{
			base.uiUpdate();
		}

		#endregion

		#region Public methods
		/// <summary>
		/// A null avatar is ignored and the current one is kept. Otherwise the grid is rebuilt for
		/// the given avatar's job.
		/// </summary>
		public void apply(Avatar avatar)
		{
			if(avatar != null)
			{
				_avatar = avatar;
				updateCostumeItem();
			}
		}

		public void showDetachedResult(PrefixScroll prefix, sbyte slot)
		{
			// Power is read before the prefix leaves the costume so the alert shows the detach
			// effect. The scroll goes back to the prefix inventory, then the grid and stats
			// refresh before the new power is read.
			_beforeBattlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(_avatar);

			// 착용중인 코스튬에 옵션을 해제.
			_selectCostume.prefixSlot.detachPrefix(slot);

			// 인벤토리에 해제된 스크롤을 추가
			Singleton<Account>.instance.prefixInventory.addScroll(prefix);

			// Rebuilding keeps the current selection, because firstItemSelect looks for the slot
			// with the same costume group code.
			updateCostumeItem();

			_avatar.updateStats(DialogLobby.instance.getCloseupPlayer(), true, false);

			int power = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(_avatar);
			
			AlertMessage.showCombatPower(power - _beforeBattlePower);
		}

		public void showattachedResult()
		{
			updateCostumeItem();
			_avatar.updateStats(DialogLobby.instance.getCloseupPlayer(), true, false);
		}


		public void updateCostumeItem()
		{
			// The grid is rebuilt in two passes. Shop entries come first, then owned costumes that
			// no shop slot already shows. After that the slots are renamed for sorting,
			// repositioned and a slot is selected.
			gridController.removeAllItem();

			CostumeItem[] costumes = Singleton<Account>.instance.costumeInventory.getCostumes();

			List<ShopItemInfo> list = Singleton<Account>.instance.costumeList;
			
			for (int i = 0; i < list.Count; i++)
			{
				ShopItemTemplate shopTemplate = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.
					instance.getTemplate(list[i].shopItemDataCode);
				
				CostumeTemplate template = BaseDataTable<CostumeTable, CostumeTemplate, DataCode.Value>.
					instance.getTemplate(shopTemplate.targetItemCode);
				
				// Costumes of other jobs are left out in both passes.
				if (template.jobType != _avatar.jobType)
					continue;

				int costumeGroupCode = CostumeCode.getCostumeGroupCode(template.costumeCode);

				// An owned costume of the same group stands in for the shop entry, so the slot
				// shows the owned item. Otherwise an unowned CostumeItem is built from the
				// template for preview.
				CostumeItem item = Singleton<Account>.instance.costumeInventory.getCostumeFromInventory(costumeGroupCode);

				if (item == null)
				{
					item = new CostumeItem(template, null, false);
				}

				// Only entries on sale at the current server time get a slot.
				if (list[i].isOnShop(TimeManager.serverTimeUTC) == true)
				{
					addCostumeItem(item, list[i]);
				}

				// Entries not on sale yet still feed the boundary search, so a future start time
				// is tracked and the grid is rebuilt when that item appears.
				costumeUpdateTime(list[i]);
			}
			
			List<Transform> gridList = gridController.grid.GetChildList();
			
			// For each owned costume of the job, every slot is checked by item code. A matching
			// slot is marked as owned; with no match the costume gets its own slot without shop
			// info.
			for (int i = 0; i < costumes.Length; i++)
			{
				if (costumes[i].costumeTemplate.jobType != _avatar.jobType)
					continue;
				
				bool isEquip = false;
				
				for (int j = 0; j < gridList.Count; j++)
				{
					CostumeGridItemSlot costumeInfo = gridList[j].GetComponent<CostumeGridItemSlot>();
					
					if (costumes[i].itemCode == costumeInfo._costumeItem.itemCode)
					{
						isEquip = true;
						costumeInfo.isHasCostume = true;
					}
				}
				
				// 이미 상점 그리드에 추가된 코스튬은 리스트에서 삭제한다.
				if (isEquip == false)
				{
					// A slot without shop info makes itemClicked look up the shop template by the
					// costume's item code.
					addCostumeItem(costumes[i], null);
				}
			}
			
			sortCostumeItem();
			
			gridController.reposition();
			
			firstItemSelect();

			// 상점 상품 정보 갱신 코루틴 생성
			if (_updateCostumeTime != DateTime.MinValue)
			{
				// Any running watcher is stopped first so only one polls. _updateCostumeTime is
				// not reset here, so it keeps the earliest boundary seen so far.
				stopUpdateCostume();
				_updateCostume = StartCoroutine(checkUpdateCostumeItem());
			}
		}

		void sortCostumeItem()
		{
			// Renames slots to carry a rank: limited 0001 and up, sale 1000 and up, hot 2000 and
			// up, new 3000 and up, owned but not equipped 4000 and up, other unowned 5000 and up.
			// The counter rises only when a slot is renamed.
			int count = 1;
			
			List<Transform> children = gridController.grid.GetChildList();

			for (int i = 0; i < children.Count; i++)
			{
				GameObject go = children[i].gameObject;
				
				// 이름 변경
				CostumeGridItemSlot costumeInfo = go.GetComponent<CostumeGridItemSlot>();
				
				// Slots already marked sorted, and owned or unowned slots with isEquip set, keep
				// their current names.
				if (costumeInfo.sorted == true)
					continue;

				if (costumeInfo.isHasCostume == false)
				{
					// 한정판 슬롯은 최상 1번째 칸에 추가한다.
					if (costumeInfo.isLimitedCostume())
					{
						// Example: a limited slot found first gets count 1, giving
						// CostumeGridItemSlot0001. A sale slot found next gets 1000 + 2, giving
						// CostumeGridItemSlot1002. D4 keeps the limited numbers at four digits
						// like the others.
						go.name = string.Format("CostumeGridItemSlot{0:D4}", count++);
					}
					else if (costumeInfo.isSaleCostume())
					{
						go.name = string.Format("CostumeGridItemSlot{0}", 1000 + count++);
					}
					else if (costumeInfo.isHotCostume())
					{
						go.name = string.Format("CostumeGridItemSlot{0}", 2000 + count++);
					}
					else if (costumeInfo.isNewCostume())
					{
						go.name = string.Format("CostumeGridItemSlot{0}", 3000 + count++);
					}
					else if (costumeInfo.isEquip == false)
					{
						go.name = string.Format("CostumeGridItemSlot{0}", 5000 + count++);
					}
				}
				else if (costumeInfo.isEquip == false)
				{
					// Owned costumes that are not equipped rank after every unowned group except
					// the last.
					go.name = string.Format("CostumeGridItemSlot{0}", 4000 + count++);
				}
			}
		}

		void firstItemSelect()
		{
			// With no selection, the first slot is clicked. Otherwise the first slot with the same
			// costume group code is clicked. If no slot matches, nothing is selected.
			List<Transform> children = gridController.grid.GetChildList();

			for (int i = 0; i < children.Count; i++)
			{
				GameObject go = children[i].gameObject;
				
				CostumeGridItemSlot costumeInfo = go.GetComponent<CostumeGridItemSlot>();
				
				// A stale selection from another job or a removed item leaves no slot chosen and
				// the info panel unchanged.
				if (_selectCostume != null && _selectCostume.costumeGroupCode != costumeInfo._costumeItem.costumeGroupCode)
				{
					continue;
				}

				costumeInfo.gevItemClicked();

				// The grid scrolls to the chosen slot only when it has more than four children.
				if (children.Count > 4)
				{
					moveView(i);
				}

				return;
			}
		}
		#endregion

		#region Private methods
		void costumeUpdateTime(ShopItemInfo shopinfo)
		{
			// All four times are offered. setUpdateCostumeTime drops any that are already past.
			if (shopinfo.hasStartEndTime || shopinfo.hasDiscount)
			{
				setUpdateCostumeTime(shopinfo.startTime);
				setUpdateCostumeTime(shopinfo.endTime);
				setUpdateCostumeTime(shopinfo.discountStartTime);
				setUpdateCostumeTime(shopinfo.discountEndTime);
			}
		}
		
		void setUpdateCostumeTime(DateTime shoptime)
		{
			// Shop times are compared against server UTC converted to local time, so they are
			// treated as local times.
			DateTime now = TimeManager.serverTimeUTC.ToLocalTime();
			
			if (shoptime <= now)
				return;
			
			// Keeps the minimum of the future times. Example: now 10:00 and candidates 09:00,
			// 12:00, 11:00 gives 11:00, since 09:00 is past.
			if (_updateCostumeTime == DateTime.MinValue)
				_updateCostumeTime = shoptime;
			else if (_updateCostumeTime > shoptime)
				_updateCostumeTime = shoptime;
		}

		void costumeTooltipUpdate(ShopItemInfo shopitem)
		{
			// Needs _selectCostume to be set. The sale display runs after the button display on
			// purpose, because it replaces the price text with the discounted price.
			CostumeTemplate template = _selectCostume.costumeTemplate;
			
			// 코스튬 정보
			guiLinker.costumeDescription.text = L10n.getDataCodeDesc(template.costumeCode);
			guiLinker.costumeName.text = L10n.getDataCodeName(_selectCostume.itemCode);
			guiLinker.costumeJop.text = JobType.getCostumeByJobName(template.jobType);
			guiLinker.costumeImage.atlas = ContentHelper.Item.getAtlas(_selectCostume.itemCode);
			guiLinker.costumeImage.spriteName = ContentHelper.Item.getIconName(_selectCostume.itemCode);
			guiLinker.costumeImageGrade.spriteName = ContentHelper.Item.getGradeSpriteName(_selectCostume.itemCode);
			
			// 버튼 정보
			displayButtonInfo(template);
			
			// 옵션 정보
			displayOptionInfo();
			
			// 프리픽스 정보
			displayPrefixInfo();
			
			// 기간 한정 정보
			displayLimitedInfo(shopitem);
			
			// 쿠폰 정보
			displaySaleInfo(shopitem);
		}

		void displayButtonInfo(CostumeTemplate template)
		{
			bool isRealMoneyitem;

			// Ownership is checked by costume code. Owned costumes show Equip, plus Enhance for
			// basic ones. Unowned costumes show only Buy.
			bool hasCostume = Singleton<Account>.instance.costumeInventory.hasCostume(template.costumeCode);
			
			// 구매/착용 버튼
			if (hasCostume)
			{
				guiLinker.buyButton.SetActive(false);
				guiLinker.equipButton.SetActive(true);

				// 강화 기능은 베이직 코스튬만 적용한다.
				guiLinker.enhanceButton.SetActive(_selectCostume.isBasic);

				// 강화 버튼
				guiLinker.enhanceButtonLabel.text = L10n.getText("txt_ui_enhance");
			}
			else
			{
				guiLinker.buyButton.SetActive(true);
				guiLinker.equipButton.SetActive(false);
				guiLinker.enhanceButton.SetActive(false);
			}

			if (_avatar.isCostumeWornByShop(template.costumeCode))
			{
				// 착용 버튼에 스프라이트 변경
				guiLinker.equipButtonSprite.GetComponent<UIButton>().normalSprite = guiLinker.unequipButtonSpriteName;
				guiLinker.equipButtonLable.text = L10n.getText("txt_ui_unequip");
			}
			else
			{
				guiLinker.equipButtonSprite.GetComponent<UIButton>().normalSprite = guiLinker.equipButtonSpriteName;
				guiLinker.equipButtonLable.text = L10n.getText("txt_ui_equip");
			}
			
			// With no shop template the price label and icon are left as the previous selection
			// set them.
			if (_selectShopItemTempate == null)
			{
				return;
			}
			
			// An item counts as a real-money purchase only when its payment method is RealMoney
			// and it has a non-empty product id.
			if (_selectShopItemTempate.paymentMethod == PaymentMethod.RealMoney &&
			    string.IsNullOrEmpty(_selectShopItemTempate.productId) == false)
				isRealMoneyitem = true;
			else
				isRealMoneyitem = false;

			// 인앱 결제 아이템일 경우 인앱 결제 정보 표시
			if (isRealMoneyitem == true)
			{
				guiLinker.costumePrice.text = ContentHelper.Etc.inAppPurchaseProductInfo(_selectShopItemTempate);
				// The store's product text replaces the price, centred at x = 0, and the currency
				// icon is hidden.
				guiLinker.costumePrice.transform.localPosition = new Vector3(0, _priceInitPos.y, _priceInitPos.z);
			}
			else
			{
				// 판매가격
				guiLinker.costumePrice.text = L10n.toIntString<uint>(_selectShopItemTempate.itemCost);
				guiLinker.costumePriceIcon.spriteName = IconPayment.getPaymentIcon(_selectShopItemTempate.paymentMethod);
				guiLinker.costumePrice.transform.localPosition = _priceInitPos;
			}

			guiLinker.costumePriceIcon.gameObject.SetActive(!isRealMoneyitem);
		}

		void displayOptionInfo()
		{
			// j walks every option buff of the template, while i counts only valid ones. Valid
			// options fill the labels from the first one onward with no gaps, and the remaining
			// labels are hidden.
			int i;
			int j;
			int optioncount;
			DataCode.Value optioncode;

			// 옵션 표시하기.
			for (i = 0, j = 0, optioncount = _selectCostume.costumeTemplate.optionBuffs.Count; j < optioncount; j++)
			{
				optioncode = _selectCostume.costumeTemplate.optionBuffs[j].buffCode;

				if (!DataCode.isValid(optioncode))
				{
					continue;
				}
				guiLinker.costumeOption[i].text = L10n.parseDescText(optioncode, 0, Colors.normalColor);
				guiLinker.costumeOption[i].gameObject.SetActive(true);
				i++;
			}

			// 나머지 숨기기.
			for (; i < guiLinker.costumeOption.Length; i++)
			{
				// Example: three buffs with the middle one invalid fill labels 0 and 1; labels 2
				// and up are hidden.
				guiLinker.costumeOption[i].gameObject.SetActive(false);
			}
		}

		void displayPrefixInfo()
		{
			// One entry per prefix UI element, indexed the same as the costume's prefix slots.
			for (int i = 0; i < guiLinker.prefixInfo.Length; i++)
			{
				updatePrefixUi(i, guiLinker.prefixInfo[i], _selectCostume.prefixSlot);
			}
			
			guiLinker.prefixLock.SetActive(_selectCostume.isBasic);
		}

		void displayLimitedInfo(ShopItemInfo info)
		{
			// Without shop info, as for owned costumes with no shop entry, the limited-time bar is
			// hidden.
			if (info == null)
			{
				guiLinker.limitedObject.SetActive(false);
				return;
			}
			
			// The bar shows only for a time-boxed entry that is on sale now and not yet owned.
			if (info.hasStartEndTime == false || info.isOnShop(TimeManager.serverTimeUTC) == false || Singleton<Account>.instance.costumeInventory.hasCostume(_selectCostume.itemCode) == true)
			{
				guiLinker.limitedObject.SetActive(false);
				return;
			}
			
			guiLinker.limitedObject.SetActive(true);
			setProgressbarInfo(info.startTime, info.endTime, guiLinker.limitedBar, guiLinker.limitedDateLabel);
		}

		void displaySaleInfo(ShopItemInfo info)
		{
			// The sale block shows only for an unowned item whose discount window is open at the
			// current server time.
			if (info == null || info.hasDiscount == false || info.isOnDiscount(TimeManager.serverTimeUTC) == false ||
			    Singleton<Account>.instance.costumeInventory.hasCostume(_selectCostume.itemCode))
			{
				guiLinker.saleObject.SetActive(false);
				return;
			}

			// Discounted price is floor(cost × (100 − discount) / 100). Example: cost 999 at 15
			// percent gives 849.15, shown as 849.
			guiLinker.costumePrice.text = Mathf.FloorToInt(_selectShopItemTempate.itemCost * ((100f - info.discount) / 100f)).ToString();
			guiLinker.saleObject.SetActive(true);
			guiLinker.saleValue.text = string.Format("{0}{1}", info.discount.ToString(), "%");
			
			setProgressbarInfo(info.discountStartTime, info.discountEndTime, guiLinker.saledBar, guiLinker.saleDateLabel);
		}

		private void setProgressbarInfo(DateTime starttime, DateTime endtime, UIProgressBar progressbar, UILabel date)
		{
			// The bar shows the fraction of the window still left. Example: a 10-day window with 5
			// days remaining gives 5 / 10 = 0.5. The label shows the remaining days, hours and
			// minutes.
			TimeSpan targetTimeSpan = endtime - starttime;
			
			TimeSpan nowTimeSpan = endtime - TimeManager.serverTimeUTC.ToLocalTime();
			
			float value = (1f * nowTimeSpan.Ticks) / (1f * targetTimeSpan.Ticks);
			
			progressbar.value = value;

			date.text = string.Format("{0}\n{1} {2} {3}", L10n.getText("txt_ui_remain_time"),
			                          string.Format(L10n.getText("txt_ui_timetype_day"), nowTimeSpan.Days),
			                          string.Format(L10n.getText("txt_ui_timetype_hour"), nowTimeSpan.Hours),
			                          string.Format(L10n.getText("txt_ui_timetype_min"), nowTimeSpan.Minutes));
		}
		
		void updatePrefixUi(int index, GUIPrefixInfo guiLinker, ItemPrefixSlot itemPrefixSlot)
		{
			// The guiLinker parameter hides the field of the same name, so every write here goes
			// to one prefix row.
			if (itemPrefixSlot.isPrefixSlotIsFilled(index) == false)
			{
				// prefix data가 없을 경우 비어있는 정보를 보여주기 위해서 사용
				guiLinker.prefixName.text = string.Empty;
				guiLinker.prefixContents.text = string.Empty;

				// An empty slot shows an empty scroll icon, a plus attach sprite and a guide line.
				// The guide tells owners to attach a prefix and non-owners to buy first.
				guiLinker.prefixImage.atlas = MonoSingleton<ResourceManager>.instance.loadAtlas("etcitem");
				guiLinker.prefixImage.spriteName = "PrefixScrollEmpty";

				// The grade sprite is hidden by scaling it to zero; a filled slot restores scale
				// one.
				guiLinker.prefixGrade.transform.localScale = Vector.zero3;
				guiLinker.prefixGrade.spriteName = "empty";

				guiLinker.prefixAttach.spriteName = "B_Plus";
				guiLinker.prefixBless.gameObject.SetActive(false);

				guiLinker.prefixGuide.gameObject.SetActive(true);

				if (Singleton<Account>.instance.costumeInventory.hasCostume(_selectCostume.itemCode))
				{
					guiLinker.prefixGuide.text = L10n.getText("txt_ui_prefix_attach_guide");
				}
				else
				{
					guiLinker.prefixGuide.text = L10n.getText("txt_ui_costume_prefix_equip_after_buy");
				}

				return;
			}

			// 장착되어서 프리픽스가 있을 경우.
			PrefixData prefixData = new PrefixData(itemPrefixSlot.prefix[index].asDataCode, 0,
			                                       itemPrefixSlot.prefix[index].blessedType);
			
			// A filled slot shows the prefix name, icon and grade, plus a minus sprite for
			// detaching.
			guiLinker.prefixName.text = prefixData.getNameWithLevel();
			guiLinker.prefixImage.atlas = ContentHelper.Item.getAtlas(prefixData.prefixCode);
			guiLinker.prefixImage.spriteName = ContentHelper.Item.getIconName(prefixData.prefixCode);

			guiLinker.prefixGrade.transform.localScale = Vector.one3;
			guiLinker.prefixGrade.spriteName = ContentHelper.Item.getGradeSpriteName(prefixData.prefixCode);

			guiLinker.prefixGuide.gameObject.SetActive(false);
			guiLinker.prefixAttach.spriteName = "B_Minus";
			
			// A blessedType of 0 is a normal scroll. Any other value uses the blessed description
			// and shows the bless marker tinted for that prefix.
			if (prefixData.blessedType == 0)
			{
				guiLinker.prefixContents.text = prefixData.getBuffdesc(prefixData.prefixCode);
				guiLinker.prefixBless.gameObject.SetActive(false);
			}
			else
			{
				// 축복된 주문서일 경우에는 별도의 UI를 표기
				guiLinker.prefixContents.text = prefixData.getBlessedBuffDesc(prefixData.prefixCode);
				
				guiLinker.prefixBless.gameObject.SetActive(true);
				guiLinker.prefixBless.color = PrefixCode.getBlessedScrollColor(prefixData.prefixCode);
			}
		}

		private bool checkPrice(DataCode.Value itemCode)
		{
			// Looks up the shop entry by code and checks the account can pay its cost in its
			// payment method. If not, it shows the not-enough-payment message and returns false.
			ShopItemTemplate shopItemTemplate = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(itemCode);

			bool enoughGold = Singleton<Account>.instance.hasEnoughPayment(shopItemTemplate.paymentMethod, shopItemTemplate.itemCost);

			if (!enoughGold)
			{
				Singleton<Account>.instance.notEnoughPaymentMessage(shopItemTemplate.paymentMethod);
			}

			return enoughGold;
		}

		void purchaseItem(ShopItemTemplate template)
		{
			// The balance check runs before either purchase path, including the real-money one.
			if(false == checkPrice(template.shopItemCode))
			{
				return;
			}

			// Real-money items go to the in-app purchase manager. Other items go to the server buy
			// request.
			if(template.isRealMoneyItem == true)
			{
				reqBuyCustumeByRealMoney(template, template.paymentMethod, template.itemCost);
			}
			else
			{
				reqBuyCostume(template.shopItemCode, template.paymentMethod, template.itemCost);
			}
		}
		
		void addCostumeItem(CostumeItem item, ShopItemInfo shopitem)
		{
			// Each new slot subscribes itemClicked to its callback and then receives its costume
			// and shop info.
			GameObject go = gridController.addItem();
			CostumeGridItemSlot gridinfo = go.GetComponent<CostumeGridItemSlot>();
			gridinfo.callback += itemClicked;
			gridinfo.apply(item, shopitem);
		}

		void itemClicked(CostumeItem item, ShopItemInfo shopitem)
		{
			// Selection state here drives every display and button handler that follows.
			_selectCostume = item;

			// A slot with shop info resolves its template by shop item code. An owned-only slot
			// looks it up by the costume's item code, and that lookup can give null, which
			// displayButtonInfo handles.
			if (shopitem != null)
				_selectShopItemTempate = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate((DataCode.Value)shopitem.shopItemCode);
			else
				_selectShopItemTempate = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getShopItemTemplateByTargetcode(item.itemCode);

			// Tries the costume on by group code as a preview. onDeactivateDialogMenu removes it
			// with unwearShopCostume.
			_avatar.wearShopCostume(_selectCostume.costumeGroupCode);

			DialogLobby.instance.detailCameraOpen();

			costumeTooltipUpdate(shopitem);
			// Clears the selected effect on every slot in the grid.
			disableSelectedEffect();

			gevHideEquip();	// 코스튬 선택과 동시에 무기 숨김을 해제 한다.
		}

		void disableSelectedEffect()
		{
			foreach (Transform child in gridController.grid.GetChildList())
			{
				CostumeGridItemSlot costumeItem = child.gameObject.GetComponent<CostumeGridItemSlot>();
				costumeItem.enableSelectedEffect(false);
			}
		}

		void openTooltip()
		{
			// The tooltip opens only for owned costumes; unowned ones do nothing.
			bool alreadyEquip = Singleton<Account>.instance.costumeInventory.hasCostume(_selectCostume.itemCode);

			if (!alreadyEquip)
				return;

			tooltipController.displayCostume(_selectCostume,
			                                 TooltipSource.CostumeManager,
			                                 DialogLobby.instance.getCloseupPlayer(), _avatar, callbackUpdate);
		}

		void callbackUpdate(bool enable)
		{
 			// Tooltip changes refresh the grid and the close-up stats the same way an attach does.
 			showattachedResult();
		}
		
		void callbackEnhanceResult()
		{
			// If the enhanced costume is the one being worn, the avatar switches to its next-grade
			// item, when there is one.
			if (_avatar.isCostumeWorn(_selectCostume.itemCode))
			{
				CostumeItem nextCostume = _selectCostume.getNextGradeItem();

				if (nextCostume != null)
				{
					_avatar.wearCostume(nextCostume.itemCode);
				}
			}

			// Stats are refreshed before the grid and the power read, so the alert shows the
			// change since gevEnhanceCostume captured power.
			_avatar.updateStats(DialogLobby.instance.getCloseupPlayer(), true, false);

			updateCostumeItem();

			int power = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(_avatar);
			AlertMessage.showCombatPower(power - _beforeBattlePower);
		}
		
		void reqDetachPrefix(PrefixSlot slot, PaymentMethod paymentMethod)
		{
			MonoSingleton<ContentManager>.instance.reqDetachPrefixCostume(this, _selectCostume.itemCode, slot, paymentMethod);
		}
		
		void detachPrifix(PrefixSlot slot)
		{
			// The prefix name is read from the row already on screen. The grade comes from the
			// prefix table for the scroll in that slot, so the slot must be filled.
			string prefixName = guiLinker.prefixInfo[(int)slot].prefixName.text;
			
			int prefixGrade = BaseDataTable<PrefixTable, PrefixTemplate, DataCode.Value>.instance.
				getTemplate(_selectCostume.prefixSlot.prefix[(int)slot].asDataCode).grade;

			string inCode = string.Format("{0} {1}", prefixName, L10n.getText("txt_prefix_detach_msg"));
			
			// Detach costs are read from properties keyed by grade. Example: grade 3 reads
			// cost.prefix_detach_subcash_3 and cost.prefix_detach_cash_3.
			MonoSingleton<CommonPayBox>.instance.multiplePurchaseTextOnly
				(PaymentMethod.SubCash, PropertyTable.getUint32("cost.prefix_detach_subcash_" + prefixGrade),
				 PaymentMethod.Cash, PropertyTable.getUint32("cost.prefix_detach_cash_" + prefixGrade), 
			     L10n.getText("txt_ui_purchase_prefix_detach"), inCode,
				 delegate(PaymentMessageBoxAction clickedType)
			     {
				// The first payment option pays in SubCash and the second in Cash; any other
				// action sends no request.
				if (clickedType == PaymentMessageBoxAction.UsePaymentType1)
				{
					reqDetachPrefix(slot, PaymentMethod.SubCash);
				}
				else if (clickedType == PaymentMessageBoxAction.UsePaymentType2)
				{
					reqDetachPrefix(slot, PaymentMethod.Cash);
				}
					});
		}

		void moveView(int index)
		{
			// Example: start x 0, cell width 100, index 6 gives x = −600, and the panel springs
			// there at strength 8.
			float x = _gridInitPos.x - (gridController.grid.cellWidth * index);
			SpringPanel.Begin(_gridMovePanel.gameObject, new Vector2(x, _gridInitPos.y), 8f);
		}

		IEnumerator checkUpdateCostumeItem()
		{
			// Checks once a second whether the pending boundary has passed.
			WaitForSeconds wait = new WaitForSeconds(1f);
			
			while(true)
			{
				yield return wait;

				// When the boundary passes, the pending time and the selection are cleared. The
				// rebuild then selects the first slot and may start a new watcher for the next
				// boundary, and this one ends.
				if (_updateCostumeTime < TimeManager.serverTimeUTC.ToLocalTime())
				{
					_updateCostumeTime = DateTime.MinValue;
					_selectCostume = null;
					updateCostumeItem();
					yield break;
				}
			}
		}

		private void stopUpdateCostume()
		{
			// Safe to call when no watcher runs, and it always clears the handle.
			if (_updateCostume != null)
				StopCoroutine(_updateCostume);

			_updateCostume = null;
		}

		void enableZoomBar()
		{
			if (_costumeCameraType == CloseupCameraType.Player)
			{
			}
		}

		void playerMode()
		{
			changeCostumeMode(CloseupCameraType.Player);
		}
		
		void costumeMode()
		{
			changeCostumeMode(CloseupCameraType.Costume);
		}

		void changeCostumeMode(CloseupCameraType type, bool force = false)
		{
			// A repeat request for the current mode returns here even when force is true. force is
			// passed only to the camera move.
			if (_costumeCameraType == type)
				return;
			
			_costumeCameraType = type;

			// Costume mode plays the IN animation, leaves the side arrow unflipped, activates the
			// dialog UI and shows the bottom-left controls. Player mode does the opposite and
			// shows the back button.
			bool isCostumeMode = (type == CloseupCameraType.Costume);

			string aniname = (isCostumeMode == true) ? "CostumeMenu_IN" : "CostumeMenu_OUT";
			
			guiBottom.sideArrow.flip = (isCostumeMode == true) ? UIBasicSprite.Flip.Nothing : UIBasicSprite.Flip.Horizontally;

			guiBottom.sideAnimation.Play(aniname);
			
			getDialogUI().activate(isCostumeMode);
			
			showBottomLeftUI(isCostumeMode);

			// enableZoomBar is handed to the camera move as its callback.
			DialogLobby.instance.closeupCameraMove(type, enableZoomBar, force);
		}

		void showBottomLeftUI(bool show)
		{
			// The hide toggles and description share visibility, while the back button shows only
			// when they are hidden.
			guiLinker.equipHide.SetActive(show);
			guiLinker.costumeHide.SetActive(show);
			guiLinker.costumeDescription.gameObject.SetActive(show);
			guiLinker.backButton.gameObject.SetActive(!show);
		}
		#endregion

		#region Events.
		public void gevBuyCostume()
		{
			// Buying needs a shop template for the selected slot, so owned-only costumes without
			// one can't be bought here.
			if (_selectShopItemTempate == null)
				return;
			
			ShopItemTemplate template = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.
				instance.getTemplate(_selectShopItemTempate.shopItemCode);

			MonoSingleton<CommonPayBox>.instance.purchaseCostume(_selectCostume, template.paymentMethod,
			                                                     template.itemCost,
			                                                     L10n.getText("txt_ui_purchase_costume"),
			                                                     L10n.getDataCodeName(_selectShopItemTempate.shopItemCode),
			                                                     (value) =>
			{
				// Only the first payment option buys. The template passed is the field's value
				// when the confirm box returns.
				if (value == PaymentMessageBoxAction.UsePaymentType1)
				{
					purchaseItem(_selectShopItemTempate);
				}
			}, ContentHelper.Etc.inAppPurchaseProductInfo(_selectShopItemTempate));
		}

		public void gevEnhanceCostume()
		{
			// Power is captured before the enhance menu opens, and callbackEnhanceResult reports
			// the difference once enhancing finishes.
			_beforeBattlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(_avatar);
			_costumeEnhance = tooltipController.openCostumeEnhance();
			_costumeEnhance.openEnhanceMenu(_selectCostume);
			_costumeEnhance.setCallbackUpdate(callbackEnhanceResult);
		}
		
		public void gevEquipCostume()
		{
			// The same isCostumeWornByShop check that labels the button decides whether this
			// unwears or wears.
			_beforeBattlePower = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(_avatar);

			// 착용 코스튬 해제.
			if (_avatar.isCostumeWornByShop(_selectCostume.costumeTemplate.costumeCode))
			{
				reqUnwearCostume(_avatar);
				return;
			}

			// 새 코스튬 착용.
			reqWearCostume(_avatar, _selectCostume.costumeTemplate.costumeCode);
		}
		
		public void gevPrefixFirst()
		{
			// Both prefix slots open the same costume tooltip.
			openTooltip();
		}
		
		public void gevPrefixSecond()
		{
			openTooltip();
		}
		
		public void gevCheckHideCostume()
		{
			// Only the local avatar state changes here; the server hears of it on deactivation
			// through reqCostumeHideInfo. apply then rebuilds the grid.
			_avatar.setCostumeHide(guiLinker.costumeHideToggle.value);
			apply(_avatar);
		}

		public void gevChangeMode()
		{
			// Flips between costume and player camera modes.
			if (_costumeCameraType == CloseupCameraType.Costume)
			{
				playerMode();
			}
			else
			{
				costumeMode();
			}
		}
		
		public void gevProgressbar()
		{

		}

		public void gevHideEquip()
		{
			// Toggle off moves the weapon into its emotion position and plays the close-up
			// animation. Toggle on reverts the weapon. Both interrupt the current animation and
			// set the camera type from the toggle.
			bool hide = guiLinker.equipHideToggle.value;
			Player player = DialogLobby.instance.getCloseupPlayer();

			Camera camera = DialogLobby.instance.getCloseupCamera();
			CameraPitchZoom czoom = camera.GetComponent<CameraPitchZoom>();

			if (player == null)
			{
				return;
			}
			
			if (hide == false)
			{				
				player.changeWeaponPositionForEmotion();
				player.cachedCharacterAnimation.closeUp();
			}
			else
			{
				player.revertWeaponPositionFromEmotion();
			}

			player.cachedCharacterAnimation.interrupt(true);

			czoom.setCameraType(hide);
		}

		/**
		 * 서버에 코스튬 착용 해제 전문을 던진다.
		 */	
		void reqUnwearCostume(AvatarBase avatar)
		{
			// Unwears on the server. On success the avatar is updated locally and a respawn
			// message goes out; on failure the error action is given the retry callback.
			MonoSingleton<SessionManager>.instance.unequipCostume(Singleton<Account>.instance.id, avatar.id,
			                                                      delegate(RequestResultCode requestResultCode, 
			         PublicResult value,
			         System.Action retryCallback)
			    {
				if (SessionManager.isOK(requestResultCode) == true)
				{
					// 코스튬 착용 해제.
					avatar.unwearCostume();

					MonoSingleton<ChatManager>.instance.sendRespwanMessage();
				}
				else
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
				}

				// 코스튬 능력치 적용.
				avatar.updateStats(DialogLobby.instance.getCloseupPlayer());

				// Stats, grid and power alert refresh after success or failure alike. Power is
				// read from the account's active avatar, not the avatar argument.
				updateCostumeItem();

				int power = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(Singleton<Account>.instance.activeAvatar);

				AlertMessage.showCombatPower(power - _beforeBattlePower);
			});
		}
		#endregion

		#region Used network methods.
		/// <summary>
		/// 새 코스튬 착용하기.
		/// </summary>
		/// <param name='avatar'>
		/// Avatar.
		/// </param>
		/// <param name='costumeCode'>
		/// Costume code.
		/// </param>
		private void reqWearCostume(AvatarBase avatar, DataCode.Value costumeCode)
		{
			// The costume that is finally worn is the code from the server reply, not the
			// requested code.
			MonoSingleton<SessionManager>.instance.equipCostume(
				Singleton<Account>.instance.id, avatar.id, costumeCode,
				delegate(
					RequestResultCode requestResultCode, 
					Rs2.Protocol.EquipCostumeResult value, 
					System.Action retryCallback)
				{
					if (SessionManager.isOK(requestResultCode) == true)
					{
						// 코스튬 착용.
						avatar.wearCostume(value.costume_code);

						MonoSingleton<ChatManager>.instance.sendRespwanMessage();
					}
					else
					{
						MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
					}

					// 코스튬 능력치 적용.
					avatar.updateStats(DialogLobby.instance.getCloseupPlayer());

					// As with unwearing, the refresh and power alert run even after a failed
					// request.
					updateCostumeItem();

					int power = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(Singleton<Account>.instance.activeAvatar);
					
					AlertMessage.showCombatPower(power - _beforeBattlePower);
				}
				);

		}
		
		private void reqBuyCostume(DataCode.Value shopItemCode, PaymentMethod paymentMethod, uint cost)
		{
			ConsumableItemType.Value itemType;

			MonoSingleton<SessionManager>.instance.buyItem(
				Singleton<Account>.instance.id, Singleton<Account>.instance.activeAvatar.id,
				shopItemCode, paymentMethod, cost,
				delegate(RequestResultCode requestResultCode, ShopItemResult value, System.Action retryCallback)
				{
					if (SessionManager.isOK(requestResultCode) == true)
					{
						// SubCash and Cash purchases count as Cash for the game config, and any
						// other method counts as Gold.
						switch (paymentMethod)
						{
						case PaymentMethod.SubCash:
						case PaymentMethod.Cash:
							itemType = ConsumableItemType.Value.Cash;
							break;
							
						default:
							itemType = ConsumableItemType.Value.Gold;
							break;
						}
					}
					else
					{
						// A failed buy returns here, so no config push or inventory change
						// happens.
						MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
						return;
					}
					
					// The grid is rebuilt only once the bought item has been added to the
					// inventory, so the new slot shows as owned.
					MonoSingleton<ContentManager>.instance.pushGameConfigToUse(itemType, cost);
					
					Singleton<Account>.instance.addPurchasedItemToInventory(value.item, delegate()
					                                                        {
						updateCostumeItem();
					});
				});
		}

		private void reqBuyCustumeByRealMoney(ShopItemTemplate template, PaymentMethod paymentMethod, uint itemCost)
		{
			// Only the template goes to the in-app purchase manager.
			Singleton<InAppPurchaseManager>.instance.purchase(template);
		}

		/// 현재 코스튬을 숨김 상태인지 서버에 보고.
		private void reqCostumeHideInfo()
		{
			// The toggle is sent as 1 for hidden and 0 for shown. On success a respawn message is
			// sent; on failure the error action runs with no retry.
			int state = guiLinker.costumeHideToggle.value ? 1 : 0;

			MonoSingleton<SessionManager>.instance.viewCostume(
				Singleton<Account>.instance.id, Singleton<Account>.instance.activeAvatar.id, (short)state,
				delegate(RequestResultCode requestResultCode, PublicResult value, System.Action retryCallback)
				{
					if (SessionManager.isOK(requestResultCode) == true)
					{
						// 코스튬 숨김 여부가 변경됨.
						// 전투력 새로고침 알림.
						MonoSingleton<ChatManager>.instance.sendRespwanMessage();
					}
					else
					{
						MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, null, null);
					}
				});
		}
		#endregion
	}
}
