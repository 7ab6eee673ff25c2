/*
 * Sets up and launches one of three battle kinds (expedition event, hidden stage, event stage)
 * from a single dialog. Each open method records the battle kind and stage code in fields and
 * calls updateContents, which fills the labels from data tables. The start button runs gevStart,
 * checkMaxAmountAllProperties, checkPartyAndStartBattle and startBattle, then tryBattleStart
 * inside an inventory check, which branches per kind into a server request whose callback calls
 * playGame. _battleType is reset to None on close, so onActivateDialogMenu refreshes the contents
 * only when an open method has set a kind.
 */
using System;
using UnityEngine;

namespace Rs2
{
  public class DialogEventdungeonBattleInfo : DialogBase
  {
    [SerializeField]
    private DialogEventdungeonBattleInfo.GUIEventdungeonBattleInfo guiLinker;
    [SerializeField]
    private DialogRaidParty dialogRaidParty;
    [SerializeField]
    private PartySelectPopupList partySelectPopup;
    [SerializeField]
    private GameObject[] enablePetContent;
    [SerializeField]
    private GameObject petCautionAP;
    public DialogEventdungeonBattleInfo.dClickRaidParty eventClicked;
    private ExpeditionBattleType _battleType;
    private DataCode.Value _selectedStageCode;
    private Expedition _itemData;
    private sbyte _battleEventIndex;
    private PartyType _currentParty;
    private int _eventGroupCode;

    /// <summary>
    /// Shows or hides every pet-related object according to PropertyTable.enablePetContent; a null
    /// array leaves them untouched.
    /// </summary>
    private void Awake()
    {
      if (this.enablePetContent == null)
        return;
      for (int index = 0; index < this.enablePetContent.Length; ++index)
        this.enablePetContent[index].SetActive(PropertyTable.enablePetContent);
    }

    public override void onActivateDialogMenu()
    {
      base.onActivateDialogMenu();
      // Sets the generic title first; for event stages updateContents may call init again with the
      // event group's name.
      this.init(L10n.getText("txt_ui_expedition_event_battle"), this.gameObject);
      if (this._battleType != ExpeditionBattleType.None)
        this.updateContents();
      this.updatePetCautionAPFlag();
      this.guiLinker.showScenario.value = Singleton<AccountSettingManager>.instance.setting.showEventDungeonScenario;
    }

    public override void revertPartyInfo()
    {
      base.revertPartyInfo();
      this.dialogRaidParty.resetParty();
    }

    public override void closeDialogMenu()
    {
      base.closeDialogMenu();
      // With None stored, a later activation that has no open call skips updateContents and does
      // not redisplay the previous stage.
      this._battleType = ExpeditionBattleType.None;
    }

    public void openHiddenStage(DataCode.Value sceneCode)
    {
      this._battleType = ExpeditionBattleType.HiddenStageBattle;
      this._selectedStageCode = sceneCode;
      this.updateContents();
    }

    public void openExpedition(Expedition itemData, sbyte battleEventIndex)
    {
      this._battleType = ExpeditionBattleType.ExpeditionBattle;
      this._itemData = itemData;
      this._battleEventIndex = battleEventIndex;
      ExpeditionTemplate template = BaseDataTable<ExpeditionTable, ExpeditionTemplate, DataCode.Value>.instance.getTemplate((DataCode.Value) itemData.expeditionCode);
      // battleEventIndex is 1-based: index 1 reads events[0]. A value of 0 or less, or one past
      // the list, would throw.
      Rs2.Protocol.ExpeditionEventType type = itemData.events[battleEventIndex - 1].type;
      // The event type picks which of the template's three stage codes is fought; any type other
      // than Battle2 or Battle3 falls back to stage_1.
      switch (type)
      {
        case Rs2.Protocol.ExpeditionEventType.Battle2:
          this._selectedStageCode = (DataCode.Value) template.entry.stage_2;
          break;
        case Rs2.Protocol.ExpeditionEventType.Battle3:
          this._selectedStageCode = (DataCode.Value) template.entry.stage_3;
          break;
        case Rs2.Protocol.ExpeditionEventType.Battle1:
        default:
          this._selectedStageCode = (DataCode.Value) template.entry.stage_1;
          break;
      }
      this.updateContents();
    }

    public void openEventStage(DataCode.Value sceneCode, int eventGroupCode)
    {
      this._battleType = ExpeditionBattleType.EventStageBattle;
      this._selectedStageCode = sceneCode;
      this._eventGroupCode = eventGroupCode;
      this.updateContents();
    }

