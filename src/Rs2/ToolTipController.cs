/*
 * Shows item tooltips either as one panel under singleRoot or as a left/right pair under
 * compareRoot. Each tooltip object is kept in a field and passed by ref to GUIObject.activate on
 * every call. Each display method activates its root, sets the tooltip's x while keeping its
 * current y, and hands ItemTooltip the item together with callbacks that decide what is refreshed
 * or removed after an action. The refresh callback is picked from the controllers injected through
 * setTargetController and setTargetPrefixRankup, so those should be set before a display call. The
 * open methods are passed as delegates so a tooltip can open the prefix, enhance or costume
 * enhance popup under this object.
 */
using System;
using UnityEngine;
using Rs2;

namespace Rs2
{
    public class ToolTipController : MonoBehaviour
    {
        /// <summary>
        /// Refreshed by the fallback callback when no prefix rank-up is set, and given the avatar
        /// through the character slot action.
        /// </summary>
        [SerializeField]
        private CharacterSlot characterSlot;

        public GameObject singleRoot;
        public GameObject compareRoot;

        /// <summary>
        /// Single-layout tooltip shared by the costume, compose and both single display methods.
        /// </summary>
        GameObject _singleObj;
        ItemTooltip _single;

        GameObject _compareLeftObj;
        ItemTooltip _compareLeft;

        GameObject _compareRightObj;
        ItemTooltip _compareRight;

        GameObject _prefixControllerObj;

        GameObject _itemEnhanceObject;

        GameObject _costumeEnhanceObject;

        /// <summary>
        /// When null, displaySingle refreshes through the prefix rank-up or characterSlot and
        /// passes no remove callback.
        /// </summary>
        InventoryController _inventoryController;
        PrefixRankUp _prefixRankup;
        
        public void setTargetController(InventoryController controller)
        {
            _inventoryController = controller;
        }

        public void setTargetPrefixRankup(PrefixRankUp controller)
        {
            _prefixRankup = controller;
        }

        public void displayCostume(CostumeItem costume, TooltipSource source, BaseCharacter character, AvatarBase avatarBase, Action<bool> callbackSlotUpdate)
        {
            if (costume == null)
                return;

            singleRoot.SetActive(true);
            _single = GUIObject.activate<ItemTooltip>(ref _singleObj, "ItemToolTip", singleRoot.transform);
            _single.disableObjectWhenTooltipClose = singleRoot;
            // Placed at local x = 0, keeping its current y.
            _singleObj.transform.localPosition = new Vector3(0, _singleObj.transform.localPosition.y, 0);

            _single.display(costume, character, avatarBase, callbackSlotUpdate,
                new ItemTooltip.dOpenPrefixController(openPrefixController),
                new ItemTooltip.dOpenCostumeEnhance(openCostumeEnhance),
                source);

            // Called here with null, while the single views pass the rank-up selection only when
            // skipSelect is true.
            _single.skipPrefixAttach(null);
        }

        public void displayCompose(InventoryItem item, EquipSlot.Value equipSlot, TooltipSource source, ItemComposeOption option,
            Action<ulong> callbackRegistration, Action<ulong> callbackRelease, Action callbackCloseTooltip)
        {
            if (item == null)
                return;

            singleRoot.SetActive(true);
            
            _single = GUIObject.activate<ItemTooltip>(ref _singleObj, "ItemToolTip", singleRoot.transform);
            _single.disableObjectWhenTooltipClose = singleRoot;
            _singleObj.transform.localPosition = new Vector3(0, _singleObj.transform.localPosition.y, 0);

            // The compose view gets registration, release and close callbacks in place of slot
            // refresh and remove callbacks.
            _single.displayCompose(item, equipSlot, source, option, callbackRegistration, callbackRelease, callbackCloseTooltip, 
                new ItemTooltip.dOpenPrefixController(openPrefixController), 
                new ItemTooltip.dOpenItemEnhance(openItemEnhance));
        }

