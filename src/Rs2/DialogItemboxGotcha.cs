/*
 * Plays a reward-box opening and then hands the player on to whatever comes next. update picks one
 * of four box animations, sprites and effects from the item's grade, records the reward in the
 * account inventories and starts a coroutine that waits for the box animation to end. After a
 * further 1.5 seconds, showItemInTheBox chooses the next step from the popup target: a delayed
 * clear-rank report, an expedition-reward callback, or an automatically opened item tooltip.
 * Coroutine handles are kept in fields so that the skip and close handlers can stop whatever is
 * pending. update resets the target to Default, so setClearResultMenu and setExpeditionRewardPopup
 * only take effect when they are called after it.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Rs2
{
    public class DialogItemboxGotcha : MonoBehaviour
    {
        /// <summary>
        /// Passed by reference to GUIObject.activate together with tooltip, so the tooltip object
        /// is created or reused on each showItemTooltip call.
        /// </summary>
        private GameObject tooltipObj;
        private ItemTooltip tooltip;

        /// <summary>
        /// One animation, sprite and effect per box tier. update copies one matching set into
        /// spriteAnimation, sprite and effect.
        /// </summary>
        [SerializeField] private UI2DSpriteAnimation goldAnimation;
        [SerializeField] private UI2DSpriteAnimation silverAnimation;
        [SerializeField] private UI2DSpriteAnimation bronzeAnimation;
        [SerializeField] private UI2DSpriteAnimation woodAnimation;

        [SerializeField] private UI2DSprite goldSprite;
        [SerializeField] private UI2DSprite silverSprite;
        [SerializeField] private UI2DSprite bronzeSprite;
        [SerializeField] private UI2DSprite woodSprite;

        [SerializeField] private GameObject goldEffect;
        [SerializeField] private GameObject silverEffect;
        [SerializeField] private GameObject bronzeEffect;
        [SerializeField] private GameObject woodEffect;
        /// <summary>
        /// Holds the DropBoxAni clip that skipAnimation fast-forwards.
        /// </summary>
        [SerializeField] private Animation effectAnimation;

        /// <summary>
        /// The tier chosen by the last update. doCheckItemReward, gevSkip and the follow-up steps
        /// act only on this selection.
        /// </summary>
        private UI2DSpriteAnimation spriteAnimation;
        private UI2DSprite sprite;
        private GameObject effect;

        [SerializeField] private ItemIconManager itemIcon;
        [SerializeField] private UILabel cautionLabel;
        [SerializeField] private UIButton dimButton;
        [SerializeField] private Collider showItemTooltipButtonCollider;

        [SerializeField] private EquipablePartyMemberList equipablePartyMemberList;

        public DialogGameInfoUI gameInfoUI;

        /// <summary>
        /// The item shown in the tooltip. It is null for gold rewards, equipment without a
        /// template, prefix rewards, and whenever the equip-enchant tutorial limit applies.
        /// </summary>
        private InventoryItem _rewardItem;
        public InventoryItem rewardItem { get { return _rewardItem; } }
        private PopupMenuTarget _popupMenuTarget;
        /// <summary>
        /// Set whenever cautionLabel.text is filled. The label is made visible from this flag only
        /// on the result-menu path.
        /// </summary>
        private bool _hasCautionMsg;
        private bool _isTooltipButtonActive;
        private bool _doNotCheckEquipableMembers;
        private GuiAnimationEventHandler _animationEventHandler;
        /// <summary>
        /// While true, gevClose ignores close requests. It is cleared for gold rewards, when the
        /// tooltip step runs, and when the expedition step ends.
        /// </summary>
        private bool _isPlayingGotchaffect;
        private Coroutine _doCheckItemRewardCoroutine;
        private Coroutine _showItemTooltipCoroutine;
        private Coroutine _waitAndShowClearReportCoroutine;
        private Coroutine _showExpeditionRewardCoroutine;
        private ClearResultMenu _clearResultMenu;
        /// <summary>
        /// Set for consumable and prefix rewards. showItemTooltip still runs for them, to clear the
        /// effect and allow closing, but it returns before opening a tooltip.
        /// </summary>
        private bool _isNotTooltip;
        private Action _showExpeditionPopup;

        /// <summary>
        /// Routes the depth object's close event to gevClose and marks the box clip as skippable.
        /// The tooltip button stays hidden until showItemInTheBox enables it.
        /// </summary>
        private void Awake()
        {
            GUIDepthObject depthObj = gameObject.GetComponent<GUIDepthObject>();
            depthObj.closeEvent = () => gevClose();

            _animationEventHandler = GetComponent<GuiAnimationEventHandler>();
            _animationEventHandler.setSkippableClipName("ItemBoxGotChaAni");
            showItemTooltipButtonCollider.gameObject.SetActive(false);
        }

        /// <summary>
        /// Resets every per-reward field first, because the same component is reused for successive
        /// rewards. _doNotCheckEquipableMembers is the exception and is not reset here.
        /// </summary>
        public void update(Protocol.ItemInfo itemInfo, bool isTooltipButtonActive)
        {
            _isPlayingGotchaffect = true;
            _animationEventHandler.enableSkipBtn();
            cautionLabel.enabled = false;
            _hasCautionMsg = false;
            _popupMenuTarget = PopupMenuTarget.Default;
            _isTooltipButtonActive = isTooltipButtonActive;
            _rewardItem = null;
            dimButton.enabled = false;
            showItemTooltipButtonCollider.gameObject.SetActive(false);
            _isNotTooltip = false;

            deactiveBoxes();

            ItemGrade.Value itemGrade = ContentHelper.Item.getItemGrade(itemInfo);
            // Legend maps to gold, Artifact to silver, Masterpiece to bronze and Normal to wood.
            switch (itemGrade)
            {
            case ItemGrade.Value.Legend:
                spriteAnimation = goldAnimation;
                sprite = goldSprite;
                effect = goldEffect;
                break;
            case ItemGrade.Value.Artifact:
                spriteAnimation = silverAnimation;
                sprite = silverSprite;
                effect = silverEffect;
                break;
            case ItemGrade.Value.Masterpiece:
                spriteAnimation = bronzeAnimation;
                sprite = bronzeSprite;
                effect = bronzeEffect;
                break;
            case ItemGrade.Value.Normal:
                spriteAnimation = woodAnimation;
                sprite = woodSprite;
                effect = woodEffect;
                break;
            default:
                break;
            }

            // Restarts the chosen box animation from its first frame. doCheckItemReward polls its
            // isPlaying each frame.
            spriteAnimation.gameObject.SetActive(true);
            spriteAnimation.ResetToBeginning();
            spriteAnimation.Play();

            // setItemInfo must run before the coroutine starts, so that _rewardItem, _isNotTooltip
            // and the caution flags are ready when showItemInTheBox reads them.
            setItemInfo(itemInfo);
            effect.SetActive(true);
            setIconName(itemInfo);

            _doCheckItemRewardCoroutine = StartCoroutine(doCheckItemReward());
        }

        /// <summary>
        /// Stops the result-menu path from opening the equipable member list and from disabling the
        /// skip button.
        /// </summary>
        public void doNotCheckEquipableMembers()
        {
            _doNotCheckEquipableMembers = true;
        }

        /// <summary>
        /// Hides all four tiers so that only the one selected afterwards is visible.
        /// </summary>
        private void deactiveBoxes()
        {
            goldAnimation.gameObject.SetActive(false);
            silverAnimation.gameObject.SetActive(false);
            bronzeAnimation.gameObject.SetActive(false);
            woodAnimation.gameObject.SetActive(false);

            goldEffect.SetActive(false);
            silverEffect.SetActive(false);
            bronzeEffect.SetActive(false);
            woodEffect.SetActive(false);
        }

        /// <summary>
        /// A count above 1 fills the localized template with the formatted count and the item name;
        /// for example, 3 potions gives the template with "3" and the potion name. A single item
        /// instead joins its enchant level, both prefixes and its name.
        /// </summary>
        private void setIconName(Protocol.ItemInfo itemInfo)
        {
            int amount = itemInfo.itemCount;
            if (1 < amount)
                itemIcon.setItemDesc(string.Format(L10n.getText("txt_msg_roulette_getreward"), L10n.toIntString(amount), ContentHelper.Item.getItemName(itemInfo.itemDataCode)));
            else
                itemIcon.setItemDesc(ContentHelper.Item.getEnchantLevel(itemInfo) + ContentHelper.Item.getFirstPrefix(itemInfo)
                    + ContentHelper.Item.getSecondPrefix(itemInfo) + ContentHelper.Item.getItemName(itemInfo.itemDataCode));
        }

        public void setClearResultMenu(ClearResultMenu clearResultMenu)
        {
            _clearResultMenu = clearResultMenu;
            _popupMenuTarget = PopupMenuTarget.ResultMenu;
        }

        public void setExpeditionRewardPopup(Action showExpeditionPopup)
        {
            _showExpeditionPopup = showExpeditionPopup;
            _popupMenuTarget = PopupMenuTarget.ExpeditionReward;
        }

        /// <summary>
        /// Adds the disassembly result as a consumable stack, either by creating a new inventory
        /// item or by growing the existing one. It always prepares a caution text with the count
        /// and name.
        /// </summary>
        public void autoDisassembleReward(Protocol.ItemInfo itemInfo)
        {
            ConsumableItemTemplate template = ConsumableItemTable.instance.getTemplate(itemInfo.itemDataCode);

            _rewardItem = Singleton<Account>.instance.inventory.getItem(itemInfo.itemDataCode);

            if (_rewardItem == null)
            {
                _rewardItem = new ConsumableItem(itemInfo.itemId, template, itemInfo.itemCount);
                Singleton<Account>.instance.inventory.addItem(_rewardItem, false);
            }
            else
            {
                _rewardItem.increaseAmount(itemInfo.itemCount);
                _rewardItem.checkAmountOver();
            }

            _hasCautionMsg = true;
            cautionLabel.text = string.Format(L10n.getText("txt_msg_iitem_auto_disassembled_result"), itemInfo.itemCount, L10n.getDataCodeName(itemInfo.itemDataCode));
        }

        /// <summary>
        /// Called after an item is equipped from the tooltip. It hides the tooltip button, shows
        /// the equipped message and closes the member list.
        /// </summary>
        public void doAfterEquipItemDirectly()
        {
            showItemTooltipButtonCollider.gameObject.SetActive(false);
            showMessageWhenTooltipClose(L10n.getText("txt_msg_item_equipped"));
        }

        /// <summary>
        /// Branches on the reward's data-code type to update the matching inventory and set the
        /// icon.
        /// </summary>
        private void setItemInfo(Protocol.ItemInfo itemInfo)
        {
            CodeType.Value type = DataCode.getCodeType(itemInfo.itemDataCode);
            switch (type)
            {
            case CodeType.Value.ConsumableItem:
                // Gold never becomes an inventory item. Its amount is pushed to ContentManager
                // when one exists, and the box can be closed at once. The early return also skips
                // the tutorial check below.
                if (ConsumableItemCode.getType(itemInfo.itemDataCode) == ConsumableItemType.Value.Gold)
                {
                    _rewardItem = null;
                    _isPlayingGotchaffect = false;
                    dimButton.enabled = true;
                    if (MonoSingleton<ContentManager>.hasInstance())
                        MonoSingleton<ContentManager>.instance.pushGameConfig(ConsumableItemType.Value.Gold, (uint)itemInfo.itemCount);
                    itemIcon.setItemInfo(itemInfo.itemDataCode);
                    return;
                }

                // Consumables stack on an existing item of the same code. When checkAmountOver
                // reports an overflow, a caution names the item.
                _rewardItem = Singleton<Account>.instance.inventory.getItem(itemInfo.itemDataCode);
                if (_rewardItem == null)
                {
                    ConsumableItemTemplate consumableTemplate = ConsumableItemTable.instance.getTemplate(itemInfo.itemDataCode);
                    _rewardItem = new ConsumableItem(itemInfo.itemId, consumableTemplate, itemInfo.itemCount);
                    Singleton<Account>.instance.inventory.addItem(_rewardItem, false);
                }
                else
                {
                    _rewardItem.increaseAmount(itemInfo.itemCount);
                    if (_rewardItem.checkAmountOver())
                    {
                        _hasCautionMsg = true;
                        cautionLabel.text = string.Format(L10n.getText("txt_msg_full_amount_consumable"), L10n.getDataCodeName(itemInfo.itemDataCode));
                    }
                }

                // Consumables open no tooltip, and the dim button allows closing by touch.
                _isNotTooltip = true;
                dimButton.enabled = true;
                itemIcon.setItemInfo(_rewardItem, false);
                break;
            case CodeType.Value.Equipment:
                // The item is rebuilt from the received data. Each prefix is attached only when
                // its code is nonzero, and options only when the first option code is nonzero. A
                // missing template leaves _rewardItem null and the icon unchanged.
                EquipTemplate equipTemplate = EquipTable.instance.getTemplate(itemInfo.itemDataCode);
                if (equipTemplate != null)
                {
                    EquipmentItem equipItem = new EquipmentItem(itemInfo.itemId, equipTemplate, itemInfo.level, itemInfo.lockState,
                                                               itemInfo.getRarity(), itemInfo.revisionPoint, false);
                    if (itemInfo.prefixCode1 != 0)
                        equipItem.prefixSlot.attachPrefix(0, new Prefix(itemInfo.prefixCode1, itemInfo.blessed1));
                    if (itemInfo.prefixCode2 != 0)
                        equipItem.prefixSlot.attachPrefix(1, new Prefix(itemInfo.prefixCode2, itemInfo.blessed2));
                    if (itemInfo.optionCode1 != 0)
                        equipItem.setOptions(itemInfo);
                    _rewardItem = equipItem;

                    // A uid of 0 shows a caution and keeps the item out of the inventory.
                    // Otherwise the item is flagged as new and added.
                    if (itemInfo.uid == 0)
                    {
                        _hasCautionMsg = true;
                        cautionLabel.text = L10n.getText("txt_msg_full_inven_noreward");
                    }
                    else
                    {
                        Singleton<Account>.instance.inventory.addNewID(_rewardItem.itemId);
                        Singleton<Account>.instance.inventory.addItem(_rewardItem, true);
                    }

                    itemIcon.setItemInfo(_rewardItem, true);
                }
                break;
            case CodeType.Value.PrefixItem:
                // Adds one new-id mark and one scroll per count, all with the same itemId. For
                // example, a count of 3 adds three identical scrolls.
                Singleton<Account>.instance.prefixInventory.dirty();
                for (int i = 0; i < itemInfo.itemCount; ++i)
                {
                    Singleton<Account>.instance.prefixInventory.addNewId(itemInfo.itemId);
                    Singleton<Account>.instance.prefixInventory.addScroll(new PrefixData(itemInfo.itemDataCode, itemInfo.itemId, 0));
                }
                _isNotTooltip = true;
                dimButton.enabled = true;
                itemIcon.setPrefixInfo(new PrefixData(itemInfo.itemDataCode, itemInfo.itemId, 0));
                break;
            default:
                break;
            }

            // Runs last so that it overrides any reward set above while the equip-enchant tutorial
            // limit is active.
            clearRewardItemForTutorial();
        }

        private void clearRewardItemForTutorial()
        {
            if(ContentHelper.Avatar.hasTutorialStageLimits(StageType.Value.Mission, Protocol.TutorialCategory.equipEnchant))
                _rewardItem = null;
        }

        /// <summary>
        /// Plays the success sound and waits one frame before polling, then waits until the box
        /// animation stops.
        /// </summary>
        private IEnumerator doCheckItemReward()
        {
            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Success_001");
            yield return null;

            while (spriteAnimation.isPlaying)
                yield return null;

            // During a tutorial only the result-menu target continues, straight to the clear
            // report. No item step runs, and other targets stop here with the effect still on.
            if (MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying())
            {
                if (_popupMenuTarget == PopupMenuTarget.ResultMenu)
                {
                    _waitAndShowClearReportCoroutine = StartCoroutine(waitAndShowClearReport());
                    cautionLabel.enabled = _hasCautionMsg;
                }
                yield break;
            }

            yield return new WaitForSeconds(1.5f);
            showItemInTheBox();
        }

        /// <summary>
        /// Makes two choices. The first applies only to a non-consumable reward with a nonzero id,
        /// which in practice means stored equipment. The second is made by target for every reward.
        /// </summary>
        private void showItemInTheBox()
        {
            effect.SetActive(false);

            if (_rewardItem != null
                && DataCode.getCodeType(_rewardItem.itemCode) != CodeType.Value.ConsumableItem
                && _rewardItem.itemId != 0)
            {
                // The tooltip button follows update's flag. Unless doNotCheckEquipableMembers was
                // called, the member list opens and skipping is disabled. The cast gives null for
                // any non-equipment item.
                if (_popupMenuTarget == PopupMenuTarget.ResultMenu)
                {
                    showItemTooltipButtonCollider.gameObject.SetActive(_isTooltipButtonActive);
                    if (!_doNotCheckEquipableMembers)
                    {
                        checkEquipableMembers(_rewardItem as EquipmentItem);
                        _animationEventHandler.disableSkipBtn();
                    }
                }
                else if (_popupMenuTarget == PopupMenuTarget.ExpeditionReward)
                {
                    showItemTooltipButtonCollider.gameObject.SetActive(false);
                }
                else
                {
                    // For the default target, stored equipment opens its tooltip here. Consumables
                    // open theirs through the _isNotTooltip branch below, so only one tooltip
                    // coroutine is started. A gold reward schedules nothing, since it was already
                    // made closeable.
                    _showItemTooltipCoroutine = StartCoroutine(showItemTooltipAutomatically());
                }
            }

            if (_popupMenuTarget == PopupMenuTarget.ResultMenu)
            {
                _waitAndShowClearReportCoroutine = StartCoroutine(waitAndShowClearReport());
                cautionLabel.enabled = _hasCautionMsg;
            }
            else if (_popupMenuTarget == PopupMenuTarget.ExpeditionReward)
            {
                _showExpeditionRewardCoroutine = StartCoroutine(showExpeditionReward());
            }
            else if (_isNotTooltip)
            {
                _showItemTooltipCoroutine = StartCoroutine(showItemTooltipAutomatically());
            }
        }

        /// <summary>
        /// Stops the pending coroutines except the clear-report one, which is the caller. The
        /// dialog stays active while its tooltip is still shown.
        /// </summary>
        private void closeResultItem()
        {
            if (_showItemTooltipCoroutine != null)
            {
                StopCoroutine(_showItemTooltipCoroutine);
                _showItemTooltipCoroutine = null;
            }
            if (_doCheckItemRewardCoroutine != null)
            {
                StopCoroutine(_doCheckItemRewardCoroutine);
                _doCheckItemRewardCoroutine = null;
            }
            if (_showExpeditionRewardCoroutine != null)
            {
                StopCoroutine(_showExpeditionRewardCoroutine);
                _showExpeditionRewardCoroutine = null;
            }
            if (tooltip != null && tooltip.gameObject.activeInHierarchy)
                return;

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Waits 3 seconds, or 4.5 when the member list reports an upper item, then shows the
        /// clear-rank report and closes. Nothing happens without a result menu.
        /// </summary>
        private IEnumerator waitAndShowClearReport()
        {
            float waitTime = 3.0f;
            if (equipablePartyMemberList != null && equipablePartyMemberList.isUpperItem())
                waitTime = 4.5f;

            yield return new WaitForSeconds(waitTime);

            if (_clearResultMenu != null)
            {
                _clearResultMenu.showClearRankReport();
                closeResultItem();
            }
        }

        /// <summary>
        /// Clears the effect and the closing lock before the early return, so consumable rewards
        /// also become closeable.
        /// </summary>
        private void showItemTooltip()
        {
            effect.SetActive(false);
            _isPlayingGotchaffect = false;

            if (_isNotTooltip)
                return;

            // The tooltip is created under this object's parent. Its local x and z are then set to
            // 0 while y is kept.
            tooltip = GUIObject.activate<ItemTooltip>(ref tooltipObj, "ItemToolTip", transform.parent);

            // Connects the tooltip to the result menu so that equipping from it can hide the
            // equipped item and apply the result-menu dim.
            if (_clearResultMenu != null)
            {
                _clearResultMenu.setTooltip(tooltip);
                tooltip.doSomethingAfterEquip(_clearResultMenu.hideEquippedItem);
                tooltip.setResultMenuDim();
                tooltip.setClearResultMenu(_clearResultMenu);
            }

            Vector3 position = tooltipObj.transform.localPosition;
            tooltipObj.transform.localPosition = new Vector3(0, position.y, 0);
            tooltip.setItemBoxGotcha(this);

            // The result menu uses the ClearResult source and refreshes the icon text when the
            // tooltip closes. Other targets use the ItemBox source and pass gameInfoUI on.
            if (_popupMenuTarget == PopupMenuTarget.ResultMenu)
            {
                tooltip.display(_rewardItem, MonoSingleton<GameManager>.instance.getLocalPlayer(),
                                MonoSingleton<GameManager>.instance.getLocalPlayer().avatar, TooltipSource.ClearResult);
                tooltip.updateItemIconWhenTooltipClose(itemIcon.setItemDesc);
            }
            else
            {
                tooltip.display(_rewardItem, MonoSingleton<GameManager>.instance.getLocalPlayer(),
                    MonoSingleton<GameManager>.instance.getLocalPlayer().avatar, TooltipSource.ItemBox);
                tooltip.gameInfoUI = gameInfoUI;
            }
        }

        /// <summary>
        /// Shows the message in the caution label and closes the member list.
        /// </summary>
        private void showMessageWhenTooltipClose(string msg)
        {
            cautionLabel.enabled = true;
            cautionLabel.text = msg;

            equipablePartyMemberList.closeMembers();
        }

        /// <summary>
        /// Opens the list of current party members who can equip the item, along with its battle
        /// power. It always returns true.
        /// </summary>
        private bool checkEquipableMembers(EquipmentItem equipItem)
        {
            Account account = Singleton<Account>.instance;
            var equipables = account.getEquipableCurrentMember(equipItem);
            equipablePartyMemberList.openMembersAndGetItemBattlePower(equipItem, equipables, _clearResultMenu);
            return true;
        }

        /// <summary>
        /// Ignored during a tutorial on the result menu, so that the timed clear report is not
        /// disturbed.
        /// </summary>
        public void gevSkip()
        {
            if (MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying()
                && _popupMenuTarget == PopupMenuTarget.ResultMenu)
                return;

            // Fast-forwards the effect, stops pending steps and freezes the box on its last frame.
            // It then runs showItemInTheBox at once, without the 1.5 second wait. A pending
            // clear-report coroutine is not stopped here.
            skipAnimation();

            if (_showItemTooltipCoroutine != null)
            {
                StopCoroutine(_showItemTooltipCoroutine);
                _showItemTooltipCoroutine = null;
            }

            if (_doCheckItemRewardCoroutine != null)
            {
                StopCoroutine(_doCheckItemRewardCoroutine);
                _doCheckItemRewardCoroutine = null;
            }

            if (_showExpeditionRewardCoroutine != null)
            {
                StopCoroutine(_showExpeditionRewardCoroutine);
                _showExpeditionRewardCoroutine = null;
            }

            spriteAnimation.Pause();
            sprite.sprite2D = spriteAnimation.frames[(spriteAnimation.frames.Length - 1)];

            showItemInTheBox();
        }

        /// <summary>
        /// Moves DropBoxAni to 60 divided by its frame rate, which is frame 60. At 30 fps that is 2
        /// seconds.
        /// </summary>
        private void skipAnimation()
        {
            AnimationState itemBoxAnimStart = effectAnimation["DropBoxAni"];
            float framerate = itemBoxAnimStart.clip.frameRate;
            itemBoxAnimStart.time = 60 / framerate;
        }

        public void gevShowItemTooltip()
        {
            showItemTooltip();
        }

        /// <summary>
        /// Refused while the opening effect is still playing. If a clear report is pending, it is
        /// cancelled and the report is shown immediately, so the result flow still continues.
        /// </summary>
        public void gevClose()
        {
            if (_isPlayingGotchaffect)
                return;

            if (_showItemTooltipCoroutine != null)
            {
                StopCoroutine(_showItemTooltipCoroutine);
                _showItemTooltipCoroutine = null;
            }

            if (_doCheckItemRewardCoroutine != null)
            {
                StopCoroutine(_doCheckItemRewardCoroutine);
                _doCheckItemRewardCoroutine = null;
            }

            if (_showExpeditionRewardCoroutine != null)
            {
                StopCoroutine(_showExpeditionRewardCoroutine);
                _showExpeditionRewardCoroutine = null;
            }

            if (_waitAndShowClearReportCoroutine != null)
            {
                StopCoroutine(_waitAndShowClearReportCoroutine);
                _waitAndShowClearReportCoroutine = null;

                if (_clearResultMenu != null)
                    _clearResultMenu.showClearRankReport();
            }

            gameObject.SetActive(false);
        }

        /// <summary>
        /// Gives the opened box half a second on screen before the tooltip step.
        /// </summary>
        private IEnumerator showItemTooltipAutomatically()
        {
            yield return new WaitForSeconds(0.5f);

            showItemTooltip();
        }

        /// <summary>
        /// After one second, clears the closing lock so that gevClose will not refuse, and closes
        /// the dialog. The callback runs once, after the deactivation in the same step, and is then
        /// cleared so it cannot fire again.
        /// </summary>
        private IEnumerator showExpeditionReward()
        {
            yield return new WaitForSeconds(1.0f);

            effect.SetActive(false);
            _isPlayingGotchaffect = false;
            gevClose();

            if (_showExpeditionPopup != null)
            {
                _showExpeditionPopup();
                _showExpeditionPopup = null;
            }
        }
    }
}
