/*
 * Shows one roulette slot as an item icon captioned with its count, and caches the base sprite's
 * width for layout.
 */
using UnityEngine;

namespace Rs2 {
public class RouletteItem : MonoBehaviour {
	
	[SerializeField]
	private ItemIconManager itemIcon;
	
	[SerializeField]
	private UI2DSprite baseIcon;
	
	private int width = 0;
	
	public int getWidth () {
		return width;
	}
	
	private void Awake () {
		// Width is read once here, so getWidth returns 0 if it is called before Awake runs.
		width = baseIcon.width;
	}
	
	public void update ( Protocol.ItemInfo itemInfo ) {
		itemIcon.setItemInfo( itemInfo.itemDataCode );

		this.setIconName( itemInfo.itemDataCode, (uint)itemInfo.itemCount );
	}
	
	private void setIconName ( DataCode.Value itemDataCode, uint amount ) {
		itemIcon.setItemDesc( "x" + L10n.toIntString( amount ) );
	}
}
}
