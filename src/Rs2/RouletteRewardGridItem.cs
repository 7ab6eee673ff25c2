/*
 * Fills one roulette reward grid cell with the icon for a data code and that item's name as its
 * caption.
 */
using UnityEngine;

namespace Rs2 {
public class RouletteRewardGridItem : MonoBehaviour {
	
	[SerializeField]
	private ItemIconManager itemIcon;
		
	public void update ( DataCode.Value itemDataCode ) {
		itemIcon.setItemInfo( itemDataCode );
		itemIcon.setItemDesc( ContentHelper.Item.getItemName( itemDataCode ) );
	}
}
}
