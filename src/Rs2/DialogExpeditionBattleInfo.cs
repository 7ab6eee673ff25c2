/*
 * Configures and launches one of three battle kinds from a single dialog: an expedition event
 * battle, a hidden stage or an event stage. One of the open methods records the battle kind and
 * stage scene code, then `updateContents` fills the title, boss art, fatigue cost, auto-skill
 * toggle and party selection. Pressing start runs a chain of callbacks: `gevStart` checks property
 * limits, then the raid party is checked for empty slots (with a confirmation prompt), then
 * `startBattle` saves the auto-skill choice and checks fatigue, and finally `tryBattleStart` sends
 * the per-kind start request or plays locally. The request callbacks set the in-game pet and call
 * `playGame`; the event-stage callback also deducts the entry fatigue.
 */
#region

using System;
using ProCore;
using Rs2;
using Rs2.Protocol;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

namespace Rs2 {
    public class DialogExpeditionBattleInfo : DialogBase
    {
        public delegate void dClickRaidParty(bool setRaidParty);

        [SerializeField] private DialogRaidParty dialogRaidParty;

        [SerializeField] private GUIExpeditionBattleInfo guiLinker;

        [SerializeField] private PartySelectPopupList partySelectPopup;

        /// <summary>
        /// Each object is shown or hidden in `Awake` to match `PropertyTable.enablePetContent`.
        /// </summary>
        [SerializeField] private GameObject[] enablePetContent;

        /// <summary>
        /// Warning object, active while either equipped pet's active point is at or below
        /// `Common.petCautionAP`.
        /// </summary>
        [SerializeField] private GameObject petCautionAP;

        public dClickRaidParty eventClicked;

        /// <summary>
        /// `None` means no battle has been opened. `closeDialogMenu` resets it, so reactivating the
        /// dialog refreshes contents only after a new open call.
        /// </summary>
        private ExpeditionBattleType _battleType;

        /// <summary>
        /// Scene code of the stage to fight. It is used in all three modes for the scene template
        /// lookup (boss, texture, fatigue cost).
        /// </summary>
        private DataCode.Value _selectedStageCode;

        private Expedition _itemData;

        /// <summary>
        /// One-based position into `_itemData.events`; `openExpedition` reads
        /// `events[battleEventIndex - 1]`, so a value of 0 would index out of range.
        /// </summary>
        private sbyte _battleEventIndex;

        private PartyType _currentParty;

        /// <summary>
        /// Only set and sent for event-stage battles.
        /// </summary>
        private int _eventGroupCode;

        /// <summary>
        /// The array itself may be null, but each element is dereferenced without a check.
        /// </summary>
        private void Awake()
        {
            if (enablePetContent != null)
            {
                for (var i = 0; i < enablePetContent.Length; i++)
                {
                    enablePetContent[i].SetActive(PropertyTable.enablePetContent);
                }
            }
        }

        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();
            // Resets the title to the generic event-battle text first; `updateContents` may then
            // replace it for event stages.
            init(L10n.getText("txt_ui_expedition_event_battle"), base.gameObject);
            if (_battleType != ExpeditionBattleType.None)
            {
                updateContents();
            }
            updatePetCautionAPFlag();
        }

        public override void revertPartyInfo()
        {
            base.revertPartyInfo();
            dialogRaidParty.resetParty();
        }

        public override void closeDialogMenu()
        {
            base.closeDialogMenu();
            _battleType = ExpeditionBattleType.None;
        }

        public void openHiddenStage(DataCode.Value sceneCode)
        {
            _battleType = ExpeditionBattleType.HiddenStageBattle;
            _selectedStageCode = sceneCode;
            updateContents();
        }

        public void openExpedition(Expedition itemData, sbyte battleEventIndex)
        {
            _battleType = ExpeditionBattleType.ExpeditionBattle;
            _itemData = itemData;
            _battleEventIndex = battleEventIndex;
            // Stage selection by event type: Battle2 picks `stage_2`, Battle3 picks `stage_3`, and
            // every other type, including plain battles, falls back to `stage_1`.
            var expeditionTemplate = BaseDataTable<ExpeditionTable, ExpeditionTemplate, DataCode.Value>.instance
                .getTemplate((DataCode.Value) itemData.expeditionCode);
            switch (itemData.events[battleEventIndex - 1].type)
            {
                case ExpeditionEventType.Battle2:
                    _selectedStageCode = (DataCode.Value) expeditionTemplate.entry.stage_2;
                    break;
                case ExpeditionEventType.Battle3:
                    _selectedStageCode = (DataCode.Value) expeditionTemplate.entry.stage_3;
                    break;
                default:
                    _selectedStageCode = (DataCode.Value) expeditionTemplate.entry.stage_1;
                    break;
            }
            updateContents();
        }

