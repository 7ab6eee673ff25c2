/*
 * Groups NGUI widget references for item tooltips so that each tooltip can be wired up in the
 * Unity inspector. GUIItemInfoBase activates an InventoryItemIcon under itemIconTransform through
 * GUIObject.activate, and keeps both the object and the component. It then passes equip, prefix
 * and lock state on to that icon. Those pass-through calls do nothing until setItemInfo,
 * setCatalogEquipmentnfo or setEmptyIconInfo has set the icon. The two tooltip subclasses add
 * buttons and labels, plus a toggleOn flag that the caller sets before calling toggleMessage.
 */
using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// A value type, so each tooltip stores its own copy of the widget references for one prefix
    /// slot.
    /// </summary>
    [System.Serializable]
    public struct GuiItemPrefix
    {
        public GameObject root;

        public UISprite     icon;
        public UISprite     grade;
        public UILabel      name;
        public UILabel      option;
        public UILabel      guide;
        public UIButton     attachButton;
        public UISprite     attachSprite;
        public UISprite     blessedIcon;

        /// <summary>
        /// Resets only the slot's icon, grade, attach sprite, blessed marker, name and option;
        /// root, guide and attachButton are left unchanged.
        /// </summary>
        public void clearPrefixInfo()
        {
            icon.enabled = false;
            grade.spriteName = "empty";
            attachSprite.spriteName = "B_Plus";
            blessedIcon.gameObject.SetActive(false);
            // Scaling the grade sprite to zero hides it, even though the sprite itself stays
            // enabled.
            grade.transform.localScale = Vector3.zero;
            
            name.text = string.Empty;
            option.text = string.Empty;
        }

    }

    [System.Serializable]
    public class GUIItemInfoBase
    {
        public UILabel name;                    
        public UILabel attribute;               
        public UILabel attributeValue;          
        public UILabel grade;                   
        public UILabel equipType;               
        public UILabel needLevel;
        public UILabel[] option;
        public UILabel battlePower;
        public GameObject itemLockBtnIcon;
        public GameObject itemLockedIcon;

        /// <summary>
        /// Private but serialized, so the inspector still assigns these, and other code reads them
        /// only through the getters.
        /// </summary>
        [SerializeField]
        private GuiItemPrefix prefixFirst;
        [SerializeField]
        private GuiItemPrefix prefixSecond;

        public Transform itemIconTransform;
        private GameObject _itemIconObject;
        private InventoryItemIcon _itemIcon;

        public GUIItemInfoBase()
        {
        }

        /// <summary>
        /// Returns a copy of the struct, so reassigning its fields does not change the stored slot,
        /// though its widgets are the same components and calling clearPrefixInfo on the copy
        /// affects them.
        /// </summary>
        public GuiItemPrefix getPrefixFirst()
        {
            return prefixFirst;
        }

        public GuiItemPrefix getPrefixSecond()
        {
            return prefixSecond;
        }

        public void setItemInfo(InventoryItem inventoryItem)
        {
            if (null != inventoryItem)
            {
                // The object field is passed by ref so that activate can store the object it uses,
                // and later calls reuse that field.
                _itemIcon = GUIObject.activate<InventoryItemIcon>(ref _itemIconObject, "InventoryItemIcon", itemIconTransform);
                _itemIcon.setItemInfo(inventoryItem, false);
            }
            else
            {
                // With null, only an already active icon object is hidden, and _itemIcon is kept,
                // so the state setters below still reach the hidden icon.
                if (null != _itemIconObject && _itemIconObject.activeInHierarchy)
                {
                    _itemIconObject.SetActive(false);
                }
            }
        }

        public void setCatalogEquipmentnfo(EquipTemplate template, bool owned)
        {
            _itemIcon = GUIObject.activate<InventoryItemIcon>(ref _itemIconObject, "InventoryItemIcon", itemIconTransform);
            _itemIcon.setCatalogEquipmentnfo(template, owned);
        }

        public void setEmptyIconInfo()
        {
            _itemIcon = GUIObject.activate<InventoryItemIcon>(ref _itemIconObject, "InventoryItemIcon", itemIconTransform);
            _itemIcon.setEmptyIconInfo();
        }

        /// <summary>
        /// Has no effect if no icon has been activated yet, which also holds for updatePrefixUI and
        /// setItemLockState.
        /// </summary>
        public void setItemEquipState(ItemState itemState)
        {
            if (null != _itemIcon)
            {
                _itemIcon.setItemEquipState(itemState);
            }
        }

        public void updatePrefixUI(ItemPrefixSlot itemPrefixSlot)
        {
            if (null != _itemIcon)
            {
                _itemIcon.updatePrefixUI(itemPrefixSlot);
            }
        }

        public void setItemLockState(byte itemLockState)
        {
            if (null != _itemIcon)
            {
                _itemIcon.setItemLockState(itemLockState);
            }
            // Both references must be assigned, although only itemLockedIcon is switched here.
            if (null != itemLockBtnIcon && null != itemLockedIcon)
            {
                // Only the value 1 shows the locked marker; 0 or any other byte hides it.
                if (itemLockState == 1)
                {
                    itemLockedIcon.SetActive(true);
                }
                else
                {
                    itemLockedIcon.SetActive(false);
                }
            }
        }

        /// <summary>
        /// itemLockBtnIcon must be assigned, because this method has no null check.
        /// </summary>
        public void showLockBtn(bool myInfo) 
        {
            itemLockBtnIcon.SetActive(myInfo);
        }

    }

    [System.Serializable]
    public class GUIItemTooltip : GUIItemInfoBase
    {
        public GameObject     sellDisassmbelButton;
        public GameObject     sellButton;
        public GameObject     equipButton;
        public GameObject     disassembleButton;
        public GameObject     toggleRingButton;
        public GameObject     toggleDescButton;
        public GameObject     enhanceButton;
        public GameObject     unitforumButton;
        public GameObject     ConsumableUseButton;      // 소모품 사용 버튼
        public GameObject     itemLevelUp;              // 아이템 레벨 강화 버튼
        public GameObject     composeButton;            // 감정 버튼

        public UISprite       toggleArrow;
        public UILabel        message;
        public UILabel        equipText;
        public UILabel        equippedItemLabel;
        public UILabel        toggleRingLabel;
        public UILabel        consumableUseLabel;       // 소모품 사용 버튼
        public UILabel        sellDisassmbelLable;      // 판매&분해 버튼의 텍스트 레이블
        public UILabel        enhanceButtonLabel;       // 강화버튼 텍스트 레이블
        public UILabel        composeButtonLabel;

        /// <summary>
        /// Read by toggleMessage but never changed there, so the caller flips it first.
        /// </summary>
        public bool           toggleOn;

        /// <summary>
        /// With toggleOn true, the arrow is drawn unflipped and the message is shown; with false,
        /// the arrow is flipped vertically and the message is hidden.
        /// </summary>
        public void toggleMessage()
        {
            if (toggleOn)
            {
                toggleArrow.flip = UIBasicSprite.Flip.Nothing;
            }
            else
            {
                toggleArrow.flip = UIBasicSprite.Flip.Vertically;
            }
            message.gameObject.SetActive(toggleOn);
        }
    }
    
    [System.Serializable]
    public class GUISmallItemTooltip : GUIItemInfoBase
    {
        public GameObject     toggleDescButton;
        public GameObject     closeButton;              
        public GameObject     ConsumableUseButton;      // 소모품 사용 버튼

        public UISprite       toggleArrow;
        public UILabel        message;

        public UILabel consumableUseLabel;              // 소모품사용 버튼 텍스트 레이블

        /// <summary>
        /// Has the same role as in GUIItemTooltip, and the caller updates it before each
        /// toggleMessage call.
        /// </summary>
        public bool           toggleOn;

        public void toggleMessage()
        {
            if (toggleOn)
            {
                toggleArrow.flip = UIBasicSprite.Flip.Nothing;
            }
            else
            {
                toggleArrow.flip = UIBasicSprite.Flip.Vertically;
            }
            message.gameObject.SetActive(toggleOn);
        }
    }
}
