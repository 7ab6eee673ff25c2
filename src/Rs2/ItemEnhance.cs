/*
 * Drives an equipment enhancement panel. It shows the selected item's name, icon and the shard and
 * gold cost of the next enchant level, and it enables or locks the single and maximum enhance
 * buttons. Enhance requests go to ContentManager with this component and a level count.
 * showEnhanceEffect then plays an animation whose event adds that count to the item and shows a
 * fading before/after stat readout. The shard type chosen in showCostInfo is kept in _shardCode,
 * and the cost, icon and count helpers all read it. During the equipEnchant tutorial, costs and
 * checks are bypassed and steps advance through TutorialManager.
 */
using UnityEngine;
using System;
using System.Collections;
using Rs2;

namespace Rs2
{
    public class ItemEnhance : MonoBehaviour
    {
        [SerializeField] private GUIEnhanceItemIcon itemIcon;
        [SerializeField] private UISprite needShardSprite;
        [SerializeField] private UILabel needShardLabel;
        [SerializeField] private Transform itemIconTransform;
        [SerializeField] private GameObject enhanceResult;
        [SerializeField] private GUIEnhanceResult resultInfo;
        [SerializeField] private Animation animation;
        [SerializeField] private GuiAnimationEventHandler animEventHandler;
        [SerializeField] private UILabel enhanceCostLabel;
        [SerializeField] private UILabel enhanceLabel;
        [SerializeField] private UIButton enhanceBtn;
        [SerializeField] private UIButton maxEnhanceBtn;
        /// <summary>
        /// Sprite names that lockEnhanceBtn writes into each button's normalSprite;
        /// disableButtonSprite is used for both buttons when locked.
        /// </summary>
        [SerializeField] private string enableEnhanceButtonSprite;
        [SerializeField] private string enableMaxEnhanceButtonSprite;
        [SerializeField] private string disableButtonSprite;
        [SerializeField] private GameObject block;
        [SerializeField] private GameObject maximumEnhancePopup;
        [SerializeField] private GUIMaximumEnhancePopup guiMaximumEnhancePopup;
        [SerializeField] private GameObject helpTooltipButton;

        private AvatarBase _avatarBase;
        private ItemTooltip _itemTooltip;
        private EquipmentItem _currentItem;
        /// <summary>
        /// Id handed to showEnhanceEffect and looked up again when the animation event runs
        /// showEnhanceResult.
        /// </summary>
        [NonSerialized] private ulong _itemId;
        private Color _goldColor;

        /// <summary>
        /// Both flags describe the next single level only; showCostInfo sets them, and gevEnhance
        /// and gevOpenMaximumEnhance read them.
        /// </summary>
        private bool _hasEnoughShard = false;
        private bool _hasEnoughGold = false;
        /// <summary>
        /// True from showEnhanceEffect until the animation event fires; while set, gevClose does
        /// nothing and the screen block stays up.
        /// </summary>
        private bool _isPlayingEnhanceEffect = false;
        /// <summary>
        /// Handle of the running fade so setShowResult(false) or a new fade can stop it.
        /// </summary>
        private Coroutine resultInfoCoroutine = null;
        /// <summary>
        /// Stays Invalid for parts that are neither weapon, gear nor accessory; then the shard
        /// helpers give false, an empty icon name and 0.
        /// </summary>
        private DataCode.Value _shardCode = DataCode.Value.Invalid;
        /// <summary>
        /// Cost of the next level, kept so showEnhanceEffect can redraw the shard label without
        /// recomputing it.
        /// </summary>
        private int _shardCost = 0;

        /// <summary>
        /// Set to the same item as _currentItem by showItemInfo; setMaximumenhanceInfo prices
        /// levels from it.
        /// </summary>
        private EquipmentItem _targetItem;
        /// <summary>
        /// Levels that the pending request adds; showEnhanceResult adds this to the item's enchant.
        /// </summary>
        private int _increasedEnhanceLevel;
        /// <summary>
        /// Lets the tutorial make gold free only on the first showCostInfo call.
        /// </summary>
        private bool tutorialEnhanced;

