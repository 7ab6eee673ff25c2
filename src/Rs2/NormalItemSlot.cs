/*
 * Slot holding a selection effect and an inventory item icon that setItemIcon activates under its
 * own transform.
 */
using UnityEngine;

namespace Rs2
{
	public class NormalItemSlot : MonoBehaviour
	{
		public GameObject selectEffect;

		private InventoryItemIcon _inventoryItemIcon;

		private GameObject _inventoryItemObject;

		public InventoryItemIcon inventoryItemIcon => _inventoryItemIcon;

		public void setItemIcon()
		{
			_inventoryItemIcon = GUIObject.activate<InventoryItemIcon>(ref _inventoryItemObject, "InventoryItemIcon", base.transform);
		}
	}
}
