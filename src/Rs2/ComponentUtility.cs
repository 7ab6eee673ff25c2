/*
 * Serializable slot holders that bind equipment and pet data to inventory icon objects created
 * under a given transform. A null item hides an existing icon object instead of destroying it;
 * otherwise the icon is activated through GUIObject.activate and filled in. Equip slots can play a
 * short scale pop, and pet slots compare their index with the account's pet slot count.
 */
using UnityEngine;
using System.Linq;

namespace Rs2{
	[System.Serializable]
	public class GuiEquipSlot{
		public UISprite equipableIcon;
		public UISprite attachEffect;
		public UISprite weaponType;
		public Transform itemIconTransform;
		[HideInInspector]
		public GameObject itemIconObject;
		InventoryItemIcon _itemIcon;
		public void setItemInfo(EquipmentItem equipment){
			if(equipment == null){
				if(null != itemIconObject){
		   			if(itemIconObject.activeInHierarchy == true) itemIconObject.SetActive(false);
				}
				return;
			}
			// The object is passed by ref so it can be reused, and _itemIcon is cached here, so
			// playEquipFx needs a prior non-null setItemInfo call.
			_itemIcon = GUIObject.activate<InventoryItemIcon>(ref itemIconObject, "InventoryItemIcon", itemIconTransform);
			_itemIcon.setItemInfo(equipment, true);
			_itemIcon.setItemEquipState(ItemState.Equipable);
		}

		public void playEquipFx(EquipmentItem equipment){
			GameObject target;
			TweenScale tweenScale;

			if(equipment.isEquipNow == true){
				target = _itemIcon.itemImage.gameObject;
				tweenScale = target.GetComponent<TweenScale>();
				if(tweenScale == null) tweenScale = target.AddComponent<TweenScale>();
			
				tweenScale.duration = 0.3f;
				// The pop begins at 1.5 times the current scale, and the curve overshoots its end
				// value near 0.4 of the 0.3 second run before settling.
				tweenScale.from = target.transform.localScale * 1.5f;
				tweenScale.ignoreTimeScale = false;
				tweenScale.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.4069866f, 1.094346f), new Keyframe(0.7382281f, 0.8008013f), new Keyframe(1, 1f));

				// Resetting first makes a repeated pop restart from the enlarged scale.
				tweenScale.ResetToBeginning();
				tweenScale.PlayForward();
				// Clearing the flag keeps the pop to once per equip.
				equipment.isEquipNow = false;
			}
		}
	}
	[System.Serializable]
	public class GuiPetSlot{
		public GameObject petLock;
		public int slotIndex;
		public Transform itemIconTransform;
		[HideInInspector]
		public GameObject itemIconObject;
		InventoryItemIcon _itemIcon;
		public void setPetInfo(PetData petdata, bool showCautionAP, bool showAP){
			if(petdata == null){
				if(null != itemIconObject){
		   			if(itemIconObject.activeInHierarchy == true) itemIconObject.SetActive(false);
				}
				return;
			}
			// Later calls refresh the cached icon and show it again, since a null call may have
			// hidden it.
			if(null != _itemIcon){
				updatePetInfo(petdata, showCautionAP, showAP);
				itemIconObject.SetActive(true);
				return;
			}
			_itemIcon = GUIObject.activate<InventoryItemIcon>(ref itemIconObject, "InventoryItemIcon", itemIconTransform);
			_itemIcon.setPetInfo(petdata, showCautionAP, showAP);
			_itemIcon.setItemEquipState(ItemState.Equipable);
		}
		void updatePetInfo(PetData petdata, bool showCautionAP, bool showAP){
			if(null != _itemIcon){
				if(petdata == null) return;
				_itemIcon.setPetInfo(petdata, showCautionAP, showAP);
			}
		}

		public bool isOpenSlot(){
			// A slot is open when petSlot reaches slotIndex, so petSlot 2 opens indices 0 to 2.
			return (Singleton<Account>.instance.petSlot >= slotIndex);
		}
		
		public bool isShowLockUI(){
			return !isOpenSlot();
		}
	}


	[System.Serializable]
	public class GuiAvatarState{
		public UILabel battlePower;
	}
	[System.Serializable]
	public class GuiAvatarInfo{
		public GuiAvatarState state;
		public GuiEquipSlot[]  slots;
		public GuiPetSlot[]  petSlots;
	}
}
