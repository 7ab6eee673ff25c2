/*
 * Shows an item icon under a serialized parent transform for one of three inputs: a data code, an
 * inventory item or prefix data. Each setter hides the existing icon object when its input is
 * invalid or null. Otherwise it gets the icon through GUIObject.activate, passing the cached
 * object by ref, and forwards the data to the InventoryItemIcon. setItemDesc writes text to a
 * label on the linked slot.
 */
using UnityEngine;

namespace Rs2
{
    public class ItemIconManager : MonoBehaviour
    {
        [SerializeField]
        private GUIItemSlot guiLinker;

        [SerializeField]
        Transform _itemIconTransform;
        /// <summary>
        /// Stays null until the first valid input, which is why the hide branches check for null.
        /// </summary>
        GameObject _itemIconObject;
        /// <summary>
        /// Replaced with activate's return value on every successful set.
        /// </summary>
        InventoryItemIcon _itemIcon;

        public void setItemInfo(DataCode.Value itemDataCode)
        {
            // 物品数据无效
            if (!DataCode.isValid(itemDataCode))
            {
                // 隐藏
                if (null != _itemIconObject && _itemIconObject.activeInHierarchy)
                {
                    // The object is only hidden, so a later valid call can show it again.
                    _itemIconObject.SetActive(false);
                }
                return;
            }

            // Gets the icon from the cached object, which is passed by ref, under
            // _itemIconTransform.
            _itemIcon = GUIObject.activate<InventoryItemIcon>(ref _itemIconObject, "InventoryItemIcon", _itemIconTransform);
            _itemIcon.setItemInfo(itemDataCode);
        }

        public void setItemInfo(InventoryItem inventoryItem, bool showNumInfo = true)
        {
            if (null == inventoryItem)
            {
                if (null != _itemIconObject && _itemIconObject.activeInHierarchy)
                {
                    _itemIconObject.SetActive(false);
                }
                return;
            }

            _itemIcon = GUIObject.activate<InventoryItemIcon>(ref _itemIconObject, "InventoryItemIcon", _itemIconTransform);
            // showNumInfo defaults to true and is passed through unchanged.
            _itemIcon.setItemInfo(inventoryItem, showNumInfo);
        }

        public void setPrefixInfo(PrefixData prefixData)
        {
            if (null == prefixData)
            {
                if (null != _itemIconObject && _itemIconObject.activeInHierarchy)
                {
                    _itemIconObject.SetActive(false);
                }
                return;
            }

            _itemIcon = GUIObject.activate<InventoryItemIcon>(ref _itemIconObject, "InventoryItemIcon", _itemIconTransform);
            _itemIcon.setPrefixInfo(prefixData);
        }

        public void setItemDesc(string desc)
        {
            // Writes straight to the slot's label and leaves the icon object untouched.
            guiLinker.getitem.text = desc;
        }
    }

}
