/*
 * A dialog lists the first floor of each tower as grid items, lets the player enter a tower or
 * reset its cleared floors, and keeps key-count and reset-timer labels current. Activation loads
 * the tower list once, then updateContents builds or refreshes the items and restarts both label
 * coroutines; deactivation stops them. Item events go to tryEnterTower and tryResetFloor, and a
 * successful reset reruns updateContents. The public gev handlers scroll the grid, open the key
 * shop popup or open the reset help page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Rs2
{
	public class DialogFiveTowersMenu : DialogBase
	{
		[Serializable]
		public struct GUIFiveTowers
		{
			public UILabel enterCount;
			public GridController grid;
			public UIScrollView scrollView;
			public float scrollAmount;
			public UILabel freeKeyLabel;
			public UILabel chargedKeyLabel;
			public UILabel floorResetLabel;
			public GameObject prefabConsumableItemsPopup;
		}

		[SerializeField]
		private GUIFiveTowers guiLinker;

		/// <summary>
		/// Loaded on first activation only. tryEnterTower reads it at towerId - 1, so its order
		/// must match tower ids counted from 1.
		/// </summary>
		private List<TowerTemplate> towerList;

		/// <summary>
		/// Parallel to towerList by index. Items are created once and reused later, so event
		/// handlers are subscribed only once.
		/// </summary>
		private List<FiveTowerItem> towerItemList = new List<FiveTowerItem>();

		/// <summary>
		/// Kept so the running countdown can be stopped before a restart or when the dialog
		/// deactivates.
		/// </summary>
		private Coroutine _freeKeyCoroutine;

		private GameObject shopConsumableItemsPopupObject;

		private ShopConsumableItemsPopup shopConsumableItemsPopup;

		private Coroutine _resetTimeCoroutine;

		public override void onActivateDialogMenu()
		{
			base.onActivateDialogMenu();
			base.init(L10n.getText("txt_ui_five_towers"), base.gameObject);
			if (towerList == null)
			{
				towerList = BaseDataTable<TowerTable, TowerTemplate, DataCode.Value>.instance.getTowersFirstFloors();
			}
			updateContents();
			guiLinker.scrollView.ResetPosition();
		}

		public override void onDeactivateDialogMenu()
		{
			clearFreeKeyCoroutine();
			clearResetTimeCoroutine();
			base.onDeactivateDialogMenu();
		}

		private void updateContents()
		{
			base.uiUpdate();
			// The reuse branch indexes towerItemList by towerList positions, relying on both lists
			// having the same length since towerList never reloads.
			if (towerItemList.Count > 0)
			{
				for (int j = 0; j < towerList.Count; j++)
				{
					towerItemList[j].setData(towerList[j]);
				}
			}
			else
			{
				for (int i = 0; i < towerList.Count; i++)
				{
					GameObject gameObject = guiLinker.grid.addItem();
					gameObject.name = $"{gameObject.name}_{i}";
					FiveTowerItem component = gameObject.GetComponent<FiveTowerItem>();
					component.eventEnterTower += tryEnterTower;
					component.eventResetFloor += tryResetFloor;
					component.setData(towerList[i]);
					towerItemList.Add(component);
				}
			}
			guiLinker.grid.reposition();
			updateChargedKeyLabel();
			startUpdateFreeKeyLabel();
			startUpdateFloorResetLabel();
		}

		private void tryEnterTower(int towerId)
		{
			if (MonoSingleton<DialogMenuManager>.hasInstance())
			{
				// Ids are 1-based: towerId 3 reads towerList[2].
				TowerTemplate towerTemplate = towerList[towerId - 1];
				if (towerTemplate != null)
				{
					if (null != DialogTowerMenu.instance)
					{
						DialogTowerMenu.instance.clearSelectedFloorInfo();
					}
					MonoSingleton<DialogMenuManager>.instance.openTowerMenu(towerId);
				}
			}
		}

		private void tryResetFloor(int towerId)
		{
			UnityEngine.Debug.LogWarningFormat("DialogFiveTowersMenu : tryResetFloor({0})", towerId);
			// Local floor state changes only after the server reports success; on failure the
			// error handler receives the retry callback.
			MonoSingleton<SessionManager>.instance.resetTower(Singleton<Account>.instance.id, towerId, delegate(RequestResultCode resultCode, Rs2.Protocol.PublicResult result, Action retryCallback)
			{
				if (!SessionManager.isOK(resultCode))
				{
					MonoSingleton<SessionManager>.instance.requestErrorAction(resultCode, retryCallback);
				}
				else
				{
					Singleton<Account>.instance.clearedTowersManager.resetClearedFloor(towerId);
					updateContents();
				}
			});
		}

		private void setScroll(bool isLeft)
		{
			// A negative amount scrolls left, a positive one scrolls right.
			guiLinker.scrollView.Scroll(isLeft ? (0f - guiLinker.scrollAmount) : guiLinker.scrollAmount);
		}

		private void updateChargedKeyLabel()
		{
			guiLinker.chargedKeyLabel.text = Singleton<Account>.instance.towerChargedKeyCount.ToString();
		}

		private void startUpdateFreeKeyLabel()
		{
			Account instance = Singleton<Account>.instance;
			// A ticking countdown runs only while free keys are below their maximum; at the
			// maximum the label is set once without a timer.
			if (!MonoSingleton<TowerKeyManager>.instance.isFullFreeTowerKey)
			{
				updateFreeKeyLabelCoroutine();
				return;
			}
			guiLinker.freeKeyLabel.text = $"{instance.towerFreeKeyCount}/{instance.towerMaxFreeKeyCount}";
		}

		private void updateFreeKeyLabelCoroutine()
		{
			clearFreeKeyCoroutine();
			_freeKeyCoroutine = StartCoroutine(updateFreeKeyLabel());
		}

		private void clearFreeKeyCoroutine()
		{
			if (_freeKeyCoroutine != null)
			{
				StopCoroutine(_freeKeyCoroutine);
				_freeKeyCoroutine = null;
			}
		}

		/// <summary>
		/// The do-while shows the label at least once even if no time remains. With 1h 2m 3s left,
		/// the suffix reads (01:02:03). At zero, it shows the plain count and asks for fresh
		/// counts, passing startUpdateFreeKeyLabel so the countdown resumes if keys are still not
		/// full.
		/// </summary>
		private IEnumerator updateFreeKeyLabel()
		{
			WaitForSeconds wait = new WaitForSeconds(1f);
			Account instance = Singleton<Account>.instance;
			TimeSpan restTimeToUpdate;
			do
			{
				restTimeToUpdate = MonoSingleton<TowerKeyManager>.instance.getRestTimeToUpdate();
				guiLinker.freeKeyLabel.text = string.Format("{0}/{1}({2:D2}:{3:D2}:{4:D2})", instance.towerFreeKeyCount, instance.towerMaxFreeKeyCount, restTimeToUpdate.Hours, restTimeToUpdate.Minutes, restTimeToUpdate.Seconds);
				yield return wait;
			}
			while (0.0 < restTimeToUpdate.TotalSeconds);
			guiLinker.freeKeyLabel.text = $"{instance.towerFreeKeyCount}/{instance.towerMaxFreeKeyCount}";
			MonoSingleton<TowerKeyManager>.instance.reqUpdateTowerKeyCounts(startUpdateFreeKeyLabel, force: false);
		}

		private void startUpdateFloorResetLabel()
		{
			clearResetTimeCoroutine();
			_resetTimeCoroutine = StartCoroutine(updateFloorResetLabel());
		}

		private void clearResetTimeCoroutine()
		{
			if (_resetTimeCoroutine != null)
			{
				StopCoroutine(_resetTimeCoroutine);
				_resetTimeCoroutine = null;
			}
		}

		private IEnumerator updateFloorResetLabel()
		{
			// Read once when the coroutine starts; a newer reset time is only picked up when
			// updateContents restarts it.
			DateTime resetTowerTime = Singleton<Account>.instance.clearedTowersManager.resetTowerTime;
			DateTime dateTime = resetTowerTime.AddSeconds(PropertyTable.towerFloorResetTermSec);
			// A reset time equal to DateTime.MinValue in local time ends the loop at once, so the
			// can-reset text is shown.
			DateTime minTime = DateTime.MinValue.ToLocalTime();
			WaitForSeconds wait = new WaitForSeconds(0.25f);
			while (true)
			{
				TimeSpan timeSpan = dateTime - TimeManager.serverTime;
				if (minTime == resetTowerTime || 0.0 >= timeSpan.TotalSeconds)
				{
					break;
				}
				// From 24 hours up, days, hours and minutes are shown: 30 hours left gives Days 1,
				// Hours 6. Below that, hours, minutes and seconds.
				if (24.0 <= timeSpan.TotalHours)
				{
					guiLinker.floorResetLabel.text = string.Format(L10n.getText("txt_ui_tower_floor_reset_remain_time"), string.Format(L10n.getText("txt_ui_time_type_02"), timeSpan.Days, timeSpan.Hours, timeSpan.Minutes));
				}
				else
				{
					guiLinker.floorResetLabel.text = string.Format(L10n.getText("txt_ui_tower_floor_reset_remain_time"), string.Format(L10n.getText("txt_ui_time_type_03"), timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds));
				}
				yield return wait;
			}
			guiLinker.floorResetLabel.text = L10n.getText("txt_ui_tower_floor_can_reset");
		}

		private void showBuyTowerKeyPopup()
		{
			DataCode.Value dataCode = ConsumableItemCode.getDataCode(8, 2);
			ConsumableItemTemplate template = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(dataCode);
			// The shop popup opens only while charged keys are below the max stack count of the
			// fetched consumable template; otherwise a full-inventory message is shown.
			if (template.entry.max_stack_count > Singleton<Account>.instance.towerChargedKeyCount)
			{
				shopConsumableItemsPopup = GUIObject.activate<ShopConsumableItemsPopup>(ref shopConsumableItemsPopupObject, guiLinker.prefabConsumableItemsPopup, base.transform);
				shopConsumableItemsPopup.gameObject.SetActive(true);
				// updateChargedKeyLabel is passed as the popup's callback.
				shopConsumableItemsPopup.update(ConsumableItemType.Value.RaidTicket, 2, updateChargedKeyLabel);
				return;
			}
			MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_mxg_cant_buy_have_full"));
		}

		public void gevPressedLeft()
		{
			setScroll(isLeft: true);
		}

		public void gevPressedRight()
		{
			setScroll(isLeft: false);
		}

		public void gevBuyTowerKey()
		{
			showBuyTowerKeyPopup();
		}

		public void gevHelpTowerReset()
		{
			openHelpPage(Protocol.TutorialCategory.towerReset);
		}
	}
}