        /// <summary>
        /// Stays false until the tutorial enhance press; until then showCostInfo reports both costs
        /// as met.
        /// </summary>
        private bool tutorialEnhanceComplete { get; set; }

        private bool isPlayingTutorial
        {
            get
            {
                // Checks hasInstance first, so this is false when no TutorialManager exists.
                return MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying(Protocol.TutorialCategory.equipEnchant);
            }
        }

        private void Awake()
        {
            GUIDepthObject depthObject = base.gameObject.GetComponent<GUIDepthObject>();
            // Routes the depth object's close through gevClose, so closing is ignored while the
            // effect plays.
            depthObject.closeEvent = new Action(onCloseBtn);

            // Keeps the label's designed colour so showCostInfo can restore it after turning the
            // label red.
            _goldColor = enhanceCostLabel.color;

            if (isPlayingTutorial)
                tutorialEnhanceComplete = false;
        }

        /// <summary>
        /// Fills the panel for the item and hides any earlier result. The help button appears only
        /// when opened from the inventory or a character slot.
        /// </summary>
        public void openEnhanceMenu(EquipmentItem item, TooltipSource tooltipSource)
        {
            showItemInfo(item);
            setShowResult(false);

            if (tooltipSource == TooltipSource.Inventory || tooltipSource == TooltipSource.CharacterSlot)
            {
                helpTooltipButton.SetActive(true);
            }
            else
            {
                helpTooltipButton.SetActive(false);
            }
        }

        public void setItemTooltip(ItemTooltip tooltip)
        {
            _itemTooltip = tooltip;
        }

        public void setAvatarBase(AvatarBase avatarBase)
        {
            _avatarBase = avatarBase;
        }

        /// <summary>
        /// Also called by showEnhanceResult, so the name, icon and costs then reflect the new
        /// enchant level.
        /// </summary>
        private void showItemInfo(EquipmentItem item)
        {
            _targetItem = item;
            _currentItem = item;

            itemIcon.itemName.text = ContentHelper.Item.getEnchantLevel(item) + ContentHelper.Item.getFirstPrefix(item.prefixSlot) + ContentHelper.Item.getSecondPrefix(item.prefixSlot) + ContentHelper.Item.getEquipmentItemName(item);
            setItemInfo(item);
            showCostInfo(item);
        }

        /// <summary>
        /// A null item hides the existing icon object if it is active. Otherwise the icon comes
        /// from GUIObject.activate, which is passed _itemIconObject by reference.
        /// </summary>
        private void setItemInfo(EquipmentItem equip)
        {
            if (equip != null)
            {
                _itemIcon = GUIObject.activate<InventoryItemIcon>(ref _itemIconObject, "InventoryItemIcon", itemIconTransform);
                _itemIcon.setEquipmentInfo(equip, false);
            }
            else if (null != _itemIconObject)
            {
                if (_itemIconObject.activeInHierarchy)
                    _itemIconObject.SetActive(false);
            }
        }

