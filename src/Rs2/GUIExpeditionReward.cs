/*
 * Holds the widget references for one expedition reward slot and shows or hides its item icon.
 * Both setItemInfo overloads share one cached icon object. A valid data code or a non-null
 * inventory item activates the icon under itemIconTransform and fills it. Any other input
 * deactivates an icon that already exists.
 */
using UnityEngine;

namespace Rs2
{
    [System.Serializable]
    public struct GUIExpeditionReward
    {
        public UILabel title;
        public GameObject itemButton;
        public UILabel exp;
        public UILabel gold;
        public UITweener brightFx;
        public UITweener scaleFx;
        public Transform itemIconTransform;
        
        /// <summary>
        /// The icon is cached across calls. Because this is a struct, the cache lasts only if calls
        /// go to the stored value, not to a copy.
        /// </summary>
        GameObject _itemIconObject;
        InventoryItemIcon _itemIcon;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setItemInfo(DataCode.Value itemDataCode)
        {
            if (DataCode.isValid(itemDataCode))
            {
                // The cached object is passed by ref, so this call can set it the first time and
                // later calls can use it again.
                _itemIcon = GUIObject.activate<InventoryItemIcon>(ref _itemIconObject, "InventoryItemIcon", itemIconTransform);
                _itemIcon.setItemInfo(itemDataCode);
            }
            else if (null != _itemIconObject)
            {
                if (_itemIconObject.activeInHierarchy)
                {
                    _itemIconObject.SetActive(false);
                }
            }

            return;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void setItemInfo(InventoryItem inventoryItem)
        {
            if (null != inventoryItem)
            {
                _itemIcon = GUIObject.activate<InventoryItemIcon>(ref _itemIconObject, "InventoryItemIcon", itemIconTransform);
                _itemIcon.setItemInfo(inventoryItem, true);
            }
            else if (null != _itemIconObject)
            {
                if (_itemIconObject.activeInHierarchy)
                {
                    _itemIconObject.SetActive(false);
                }
            }

            return;
        }
    }
}
