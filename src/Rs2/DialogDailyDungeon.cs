/*
 * A dialog that, when opened, lifts its panels' sort orders and requests daily dungeon data from
 * the account. When the data arrives, a coroutine fills the seven element buttons, one per frame.
 * Only the button for today's element is unlocked and shows its particle effect, while the others
 * show their lock. Effect instances are cached per element across openings, and closing the dialog
 * restores the game info panel's saved sort order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Rs2 {

	public class DialogDailyDungeon : DialogBase {

		[SerializeField]
		private DailyDungeonButton[] dungeonButtons;

		[SerializeField]
		private Transform fxRoot;
	
		[SerializeField]
		private UIPanel basePanel;

		[SerializeField]
		private UIPanel fxPanel;

		[SerializeField]
		private UIPanel uiPanel;

		[System.Serializable]
		private struct DailyDungeonButton {
			public GameObject root;
			public UILabel elementalName;
			public UILabel dayOfWeek;
			public GameObject lockObject;
			public string effectName;
		}

		/// <summary>
		/// Holds at most one effect per element. setEffect creates each effect the first time it is
		/// needed and afterwards only shows or hides it.
		/// </summary>
		private Dictionary<ElementType, GameObject> elementFxs = new Dictionary<ElementType, GameObject>();
		private UIPanel gameInfoUIPanel;
		private int defaultGameInfoSortOrder;
		private int defaultStartingRenderQueue;
		private Coroutine updateCoroutine = null;

		public override void onActivateDialogMenu() {

			// This stops a fill still running from an earlier opening, so two coroutines never
			// write to the buttons at once.
			if( null != this.updateCoroutine ) {
				base.StopCoroutine( this.updateCoroutine );
				this.updateCoroutine = null;
			}
			
			base.onActivateDialogMenu();
			init( L10n.getText( "txt_ui_daily_dungeon" ) , base.gameObject );		
			base.uiUpdate();

			this.adjustSortOrder( true );

			// updateContents runs as the callback once the account has the data.
			Singleton<Account>.instance.reqDailyDungeonData( this.updateContents );
		}

		public override void onDeactivateDialogMenu() {

			if( MonoSingleton<BuffIconListInLobby>.hasInstance() ) {

				var panel = MonoSingleton<BuffIconListInLobby>.instance.getParentObject().GetComponent<UIPanel>();
				UnityEngine.Object.Destroy( panel );
			}
		
			base.onDeactivateDialogMenu();	
			this.adjustSortOrder( false );
		}

		/// <summary>
		/// With on, this saves the game info panel's order and render queue, then stacks the panels
		/// in order: base 10 gives fx 11, ui 12 and game info 13. With off, it restores the saved
		/// values, so it relies on an earlier call with on.
		/// </summary>
		void adjustSortOrder( bool on ) {

			var dialogUI = this.getDialogUI();

			if( null == gameInfoUIPanel )
				this.gameInfoUIPanel = dialogUI.GetComponent<UIPanel>();

			if( null == gameInfoUIPanel ) return;

			if( on ) {

				this.defaultGameInfoSortOrder = this.gameInfoUIPanel.sortingOrder;
				this.defaultStartingRenderQueue = this.gameInfoUIPanel.startingRenderQueue;

				var basePanelSortOrder = this.basePanel.sortingOrder;
				this.fxPanel.sortingOrder 	= basePanelSortOrder + 1;
				this.uiPanel.sortingOrder 	= this.fxPanel.sortingOrder + 1;
				this.gameInfoUIPanel.sortingOrder = this.uiPanel.sortingOrder + 1;
			} else {

				this.gameInfoUIPanel.sortingOrder = this.defaultGameInfoSortOrder;
				this.gameInfoUIPanel.startingRenderQueue = this.defaultStartingRenderQueue;
			}
		}
		
		private void updateContents() {
				this.updateCoroutine = base.StartCoroutine( this.updateContentsCo() );
		}

		private System.Collections.IEnumerator updateContentsCo() {

			var currData = Singleton<Account>.instance.dailyDungeonData;

			// The walk starts at today's element and wraps at 7, giving each later button the next
			// weekday. With element 3 on a Wednesday, button 3 gets Wednesday, button 4 gets
			// Thursday, and so on up to button 2 with Tuesday.
			var todayType = ( int )currData.elementType;
			var k = todayType;
			var dayOfWeek = ( int )currData.today.DayOfWeek;

			while( true ) {

				DailyDungeonButton btn = this.dungeonButtons[ k ];

				btn.dayOfWeek.text = ContentHelper.Etc.getDayOfWeekText( ( DayOfWeek ) dayOfWeek );

				var isEnabled = k == todayType;

				btn.lockObject.SetActive( !isEnabled );
				btn.root.GetComponent<UIButton>().enabled 		= isEnabled;
				btn.root.GetComponent<UIButtonScale>().enabled 	= isEnabled;

				this.setEffect( isEnabled , ( ElementType )k , btn );

				++k;
				if( k >= 7 ) k = 0;

				++dayOfWeek;
				if( dayOfWeek >= 7 ) dayOfWeek = 0;

				// The loop stops after seven buttons, when k comes back to today's element.
				if( k == todayType ) break;

				yield return null;
			}

			// This runs only after every button has been filled.
			if( MonoSingleton<ContinuousBattleManager>.hasInstance() )
				MonoSingleton<ContinuousBattleManager>.instance.showStopReason();
		}

		private void setEffect( bool isEnable , ElementType typeIndex , DailyDungeonButton dDungeonBtn ) {

			var root = dDungeonBtn.root.transform;

			if( isEnable ) {

				// The prefab is loaded by the button's effectName and is parented under that
				// button's root.
				if( !elementFxs.ContainsKey( typeIndex ) ) {

					var fxPrefab = MonoSingleton<ResourceManager>.instance.loadDailyDungeonParticlePrefab( dDungeonBtn.effectName );
					var fx = Unity.instantiate( fxPrefab , root );
					elementFxs.Add( typeIndex , fx );
				}

				var activeFx = elementFxs[ typeIndex ];
				activeFx.SetActive( true );
			} else {

				// For a locked button, an effect is hidden only if it was created earlier, and
				// nothing new is loaded.
				if( elementFxs.ContainsKey( typeIndex ) )
					elementFxs[ typeIndex ].SetActive( false );
			}
		}		

		public void gevPressed() {
			MonoSingleton<DialogMenuManager>.instance.openWorldMap( StageType.Value.DailyDungeon );
		}		
	}
}
