/*
 * Shows one supporter's card-collection progress and its active, passive and combo skill slots,
 * and drives the grade-up, evolution, max-grade reward, essence exchange, skill level-up, grade
 * revert and representative actions for it. openSupporterInfo is the entry point: it stores the
 * supporter in _supporter, decides _state, fills the progress bar, and caches the skill templates
 * that the tooltip handlers read later. The gev* handlers check card counts and confirm through a
 * message or gold pay box. When online they send a SessionManager request and apply the server's
 * answer; offline they apply the change locally through evolutionResult or maxEvolutionReward.
 * _dialogEquipment must be set through setDialogEquipment before any action, because refreshes,
 * avatar reloads and baseCharacter come from it.
 */
using System;
using UnityEngine;
using Rs2.Protocol;


namespace Rs2
{
    public class SupporterEvolView : MonoBehaviour
    {
        #region Member Variable
        [SerializeField]
        private CharacterStatusView characterStatusView;
        [SerializeField]
        private SupporterSkillUI supporterSkillUI;
        [SerializeField]
        private SupporterEvolUI supporterEvolUI;
        [SerializeField]
        private DialogSkillTooltip skillToolTip;
        /// <summary>
        /// Filled through GUIObject.activate's ref parameter in openCard; _avatarCard is reassigned
        /// on every openSupporterInfo.
        /// </summary>
        private GameObject _avatarCardObject;
        private AvatarCard _avatarCard;

        [SerializeField]
        private GameObject prefabDialogSupporterEvolutionResult;
        /// <summary>
        /// Filled through GUIObject.activate's ref parameter in evolutionResult, together with the
        /// component field below.
        /// </summary>
        private GameObject _dialogSupporterEvolutionResultObj;
        private DialogSupporterEvolutionResult _dialogSupporterEvolutionResult;

        [SerializeField]
        private string prefabEssenceExchangeBundleName;
        /// <summary>
        /// Stays null until the first essence exchange, which is why hidePopups checks the
        /// component before hiding it.
        /// </summary>
        private GameObject _exchangeToEssenceObject;
        private ExchangeCardsToEssencePopup _exchangeToEssencePopup;

        [SerializeField]
        private string prefabSupporterSkillLevelUpBundleName;
        /// <summary>
        /// Stays null until the first skill level-up request; hidePopups checks the component for
        /// the same reason.
        /// </summary>
        private GameObject _supporterSkillLevelUpObject;
        private SupporterSkillLevelUpPopup _supporterSkillLevelUpPopup;

        /// <summary>
        /// Parent transform for the "AvatarCardMini" card that openCard activates.
        /// </summary>
        [SerializeField]
        private Transform avatarCardStand = null;
        /// <summary>
        /// Chosen in setSupporterEvolutionInfo. evolution routes to evoluteSupporter (gold cost,
        /// isClassUp 1), gradeUp routes to gradeUpSupporter (free, isClassUp 0), and reward routes
        /// to rewardSupporter.
        /// </summary>
        private enum evolutionState { gradeUp = 0, evolution = 1, reward = 2 }
        private DialogEquipment _dialogEquipment;
        private Supporter _supporter;

        /// <summary>
        /// Set by the skill setup methods and null when the slot has no valid skill code or
        /// template; the tooltip handlers pass these to the tooltip.
        /// </summary>
        private SkillGroupTemplate _comboTemplate;
        private SkillGroupTemplate _activeTemplate;
        private SkillGroupTemplate _passiveTempate;

        /// <summary>
        /// Read by evolute to pick the action and by gevEvolveSupporter to pick the shortfall
        /// message, so it reflects the state of the last openSupporterInfo call.
        /// </summary>
        private evolutionState _state;
        #endregion // Member Variable

        #region Property
        public Supporter supporter { get { return _supporter; } }
        #endregion // Property

        #region Function
        /// <summary>
        /// Must be called before evolution, reward, revert, release or exchange actions, since they
        /// use this dialog's refresh, reload and baseCharacter members.
        /// </summary>
        public void setDialogEquipment(DialogEquipment dialogEquipment)
        {
            _dialogEquipment = dialogEquipment;
        }

        /// <summary>
        /// Rebuilds the whole view for a supporter and is also called by maxEvolutionReward to
        /// refresh after a reward.
        /// </summary>
        public void openSupporterInfo(AvatarBase avatarBase)
        {
            // Hides the exchange and skill level-up popups first, so popups opened for the
            // previous supporter do not stay on screen.
            hidePopups();

            // Assigned before the setup calls below, because they all read _supporter.
            _supporter = avatarBase as Supporter;

            openCard(avatarBase);

            setSupporterEvolutionInfo();
            setSupporterSkillInfo();

            // Closes any tooltip that still shows the previous supporter's skill.
            gevHideSkillInfo();
        }

