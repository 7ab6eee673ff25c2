/*
 * Lets the player pick experience potions from the inventory for an avatar or supporter, previews
 * the level and experience they would give, then spends them through the server.
 * openDialogExpPotion stores the target and the owning equipment dialog, rebuilds one slot per EXP
 * consumable with a positive amount, and fills the portrait panel. Each slot raises
 * eventGUIUpdate, which recomputes _virtualExp and redraws the preview, and reads the shared
 * totals back through method delegates. Using sends one request per selected potion in sequence,
 * merges the replies into one ExpPotionResult, and expPotionResult then applies inventory,
 * experience, skill point, quest and UI updates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rs2.Protocol;

namespace Rs2
{
    public class DialogExpPotion : MonoBehaviour
    {
        public delegate uint dGetVirtualExp();
        public delegate int dGetCurPotionCount();

        [SerializeField]
        private GUIDialogExpPotion guiLinker;
        [SerializeField]
        private GridController gridPotion;
        [SerializeField]
        private UIScrollView scrollView;

        /// <summary>
        /// One entry per created slot, pairing the grid GameObject with its ExpPotionItem;
        /// removePotion destroys and clears them, so the list only holds slots from the current
        /// opening.
        /// </summary>
        List<PotionSlot> _potionList = new List<PotionSlot>();
        GradeStar _gradeStar;
        GameObject _gradeStarObject;

        private AvatarBase _selectAvatar;
        private Coroutine _corutineEffectGrow;
        /// <summary>
        /// Preview experience not yet applied to the target: the sum of every slot's ExpValue,
        /// rebuilt by updateExpInfo and zeroed by removePotion.
        /// </summary>
        private uint _virtualExp;

        private DialogEquipment _dialogEquipment;

        void Awake()
        {
            guiLinker.textExpPotionSelect.text = L10n.getText("txt_ui_exp_select");
            guiLinker.textGrow.text = L10n.getText("txt_ui_grow");
            guiLinker.textExpPotion.text = L10n.getText("txt_ui_exp_potion");

            GUIDepthObject guiCurrent = this.gameObject.GetComponent<GUIDepthObject>();
            if (null != guiCurrent)
            {
                // The close event is routed through onCloseEvent, so closing it this way runs the
                // same cleanup as gevCloseDialog.
                guiCurrent.closeEvent = onCloseEvent;
            }

            guiLinker.textExpPotionPurchase.text = L10n.getText("txt_ui_potion_purchase");
        }

        /// <summary>
        /// Because gevCloseDialog sets _selectAvatar to null, re-enabling after a normal close does
        /// nothing; the dialog is rebuilt only when it is re-enabled while a target is still
        /// stored.
        /// </summary>
        private void OnEnable()
        {
            if(_selectAvatar != null)
            {
                openDialogExpPotion(_selectAvatar, _dialogEquipment);
            }
        }

        /// <summary>
        /// The target must be stored before initialization, because updateExpGUI reads
        /// _selectAvatar; old slots are destroyed there before createPotion adds new ones, so
        /// reopening does not duplicate slots.
        /// </summary>
        public void openDialogExpPotion(AvatarBase avatar, DialogEquipment dialogequipment)
        {
            _selectAvatar = avatar;
            _dialogEquipment = dialogequipment;
            initialization();
            createPotion();
            characterInfoUpdate();
        }

        void initialization()
        {
            // removePotion zeroes _virtualExp first, so the preview drawn next shows the target's
            // real experience and a potion count of 0.
            removePotion();
            updateExpGUI();
            guiLinker.effectGrow.SetActive(false);
        }

        int getCurrentPotionCount()
        {
            // Counts selected units, not slots: 3 chosen in one slot and 2 in another give 5.
            int count = 0;
            foreach (PotionSlot item in _potionList)
            {
                count += item.potionItem.SelectAmount;
            }
            return count;
        }

        uint getVirtualExp()
        {
            return _virtualExp;
        }

        private void updateExpInfo()
        {
            // Reset before summing so repeated calls from every slot event do not accumulate.
            _virtualExp = 0;
            foreach (PotionSlot item in _potionList)
            {
                _virtualExp += item.potionItem.ExpValue;
            }
        }

        void removePotion()
        {
            foreach (var item in _potionList)
            {
                NGUITools.Destroy(item.potionObject);
            }
            _potionList.Clear();
            _virtualExp = 0;
        }

        void characterInfoUpdate()
        {
            updateExpInfo();
            // Supporters show their NPC name and grade stars from npcTemplate; any other target is
            // cast to Avatar and shows its own name with the stars hidden.
            if (_selectAvatar.isSupporter)
            {
                updateSupporterInfo();
                return;
            }
            updateAvatarInfo();
        }

        void updateSupporterInfo()
        {
            Supporter supporter = _selectAvatar as Supporter;
            NpcTemplate template = supporter.npcTemplate;

            guiLinker.avatarInfo.npcName.text = L10n.getDataCodeName(template.npcCode);
            guiLinker.avatarInfo.npcName.gameObject.SetActive(true);
            guiLinker.avatarInfo.jobName.gameObject.SetActive(false);

            // _gradeStarObject is passed by ref so the object set here is kept for the avatar path
            // and gevCloseDialog to hide.
            _gradeStar = GUIObject.activate<GradeStar>(ref _gradeStarObject, "GradeStar", guiLinker.avatarInfo.gradeStand);
            _gradeStar.setGrade(guiLinker.avatarInfo.portrait.width, supporter.groupIndex, true);

            guiLinker.avatarInfo.portrait.mainTexture = MonoSingleton<ResourceManager>.instance.loadCardIconTexture(template.iconName);
            guiLinker.avatarInfo.frame.spriteName = ContentHelper.Supporter.getFrameByType(template.roleType, true);
            guiLinker.avatarInfo.element.gameObject.SetActive(true);
            guiLinker.avatarInfo.element.spriteName = Elements.getIconNameAvatarCard(template.elementType);
            guiLinker.avatarInfo.role.spriteName = ContentHelper.Supporter.getMarkByTypeAvatarCard(template.roleType);
            if (null != _gradeStarObject)
            {
                _gradeStarObject.SetActive(true);
            }
        }

        void updateAvatarInfo()
        {
            Avatar avatar = _selectAvatar as Avatar;
            PlayerTemplate playerTemplate = avatar.playerTemplate;

            guiLinker.avatarInfo.jobName.text = avatar.name;
            guiLinker.avatarInfo.portrait.mainTexture = MonoSingleton<ResourceManager>.instance.loadCardIconTexture(avatar.portaitName);
            guiLinker.avatarInfo.frame.spriteName = ContentHelper.Supporter.getFrameByType(playerTemplate.roleType, true);
            guiLinker.avatarInfo.element.spriteName = "A_Physics";
            guiLinker.avatarInfo.role.spriteName = ContentHelper.Supporter.getMarkByTypeAvatarCard(playerTemplate.roleType);
            guiLinker.avatarInfo.element.gameObject.SetActive(true);
            guiLinker.avatarInfo.npcName.gameObject.SetActive(false);
            guiLinker.avatarInfo.jobName.gameObject.SetActive(true);
            if(null != _gradeStarObject)
            _gradeStarObject.SetActive(false);
        }

        void updateExpGUI()
        {
            // Preview experience is the real experience plus the pending potions, e.g. 1200 + 300
            // = 1500, and the level template is looked up from that sum.
            ulong curExp = _selectAvatar.currentExperience + _virtualExp;

            ExpTemplate template = BaseDataTable<ExpTable, ExpTemplate, int>.instance.getTemplateByExp(curExp);

            // Fraction of the way through the level: with minExp 1000, maxExp 2000 and curExp 1500
            // this is 500 / 1000 = 0.5; exactly minExp gives 0 directly.
            float expValue = curExp == template.minExp ? 0f : (float)(curExp - template.minExp) / (float)(template.maxExp - template.minExp);
            guiLinker.avatarInfo.level.text = "Lv" + template.level;
            // At max level the text reads MAX and the progress bar below is left unchanged.
            guiLinker.textCurrentExp.text = template.level == PropertyTable.maxAvatarLevel ? "MAX" : L10n.toIntString(curExp);
            guiLinker.textExpPostionCount.text = string.Format("{0}/{1}", getCurrentPotionCount(), PropertyTable.maxExpPotionAmount);
            if (template.level != PropertyTable.maxAvatarLevel)
                guiLinker.progreesBarExp.value = expValue;
        }

        private void createPotion()
        {
            // Only consumables whose consumable type is EXP become slots; PotionItemSetting
            // further skips stacks with no amount.
            InventoryItem[] items = Singleton<Account>.instance.inventory.getItems();
            for (int i = 0; i < items.Length; i++)
            {
                InventoryItem item = items[i];
                if(DataCode.getCodeType(item.itemCode) == CodeType.Value.ConsumableItem)
                {
                    if(ConsumableItemCode.getType(item.itemCode) == ConsumableItemType.Value.EXP)
                    {
                        PotionItemSetting(item);
                    }
                }
            }
            // Layout and scroll position are reset once after all slots are added.
            gridPotion.reposition();
            scrollView.ResetPosition();
        }

        void PotionItemSetting(InventoryItem item)
        {
            if (item.amount <= 0)
                return;

            GameObject potionItem = gridPotion.addItem();
            ExpPotionItem expPotionItem = potionItem.GetComponent<ExpPotionItem>();

            expPotionItem.itemSetting(item);
            // Multicast handlers run in subscription order, so _virtualExp is recomputed before
            // updateExpGUI redraws with it.
            expPotionItem.eventGUIUpdate += updateExpInfo;
            expPotionItem.eventGUIUpdate += updateExpGUI;
            // Slots get method references rather than values, so they always read the live totals
            // at the time they call them.
            expPotionItem.setTotalPostionCount(getCurrentPotionCount);
            expPotionItem.setdVirtualExp(getVirtualExp);
            expPotionItem.setAvatar(_selectAvatar);

            PotionSlot potion = new PotionSlot();
            potion.potionObject = potionItem;
            potion.potionItem = expPotionItem;

            _potionList.Add(potion);
        }

        /// <summary>
        /// If the animation is still playing, the object is toggled off and on to restart it; after
        /// one clip length it is hidden and the handle cleared so expPotionResult sees no effect
        /// running.
        /// </summary>
        IEnumerator startEffectGrow()
        {
            GameObject effectGrow = guiLinker.effectGrow;
            Animation animation = effectGrow.GetComponent<Animation>();

            if (animation.isPlaying)
            {
                effectGrow.SetActive(false);
            }
            effectGrow.SetActive(true);
            yield return new WaitForSeconds(animation.clip.length);
            effectGrow.SetActive(false);
            _corutineEffectGrow = null;
        }

        public void gevOpenShop()
        {
            MonoSingleton<DialogMenuManager>.instance.openShopMenu(ShopCategory.ExpPotion);
        }

        /// <summary>
        /// Slots are reset before they are destroyed; clearing _selectAvatar stops OnEnable from
        /// rebuilding the dialog on the next activation.
        /// </summary>
        public void gevCloseDialog()
        {
            resetPotionItem();
            removePotion();

            if (null != _gradeStarObject)
            {
                _gradeStarObject.SetActive(false);
            }
            
            _selectAvatar = null;
            this.gameObject.SetActive(false);
        }

        public void gevHelpDialog()
        {
        }

        /// <summary>
        /// Nothing happens when no experience is pending; a target already at max level only gets a
        /// message and nothing is sent.
        /// </summary>
        public void gevUsePotion()
        {
            if (_virtualExp > 0)
            {
                if (_selectAvatar.currentLevel < PropertyTable.maxAvatarLevel)
                {
                    List<ItemUseResult> exppotions = new List<ItemUseResult>();
                    foreach (var potionslot in _potionList)
                    {
                        ExpPotionItem potion = potionslot.potionItem;
                        ItemUseResult result = new ItemUseResult();
                        result.uid = potion.ItemID;
                        result.use = potion.SelectAmount;

                        // Slots with nothing selected are left out, so each request entry carries
                        // a positive use count keyed by the slot's ItemID.
                        if ((result.use) > 0) exppotions.Add(result);
                    }

                    // isPlayer picks the avatar request path; any other target goes through the
                    // supporter path.
                    if (_selectAvatar.isPlayer)
                        StartCoroutine(reqUesExpPotionAvatar(exppotions));
                    else
                        StartCoroutine(reqUesExpPotionSupporter(exppotions));
                }
                else
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_exp_maxlevel"), null);
                }
            }
        }

        /// <summary>
        /// Sends each potion entry as its own request and waits for its reply before the next. On a
        /// failed reply receive stays false and requestErrorAction gets the retry callback, so the
        /// loop keeps yielding until a retry succeeds. Successful replies are merged into
        /// totalResult; with an empty list no request is sent and an empty result is applied.
        /// </summary>
        public IEnumerator reqUesExpPotionAvatar(List<ItemUseResult> exppotions)
        {
            Avatar avatar = (Avatar)_selectAvatar;
            var receive = false;
            ExpPotionResult totalResult = new ExpPotionResult();
            List<ItemUseResult> sendPotion = new List<ItemUseResult>();
            for (int index = 0; index < exppotions.Count; index++)
            {
                receive = false;
                sendPotion.Clear();
                sendPotion.Add(exppotions[index]);

                SessionManager sessionMgr = MonoSingleton<SessionManager>.instance;
                sessionMgr.useExpPotionAvatar(Singleton<Account>.instance.id, avatar.id,
                sendPotion,
                (requestResultCode, value, retryCallback) =>
                {
                    if (SessionManager.isOK(requestResultCode))
                    {
                        receive = true;
                        totalResult.addResult(value);
                    }
                    else
                    {
                        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                    }
                });

                while (!receive)
                {
                    yield return null;
                }
            }
            expPotionResult(totalResult);
        }

        /// <summary>
        /// Same sequential flow as reqUesExpPotionAvatar, addressed by supporterId instead of the
        /// avatar id.
        /// </summary>
        public IEnumerator reqUesExpPotionSupporter(List<ItemUseResult> exppotions)
        {
            Supporter supporter = (Supporter)_selectAvatar;
            var receive = false;
            ExpPotionResult totalResult = new ExpPotionResult();
            List<ItemUseResult> sendPotion = new List<ItemUseResult>();
            for (int index = 0; index < exppotions.Count; index++)
            {
                receive = false;
                sendPotion.Clear();
                sendPotion.Add(exppotions[index]);

                SessionManager sessionMgr = MonoSingleton<SessionManager>.instance;
                sessionMgr.useExpPotionSupporter(Singleton<Account>.instance.id, supporter.supporterId,
                sendPotion,
                (requestResultCode, value, retryCallback) =>
                {
                    if (SessionManager.isOK(requestResultCode))
                    {
                        receive = true;
                        totalResult.addResult(value);
                    }
                    else
                    {
                        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
                    }
                });

                while (!receive)
                {
                    yield return null;
                }
            }
            expPotionResult(totalResult);
         }

        private void resetPotionItem()
        {
            foreach (var item in _potionList)
            {
                item.potionItem.resetGUI();
            }
        }

        public void expPotionResult(ExpPotionResult result)
        {
            Inventory inventory = Singleton<Account>.instance.inventory;

            foreach(ItemUseResult usepotion in result.useList)
            {
                // Each used entry is mapped from its item uid back to an item code to reduce the
                // stored amount.
                inventory.decreaseAmount(inventory.getItemByItemId(usepotion.uid).itemCode, usepotion.use) ;
            }

            // Level and base battle power are captured before gainExp so the differences
            // afterwards give levels gained and the battle power change.
            int prevlevel = _selectAvatar.currentLevel;
            int preBP = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(_selectAvatar);

            _selectAvatar.gainExp((ulong)result.addExp);
            _selectAvatar.updateStats();
            resetPotionItem();

            _dialogEquipment.refreshTeamInfoViewLevel();
            _dialogEquipment.refreshStatusView();
            _dialogEquipment.refreshInventory();

            int curlevel = _selectAvatar.currentLevel;
            int curBP = MonoSingleton<GameManager>.instance.getAvatarBaseBattlePower(_selectAvatar);

            // Only player avatars get skill points, one per level gained; with no level change
            // this adds 0.
            if (_selectAvatar is Avatar)
            {
                (_selectAvatar as Avatar).addSkillPoints(curlevel - prevlevel);
            }
            _dialogEquipment.refreshStatusView();

            // A running grow effect is stopped first so only one copy runs and the stored handle
            // stays valid.
            if (null != _corutineEffectGrow) StopCoroutine(_corutineEffectGrow);
            _corutineEffectGrow = StartCoroutine(startEffectGrow());

            // After the slots are reset, the preview is recomputed and drawn against the new real
            // experience.
            updateExpInfo();
            updateExpGUI();

            if (prevlevel != curlevel)
            {
                if (_selectAvatar.isPlayer)
                {
                    MonoSingleton<ChatManager>.instance.sendRespwanMessage();

                    QuestManager questMgr = Singleton<Account>.instance.questMgr;
                    // One quest update per level reached: going from level 5 to 8 reports levels
                    // 6, 7 and 8.
                    for (int pcnt = prevlevel + 1; pcnt <= curlevel; pcnt++)
                    {
                        questMgr.updatedQuestInfo(new QuestUpdateInfo(QuestTargetType.CharacterReachLevel, false, (uint)pcnt));
                    }
                }

                // The level-up alert with the level range and battle power change is shown from
                // this callback, after the representative supporter check.
                Singleton<Account>.instance.checkUpdateRepresentativeSupporter(_selectAvatar, () =>
                {
                    AlertMessage.showExpPotionUseInfo(prevlevel, curlevel, curBP - preBP);
                });
            }
        }
        #region RightTopButton
        private void onCloseEvent()
        {
            gevCloseDialog();
        }
        #endregion
    }
}
