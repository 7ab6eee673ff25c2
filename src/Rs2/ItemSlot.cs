/*
 * Plain data holder pairing a scene root object with an inventory item.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace Rs2 {
	public class ItemSlot {
		public GameObject rootObject;
		public InventoryItem itemInfo;
	}
}