        /// <summary>
        /// selectedGroupIndex is cast straight to PartyType. With an invalid code no member is
        /// removed, but the sound still plays and the team view is still refreshed.
        /// </summary>
        public void releasePartyMember(byte selectedGroupIndex, int slot, DataCode.Value focusSupporterCode)
        {
            if (DataCode.isValid(focusSupporterCode))
            {
                RaidParty raidParty = Singleton<SupporterManager>.instance.getRaidParty((PartyType)selectedGroupIndex);
                raidParty.removeMember(focusSupporterCode);
            }

            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Take Off_001");
            _dialogEquipment.refreshTeamInfoView();
        }

        /// <summary>
        /// Asks for confirmation of the max-grade reward. In joker mode the prompt also shows the
        /// card shortfall and the joker cards owned. After Yes, the online path asks the server and
        /// the offline path consumes supporter_up cards locally.
        /// </summary>
        public void rewardSupporter(bool useJokerCard)
        {
            // Captured before the box opens, so the Yes callback sends the code of the supporter
            // shown at that moment.
            DataCode.Value supporterCode = _supporter.dataCode;
            string message = string.Empty;

            string contentMessage = string.Format(L10n.getText("txt_msg_get_reward"), Colors.makeColorNGUIText(L10n.getDataCodeName(PropertyTable.supporterMaxRewardCode), Colors.level));

            string consumeText = Colors.makeColorNGUIText(string.Format(L10n.getText("txt_ui_consume_card_count"), _supporter.npcTemplate.entry.supporter_up), Colors.xpColor);
            string consumeMessage = string.Format(L10n.getText("txt_msg_consume_card"), consumeText);
            if (useJokerCard == true)
            {
                ItemGrade.Value supporterGrade = NpcCode.getNpcGrade(_supporter.npcTemplate.npcMinIndex);
                string supporterName = Colors.makeColorNGUIText(L10n.getDataCodeName(_supporter.dataCode), Colors.getGradeColor(supporterGrade));
                // Shortfall covered by joker cards; for example supporter_up 50 with 38 cards
                // owned gives 12.
                int remainCount = (int)_supporter.npcTemplate.entry.supporter_up - _supporter.cardCount;
                string gradeText = NpcCode.getGradeText(_supporter.npcTemplate.npcMinIndex);
                DataCode.Value jokerCode = ConsumableItemCode.getJokerCardCode(supporterGrade, (byte)_supporter.npcTemplate.roleType);
                int hasAmount = global::Singleton<Account>.instance.inventory.getConsumeItemAmount(jokerCode);

                message = string.Format(string.Format(L10n.getText("txt_msg_max_reward_jokercard_use"), supporterName,
                    remainCount, gradeText, remainCount, hasAmount, contentMessage, consumeMessage));
            }
            else
            {
                message = string.Format("{0}\n{1}", contentMessage, consumeMessage);
            }

            // Any answer other than Yes closes the box and changes nothing.
            MonoSingleton<CommonMessageBox>.instance.showYesNo(message, L10n.getText("txt_ui_reward"), string.Empty, (actionType) =>
            {
                if (actionType == MessageBoxAction.Yes)
                {
                    if (MonoSingleton<GameManager>.instance.isOnline)
                    {
                        reqMaxEvolutionReward((int)supporterCode);
                    }
                    else
                    {
                        maxEvolutionReward((ushort)_supporter.npcTemplate.entry.supporter_up);
                    }
                }
            });
        }
        #endregion // Function

