/*
 * Builds a reward popup by adding one grid entry per reward, either from a stage-clear result
 * (gold and one item) or from an item array, then shows it. The action passed to setReward is
 * stored and runs when gevClose hides the popup.
 */
using UnityEngine;
using System;

namespace Rs2 {
	public class DialogEventRewardPopup : MonoBehaviour {
		[SerializeField]
		UILabel				guiTitle;
		[SerializeField]
		GridController		guiGrid;
		Action	callback;
		//---------------------------------------------------
		public void setReward( string title,Rs2.Protocol.StageClearResult result,Action action ) {
			guiTitle.text = title;
			callback = action;
			// Gold gets an entry only when positive, so a zero gold reward adds nothing.
			if( 0 < result.gold ) {
				addReward( PropertyTable.goldCode,( int )result.gold );
			}
			if( result.item != null ) {
				// The code reads the item's code from the result, and only its count from the
				// item.
				addReward( result.itemDataCode,( int )result.item.itemCount );
			}
			gameObject.SetActive( true );
		}
		//---------------------------------------------------
		public void setReward( string title,Rs2.Protocol.ItemInfo[] items,Action action ) {
			guiTitle.text = title;
			callback = action;
			for( int i = 0;i < items.Length;++i ) {
				Protocol.ItemInfo item = items[i];
				addReward( item.itemDataCode,( int )item.itemCount );
			}
			gameObject.SetActive( true );
		}

		//---------------------------------------------------
		void addReward( DataCode.Value itemCode,int itemCount ) {
			// Each call appends one entry, whose object must carry a DialogPostRewardItem
			// component.
			GameObject itemObject = guiGrid.addItem( true );
			DialogPostRewardItem post = itemObject.GetComponent<DialogPostRewardItem>();
			post.setData( itemCode,itemCount,false );
		}
		//---------------------------------------------------
		public void gevClose() {
			// The callback runs before the popup is hidden; with a null action, closing only hides
			// it.
			if( callback != null ) {
				callback();
			}
			gameObject.SetActive( false );
		}
	}
}