        /// <summary>
        /// Picks the shard type from the item's equip part, then either locks the buttons at max
        /// level or prices the next level and colours the labels.
        /// </summary>
        private void showCostInfo(EquipmentItem item)
        {
            EquipPart.Value equipPart = EquipCode.getEquipPart(item.itemCode);

            _shardCode = DataCode.Value.Invalid;

            if (EquipPart.isWeapon(equipPart))
            {
                _shardCode = PropertyTable.weaponShardCode;
            }
            else if (EquipPart.isGear(equipPart))
            {
                _shardCode = PropertyTable.armorShardCode;
            }
            else if (EquipPart.isAccessories(equipPart))
            {
                _shardCode = PropertyTable.accessoryShardCode;
            }

            needShardSprite.spriteName = getCurrentShardIcon();

            // Returns before the shard and gold flags are recomputed, so they keep earlier values;
            // both buttons are locked instead.
            if (item.enchant >= ItemEnhanceCostRate.getMaxEnhanceLevel())
            {
                lockEnhanceBtn(true);

                needShardLabel.text = string.Empty;
                enhanceCostLabel.text = string.Empty;
                enhanceLabel.text = L10n.getText("txt_ui_enhance_max_level");
                return;
            }

            lockEnhanceBtn(false);

            enhanceLabel.text = L10n.getText("txt_ui_enhance");

            Account account = Singleton<Account>.instance;
            // Costs are for enchant + 1. An item at +3 is priced for level 4 at its own item
            // level, plus grade for gold.
            _shardCost = ItemEnhanceCostRate.getShardCost(item.enchant + 1, item.level);
            int goldCost = ItemEnhanceCostRate.getGoldCost(item.enchant + 1, item.level, item.grade);

            // Only the first pass in the tutorial is free. Later passes, such as the one after a
            // result, show the real gold cost.
            if (isPlayingTutorial && tutorialEnhanced == false)
            {
                goldCost = 0;
                tutorialEnhanced = true;
            }

            // The check uses the account's per-type shard method, while the displayed count comes
            // from the inventory's consume-item amount.
            _hasEnoughShard = hasEnoughShard((uint)_shardCost);
            int shardCount = account.inventory.getConsumeItemAmount(_shardCode);
            _hasEnoughGold = account.hasEnoughGold((uint)goldCost);

            // Before the tutorial enhance press, shows the count equal to the cost and treats both
            // costs as met.
            if (isPlayingTutorial && tutorialEnhanceComplete == false)
            {
                shardCount = _shardCost;
                _hasEnoughShard = true;
                _hasEnoughGold = true;
            }

            // N0 adds group separators with no decimals; 1200 owned against 1500 needed shows as
            // "1,200/1,500" in red.
            needShardLabel.text = string.Format("{0:N0}/{1:N0}", shardCount, _shardCost);
            needShardLabel.color = !_hasEnoughShard ? Color.red : Color.white;

            enhanceCostLabel.text = L10n.toIntString(goldCost);
            enhanceCostLabel.color = !_hasEnoughGold ? Color.red : _goldColor;
        }

        public void setBlock(bool blockScreen)
        {
            block.SetActive(blockScreen);
        }

        /// <summary>
        /// Blocks the screen, redraws the shard count from the inventory, remembers the item id and
        /// starts the clip. The handler registered here runs showEnhanceResult from the clip's
        /// animation event.
        /// </summary>
        public void showEnhanceEffect(ulong itemId)
        {
            setShowResult(false);
            _isPlayingEnhanceEffect = true;
            setBlock(_isPlayingEnhanceEffect);
            int shardAmount = Singleton<Account>.instance.inventory.getConsumeItemAmount(_shardCode);

            needShardLabel.text = string.Format("{0:N0}/{1:N0}", shardAmount, _shardCost);

            _itemId = itemId;

            animation.Play("ItemInhance");

            animEventHandler.animationEvent = new GuiAnimationEventHandler.dAnimationFunc(showEnhanceResult);
        }

        /// <summary>
        /// Disables each UIButton and its Collider, so a locked button neither reacts nor takes
        /// clicks.
        /// </summary>
        private void lockEnhanceBtn(bool btnLock)
        {
            if (btnLock)
            {
                enhanceBtn.normalSprite = disableButtonSprite;
                maxEnhanceBtn.normalSprite = disableButtonSprite;
            }
            else
            {
                enhanceBtn.normalSprite = enableEnhanceButtonSprite;
                maxEnhanceBtn.normalSprite = enableMaxEnhanceButtonSprite;
            }

            enhanceBtn.enabled = !btnLock;
            enhanceBtn.gameObject.GetComponent<Collider>().enabled = !btnLock;

            maxEnhanceBtn.enabled = !btnLock;
            maxEnhanceBtn.gameObject.GetComponent<Collider>().enabled = !btnLock;
        }