    private void updateContents()
    {
      base.uiUpdate();
      if (this._battleType == ExpeditionBattleType.EventStageBattle)
      {
        // For event stages the dialog title becomes the event group's name; if no dungeon matches
        // the scene code, the generic title from activation stays.
        EventDungeonTemplate dungeonBySceneCode = BaseDataTable<EventDungeonTable, EventDungeonTemplate, DataCode.Value>.instance.getEventDungeonBySceneCode(this._selectedStageCode);
        if (dungeonBySceneCode != null)
          this.init(L10n.getDataCodeName(dungeonBySceneCode.eventGroupCode), this.gameObject);
      }
      // The dialog starts from the party currently selected in SupporterManager; later choices
      // change only _currentParty until tryBattleStart commits them.
      this._currentParty = Singleton<SupporterManager>.instance.selectedRaidPartyType;
      this.dialogRaidParty.setGroup(this._currentParty, DataCode.Value.Invalid);
      uint autoSkillCost = PropertyTable.autoSkillCost;
      this.guiLinker.autoSkillCost.text = autoSkillCost.ToString();
      AutoValueType autoSkillInfo = this.getAutoSkillInfo(this._battleType);
      // Auto skill starts on only when the saved preference for this battle kind is set and the
      // account can also pay autoSkillCost.
      bool useAutoSkill = this.isUseAutoSkill(autoSkillInfo) && this.enoughGold(autoSkillCost);
      this.guiLinker.autoSkillToggle.Set(useAutoSkill, true);
      SceneTemplate sceneTemplate = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(this._selectedStageCode);
      this.guiLinker.monsterName.text = L10n.getDataCodeName(sceneTemplate.bossNpcCode);
      this.guiLinker.monsterImage.mainTexture = MonoSingleton<ResourceManager>.instance.loadRaidTexture(sceneTemplate.entry.admission_bg_texture);
      // Expeditions hide the fatigue cost; hidden and event stages show the scene's
      // enterFatigueCost, which startBattle checks before starting.
      if (this._battleType == ExpeditionBattleType.ExpeditionBattle)
      {
        this.guiLinker.title.text = L10n.getDataCodeName(this._selectedStageCode);
        this.guiLinker.enterFatigueIcon.gameObject.SetActive(false);
      }
      else if (this._battleType == ExpeditionBattleType.HiddenStageBattle)
      {
        HiddenStageTemplate hiddenStageTemplate = BaseDataTable<HiddenStageTable, HiddenStageTemplate, DataCode.Value>.instance.getTemplateBySceneCode(this._selectedStageCode);
        this.guiLinker.title.text = L10n.getDataCodeName(hiddenStageTemplate.hiddenStageCode);
        this.guiLinker.enterFatigueIcon.gameObject.SetActive(true);
        this.guiLinker.enterFatigueCostLabel.text = sceneTemplate.enterFatigueCost.ToString();
      }
      else if (this._battleType == ExpeditionBattleType.EventStageBattle)
      {
        this.guiLinker.title.text = L10n.getDataCodeName(this._selectedStageCode);
        this.guiLinker.enterFatigueIcon.gameObject.SetActive(true);
        this.guiLinker.enterFatigueCostLabel.text = sceneTemplate.enterFatigueCost.ToString();
      }
      this.partySelectPopup.setPartyType(this._currentParty);
      // The popup reports each party choice back to selectParty.
      this.partySelectPopup.setSelectParty(new PartySelectPopupList.dSelectParty(this.selectParty));
    }

    /// <summary>
    /// Shows the pet active-point warning, which is given requestExpeditionEventBattle as its
    /// continuation.
    /// </summary>
    private void tryExpeditionEventBattle() => MonoSingleton<ContentManager>.instance.petActivePointWarningPopup(false, new Action(this.requestExpeditionEventBattle));

    private void tryBattleStart()
    {
      // Commits the chosen party before branching; the request paths below read
      // selectedRaidPartyType from the same manager.
      Singleton<SupporterManager>.instance.selectRaidParty(this._currentParty, (Action) null, "ExpeditionBattle");
      if (this._battleType == ExpeditionBattleType.ExpeditionBattle)
      {
        MonoSingleton<GameManager>.instance.checkFullInvenAndRun(new Action(this.tryExpeditionEventBattle));
        return;
      }
      if (this._battleType == ExpeditionBattleType.EventStageBattle)
      {
        Account account = Singleton<Account>.instance;
        // Only the last decimal digit of the party type's numeric value is sent, as a byte: a
        // value of 12 would be sent as 2.
        MonoSingleton<SessionManager>.instance.startEventStage(account.id, account.selectedAvatarId, this._selectedStageCode, this.guiLinker.autoSkillToggle.value, (byte) ((int) Singleton<SupporterManager>.instance.selectedRaidPartyType % 10), this._eventGroupCode, new Action<RequestResultCode, Rs2.Protocol.RaidStartInfo, Action>(this.onEventStageStarted));
        return;
      }
      // The hidden stage code and auto-skill flag are stored on GameManager, and both the online
      // request and the offline playGame path read them back from there.
      MonoSingleton<GameManager>.instance.hiddenStageCode = this._selectedStageCode;
      MonoSingleton<GameManager>.instance.useAutoSkillHiddenStage = this.guiLinker.autoSkillToggle.value;
      if (MonoSingleton<GameManager>.instance.isOnline)
        MonoSingleton<GameManager>.instance.reqStartHiddenStage();
      else
        MonoSingleton<GameManager>.instance.playGame(MonoSingleton<GameManager>.instance.hiddenStageCode, MonoSingleton<GameManager>.instance.useAutoSkillHiddenStage, TeamType.none);
    }