        #region Inner
        /// <summary>
        /// Fills the active and passive slots the same way: clear the template and name, then look
        /// up the template only when the skill code is valid, and set the icon and localized name
        /// when the template exists.
        /// </summary>
        private void setSupporterSkillInfo()
        {
            // active
            _activeTemplate = null;
            supporterSkillUI.activeSkillName.text = string.Empty;
            if (DataCode.isValid(_supporter.npcTemplate.getSupportersActiveSkill()))
            {
                _activeTemplate = BaseDataTable<SkillGroupTable, SkillGroupTemplate, DataCode.Value>.instance.getTemplate(_supporter.npcTemplate.getSupportersActiveSkill());
                if (_activeTemplate != null)
                {
                    KeyValue activeSkillIconInfo = _activeTemplate.getSkillIconInfo();
                    Gui.setSprite(supporterSkillUI.activeSkillSprite, activeSkillIconInfo);

                    supporterSkillUI.activeSkillName.text = L10n.getDataCodeName(_activeTemplate.skillGroupCode);
                }
            }

            // The button and its collider are enabled only when a name was written. An invalid
            // code, a missing template or an empty localized name all leave the slot unclickable.
            bool IsActiveEmpty = string.IsNullOrEmpty(supporterSkillUI.activeSkillName.text);
            supporterSkillUI.activeSkillBtn.enabled = !IsActiveEmpty;
            supporterSkillUI.activeSkillBtn.GetComponent<Collider>().enabled = !IsActiveEmpty;
            // Falls back to level 1 when there is no active skill, like the tooltip and
            // evolutionResult.
            supporterSkillUI.activeSkillLevel.text = "Lv" + (_supporter.activeSkill == null ? 1 : _supporter.activeSkill.level);

            // passive
            _passiveTempate = null;
            supporterSkillUI.passiveSkillName.text = string.Empty;
            if (DataCode.isValid(_supporter.npcTemplate.getSupportersPassiveSkill()))
            {
                _passiveTempate = BaseDataTable<SkillGroupTable, SkillGroupTemplate, DataCode.Value>.instance.getTemplate(_supporter.npcTemplate.getSupportersPassiveSkill());
                if (_passiveTempate != null)
                {
                    KeyValue passiveSkillIconInfo = _passiveTempate.getSkillIconInfo();
                    Gui.setSprite(supporterSkillUI.passiveSkillSprite, passiveSkillIconInfo);

                    supporterSkillUI.passiveSkillName.text = L10n.getDataCodeName(_passiveTempate.skillGroupCode);
                }
            }

            // Same rule as the active slot: an empty name disables both the button component and
            // its collider.
            bool IsPassiveEmpty = string.IsNullOrEmpty(supporterSkillUI.passiveSkillName.text);
            supporterSkillUI.passiveSkillBtn.enabled = !IsPassiveEmpty;
            supporterSkillUI.passiveSkillBtn.GetComponent<Collider>().enabled = !IsPassiveEmpty;

            // combo
            setSupporterSkillComboInfo();
        }

        /// <summary>
        /// The combo name is cleared and the icon hidden first, so a supporter without a combo
        /// skill does not keep the previous one's icon and name.
        /// </summary>
        private void setSupporterSkillComboInfo()
        {
            _comboTemplate = null;
            supporterSkillUI.comboSkillName.text = string.Empty;

            if (DataCode.isValid(_supporter.npcTemplate.getSupportersComboSkill()))
            {
                _comboTemplate = BaseDataTable<SkillGroupTable, SkillGroupTemplate, DataCode.Value>.instance.getTemplate(_supporter.npcTemplate.getSupportersComboSkill());
                if (_comboTemplate != null)
                {
                    KeyValue comboSkillIconInfo = _comboTemplate.getSkillIconInfo();
                    Gui.setSprite(supporterSkillUI.comboSkillSprite, comboSkillIconInfo);

                    supporterSkillUI.comboSkillName.text = L10n.getDataCodeName(_comboTemplate.skillGroupCode);
                }
            }

            // The combo icon is shown only when a template was found; unlike the other slots, no
            // button is toggled here.
            supporterSkillUI.comboSkillSprite.gameObject.SetActive(_comboTemplate != null);
        }

        /// <summary>
        /// Applies an evolution or grade-up. Online it gets the server's npc code and consumption;
        /// offline it gets the next data code and supporter_up. The before snapshot must be taken
        /// before _supporter.evolute changes the supporter, and the after snapshot after
        /// decreaseCardCount, so the result dialog can compare them.
        /// </summary>
        private void evolutionResult(DataCode.Value npcCode, ushort consumption)
        {
            // The result dialog is parented under the DialogEquipment found in the scene, not
            // under this view.
            DialogEquipment root = FindObjectOfType<DialogEquipment>();
            _dialogSupporterEvolutionResult = GUIObject.activate<DialogSupporterEvolutionResult>(ref _dialogSupporterEvolutionResultObj, prefabDialogSupporterEvolutionResult, root.transform);
            // The lambda reads _supporter.dataCode only when the dialog invokes it, so it reloads
            // the evolved code set further down.
            _dialogSupporterEvolutionResult.setReloadAvatar(() => _dialogEquipment.reloadAvatar(_supporter.dataCode));

            // Measured before decreaseCardCount below. For example, supporter_up 50 and cardCount
            // 38 remove 12 joker cards of the supporter's grade and role.
            int remainCount = (int)_supporter.npcTemplate.entry.supporter_up - _supporter.cardCount;
            if (remainCount > 0)
            {
                ItemGrade.Value supporterGrade = NpcCode.getNpcGrade(_supporter.npcTemplate.npcMinIndex);
                DataCode.Value jokerCode = ConsumableItemCode.getJokerCardCode(supporterGrade, (byte)_supporter.npcTemplate.roleType);
                global::Singleton<Account>.instance.inventory.decreaseAmount(jokerCode, remainCount);
            }

            _dialogSupporterEvolutionResult.setBeforeInfo(_supporter);

            DataCode.Value becomeNpcCode = npcCode;

            // Carries the target npc code, the card count before consumption, and the active skill
            // level, which falls back to 1 when there is no active skill.
            Rs2.Protocol.SupporterInfo info = new Rs2.Protocol.SupporterInfo(_supporter, (uint)becomeNpcCode, (ushort)_supporter.cardCount, (ushort)(_supporter.activeSkill == null ? 1 : _supporter.activeSkill.level));
            // evolveSupporter gets the new code and the old one, since _supporter.dataCode still
            // holds the pre-evolution code here.
            Account.instance.evolveSupporter(becomeNpcCode, _supporter.dataCode);
            Account.instance.updateSupporter(info);

            _supporter.evolute(becomeNpcCode, _dialogEquipment.baseCharacter);
            _supporter.decreaseCardCount(consumption);

            _dialogSupporterEvolutionResult.setAfterInfo(_supporter);
        }