        /// <summary>
        /// Unblocks the screen and shows the result panel first. It then finds the item among the
        /// avatar's equipped items, and if it is not there, in the inventory. If neither has it, it
        /// returns with the result text unfilled.
        /// </summary>
        private void showEnhanceResult()
        {
            _isPlayingEnhanceEffect = false;
            setBlock(_isPlayingEnhanceEffect);
            setShowResult(true);

            EquipmentItem item = null;
            if (_avatarBase != null)
                item = _avatarBase.getEquippedItemByItemId(_itemId);

            if (item == null)
                item = Singleton<Account>.instance.inventory.getItemByItemId(_itemId) as EquipmentItem;

            if (item == null)
                return;

            int beforeEnhanceLevel = item.enchant;

            // The enchant is changed here on the client object; an item at +5 with 3 levels
            // requested becomes +8.
            item.enchant += _increasedEnhanceLevel;

            string resultMessage = string.Empty;

            // Equality with the max level picks the max-level message; any other level shows "+N",
            // such as "+8".
            if (item.enchant == ItemEnhanceCostRate.getMaxEnhanceLevel())
            {
                resultMessage = L10n.getText("txt_ui_enhance_max_level");
            }
            else
            {
                resultMessage = string.Format(L10n.getText("txt_ui_enhance_succeed_level"), "+" + item.enchant);
            }

            resultInfo.message.text = resultMessage;

            EquipTemplate equipTemplate = item.itemTemplate;
            string statText = string.Empty;
            int beforeStatValue = 0;
            int afterStatValue = 0;

            // Weapons whose main stat is attack compare attack points, and everything else
            // compares defense, at the old and new enchant with the same level and grade.
            if (EquipSlot.isWeaponHasAttackPointAsMainStat(equipTemplate.equipType))
            {
                statText = L10n.getText("txt_state_attack");

                beforeStatValue = equipTemplate.getAttackPoint(beforeEnhanceLevel, item.level, item.grade);
                afterStatValue = equipTemplate.getAttackPoint(item.enchant, item.level, item.grade);
            }
            else
            {
                statText = L10n.getText("txt_state_defence");

                beforeStatValue = equipTemplate.getDefensePoint(beforeEnhanceLevel, item.level, item.grade);
                afterStatValue = equipTemplate.getDefensePoint(item.enchant, item.level, item.grade);
            }

            resultInfo.before.text = string.Format("{0} {1}", statText, beforeStatValue);
            resultInfo.after.text = afterStatValue.ToString();
            setResultInfoAlpha();

            // Refreshes the tooltip and inventory slot, then redraws this panel, which reprices
            // the following level.
            _itemTooltip.updateItemInfo(item);
            _itemTooltip.inventorySlotUpdate(false);
            showItemInfo(item);

            if (isPlayingTutorial)
            {
                MonoSingleton<TutorialManager>.instance.tryNextStep();
            }
        }

        /// <summary>
        /// Hiding the result also stops its fade, so no coroutine keeps writing alpha to a hidden
        /// widget.
        /// </summary>
        private void setShowResult(bool show)
        {
            enhanceResult.SetActive(show);

            if (show == false)
                stopResultInfoAlpha();
        }

        private void stopResultInfoAlpha()
        {
            if (resultInfoCoroutine != null)
                StopCoroutine(resultInfoCoroutine);
        }

        /// <summary>
        /// Stops any running fade first, so only one coroutine writes the widget's alpha.
        /// </summary>
        private void setResultInfoAlpha()
        {
            stopResultInfoAlpha();
            resultInfoCoroutine = StartCoroutine(updateResultInfoAlpha());
        }