        public void openEventStage(DataCode.Value sceneCode, int eventGroupCode)
        {
            _battleType = ExpeditionBattleType.EventStageBattle;
            _selectedStageCode = sceneCode;
            _eventGroupCode = eventGroupCode;
            updateContents();
        }

        private void updateContents()
        {
            base.uiUpdate();
            // For event stages, the title is replaced with the event group's name when a dungeon
            // entry matches the scene code. With no match, the title set by `onActivateDialogMenu`
            // stays.
            if (_battleType == ExpeditionBattleType.EventStageBattle)
            {
                var eventDungeonTemplate = BaseDataTable<EventDungeonTable, EventDungeonTemplate, DataCode.Value>
                    .instance.getEventDungeonBySceneCode(_selectedStageCode);
                if (eventDungeonTemplate != null)
                {
                    init(L10n.getDataCodeName(eventDungeonTemplate.eventGroupCode), base.gameObject);
                }
            }
            // The dialog starts from whichever raid party the supporter manager currently has
            // selected, not from the last value of `_currentParty`.
            _currentParty = Singleton<SupporterManager>.instance.selectedRaidPartyType;
            dialogRaidParty.setGroup(_currentParty, DataCode.Value.Invalid);
            var autoSkillCost = PropertyTable.autoSkillCost;
            guiLinker.autoSkillCost.text = autoSkillCost.ToString();
            var autoSkillInfo = getAutoSkillInfo(_battleType);
            var savedAutoSkill = isUseAutoSkill(autoSkillInfo);
            // A saved auto-skill choice is only kept when gold covers `autoSkillCost`. For
            // example, if the choice is saved as on but gold is below the cost, the toggle is
            // shown off.
            var useAutoSkill = savedAutoSkill && enoughGold(autoSkillCost);
            guiLinker.autoSkillToggle.Set(useAutoSkill);
            // The scene template is used below without a null check, so the stage code must exist
            // in the scene table.
            var sceneTemplate = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance
                .getTemplate(_selectedStageCode);
            guiLinker.monsterName.text = L10n.getDataCodeName(sceneTemplate.bossNpcCode);
            guiLinker.monsterImage.mainTexture =
                MonoSingleton<ResourceManager>.instance.loadRaidTexture(sceneTemplate.entry.admission_bg_texture);
            switch (_battleType)
            {
                case ExpeditionBattleType.ExpeditionBattle:
                {
                    guiLinker.title.text = L10n.getDataCodeName(_selectedStageCode);
                    // Expedition battles show no fatigue cost; hidden and event stages show the
                    // scene's `enterFatigueCost`.
                    guiLinker.enterFatigueIcon.gameObject.SetActive(false);
                    break;
                }
                case ExpeditionBattleType.HiddenStageBattle:
                {
                    var hiddenStageTemplate = BaseDataTable<HiddenStageTable, HiddenStageTemplate, DataCode.Value>
                        .instance.getTemplateBySceneCode(_selectedStageCode);
                    guiLinker.title.text = L10n.getDataCodeName(hiddenStageTemplate.hiddenStageCode);
                    guiLinker.enterFatigueIcon.gameObject.SetActive(true);
                    guiLinker.enterFatigueCostLabel.text = sceneTemplate.enterFatigueCost.ToString();
                    break;
                }
                case ExpeditionBattleType.EventStageBattle:
                {
                    guiLinker.title.text = L10n.getDataCodeName(_selectedStageCode);
                    guiLinker.enterFatigueIcon.gameObject.SetActive(true);
                    guiLinker.enterFatigueCostLabel.text = sceneTemplate.enterFatigueCost.ToString();
                    break;
                }
            }
            partySelectPopup.setPartyType(_currentParty);
            // Registers `selectParty` as the popup's callback, so picking a party in the popup
            // updates `_currentParty` and the party view.
            partySelectPopup.setSelectParty(selectParty);
        }

        private void tryExpeditionEventBattle()
        {
            // Shows the pet active-point warning first and passes `startExpeditionEventBattle` as
            // the continuation.
            MonoSingleton<ContentManager>.instance.petActivePointWarningPopup(false, startExpeditionEventBattle);
        }