        public void displaySingle(EquipSlot.Value equipSlot, InventoryItem item, TooltipSource source, BaseCharacter character, AvatarBase avatarBase, bool myInfo, bool isInventoryTab = true, bool skipSelect = false)
        {
            if (item == null)
                return;

            singleRoot.SetActive(true);
            
            _single = GUIObject.activate<ItemTooltip>(ref _singleObj, "ItemToolTip", singleRoot.transform);
            _single.disableObjectWhenTooltipClose = singleRoot;
            _singleObj.transform.localPosition = new Vector3(0, _singleObj.transform.localPosition.y, 0);

            // Stays null when an inventory controller is set, isInventoryTab is false and no
            // prefix rank-up is set.
            Action<bool> callback = null;

            // Without an inventory controller the rank-up's updateInventory is used if set;
            // otherwise a callback ignores its flag and refreshes characterSlot.
            if (null == _inventoryController)
            {
                if (_prefixRankup != null)
                    callback = new Action<bool>(_prefixRankup.updateInventory);
                else
                    callback = (bool updated) =>
                    {
                        characterSlot.updateSlot();
                    };

                // No remove callback is passed in this branch.
                _single.display(equipSlot, item, ItemTooltip.CompareType.None, character, avatarBase, myInfo,
                    callback, null,
                    new ItemTooltip.dOpenPrefixController(openPrefixController),
                    new ItemTooltip.dOpenItemEnhance(openItemEnhance),
                    source);

                AvatarBase abTemp = avatarBase;
                // Only this branch gives the tooltip a character slot action, which applies
                // avatarBase to characterSlot.
                _single.setCharacterSlotAction(()=>
                {
                    characterSlot.apply(abTemp, true, true);
                });

                if (skipSelect)
                    _single.skipPrefixAttach(_prefixRankup._selectAttachdata);
            }
            else
            {
                // The inventory tab refreshes through the inventory controller even when a prefix
                // rank-up is also set.
                if( isInventoryTab )
                {
                    callback = new Action<bool>(_inventoryController.slotUpdate);
                }
                else if (_prefixRankup != null)
                {
                    callback = new Action<bool>(_prefixRankup.updateInventory);
                }

                // In this branch removal goes through the inventory controller.
                _single.display(equipSlot, item, ItemTooltip.CompareType.None, character, avatarBase, myInfo,
                    callback, new Action<ulong>(_inventoryController.removeItem),
                    new ItemTooltip.dOpenPrefixController(openPrefixController),
                    new ItemTooltip.dOpenItemEnhance(openItemEnhance),
                    source);

                if (skipSelect)
                    _single.skipPrefixAttach(_prefixRankup._selectAttachdata);
            }
        }

        public void displaySingle_AvatarInfo(EquipSlot.Value equipSlot, InventoryItem item, TooltipSource source, BaseCharacter character, AvatarBase avatarBase, bool myInfo, bool isInventoryTab = true, bool skipSelect = false )
        {
            if (item == null)
                return;

            singleRoot.SetActive(true);

            _single = GUIObject.activate<ItemTooltip>(ref _singleObj, "ItemToolTip", singleRoot.transform);
            _single.disableObjectWhenTooltipClose = singleRoot;
            // Offset to x = 336 instead of 0, keeping y.
            _singleObj.transform.localPosition = new Vector3(336, _singleObj.transform.localPosition.y, 0);

            Action<bool> callback = null;

            {
                // Copies singleRoot's panel depth and sorting order to the tooltip's panel so it
                // draws on the same layer as its root.
                UIPanel panelCopy = singleRoot.GetComponent<UIPanel>();
                UIPanel panelSingle = _singleObj.GetComponent<UIPanel>();

                panelSingle.depth = panelCopy.depth;
                panelSingle.sortingOrder = panelCopy.sortingOrder;
            }

            // Same choice as the no-controller branch of displaySingle; this view ignores any
            // inventory controller.
            if (_prefixRankup != null)
                callback = new Action<bool>(_prefixRankup.updateInventory);
            else
                callback = (bool updated) =>
                {
                    characterSlot.updateSlot();
                };

            _single.display(equipSlot, item, ItemTooltip.CompareType.None, character, avatarBase, myInfo, callback, null,
                new ItemTooltip.dOpenPrefixController(openPrefixController),
                new ItemTooltip.dOpenItemEnhance(openItemEnhance),
                source);

            AvatarBase abTemp = avatarBase;
            _single.setCharacterSlotAction(()=>
            {
                characterSlot.apply(abTemp, true, true);
            });

            if (skipSelect)
                _single.skipPrefixAttach(_prefixRankup._selectAttachdata);
        }