        /// <summary>
        /// Holds full alpha for the first two thirds of displayTime, then fades over the last
        /// third. Time advances by Time.fixedDeltaTime per frame, not by real frame time. With
        /// displayTime 3 and fixedDeltaTime 0.02, it holds about 100 frames, then drops alpha 0.02
        /// per frame for about 50 frames.
        /// </summary>
        private IEnumerator updateResultInfoAlpha()
        {
            float alpha = 1.0f;
            resultInfo.widget.alpha = alpha;
            yield return null;

            float changeAlphaTime = 0.0f;
            float displayTime = resultInfo.displayTime;
            float fadeTime = displayTime / 3.0f;
            float fadeStartTime = displayTime - fadeTime;

            bool fadeOut = false;

            while (changeAlphaTime < displayTime)
            {
                if (fadeOut)
                {
                    // Alpha is clamped at zero, so the widget never gets a negative alpha.
                    alpha -= Time.fixedDeltaTime / fadeTime;
                    if (0 >= alpha)
                        alpha = 0.0f;
                }
                else
                {
                    changeAlphaTime += Time.fixedDeltaTime;
                    if (fadeStartTime <= changeAlphaTime)
                    {
                        fadeOut = true;
                    }
                    else
                    {
                        yield return null;
                        continue;
                    }
                }

                resultInfo.widget.alpha = alpha;
                changeAlphaTime += Time.fixedDeltaTime;

                yield return null;
            }
        }

        /// <summary>
        /// Dispatches to the account check for the current shard type; Invalid or an unknown code
        /// gives false.
        /// </summary>
        private bool hasEnoughShard(uint n)
        {
            Account account = Singleton<Account>.instance;

            if (PropertyTable.weaponShardCode == _shardCode)
                return account.hasEnoughWeaponShard(n);

            if (PropertyTable.armorShardCode == _shardCode)
                return account.hasEnoughArmorShard(n);

            if (PropertyTable.accessoryShardCode == _shardCode)
                return account.hasEnoughAccessoryShard(n);

            return false;
        }

        /// <summary>
        /// Sprite names per shard type; an empty name means no shard type was chosen.
        /// </summary>
        private string getCurrentShardIcon()
        {
            if (PropertyTable.weaponShardCode == _shardCode)
                return "ManaShard";

            if (PropertyTable.armorShardCode == _shardCode)
                return "ManaShard2";

            if (PropertyTable.accessoryShardCode == _shardCode)
                return "ManaShard3";

            return string.Empty;
        }

        /// <summary>
        /// Per-type count from the account, used by setMaximumenhanceInfo; unknown types count as
        /// 0.
        /// </summary>
        private int getCurrentShardCount()
        {
            Account account = Singleton<Account>.instance;

            if (PropertyTable.weaponShardCode == _shardCode)
                return account.weaponShardCount();

            if (PropertyTable.armorShardCode == _shardCode)
                return account.armorShardCount();

            if (PropertyTable.accessoryShardCode == _shardCode)
                return account.accessoryShardCount();

            return 0;
        }

        /// <summary>
        /// Created lazily by setItemInfo and reused on later calls.
        /// </summary>
        private InventoryItemIcon _itemIcon = null;
        private GameObject _itemIconObject = null;

        public void gevShowHelp()
        {
            // The found dialog is used without a null check, so a DialogEquipment must exist in
            // the scene.
            DialogEquipment equipDialog = UnityEngine.Object.FindObjectOfType<DialogEquipment>();
            equipDialog.helpTutorial_EquipEnchant();
        }

        public void gevClose()
        {
            if (_isPlayingEnhanceEffect)
                return;

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Plays the effect for the current item with no server request; the level gain comes from
        /// the tutorial branch of gevEnhance.
        /// </summary>
        public void tutorial_showEnhanceResult()
        {
            showEnhanceEffect(_currentItem.itemId);
        }

        /// <summary>
        /// In the tutorial, it marks the enhance done, sets one level and advances a step without a
        /// request. Otherwise gold is checked before shards, so the gold message wins when both are
        /// short.
        /// </summary>
        public void gevEnhance()
        {
            if (isPlayingTutorial)
            {
                tutorialEnhanceComplete = true;
                _increasedEnhanceLevel = 1;
                MonoSingleton<TutorialManager>.instance.tryNextStep();
                return;
            }

            if (!_hasEnoughGold)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_enhance_not_enough_gold"), null);
                return;
            }

            if (!_hasEnoughShard)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_enhance_not_enough_manashard"), null);
                return;
            }

