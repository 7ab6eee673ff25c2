/*
 * Shows a level-up or adventure package popup, where _curType picks both the shop package code and
 * which attainment list fills the grid. OpenAttainmentPackage rebuilds everything in order. It
 * first reads whether the account already bought that package, then updates the buy buttons and
 * price, then clears the grid and refills it with one item per template. Every grid item gets the
 * same purchase flag. Buying hands the shop template to the in-app purchase manager, and closing
 * also asks the lobby to refresh its attainment flag.
 */
namespace Rs2
{
	using System;
	using UnityEngine;

	public class AttainmentPackagePopup : MonoBehaviour
	{
		[Serializable]
		public struct GUILevelupPackage
		{
			public GameObject buyButton;
			public GameObject buyDisableButton;
			public UILabel packageCost;

			//*******************************
			// Package구매 상태에 따른 Button 상태
			//*******************************
			public void buttonState(bool enable)
			{
				// enable means already bought: the live buy button hides and the disabled one
				// shows.
				buyButton.SetActive(!enable);
				buyDisableButton.SetActive(enable);
			}
		};
		[SerializeField] private GUILevelupPackage guiLinker;
		[SerializeField] private GridController gridController;
		[SerializeField] private UIScrollView scrollView;

		/// <summary>
		/// Adventure selects the adventure list and package, and every other value selects the
		/// level-up ones.
		/// </summary>
		public AttainmentPackage _curType = AttainmentPackage.Adventure;
		private bool _isBuyPackage = false;

		public void OpenAttainmentPackage()
		{
			updateItemInfo();
		}

		// ##############################################
		// Set Item Info
		// ##############################################
		void updateItemInfo()
		{
			// Must run first, because updatePackageInfo and addItem both read _isBuyPackage.
			isBuyPackage();
			updatePackageInfo();
			gridController.removeAllItem();

			var items = this._curType == AttainmentPackage.Adventure
				? BaseDataTable<AttainmentTable, AttainmentTemplate, DataCode.Value>.instance.adventureList
				: BaseDataTable<AttainmentTable, AttainmentTemplate, DataCode.Value>.instance.levelupList
				;

			for (int i = 0; i < items.Count; ++i)
			{
				addItem(items[i]);
			}

			// The grid is repositioned only after every item is added, then the scroll view's
			// position is reset.
			gridController.reposition();
			scrollView.ResetPosition();
		}

		void addItem(AttainmentTemplate template)
		{
			var item = gridController.addItem(false);
			PackageGridItem itemComponee = item.GetComponent<PackageGridItem>();
			itemComponee.setItem(template, _isBuyPackage);
		}

		// ##########################################################################
		// 해당 패키지의 구매 상태 체크
		// ##########################################################################
		void isBuyPackage()
		{
			// Bought means the account's shopbuyItemList holds the current package code as a key.
			_isBuyPackage = Account.instance.shopbuyItemList.ContainsKey(getTypePackageCode());
		}

		// ##########################################################################
		// 현재 해당 패키지 구매치 불러오기
		// ##########################################################################
		void updatePackageInfo()
		{
			guiLinker.buttonState(_isBuyPackage);

			ShopItemTemplate template = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(getTypePackageCode());
			// Without a shop template, the price label keeps its previous text.
			if (template == null) return;

			guiLinker.packageCost.text = ContentHelper.Etc.inAppPurchaseProductInfo(template);
		}

		DataCode.Value getTypePackageCode()
		{
			if (this._curType == AttainmentPackage.LevelUp)
				return PropertyTable.levelupPackage;

			return PropertyTable.adventurePackage;
		}

		//////////////////////////
		// GUI-event
		//////////////////////////

		// ##########################################################################
		// buyButton -> 패키지 구매
		// ##########################################################################
		public void gevBuyPackage()
		{
			ShopItemTemplate template = BaseDataTable<ShopItemTable, ShopItemTemplate, DataCode.Value>.instance.getTemplate(getTypePackageCode());
			Singleton<InAppPurchaseManager>.instance.purchase(template);
		}

		public void gevClose()
		{
			gameObject.SetActive(false);
			
			DialogLobby.instance.updateAttainmentNewFlag();
		}

		//구독 해지 가이드 팝업 오픈
		public void gevOpenSubscriptionWithdrawGuide()
		{
			Pelvedex.openSubscriptionWithdrawGuide();
		}
	}
}
