using UnityEngine;
using System;
using System.Collections.Generic;
using Rs2;
using Rs2.Protocol;

namespace Rs2 {

	public class DialogEquipItemLevelupCouponPopup : MonoBehaviour {

		[SerializeField]
		private GridController gridCtrlr;

		[SerializeField]
		private UIScrollView scrollView;

		public GUIHelpPage guiHelpPage;

		ItemTooltip				_tooltip 			= null;
		EquipmentItem  			_selectItem			= null;
		DataCode.Value			_selectCouponCode 	= DataCode.Value.Invalid;
		List<LevelUpCouponItem>	_couponItem 		= null;
		HelpPage 				helpPage 			= null;

		#region UI Action

		/// <summary> 아이템 레벨업 쿠폰 팝업 열기 </summary>
		/// <param name="tooltip">해당 팝업을 열고 호출된 툴팁 팝업</param>
		public void openLevelupCouponPopup( EquipmentItem item , ItemTooltip tooltip ) {

			_tooltip = tooltip;
			_selectCouponCode = DataCode.Value.Invalid;
			_selectItem = item;

			updateContents();
		}

		/// <summary> 쿠폰 선택 </summary>
		/// <param name="couponCode">쿠폰에 해당하는 Code</param>
		public void selectedCoupon( DataCode.Value couponCode )
		{
			// Invalid is the "nothing chosen" marker, so it is ignored here.
			if( couponCode == DataCode.Value.Invalid )
				return;

			_selectCouponCode = couponCode;
			// Clears every highlight; the chosen item is left to set its own.
			initEffect();
		}

		/// <summary> 팝업 종료 </summary>
		public void popupClose() {
			gameObject.SetActive( false );
		}

		/// <summary> 아이템 만렙 쿠폰 해당 되는 쿠폰만 보여줌 </summary>
		void updateContents() {

			_couponItem.Clear();
			gridCtrlr.removeAllItem();

			// Scans every consumable code from startLevelupCoupon up to 9999 and lists only those
			// the player owns at least one of that also fit the item's level.
			ElementType i = ElementType.startLevelupCoupon;
			while( (int)i < 9999 ) {
				int itemCnt = 0;
				DataCode.Value couponCode = ConsumableItemCode.getDataCode( 5 , (int)i );
				// 보유한 개수가 1개 이상일 경우
				itemCnt = Singleton<Account>.instance.inventory.getItemAmount( couponCode );
				if( 0 < itemCnt  && getCheckCouponLevel( couponCode ) ) {
					addCoupon( couponCode );
				}

				i = i + 1;
			}

			gridCtrlr.reposition();
			scrollView.ResetPosition();
			initEffect();
		}

		/// <summary> 그리드에 쿠폰 추가 </summary>
		void addCoupon( DataCode.Value CouponCode ) {

			var couponObject 	= gridCtrlr.addItem( false );
			var item 	= couponObject.GetComponent<LevelUpCouponItem>();

			item.setItem( CouponCode );
			// Each grid entry reports its pick back through selectedCoupon.
			item.selectCoupon = selectedCoupon;

			_couponItem.Add( item );
		}

		/// <summary> 그리드 갱신 되면서 선택 효과 제거 </summary>
		void initEffect() {
			for( int i = 0; i < _couponItem.Count; ++i )
				_couponItem[ i ].enableEffect( false );
		}

		/// <summary> 선택한 장비의 레벨이 쿠폰 사용 가능 범위인지 체크 </summary>
		bool getCheckCouponLevel( DataCode.Value CouponCode )
		{
			var template	= BaseDataTable<ConsumableItemTable , ConsumableItemTemplate , DataCode.Value>.instance.getTemplate( CouponCode );
			if( template == null )
				return false;

			// effect_code_2 and effect_code_3 hold the min and max level as text; Parse throws if
			// either is not an integer.
			var min	= System.Int32.Parse( template.entry.effect_code_2 );
			var max	= System.Int32.Parse( template.entry.effect_code_3 );

			// Inclusive range: with min 10 and max 20, levels 10 through 20 pass.
			return _selectItem.level < min ? false : _selectItem.level <= max;
		}

		/// <summary> 레벨업에 쿠폰 사용 팝업 닫기 </summary>
		public void gevClose() {
			gameObject.SetActive( false );
		}
		
		/// <summary> 레벨업에 쿠폰 사용 버튼 Event </summary>
		public void gevUseCoupon() {

			if( _selectCouponCode == DataCode.Value.Invalid ) {
				MonoSingleton<CommonMessageBox>.instance.showOk( L10n.getText( "txt_msg_coupon_not_selected" ) , null );
			} else {
				// Passes the opening tooltip and the chosen coupon, then closes the popup.
				MonoSingleton<ContentManager>.instance.reqItemLevelUp( _tooltip , _selectItem , true , _selectCouponCode );
				gevClose();
			}
		}

		/// <summary> 도움말 발동 버튼 이벤트 </summary>
		public void gevHelpPage() {

			// The help page is created on first use only; later presses reopen it at page 0.
			if( null == helpPage ) {

				var parentObject 	= guiHelpPage.addRoot;
				var helpPagePrefab		= MonoSingleton<ResourceManager>.instance.loadTutorialPrefab( guiHelpPage.prefabName );
				var helpPageObject 			= NGUITools.AddChild( parentObject , helpPagePrefab );

				if( null != helpPageObject ) {

					helpPage = helpPageObject.GetComponent<HelpPage>();
					helpPage.initialize( TutorialCategory.mythItem , 0 );
				}
			} else {

				helpPage.setStartPage( 0 );
				helpPage.gameObject.SetActive( true );
			}
		}
		#endregion 
	}

}