    /// <summary>
    /// Returns true as soon as any slot of the current raid party holds Invalid; an empty member
    /// array returns false.
    /// </summary>
    private bool hasInvalidRaidParty()
    {
      RaidParty currentRaidParty = Singleton<SupporterManager>.instance.getCurrentRaidParty();
      DataCode.Value[] memberCodes = currentRaidParty.getMemberCodes();
      int index = 0;
      while (index < memberCodes.Length)
      {
        if (memberCodes[index] == DataCode.Value.Invalid)
          return true;
        ++index;
      }
      return false;
    }

    private void startBattle()
    {
      // The auto-skill choice is saved under the key for this battle kind before the fatigue
      // check, so it is stored even when the start is refused.
      if (this._battleType == ExpeditionBattleType.ExpeditionBattle)
        this.setAutoSkill(AutoValueType.Expedition, this.guiLinker.autoSkillToggle.value);
      else if (this._battleType == ExpeditionBattleType.HiddenStageBattle)
        this.setAutoSkill(AutoValueType.HiddenStage, this.guiLinker.autoSkillToggle.value);
      else if (this._battleType == ExpeditionBattleType.EventStageBattle)
        this.setAutoSkill(AutoValueType.EventDungeon, this.guiLinker.autoSkillToggle.value);
      // Only hidden and event stages cost fatigue. A missing scene template skips the check, and a
      // failed check only shows a message and leaves the dialog open.
      if (this._battleType == ExpeditionBattleType.EventStageBattle || this._battleType == ExpeditionBattleType.HiddenStageBattle)
      {
        SceneTemplate template = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(this._selectedStageCode);
        if (template != null && Singleton<Account>.instance.activeAvatar.fatigue < template.enterFatigueCost)
        {
          MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_fatigue"), (Action<MessageBoxAction>) null);
          return;
        }
      }
      MonoSingleton<GameManager>.instance.checkFullInvenAndRun(new Action(this.tryBattleStart));
    }

    /// <summary>
    /// Updates the local choice and the party view only; nothing is sent until a battle starts.
    /// </summary>
    private void selectParty(PartyType partyType)
    {
      this._currentParty = partyType;
      this.dialogRaidParty.setGroup(this._currentParty, DataCode.Value.Invalid);
    }

    private void updatePetCautionAPFlag()
    {
      bool isPetActivePointLow = false;
      if (Singleton<Account>.instance.mainPet != null)
        isPetActivePointLow |= Singleton<Account>.instance.mainPet.activePoint <= 3;
      if (Singleton<Account>.instance.subPet != null)
        isPetActivePointLow |= Singleton<Account>.instance.subPet.activePoint <= 3;
      this.petCautionAP.SetActive(isPetActivePointLow);
    }