        private void tryBattleStart()
        {
            // Commits the party chosen in this dialog before any start request is built. The
            // requests below read `selectedRaidPartyType` afterwards.
            Singleton<SupporterManager>.instance
                .selectRaidParty(_currentParty, null, "ExpeditionBattle");
            switch (_battleType)
            {
                case ExpeditionBattleType.ExpeditionBattle:
                    // Expedition battles pass through `checkFullInvenAndRun` again and then the
                    // pet warning before the request is sent.
                    MonoSingleton<GameManager>.instance.checkFullInvenAndRun(tryExpeditionEventBattle);
                    return;
                case ExpeditionBattleType.EventStageBattle:
                {
                    var account = Singleton<Account>.instance;
                    // The party type is reduced with `% 10` and sent as a byte; for example, an
                    // enum value of 11 would be sent as 1.
                    MonoSingleton<SessionManager>.instance.startEventStage(account.id, account.selectedAvatarId,
                        _selectedStageCode, guiLinker.autoSkillToggle.value,
                        (byte) ((int) Singleton<SupporterManager>.instance.selectedRaidPartyType % 10),
                        _eventGroupCode, onStartEventStageResult);
                    return;
                }
                // Also reached for `None`. The stage code and auto-skill flag are stored on
                // `GameManager`; when online, the server start request is made, otherwise the
                // stage plays directly from those stored values.
                default:
                    MonoSingleton<GameManager>.instance.hiddenStageCode = _selectedStageCode;
                    MonoSingleton<GameManager>.instance.useAutoSkillHiddenStage =
                        guiLinker.autoSkillToggle.value;
                    if (MonoSingleton<GameManager>.instance.isOnline)
                    {
                        MonoSingleton<GameManager>.instance.reqStartHiddenStage();
                        return;
                    }
                    MonoSingleton<GameManager>.instance.playGame(MonoSingleton<GameManager>.instance.hiddenStageCode,
                        MonoSingleton<GameManager>.instance.useAutoSkillHiddenStage);
                    return;
            }
        }

        /// <summary>
        /// Returns true as soon as one member slot is `Invalid`; an empty member array returns
        /// false. It inspects `getCurrentRaidParty`, not `_currentParty`.
        /// </summary>
        private bool hasInvalidRaidParty()
        {
            var raidParty = Singleton<SupporterManager>.instance.getCurrentRaidParty();
            var memberCodes = raidParty.getMemberCodes();
            for (var i = 0; i < memberCodes.Length; i++)
            {
                if (memberCodes[i] == DataCode.Value.Invalid)
                {
                    return true;
                }
            }
            return false;
        }

        private void startBattle()
        {
            // Saves the toggle state under the mode's own key, which `getAutoSkillInfo` later
            // reads back when the dialog opens in the same mode.
            switch (_battleType)
            {
                case ExpeditionBattleType.ExpeditionBattle:
                    setAutoSkill(AutoValueType.Expedition, guiLinker.autoSkillToggle.value);
                    break;
                case ExpeditionBattleType.HiddenStageBattle:
                    setAutoSkill(AutoValueType.HiddenStage, guiLinker.autoSkillToggle.value);
                    break;
                case ExpeditionBattleType.EventStageBattle:
                    setAutoSkill(AutoValueType.EventDungeon, guiLinker.autoSkillToggle.value);
                    break;
            }
            if (_battleType == ExpeditionBattleType.EventStageBattle ||
                _battleType == ExpeditionBattleType.HiddenStageBattle)
            {
                // Fatigue is checked only for modes that charge it. If the scene template is
                // missing, the check is skipped and the battle proceeds.
                var scene = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(_selectedStageCode);
                if (scene != null &&
                    Singleton<Account>.instance.activeAvatar.fatigue < scene.enterFatigueCost)
                {
                    MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_fatigue"), null);
                    return;
                }
            }
            MonoSingleton<GameManager>.instance.checkFullInvenAndRun(tryBattleStart);
        }

        /// <summary>
        /// Shared by the party popup and the two group buttons. `_currentParty` is only pushed to
        /// the supporter manager when a battle actually starts.
        /// </summary>
        private void selectParty(PartyType partyType)
        {
            _currentParty = partyType;
            dialogRaidParty.setGroup(_currentParty);
        }

        private void updatePetCautionAPFlag()
        {
            // Pets that are null contribute nothing; with neither pet equipped, the warning stays
            // hidden.
            var showCaution = false;
            if (Singleton<Account>.instance.mainPet != null)
            {
                showCaution |= (Singleton<Account>.instance.mainPet.activePoint <= Common.petCautionAP);
            }
            if (Singleton<Account>.instance.subPet != null)
            {
                showCaution |= (Singleton<Account>.instance.subPet.activePoint <= Common.petCautionAP);
            }
            petCautionAP.SetActive(showCaution);
        }

        /// <summary>
        /// Maps the battle kind to its auto-skill key. `None`, or any unlisted value, falls back to
        /// the expedition key.
        /// </summary>
        private AutoValueType getAutoSkillInfo(ExpeditionBattleType type)
        {
            switch (type)
            {
                case ExpeditionBattleType.ExpeditionBattle:
                    return AutoValueType.Expedition;
                case ExpeditionBattleType.HiddenStageBattle:
                    return AutoValueType.HiddenStage;
                case ExpeditionBattleType.EventStageBattle:
                    return AutoValueType.EventDungeon;
            }
            return AutoValueType.Expedition;
        }