        public void displayCompare(EquipSlot.Value equipSlot, InventoryItem left, InventoryItem right, BaseCharacter character, AvatarBase avatarBase, bool myInfo, bool isRightRingCompare = false)
        {
            // Continues when only one side is null, and that null item is passed on to its
            // tooltip.
            if (left == null && right == null)
                return;

            compareRoot.SetActive(true);

            // Read before activation so the _left/_right suffix is added only when the field was
            // null, and not again on later calls.
            bool changeNameLeft = null == _compareLeftObj;
            bool changeNameRight = null == _compareRightObj;

            _compareLeft = GUIObject.activate<ItemTooltip>(ref _compareLeftObj, "ItemToolTip", compareRoot.transform);
            _compareRight = GUIObject.activate<ItemTooltip>(ref _compareRightObj, "ItemToolTip", compareRoot.transform);

            _compareLeft.disableObjectWhenTooltipClose = compareRoot;
            _compareRight.disableObjectWhenTooltipClose = compareRoot;

            // Left sits at x = -300 and right at x = 300, each keeping its y.
            _compareLeftObj.transform.localPosition = new Vector3(-300, _compareLeftObj.transform.localPosition.y, 0);
            _compareRightObj.transform.localPosition = new Vector3(300, _compareRightObj.transform.localPosition.y, 0);

            changeTooltipObjectName(changeNameLeft, changeNameRight);

            // Left is shown as Target and right as Base. Each is given the other's object, both
            // use the Inventory source, and both refresh and remove through the inventory
            // controller.
            _compareLeft.display(equipSlot, left, ItemTooltip.CompareType.Target, character, avatarBase, myInfo, new Action<bool>(_inventoryController.slotUpdate), new Action<ulong>(_inventoryController.removeItem), new ItemTooltip.dOpenPrefixController(openPrefixController), new ItemTooltip.dOpenItemEnhance(openItemEnhance), TooltipSource.Inventory, _compareRightObj);

            _compareRight.display(equipSlot, right, ItemTooltip.CompareType.Base, character, avatarBase, myInfo, new Action<bool>(_inventoryController.slotUpdate), new Action<ulong>(_inventoryController.removeItem), new ItemTooltip.dOpenPrefixController(openPrefixController), 
                new ItemTooltip.dOpenItemEnhance(openItemEnhance),  TooltipSource.Inventory, _compareLeftObj);

            // For ring slots the left tooltip keeps this method and the right item, which lets it
            // call displayCompare again.
            if (EquipSlot.isSlotRing(equipSlot))
            {
                _compareLeft.compareRings = displayCompare;
                _compareLeft.rightItem = right;
            }

            if( isRightRingCompare )
            {
                _compareLeft.gevToggleRing();
            }
        }
        /// <summary>
        /// Each open method passes its own field to GUIObject.activate and parents the popup under
        /// this object.
        /// </summary>
        public PrefixController openPrefixController()
        {
            return GUIObject.activate<PrefixController>(ref _prefixControllerObj, "PrefixUI", transform);
        }
        public ItemEnhance openItemEnhance()
        {
            return GUIObject.activate<ItemEnhance>(ref _itemEnhanceObject, "ItemEnhance", transform);
        }

        public CostumeEnhance openCostumeEnhance()
        {
            return GUIObject.activate<CostumeEnhance>(ref _costumeEnhanceObject, "CostumeEnhance_Popup", transform);
        }

        /// <summary>
        /// A name X becomes X_left or X_right, so the two compare tooltips can be told apart.
        /// </summary>
        private void changeTooltipObjectName(bool changeNameLeft, bool changeNameRight)
        {
            if (changeNameLeft)
                _compareLeftObj.name = string.Format("{0}_left", _compareLeftObj.name);
            if (changeNameRight)
                _compareRightObj.name = string.Format("{0}_right", _compareRightObj.name);
        }
    }


}//namespace Rs2