    /// <summary>
    /// A None battle kind maps to Expedition, like the default case.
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
        default:
          return AutoValueType.Expedition;
      }
    }

    /// <summary>
    /// Does nothing if no DialogMenuManager exists. Otherwise the property-limit check is given
    /// checkPartyAndStartBattle as its continuation.
    /// </summary>
    public void gevStart()
    {
      if (!MonoSingleton<DialogMenuManager>.hasInstance())
        return;
      Singleton<Account>.instance.checkMaxAmountAllProperties(new Action(this.checkPartyAndStartBattle));
    }

    public void gevPartyGroup1() => this.selectParty(PartyType.RaidParty1);

    public void gevPartyGroup2() => this.selectParty(PartyType.RaidParty2);

    public void gevSetRaidParty()
    {
      if (!MonoSingleton<DialogMenuManager>.hasInstance())
        return;
      MonoSingleton<DialogMenuManager>.instance.openSupporter(this._currentParty);
    }

    /// <summary>
    /// Runs when the toggle changes. Turning it off does nothing, and turning it on with enough
    /// gold keeps it on. Without enough gold a message appears, and closing it switches the toggle
    /// back off through onNotEnoughGoldClosed.
    /// </summary>
    public void gevUseAutoSkill()
    {
      if (!this.guiLinker.autoSkillToggle.value)
        return;
      if (this.enoughGold(PropertyTable.autoSkillCost))
        return;
      MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_gold"), new Action<MessageBoxAction>(this.onNotEnoughGoldClosed));
    }

    public void gevAutoSkillSetting()
    {
      MonoSingleton<AutoSkillSettingController>.instance.openAutoSkillSetting(this.transform);
    }

    public void gevPetManagement() => MonoSingleton<DialogMenuManager>.instance.openPetManagement(null);

    public void gevScenarioToggle()
    {
      Singleton<AccountSettingManager>.instance.setting.showEventDungeonScenario = !this.guiLinker.showScenario.value;
      Singleton<AccountSettingManager>.instance.save(false);
    }

    public void gevHelpTutorial_ExHiddenParty() => this.openHelpPage(Rs2.Protocol.TutorialCategory.hiddenStageAndParty, 0);

    /// <summary>
    /// Sends the expedition key, the 1-based event index, the auto-skill flag and the reduced party
    /// number; the result arrives in onExpeditionEventBattleStarted.
    /// </summary>
    private void requestExpeditionEventBattle() => MonoSingleton<SessionManager>.instance.startExpeditionEventBattle(Singleton<Account>.instance.id, this._itemData.expeditionKey, this._battleEventIndex, Singleton<Account>.instance.activeAvatar.id, this.guiLinker.autoSkillToggle.value, (byte) ((int) Singleton<SupporterManager>.instance.selectedRaidPartyType % 10), new Action<RequestResultCode, Rs2.Protocol.ExpeditionEventBattleStartInfo, Action>(this.onExpeditionEventBattleStarted));

    private void onEventStageStarted(
      RequestResultCode requestResultCode,
      Rs2.Protocol.RaidStartInfo value,
      Action retryCallback)
    {
      // On failure the retry callback goes to the shared error handler, and no fatigue is spent
      // and no game starts.
      if (!SessionManager.isOK(requestResultCode))
      {
        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, (SecretaryPopup) null);
        return;
      }
      // Fatigue is deducted locally using the scene code returned by the server, not
      // _selectedStageCode; a missing template deducts nothing.
      SceneTemplate template = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(value.sceneDataCode);
      if (template != null)
        MonoSingleton<GameManager>.instance.useFatigue(template.enterFatigueCost);
      Singleton<Account>.instance.setInGamePet(value.pet);
      MonoSingleton<GameManager>.instance.playGame(value.sceneDataCode, this.guiLinker.autoSkillToggle.value, TeamType.none);
    }

    /// <summary>
    /// A full party starts the battle at once; a party with an empty slot first asks for
    /// confirmation.
    /// </summary>
    private void checkPartyAndStartBattle()
    {
      if (!this.hasInvalidRaidParty())
      {
        this.startBattle();
        return;
      }
      MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_some_raid_party_not_set"), new Action<MessageBoxAction>(this.onInvalidPartyAnswered));
    }

    private void onNotEnoughGoldClosed(MessageBoxAction action) => this.guiLinker.autoSkillToggle.Set(false, true);

    private void onExpeditionEventBattleStarted(
      RequestResultCode requestResultCode,
      Rs2.Protocol.ExpeditionEventBattleStartInfo value,
      Action retryCallback)
    {
      // Failure is handled as in onEventStageStarted; on success the hidden-stage flag is cleared
      // before the expedition overload of playGame runs.
      if (!SessionManager.isOK(requestResultCode))
      {
        MonoSingleton<SessionManager>.instance.requestErrorAction(requestResultCode, retryCallback, (SecretaryPopup) null);
        return;
      }
      MonoSingleton<GameManager>.instance.isHiddenStage = false;
      Singleton<Account>.instance.setInGamePet(value.pet);
      MonoSingleton<GameManager>.instance.playGame(value.sceneDataCode, value.expeditionKey, value.eventNumber, this.guiLinker.autoSkillToggle.value);
    }

    /// <summary>
    /// Only Yes starts the battle; any other answer leaves the dialog open for party editing.
    /// </summary>
    private void onInvalidPartyAnswered(MessageBoxAction actionType)
    {
      if (actionType == MessageBoxAction.Yes)
        this.startBattle();
    }

    /// <summary>
    /// Inspector-assigned references to the dialog's widgets.
    /// </summary>
    [Serializable]
    public struct GUIEventdungeonBattleInfo
    {
      public UILabel title;
      public UITexture monsterImage;
      public UILabel monsterName;
      public UIButton autoSkillButton;
      public UILabel autoSkillCost;
      public UISprite enterFatigueIcon;
      public UILabel enterFatigueCostLabel;
      public UIToggle showScenario;

      /// <summary>
      /// Looked up with GetComponent on every access, so autoSkillButton must carry a UIToggle or
      /// every toggle read fails.
      /// </summary>
      public UIToggle autoSkillToggle => this.autoSkillButton.GetComponent<UIToggle>();
    }

    public delegate void dClickRaidParty(bool setRaidParty);
  }
}