        /// <summary>
        /// Start button handler. It does nothing when no `DialogMenuManager` exists; otherwise it
        /// continues in `onCheckMaxAmountDone` after the property check.
        /// </summary>
        public void gevStart()
        {
            if (!MonoSingleton<DialogMenuManager>.hasInstance())
            {
                return;
            }
            Singleton<Account>.instance.checkMaxAmountAllProperties(onCheckMaxAmountDone);
        }

        public void gevPartyGroup1()
        {
            selectParty(PartyType.RaidParty1);
        }

        public void gevPartyGroup2()
        {
            selectParty(PartyType.RaidParty2);
        }

        public void gevSetRaidParty()
        {
            if (!MonoSingleton<DialogMenuManager>.hasInstance())
            {
                return;
            }
            // Opens the supporter screen on the party currently chosen in this dialog.
            MonoSingleton<DialogMenuManager>.instance.openSupporter(_currentParty);
        }

        /// <summary>
        /// Runs after the toggle changes, but only checks gold when the toggle became on. Closing
        /// the not-enough-gold message turns the toggle back off.
        /// </summary>
        public void gevUseAutoSkill()
        {
            if (!guiLinker.autoSkillToggle.value)
            {
                return;
            }
            if (!enoughGold(PropertyTable.autoSkillCost))
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_gold"), onNotEnoughGoldClosed);
            }
        }

        public void gevAutoSkillSetting()
        {
            MonoSingleton<AutoSkillSettingController>.instance.openAutoSkillSetting(base.transform);
        }

        public void gevPetManagement()
        {
            MonoSingleton<DialogMenuManager>.instance.openPetManagement();
        }

        public void gevHelpTutorial_ExHiddenParty()
        {
            openHelpPage(TutorialCategory.hiddenStageAndParty, 0);
        }

        private void startExpeditionEventBattle()
        {
            // Sends the active avatar's id, the expedition key and the one-based event index,
            // together with the auto-skill flag as it stands at send time.
            MonoSingleton<SessionManager>.instance.startExpeditionEventBattle(Singleton<Account>.instance.id,
                _itemData.expeditionKey, _battleEventIndex, Singleton<Account>.instance.activeAvatar.id,
                guiLinker.autoSkillToggle.value,
                (byte) ((int) Singleton<SupporterManager>.instance.selectedRaidPartyType % 10),
                onStartExpeditionEventBattleResult);
        }

        /// <summary>
        /// On success, the entry fatigue is deducted on the client using the scene code returned by
        /// the server, not `_selectedStageCode`. Failures go to `requestErrorAction` with the retry
        /// callback the session supplied.
        /// </summary>
        private void onStartEventStageResult(RequestResultCode requestResultCode, RaidStartInfo value, Action retryCallback)
        {
            if (SessionManager.isOK(requestResultCode))
            {
                var scene = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance
                    .getTemplate(value.sceneDataCode);

                if (scene != null)
                {
                    MonoSingleton<GameManager>.instance.useFatigue(scene.enterFatigueCost);
                }

                Singleton<Account>.instance.setInGamePet(value.pet);
                MonoSingleton<GameManager>.instance.playGame(value.sceneDataCode, guiLinker.autoSkillToggle.value);
                return;
            }
            MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
        }

        private void onCheckMaxAmountDone()
        {
            // With every party slot filled, the battle starts at once; otherwise the user must
            // confirm starting with an incomplete party.
            if (!hasInvalidRaidParty())
            {
                startBattle();
                return;
            }
            MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_some_raid_party_not_set"),
                onRaidPartyNotSetAnswer);
        }

        private void onNotEnoughGoldClosed(MessageBoxAction action)
        {
            guiLinker.autoSkillToggle.Set(false);
        }

        private void onStartExpeditionEventBattleResult(RequestResultCode requestResultCode, ExpeditionEventBattleStartInfo value,
            Action retryCallback)
        {
            if (SessionManager.isOK(requestResultCode))
            {
                // Clears the hidden-stage flag before playing, so this expedition run is not
                // treated as a hidden stage.
                MonoSingleton<GameManager>.instance.isHiddenStage = false;
                Singleton<Account>.instance.setInGamePet(value.pet);
                // The auto-skill flag is read again when the response arrives, not from the value
                // that was sent.
                MonoSingleton<GameManager>.instance.playGame(value.sceneDataCode, value.expeditionKey, value.eventNumber,
                    guiLinker.autoSkillToggle.value);
                return;
            }
            MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback);
        }

        private void onRaidPartyNotSetAnswer(MessageBoxAction actionType)
        {
            // Any answer other than Yes leaves the dialog open without starting.
            if (actionType == MessageBoxAction.Yes)
            {
                startBattle();
            }
        }
    }
}