        /// <summary>
        /// Local part of the max-grade reward. It removes joker cards for any shortfall, consumes
        /// the card count, reopens the view so the bar and _state are recomputed, then reports the
        /// reward and calls updatePost.
        /// </summary>
        private void maxEvolutionReward(ushort consumption)
        {
            int remainCount = (int)_supporter.npcTemplate.entry.supporter_up - _supporter.cardCount;
            if (remainCount > 0)
            {
                ItemGrade.Value supporterGrade = NpcCode.getNpcGrade(_supporter.npcTemplate.npcMinIndex);
                DataCode.Value jokerCode = ConsumableItemCode.getJokerCardCode(supporterGrade, (byte)_supporter.npcTemplate.roleType);
                global::Singleton<Account>.instance.inventory.decreaseAmount(jokerCode, remainCount);
            }

            _supporter.decreaseCardCount(consumption);

            openSupporterInfo(_supporter);

            MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_post_send_reward"), null);

            MonoSingleton<DialogMenuManager>.instance.gameInfoUI.updatePost();
        }

        /// <summary>
        /// Activates the mini card under avatarCardStand and binds it to the supporter with
        /// PartyType.None.
        /// </summary>
        private void openCard(AvatarBase avatarBase)
        {
            _avatarCard = GUIObject.activate<AvatarCard>(ref _avatarCardObject, "AvatarCardMini", avatarCardStand);
            _avatarCard.setAvatarCard(avatarBase, false, PartyType.None, true);
        }

