/*
 * Shows a Unity popup where the player picks one equipment entry from a selection group and a
 * level, then either redeems a post coupon for it or buys it from the shop. Each of the two
 * setSelectionInfo overloads resets the selection state and loads the consumable template. It then
 * fills the title and calls updateContent, which loads the group list, sets the level range and
 * picks the first tab. The tab handlers filter the group into the grid, and the slider and
 * plus/minus buttons move a level index in steps of five. The summon button sends one of two
 * server requests, chosen by whether a post callback was stored, and on success hides the popup
 * and passes the result to the stored callback.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using UnityEngine;

namespace Rs2
{
    public class EquipSelectionPopup : MonoBehaviour
    {
        /// <summary>
        /// Inspector-wired labels and lock overlays; tabLock is indexed 0 weapon, 1 sub weapon, 2
        /// gear, 3 accessary, matching checkTabLock and the tabToggle order in firstSelectTabType.
        /// </summary>
        [Serializable]
        public struct GUIEquipSelection
        {
            public UILabel title;

            public GameObject[] tabLock;

            public UILabel curLevel;

            public UILabel minLevel;

            public UILabel maxLevel;

            public UILabel buttonLabel;
        };

        /// <summary>
        /// Invalid is the reset state; compareTabType returns false for it, so a rebuild under
        /// Invalid lists no items from a multi-entry group.
        /// </summary>
        public enum EquipTabType
        {
            Invalid = 0,
            Weapon,
            subWeapon,
            Gear,
            Accessary,
        };
        
        #region Constant Value
        /// <summary>
        /// Levels per slider step: every index is a level divided by this, and curLevel multiplies
        /// back, so levels snap to multiples of five.
        /// </summary>
        private const int EQUIP_LEVEL_AMOUNT = 5;
        #endregion Constant Value

        #region Private Property
        /// <summary>
        /// Index times five, but never below 1, e.g. index 0 gives level 1 and index 3 gives 15;
        /// this value is shown, sent to items and sent to the server.
        /// </summary>
        private int curLevel 
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get 
            {
                return Mathf.Max(1, _curIndex * EQUIP_LEVEL_AMOUNT);
            }
        }
        #endregion Private Property

        #region Serialize Variable
        [SerializeField]
        private GUIEquipSelection guiLinker;
        [SerializeField]
        private UIScrollView scrollView;
        [SerializeField]
        private GridController gridController;
        [SerializeField]
        private UISlider levelSlider;
        [SerializeField]
        private UIToggle[] tabToggle;
        #endregion Serialize Variable

        #region Private Member Variable
        /// <summary>
        /// Set by firstSelectTabType; while false, updateContent opens the tab of the group's first
        /// entry instead of rebuilding the current tab.
        /// </summary>
        private bool _isInit = false;
        private PostItem _postItem;
        /// <summary>
        /// Non-null only after the coupon overload; gevSummonButton uses this to choose the free
        /// coupon request over the shop purchase.
        /// </summary>
        private System.Action<PostItem, Rs2.Protocol.ReceivedPostItem> _getPostItem;
        private System.Action<Rs2.Protocol.ItemInfo, PaymentMethod, uint> _itemboxGotcha;
        private List<EquipSelectionTemplate> _equipList;
        /// <summary>
        /// Items currently in the grid; cleared on every tab rebuild and refreshed by eventSlider
        /// with the current level.
        /// </summary>
        private List<EquipSelectionItem> _curTabEquipList = new List<EquipSelectionItem>();
        /// <summary>
        /// Null until an item is selected and after each tab rebuild; the summon button refuses to
        /// send a request while it is null.
        /// </summary>
        private EquipSelectionTemplate _curSelectTemplate;
        private ShopItemTemplate _shopItemTemplate;
        /// <summary>
        /// Level indices are min and max levels from the consumable template divided by five;
        /// _curIndex stays between them.
        /// </summary>
        private int _minIndex;
        private int _maxIndex;
        private int _curIndex;
        private EquipTabType _curEquipType;
        #endregion Private Member Variable

        #region Cache Variable

        #endregion Cache Variable

        #region Public & Protected Method
        /// <summary>
        /// Hooks the depth manager's close event so closing from there only hides the popup, like
        /// the close button.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake()
        {
            GUIDepthObject depthObject = null;

            if ((null != (depthObject = gameObject.GetComponent<GUIDepthObject>())))
            {
                depthObject.closeEvent = onDepthClose;
            }
        }

        /// <summary>
        /// Coupon path: the post item and its callback are kept for reqGetItemFree. An unknown item
        /// code hides the popup before any label is touched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setSelectionInfo(DataCode.Value consumableItemCode, PostItem postItem, System.Action<PostItem, Rs2.Protocol.ReceivedPostItem> getPostItem)
        {
            _isInit = false;
            // Resetting to Invalid guarantees that the first tab chosen later differs, so
            // changeTabType does not skip the rebuild.
            _curEquipType = EquipTabType.Invalid;
            _curSelectTemplate = null;
            _getPostItem = getPostItem;
            _postItem = postItem;
            ConsumableItemTemplate cItemTemplate = ConsumableItemTable.instance.getTemplate(consumableItemCode);
            if (null == cItemTemplate)
            {
                gevClose();
                return;
            }

            guiLinker.title.text = L10n.getDataCodeName(consumableItemCode);
            updateContent(cItemTemplate);
            updateSummonButton(PaymentMethod.Invalid);
        }

        /// <summary>
        /// Shop path: the shop template supplies the consumable code plus the item code, payment
        /// and cost later sent by reqEquipSelection. Clearing _getPostItem routes the summon button
        /// to the purchase.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setSelectionInfo(DataCode.Value shopItemCode, PaymentMethod paymentMethod, uint itemCost, System.Action<Rs2.Protocol.ItemInfo, PaymentMethod, uint> callback)
        {
            _isInit = false;
            _curEquipType = EquipTabType.Invalid;
            _curSelectTemplate = null;
            _getPostItem = null;
            _postItem = null;
            _itemboxGotcha = callback;
            _shopItemTemplate = ShopItemTable.instance.getTemplate(shopItemCode);
            ConsumableItemTemplate cItemTemplate = ConsumableItemTable.instance.getTemplate(_shopItemTemplate.targetItemCode);
            if (null == cItemTemplate)
            {
                gevClose();
                return;
            }

            guiLinker.title.text = L10n.getDataCodeName(cItemTemplate.consumableItemCode);
            updateContent(cItemTemplate);
            updateSummonButton(paymentMethod, itemCost);
        }

        /// <summary>
        /// The group code comes from effect_code_1. updatePopupInfo runs first so the level range
        /// exists before any tab rebuild calls eventSlider.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void updateContent(ConsumableItemTemplate cItemTemplate)
        {
            int group = Convert.ToInt32(cItemTemplate.entry.effect_code_1);

            _equipList = EquipSelectionTable.instance.getGroupList(group);

            updatePopupInfo(cItemTemplate);
            // In the shown callers _isInit is always false here. firstSelectTabType rebuilds
            // through changeTabType, so the return avoids a second rebuild. If the first entry
            // fits no tab, nothing is built. An empty group falls through to a rebuild that lists
            // nothing.
            if (false == _isInit)
            {
                if (_equipList.Count > 0)
                {
                    EquipSelectionTemplate eselectTemplate = _equipList[0];
                    firstSelectTabType(eselectTemplate.equiptype);
                    return;
                }
            }
            updateTabItem();
        }

        /// <summary>
        /// With no payment the label is the plain summon text. Otherwise it is the payment fish's
        /// name, coloured by that fish's grade, followed by the cost, e.g. "&lt;name&gt; 300".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void updateSummonButton(PaymentMethod paymentMethod, uint cost = 0)
        {
            if (paymentMethod == PaymentMethod.Invalid)
            {
                guiLinker.buttonLabel.text = L10n.getText("txt_ui_equipselection_summonequip");
            }
            else
            {
                DataCode.Value fishCode = ContentHelper.Fish.getFishCode(paymentMethod);
                FishTemplate fTemplate = FishTable.instance.getTemplate(fishCode);
                ItemGrade.Value grade = (ItemGrade.Value)fTemplate.grade;
                string tempstring = Colors.makeColorNGUIText(L10n.getDataCodeName(fishCode), Colors.getGradeColor(grade));
                guiLinker.buttonLabel.text = $"{tempstring} {cost}";
            }
        }

        /// <summary>
        /// Every tab lock is switched back on, and compareTabType switches off the lock of each
        /// type it scans. A rebuild therefore unlocks exactly the tabs that have entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void updateTabItem()
        {
            _curTabEquipList.Clear();
            gridController.removeAllItem();
            _curSelectTemplate = null;

            for (int i = 0; i < guiLinker.tabLock.Length; i++)
            {
                guiLinker.tabLock[i].SetActive(true);
            }

            // A single-entry group skips the tab filter and auto-selects that entry, so all tab
            // locks stay on and the item shows whatever tab is active.
            if (_equipList.Count == 1)
            {
                addOneItem(_equipList[0]);
            }
            else
            {
                for (int i = 0; i < _equipList.Count; i++)
                {
                    EquipSelectionTemplate equipSelectionTemplate = _equipList[i];
                    if (false == compareTabType(equipSelectionTemplate.equiptype))
                    {
                        continue;
                    }
                    addItem(equipSelectionTemplate);
                }
            }

            // Pushes the current slider level onto the freshly added items and the level label.
            eventSlider();
            scrollView.ResetPosition();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void addItem(EquipSelectionTemplate equipTemplate)
        {
            GameObject newItem;
            EquipSelectionItem eqItem;
            newItem = gridController.addItem(true);
            eqItem = newItem.GetComponent<EquipSelectionItem>();
            eqItem.eventCallBack += doSelect;
            eqItem.updateItem(equipTemplate);
            _curTabEquipList.Add(eqItem);
        }

        /// <summary>
        /// Same as addItem, but the entry is selected before its toggle is turned on, so the summon
        /// button works without a tap.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void addOneItem(EquipSelectionTemplate equipTemplate)
        {
            GameObject newItem;
            EquipSelectionItem eqItem;
            UIToggle toggle;
            newItem = gridController.addItem(true);
            eqItem = newItem.GetComponent<EquipSelectionItem>();
            eqItem.eventCallBack += doSelect;
            eqItem.updateItem(equipTemplate);
            _curTabEquipList.Add(eqItem);
            doSelect(equipTemplate);
            toggle = newItem.GetComponent<UIToggle>();
            toggle.Set(true, true);
        }

        /// <summary>
        /// Min and max levels come from effect_code_2 and effect_code_3 and are floored to indices,
        /// e.g. min 12 gives index 2 and max 50 gives 10. The current label first shows the raw
        /// minimum, and eventSlider later replaces it with the snapped level.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void updatePopupInfo(ConsumableItemTemplate cItemTemplate)
        {
            {
                int minLevel = Convert.ToInt32(cItemTemplate.entry.effect_code_2);
                _minIndex = minLevel / EQUIP_LEVEL_AMOUNT;

                guiLinker.curLevel.text = "Lv." + minLevel;
                guiLinker.minLevel.text = "Lv." + minLevel;
            }
            {
                int maxLevel = Convert.ToInt32(cItemTemplate.entry.effect_code_3);
                _maxIndex = maxLevel / EQUIP_LEVEL_AMOUNT;

                guiLinker.maxLevel.text = "Lv." + maxLevel;
            }

            setInitLevelIndex(_minIndex, _maxIndex);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void doSelect(EquipSelectionTemplate template)
        {
            _curSelectTemplate = template;
        }

        /// <summary>
        /// Scanning an entry also unlocks its tab as a side effect, even when the entry is filtered
        /// out of the current tab.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool compareTabType(byte type)
        {
            EquipType.Value eType = (EquipType.Value)type;
            checkTabLock(eType);
            switch (_curEquipType)
            {
                case EquipTabType.Weapon:
                    {
                        return EquipType.isMainWeapon(eType);
                    }
                case EquipTabType.subWeapon:
                    {
                        return EquipType.isSubWeapon(eType);
                    }
                case EquipTabType.Gear:
                    {
                        return EquipType.isGear(eType);
                    }
                case EquipTabType.Accessary:
                    {
                        return EquipType.isAccessary(eType);
                    }
            }

            return false;
        }

        /// <summary>
        /// Hiding a lock overlay marks the tab as usable; the first matching type check wins.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void checkTabLock(EquipType.Value type)
        {
            if (EquipType.isMainWeapon(type))
            {
                guiLinker.tabLock[0].SetActive(false);
            }
            else if (EquipType.isSubWeapon(type))
            {
                guiLinker.tabLock[1].SetActive(false);
            }
            else if (EquipType.isGear(type))
            {
                guiLinker.tabLock[2].SetActive(false);
            }
            else if (EquipType.isAccessary(type))
            {
                guiLinker.tabLock[3].SetActive(false);
            }
        }

        /// <summary>
        /// The tab handler runs before the toggle is set, so the grid is already built for the
        /// highlighted tab.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void firstSelectTabType(byte type)
        {
            EquipType.Value eType = (EquipType.Value)type;
            _isInit = true;
            if (EquipType.isMainWeapon(eType))
            {
                gevWeaponType();
                tabToggle[0].value = true;
            }
            else if (EquipType.isSubWeapon(eType))
            {
                gevSubWeaponType();
                tabToggle[1].value = true;
            }
            else if (EquipType.isGear(eType))
            {
                gevGearType();
                tabToggle[2].value = true;
            }
            else if (EquipType.isAccessary(eType))
            {
                gevAccessaryType();
                tabToggle[3].value = true;
            }
        }

        /// <summary>
        /// Selecting the active tab again does nothing, so repeated toggle events keep the current
        /// selection and grid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void changeTabType(EquipTabType tabType)
        {
            if (tabType == _curEquipType)
            {
                return;
            }

            _curEquipType = tabType;
            updateTabItem();
        }

        /// <summary>
        /// Maps the index to a 0..1 fraction, which equals (cur - min) / width; e.g. min 2, max 10
        /// and cur 6 give 4 / 8 = 0.5. A zero or negative width leaves the slider unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setSliderValue()
        {
            var widthLevel = _maxIndex - _minIndex;
            if (widthLevel <= 0) return;

            levelSlider.value = (float)(widthLevel - (_maxIndex - _curIndex)) / widthLevel;
        }

        /// <summary>
        /// The start index comes from the active avatar's level, floored and clamped, e.g. level 37
        /// gives 7, clamped to 5 when the max index is 5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setInitLevelIndex(int minIndex, int maxIndex)
        {
            _curIndex = Singleton<Account>.instance.activeAvatar.currentLevel / EQUIP_LEVEL_AMOUNT;
            _curIndex = Mathf.Clamp(_curIndex, minIndex, maxIndex);

            setSliderValue();
        }

        /// <summary>
        /// Sends the account, post id, snapped level, group and type. Only an OK result with a
        /// value hides the popup and hands the post item and the reward to the caller. Errors go to
        /// the session manager's error handling with its retry action.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void reqGetItemFree(int groupcode, EquipType.Value type)
        {
            MonoSingleton<SessionManager>.instance.receiveEquipmentSelectionCoupon(Singleton<Account>.instance.id, _postItem.postData.postId, curLevel, groupcode, type, (RequestResultCode requestResultCode, Rs2.Protocol.ReceivedPostItem value, System.Action retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    if (null != value)
                    {
                        gevClose();
                        _getPostItem(_postItem, value);
                    }
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                }
            });
        }

        /// <summary>
        /// The balance is checked locally first; if it is short, a message is shown and no request
        /// is sent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void reqEquipSelection(DataCode.Value itemcode, int groupcode, int type, PaymentMethod payment, ushort level, uint cost)
        {
            PaymentMethod tmpPayment = payment;
            uint sendCost = cost;
            if (false == Singleton<Account>.instance.hasEnoughPayment(tmpPayment, sendCost))
            {
                Singleton<Account>.instance.notEnoughPaymentMessage(tmpPayment);
                return;
            }

            MonoSingleton<SessionManager>.instance.buySelectionEquipment(Singleton<Account>.instance.id, Singleton<Account>.instance.activeAvatar.id, itemcode, tmpPayment, level, sendCost, groupcode, type, (RequestResultCode requestResultCode, Rs2.Protocol.ShopItemResult value, System.Action retryCallback) =>
            {
                if (SessionManager.isOK(requestResultCode))
                {
                    // On success the popup hides before the callback gets the item and the
                    // requested payment and cost.
                    if (null != value)
                    {
                        gevClose();
                        _itemboxGotcha(value.item, payment, cost);
                    }
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, null);
                }
            });
        }
        #endregion Public & Protected Method

        #region Events
        /// <summary>
        /// Only deactivates the object, so fields keep their values until the next setSelectionInfo
        /// resets them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevClose()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Turns the slider fraction back into an index by rounding, e.g. min 2, max 10 and 0.3
        /// give 2 + 2.4 = 4.4, so index 4 and level 20. When the range is empty, the slider is
        /// pinned to 0 and the index is kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void eventSlider()
        {
            var currentSliderValue = levelSlider.value;

            var widthLevel = _maxIndex - _minIndex;

            if (widthLevel <= 0)
            {
                levelSlider.value = 0;
            }
            else
            {
                _curIndex = Mathf.RoundToInt(_minIndex + (widthLevel) * currentSliderValue);
            }

            guiLinker.curLevel.text = "Lv." + curLevel;

            for (int i = 0; i < _curTabEquipList.Count; i++)
            {
                _curTabEquipList[i].setItemInfoByLevel(curLevel);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevWeaponType()
        {
            changeTabType(EquipTabType.Weapon);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevSubWeaponType()
        {
            changeTabType(EquipTabType.subWeapon);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevGearType()
        {
            changeTabType(EquipTabType.Gear);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevAccessaryType()
        {
            changeTabType(EquipTabType.Accessary);
        }

        /// <summary>
        /// Steps one index (five levels) down, stopping at the minimum, and moves the slider to
        /// match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevMinus()
        {
            _curIndex = Mathf.Max(_minIndex, _curIndex - 1);
            setSliderValue();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevPlus()
        {
            _curIndex = Mathf.Min(_maxIndex, _curIndex + 1);
            setSliderValue();
        }

        /// <summary>
        /// The template's group and equip type are sent with the snapped level. The shop path
        /// narrows that level to ushort, as its request takes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevSummonButton()
        {
            if(null == _curSelectTemplate)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_ui_equipselection_need_select"),null);
                return;
            }
            if (null != _getPostItem)
            {
                reqGetItemFree((int)_curSelectTemplate.group, (EquipType.Value)_curSelectTemplate.equiptype);
            }
            else
            {
                reqEquipSelection(_shopItemTemplate.shopItemCode, (int)_curSelectTemplate.group, _curSelectTemplate.equiptype, _shopItemTemplate.paymentMethod, (ushort)curLevel, _shopItemTemplate.itemCost);
            }
        }
        #endregion Events

        #region Private & Protected Method
        /// <summary>
        /// Routed through gevClose so closing by depth and by the close button behave the same.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void onDepthClose()
        {
            gevClose();
        }
        #endregion Private & Protected Method

        #region Deprecated Methods
        #endregion Deprecated Methods
    }
}