            _increasedEnhanceLevel = 1;
            MonoSingleton<ContentManager>.instance.reqEnchantEquipment(this, _currentItem, _increasedEnhanceLevel);
        }

        /// <summary>
        /// Adds each next level's cost cumulatively and stops at the first level whose total shards
        /// or gold the account cannot cover. For an item at +7 with max 10, it tries levels 8, 9
        /// and 10. If shards cover 8 and 9 but not 10, _increasedEnhanceLevel is 2 and the label
        /// reads "+9".
        /// </summary>
        private void setMaximumenhanceInfo()
        {
            int totalGoldCost = 0;
            int totalShardCost = 0;
            int enhanceGoldCost = 0;
            int enhanceShardCost = 0;

            guiMaximumEnhancePopup.maximumShardIcon.spriteName = getCurrentShardIcon();

            _increasedEnhanceLevel = 0;
            int beforeEnhanceLevel = _targetItem.enchant;
            int afterEnhanceLevel = 1;

            // The loop bound is the remaining levels, so an item already at max does no iterations
            // and shows a gain of zero.
            while (afterEnhanceLevel <= ItemEnhanceCostRate.getMaxEnhanceLevel() - beforeEnhanceLevel)
            {
                enhanceShardCost = ItemEnhanceCostRate.getShardCost(afterEnhanceLevel + beforeEnhanceLevel, _targetItem.level);

                if (getCurrentShardCount() < (totalShardCost + enhanceShardCost))
                    break;

                enhanceGoldCost = ItemEnhanceCostRate.getGoldCost(afterEnhanceLevel + beforeEnhanceLevel, _targetItem.level, _targetItem.grade);

                if ((long)Singleton<Account>.instance.gold < (totalGoldCost + enhanceGoldCost))
                    break;

                totalShardCost += enhanceShardCost;
                totalGoldCost += enhanceGoldCost;
                _increasedEnhanceLevel = afterEnhanceLevel;
                afterEnhanceLevel++;
            }

            guiMaximumEnhancePopup.maximumGoldCost.text = L10n.toIntString(totalGoldCost);
            guiMaximumEnhancePopup.maximumShardCost.text = L10n.toIntString(totalShardCost);
            guiMaximumEnhancePopup.maximumResultLabel.text = string.Format(L10n.getText("txt_msg_consume_maximum_enhance"), "+" + (beforeEnhanceLevel + _increasedEnhanceLevel));
        }

        /// <summary>
        /// Opens the popup only when the next single level is affordable by the same flags
        /// gevEnhance uses. It then fills it with the greedy maximum.
        /// </summary>
        public void gevOpenMaximumEnhance()
        {
            if (!_hasEnoughGold)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_enhance_not_enough_gold"), null);
                return;
            }

            if (!_hasEnoughShard)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_enhance_not_enough_manashard"), null);
                return;
            }

            maximumEnhancePopup.SetActive(true);

            setMaximumenhanceInfo();
        }

        public void gevCloseMaximumEnhance()
        {
            maximumEnhancePopup.SetActive(false);
        }

        public void gevMaximumEnhance()
        {
            // Sends the count worked out when the popup opened; it is not recomputed here.
            MonoSingleton<ContentManager>.instance.reqMaxEnchantEquipment(this, _currentItem, _increasedEnhanceLevel);
        }

        /// <summary>
        /// Target of the depth object's close event set in Awake.
        /// </summary>
        private void onCloseBtn()
        {
            gevClose();
        }
    }
}