        /// <summary>
        /// Picks _state from groupIndex: above the max grade it is reward, otherwise a multiple of
        /// 5 gives evolution and anything else gives gradeUp. With a max grade of 15, groupIndex 15
        /// gives reward (16 &gt; 15), 10 gives evolution and 7 gives gradeUp; groupIndex 0 also
        /// gives evolution.
        /// </summary>
        private void setSupporterEvolutionInfo()
        {
            _state = evolutionState.gradeUp;

            bool isEnough;
            NpcTemplate template;

            template = _supporter.npcTemplate;
            if (_supporter.groupIndex + 1 > ContentHelper.Supporter.getMaxGrade(_supporter.supporterId))
            {
                _state = evolutionState.reward;
            }
            else if (_supporter.groupIndex % 5 == 0)
            {
                _state = evolutionState.evolution;
            }

            // update
            {
                // Only the supporter's own cards count here; joker cards are considered later in
                // gevEvolveSupporter.
                isEnough = _supporter.cardCount >= template.entry.supporter_up;

                supporterEvolUI.supporterCardAmount.text = string.Format("{0} / {1}", L10n.toIntString(_supporter.cardCount), L10n.toIntString(template.entry.supporter_up));
                // Float division fills the bar; 38 of 50 cards gives 0.76. The value is not
                // clamped, so it goes above 1 when more cards than needed are owned.
                supporterEvolUI.supporterCardRatio.value = _supporter.cardCount / (float)template.entry.supporter_up;
                // The evolve marker needs enough cards in gradeUp or evolution; the reward state
                // instead uses newIcon on the next line.
                supporterEvolUI.evoluteAble.SetActive(isEnough && ((evolutionState.gradeUp == _state) || evolutionState.evolution == _state));
                supporterEvolUI.newIcon.SetActive(isEnough && (evolutionState.reward == _state));
                // The representative button stays active only while this supporter is not already
                // the representative.
                supporterEvolUI.activateRepresentativeButton(!Account.instance.isRepresentativeSupporter(_supporter));

                // The evolution state shows the "txt_ui_gradeup" label and the gradeUp state shows
                // "txt_ui_evolution".
                switch (_state)
                {
                    case evolutionState.evolution:
                        supporterEvolUI.evolBtnLabel.text = L10n.getText("txt_ui_gradeup");
                        break;

                    case evolutionState.gradeUp:
                        supporterEvolUI.evolBtnLabel.text = L10n.getText("txt_ui_evolution");
                        break;

                    case evolutionState.reward:
                        supporterEvolUI.evolBtnLabel.text = L10n.getText("txt_ui_reward");
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Dispatches the confirmed action by _state and does nothing when no supporter has been
        /// opened.
        /// </summary>
        private void evolute(bool useJokerCard)
        {
            if (_supporter == null)
            {
                return;
            }

            switch (_state)
            {
                case evolutionState.evolution:
                    {
                        evoluteSupporter(useJokerCard);
                        break;
                    }
                case evolutionState.gradeUp:
                    {
                        gradeUpSupporter(useJokerCard);
                        break;
                    }
                case evolutionState.reward:
                    {
                        rewardSupporter(useJokerCard);
                        break;
                    }
                default:
                    break;
            }

        }

        /// <summary>
        /// Confirms an evolution against a gold cost. grade is the group index of the current code,
        /// and the prompt shows grade and grade+1 with stars. After PurchaseOk the online path
        /// sends isClassUp 1, and the offline path applies the next data code with supporter_up
        /// consumption.
        /// </summary>
        private void evoluteSupporter(bool useJokerCard)
        {
            DataCode.Value supporterCode = _supporter.dataCode;
            int grade = NpcCode.getNpcGroupIndex(supporterCode);
            string gradeLevel = string.Format("{0} ▶ {1}", NpcCode.getGradeTextWithStar(grade), NpcCode.getGradeTextWithStar(grade + 1));

            string message = string.Empty;

            // Joker mode is chosen by gevEvolveSupporter when the supporter's own cards are below
            // supporter_up.
            if (useJokerCard)
            {
                ItemGrade.Value supporterGrade = NpcCode.getNpcGrade(_supporter.npcTemplate.npcMinIndex);
                string supporterName = Colors.makeColorNGUIText(L10n.getDataCodeName(_supporter.dataCode), Colors.getGradeColor(supporterGrade));
                int remainCount = (int)_supporter.npcTemplate.entry.supporter_up - _supporter.cardCount;
                string gradeText = NpcCode.getGradeText(_supporter.npcTemplate.npcMinIndex);
                DataCode.Value jokerCode = ConsumableItemCode.getJokerCardCode(supporterGrade, (byte)_supporter.npcTemplate.roleType);
                int hasAmount = global::Singleton<Account>.instance.inventory.getConsumeItemAmount(jokerCode);

                message = string.Format(string.Format(L10n.getText("txt_msg_evolute_jokercard_use"), supporterName,
                    remainCount, gradeText, remainCount, hasAmount, L10n.getText("txt_msg_do_evolute"), gradeLevel));
            }
            else
            {
                string consumeText = Colors.makeColorNGUIText(string.Format(L10n.getText("txt_ui_consume_card_count"), _supporter.npcTemplate.entry.supporter_up), Colors.xpColor);
                string consumeMessage = string.Format(L10n.getText("txt_msg_consume_card"), consumeText);

                message = string.Format("{0}\n{1}\n{2}", gradeLevel, L10n.getText("txt_msg_do_evolute"), consumeMessage);
            }

            uint cost;
            // The gold cost is chosen by the item grade of the current group index: Legend pays
            // the Mythic cost, Masterpiece the Relic cost, Normal the Masterpiece cost and
            // Artifact the Legend cost. Any other grade costs 0.
            switch (NpcCode.getNpcGrade(grade))
            {
                case ItemGrade.Value.Legend:
                    cost = PropertyTable.costNpcPromotionMythic;
                    break;

                case ItemGrade.Value.Masterpiece:
                    cost = PropertyTable.costNpcPromotionRelic;
                    break;

                case ItemGrade.Value.Normal:
                    cost = PropertyTable.costNpcPromotionMasterpiece;
                    break;

                case ItemGrade.Value.Artifact:
                    cost = PropertyTable.costNpcPromotionLegend;
                    break;

                default:
                    cost = 0;
                    break;
            }

            MonoSingleton<CommonPayBox>.instance.purchaseTextOnly(PaymentMethod.Gold, cost, L10n.getText("txt_ui_gradeup_supporter"), message, (actionType) =>
            {
                if (actionType == PaymentMessageBoxAction.PurchaseOk)
                {
                    if (MonoSingleton<GameManager>.instance.isOnline)
                    {
                        reqUpgradeSupporter((int)supporterCode, grade, 1);
                    }
                    else
                    {
                        evolutionResult(supporterCode + 1, (ushort)_supporter.npcTemplate.entry.supporter_up);
                    }
                }
            });
        }

        /// <summary>
        /// Same flow as evoluteSupporter, but confirmed through a free Yes/No box with the grade-up
        /// text, and sent to the server with isClassUp 0.
        /// </summary>
        private void gradeUpSupporter(bool useJokerCard)
        {
            DataCode.Value supporterCode = _supporter.dataCode;
            int grade = NpcCode.getNpcGroupIndex(supporterCode);
            string gradeLevel = string.Format("{0} ▶ {1}", NpcCode.getGradeTextWithStar(grade), NpcCode.getGradeTextWithStar(grade + 1));

            string message = string.Empty;
            if (useJokerCard)
            {
                ItemGrade.Value supporterGrade = NpcCode.getNpcGrade(_supporter.npcTemplate.npcMinIndex);
                string supporterName = Colors.makeColorNGUIText(L10n.getDataCodeName(_supporter.dataCode), Colors.getGradeColor(supporterGrade));
                int remainCount = (int)_supporter.npcTemplate.entry.supporter_up - _supporter.cardCount;
                string gradeText = NpcCode.getGradeText(_supporter.npcTemplate.npcMinIndex);
                DataCode.Value jokerCode = ConsumableItemCode.getJokerCardCode(supporterGrade, (byte)_supporter.npcTemplate.roleType);
                int hasAmount = global::Singleton<Account>.instance.inventory.getConsumeItemAmount(jokerCode);

                message = string.Format(string.Format(L10n.getText("txt_msg_evolute_jokercard_use"),
                    supporterName, remainCount, gradeText, remainCount, hasAmount, L10n.getText("txt_msg_do_gradeup"), gradeLevel));
            }
            else
            {
                string consumeText = Colors.makeColorNGUIText(string.Format(L10n.getText("txt_ui_consume_card_count"), _supporter.npcTemplate.entry.supporter_up), Colors.xpColor);
                string message2 = string.Format(L10n.getText("txt_msg_consume_card"), consumeText);

                message = string.Format("{0}\n{1}\n{2}", gradeLevel, L10n.getText("txt_msg_do_gradeup"), message2);
            }

            MonoSingleton<CommonMessageBox>.instance.showYesNo(message, L10n.getText("txt_ui_evolution"), string.Empty, (actionType) =>
            {
                if (actionType == MessageBoxAction.Yes)
                {
                    if (MonoSingleton<GameManager>.instance.isOnline)
                    {
                        reqUpgradeSupporter((int)supporterCode, grade, 0);
                    }
                    else
                    {
                        evolutionResult(supporterCode + 1, (ushort)_supporter.npcTemplate.entry.supporter_up);
                    }
                }
            });
        }

        /// <summary>
        /// Parents the popup under the scene's DialogEquipment and points it at the current
        /// supporter's code; gevExchangeToEssence opens it only after the exchangeability check
        /// passes.
        /// </summary>
        private void createExchangeToEssencePopup()
        {
            DialogEquipment root = FindObjectOfType<DialogEquipment>();
            _exchangeToEssencePopup = GUIObject.activate<ExchangeCardsToEssencePopup>(ref _exchangeToEssenceObject, prefabEssenceExchangeBundleName, root.transform);
            _exchangeToEssencePopup.setDialogEquipment(_dialogEquipment);
            _exchangeToEssencePopup.setTargetAvatar(_supporter.dataCode);
        }

        /// <summary>
        /// Parents the popup under the scene's DialogEquipment and points it at the current
        /// supporter; no check is made before it opens.
        /// </summary>
        private void createSupporterSkillLevelUpPopup()
        {
            DialogEquipment root = FindObjectOfType<DialogEquipment>();
            _supporterSkillLevelUpPopup = GUIObject.activate<SupporterSkillLevelUpPopup>(ref _supporterSkillLevelUpObject, prefabSupporterSkillLevelUpBundleName, root.transform);
            _supporterSkillLevelUpPopup.setDialogEquipment(_dialogEquipment);
            _supporterSkillLevelUpPopup.setTargetAvatar(_supporter.dataCode);
        }

        /// <summary>
        /// Only deactivates the popups; the null checks cover popups that have never been created.
        /// </summary>
        private void hidePopups()
        {
            if (null != _exchangeToEssencePopup)
            {
                _exchangeToEssencePopup.gameObject.SetActive(false);
            }

            if (null != _supporterSkillLevelUpPopup)
            {
                _supporterSkillLevelUpPopup.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Applies a successful grade revert. It writes the base npc code, adds the returned
        /// result.card to the card count sent to Account, records the gold cost, then moves the
        /// supporter back to the base code and reloads the avatar.
        /// </summary>
        private void revertToDefaultNpc(Rs2.Protocol.SupporterGradeInitializationdResult result)
        {
            DataCode.Value baseNpcCode = _supporter.getBaseNpcCode();
            // Kept before _supporter.evolute so Account is told the code being replaced.
            DataCode.Value code = _supporter.dataCode;

            Rs2.Protocol.SupporterInfo info = new Rs2.Protocol.SupporterInfo(_supporter, (uint)baseNpcCode, (ushort)(_supporter.cardCount + result.card), (ushort)(_supporter.activeSkill == null ? 1 : _supporter.activeSkill.level));
            Account.instance.evolveSupporter(baseNpcCode, code);
            Account.instance.updateSupporter(info);

            _supporter.evolute(baseNpcCode, _dialogEquipment.baseCharacter);
            MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.Gold, (uint)result.cost);

            _dialogEquipment.reloadAvatar(_supporter.dataCode);
        }

        /// <summary>
        /// Callback for reqInitializeSupporterGrade; on failure SessionManager handles the error
        /// with the retry callback it supplied.
        /// </summary>
        private void ackInitializeSupporterGrade(RequestResultCode result, Rs2.Protocol.SupporterGradeInitializationdResult value, System.Action retryCallback)
        {
            if (SessionManager.isOK(result))
            {
                revertToDefaultNpc(value);
            }
            else
            {
                MonoSingleton<SessionManager>.instance.requestErrorAction(result, retryCallback);
            }
        }

        /// <summary>
        /// isClassUp is 1 from evoluteSupporter and 0 from gradeUpSupporter. On success the
        /// server's npc code and consumption drive evolutionResult, the evolve quest counter rises
        /// by 1, and gold use is recorded only when the cost is non-zero.
        /// </summary>
        private void reqUpgradeSupporter(int supporterId, int nowGrade, int isClassUp)
        {
            MonoSingleton<SessionManager>.instance.upgradeSupporter(Account.instance.id, supporterId, nowGrade, isClassUp, (result, value, retryCallback) =>
            {
                if (SessionManager.isOK(result))
                {
                    evolutionResult(value.npcCode, value.consumption);
                    Account.instance.questMgr.addCount(QuestTargetType.EvoluteSupporterCount, 1);

                    if (value.cost != 0)
                    {
                        MonoSingleton<ContentManager>.instance.pushGameConfigToUse(ConsumableItemType.Value.Gold, (uint)value.cost);
                    }
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(result, retryCallback);
                }
            });
        }

        /// <summary>
        /// Uses the upgradeSupporter overload without grade arguments. On success the server's
        /// consumptionCount is applied locally, and the same evolve quest counter is incremented.
        /// </summary>
        private void reqMaxEvolutionReward(int supporterId)
        {
            MonoSingleton<SessionManager>.instance.upgradeSupporter(Account.instance.id, supporterId, (result, value, retryCallback) =>
            {
                if (SessionManager.isOK(result))
                {
                    maxEvolutionReward(value.consumptionCount);
                    Account.instance.questMgr.addCount(QuestTargetType.EvoluteSupporterCount, 1);
                }
                else
                {
                    MonoSingleton<SessionManager>.instance.requestErrorAction(result, retryCallback);
                }
            });
        }

        /// <summary>
        /// Reached only after the revert payment is confirmed in gevRevertEvolvedCards; the
        /// response goes to ackInitializeSupporterGrade.
        /// </summary>
        private void reqInitializeSupporterGrade()
        {
            MonoSingleton<SessionManager>.instance.initializeSupporterGrade(Account.instance.id, (uint)_supporter.dataCode, ackInitializeSupporterGrade);
        }
        #endregion // Inner

        #region GameEventView
        /// <summary>
        /// Returns without opening the tooltip when the supporter has no combo template. The
        /// supporter's currentLevel and a fixed 1 are passed in the same argument positions the
        /// passive handler uses.
        /// </summary>
        public void gevShowComboSkillInfo()
        {
            if (_comboTemplate == null)
            {
                return;
            }
            int currentLv = 1;
            int skillLv = _supporter.currentLevel;
            skillToolTip.displaySupporterSkill(SkillCategory.Value.Combo, _comboTemplate, skillLv, currentLv);
            skillToolTip.gameObject.SetActive(true);
        }

        /// <summary>
        /// Passes the active skill's own level as the last argument, falling back to 1 when the
        /// supporter has no active skill.
        /// </summary>
        public void gevShowActiveSkillInfo()
        {
            int skillLv = 1;
            if (_supporter.activeSkill != null)
            {
                skillLv = _supporter.activeSkill.level;
            }
            skillToolTip.displaySupporterSkill(SkillCategory.Value.Active, _activeTemplate, _supporter.currentLevel, skillLv);
            skillToolTip.gameObject.SetActive(true);
        }

        /// <summary>
        /// The passive tooltip always passes 1 as its last level argument.
        /// </summary>
        public void gevShowPassiveSkillInfo()
        {
            skillToolTip.displaySupporterSkill(SkillCategory.Value.Passive, _passiveTempate, _supporter.currentLevel, 1);
            skillToolTip.gameObject.SetActive(true);
        }

        public void gevHideSkillInfo()
        {
            skillToolTip.gameObject.SetActive(false);
        }


        /// <summary>
        /// Checks that the supporter's own cards plus matching joker cards reach supporter_up
        /// before any action. The joker grade is derived from the minimum grade as grade / 5 + 1,
        /// so a minimum grade of 5 gives item grade value 2.
        /// </summary>
        public void gevEvolveSupporter()
        {
            int grade = ContentHelper.Supporter.getMinGrade(_supporter.npcTemplate.npcGroupCode);
            ItemGrade.Value itemGrade = (ItemGrade.Value)(grade / 5 + 1);
            DataCode.Value ownCard = ConsumableItemCode.getJokerCardCode(itemGrade, (byte)_supporter.npcTemplate.roleType);

            int cardCountForEvolute = _supporter.cardCount;
            cardCountForEvolute += Account.instance.inventory.getConsumeItemAmount(ownCard);

            // For example, supporter_up 50, 30 own cards and 10 jokers give 40, which is short.
            // The message then reports 20, because the shortfall counts own cards only.
            if (cardCountForEvolute < _supporter.npcTemplate.entry.supporter_up)
            {
                uint cardCount = _supporter.npcTemplate.entry.supporter_up - (uint)_supporter.cardCount;

                ItemGrade.Value supporterGrade = NpcCode.getNpcGrade(NpcCode.getNpcGroupIndex(_supporter.dataCode));
                string supporterName = Colors.makeColorNGUIText(L10n.getDataCodeName(_supporter.dataCode), Colors.getGradeColor(supporterGrade));

                if (_state == evolutionState.reward)
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_cant_reward_cardcount_2"), supporterName, cardCount.ToString()));
                }
                else
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_msg_cant_evolute_cardcount_2"), supporterName, cardCount.ToString()));
                }
                return;
            }

            // Joker mode is true when own cards alone fall short. With the example above plus 25
            // jokers, 30 < 50 passes true.
            evolute((_supporter.cardCount < _supporter.npcTemplate.entry.supporter_up));

        }

        /// <summary>
        /// Delegates to the help tutorial of the DialogEquipment found in the scene.
        /// </summary>
        public void gevEvolveSupporterHelpPage()
        {
            DialogEquipment root = FindObjectOfType<DialogEquipment>();
            root.helpTutorial_EvolveSupporter();
        }

        /// <summary>
        /// Shows a warning with the grade-colored supporter name when the supporter cannot be
        /// exchanged; otherwise opens the exchange popup.
        /// </summary>
        public void gevExchangeToEssence()
        {
            if (!_supporter.exchangableCurrentAvatarToEssence())
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(string.Format(L10n.getText("txt_warning_essence_not_enough_cards"),
                    Colors.makeColorNGUIText(L10n.getDataCodeName(_supporter.dataCode), Colors.getGradeColor(NpcCode.getNpcGrade(NpcCode.getNpcGroupIndex(_supporter.dataCode))))));
                return;
            }
            else
            {
                createExchangeToEssencePopup();
            }
        }

        public void gevShowSkillLevelUpUI()
        {
            createSupporterSkillLevelUpPopup();
        }

        /// <summary>
        /// Reverts an evolved supporter to its base code for gold. A zero or negative expected card
        /// count shows a warning instead. The cost depends on the grade of the current npc code,
        /// and the prompt shows the current and base grades and the cards to be returned.
        /// </summary>
        public void gevRevertEvolvedCards()
        {
            int countEvolvedCards = _supporter.getExpectCountEvolvedCardsRevert();
            if (0 >= countEvolvedCards)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_warning_supporter_not_evolved"));
                return;
            }

            uint cost = (uint)ContentHelper.Supporter.getRevertCostSupporterEvolve(NpcCode.getNpcGrade(_supporter.npcTemplate.npcCode));

            MonoSingleton<CommonPayBox>.instance.purchaseTextOnly(PaymentMethod.Gold, cost, L10n.getText("txt_supporter_evolve_revert_cards"),
                string.Format(L10n.getText("txt_supporter_evolve_revert_cards_desc"),
                L10n.getDataCodeName(_supporter.dataCode), NpcCode.getGradeText(NpcCode.getNpcGroupIndex(_supporter.dataCode)), NpcCode.getGradeText(NpcCode.getNpcGroupIndex(_supporter.getBaseNpcCode())), countEvolvedCards), (actionType) =>
            {
                if (actionType == PaymentMessageBoxAction.PurchaseOk)
                {
                    reqInitializeSupporterGrade();
                }
            });
        }

        /// <summary>
        /// The button and avatar are refreshed only in Account's callback, so they reflect the
        /// representative state after the change.
        /// </summary>
        public void gevSetRepresentative()
        {
            Account.instance.setRepresentative(_supporter, () =>
            {
                supporterEvolUI.activateRepresentativeButton(!Account.instance.isRepresentativeSupporter(_supporter));
                _dialogEquipment.reloadAvatar(_supporter.dataCode);
            });
        }
        #endregion // GameEventView
    }
}
