/*
 * Runs the raid selection menu. On activation it loads every raid template from the raid table,
 * builds one stage button per template, and fills the info board, ticket count, party group and
 * auto-skill toggle for the selected raid. Stage button clicks come back through
 * gevSelectRaidButton, which moves the selection and redraws the board. Entering a raid checks
 * tickets (online only), stores the raid code on GameManager, and after the inventory check either
 * asks the server to start or plays the raid's first scene locally. raidTemplateList and
 * selectedIndex are shared by every handler, so initRaidTableInfo must run before the buttons and
 * board are built.
 */
using Rs2.Protocol;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    public class DialogRaid : DialogBase
    {
        public DialogRaidParty dialogRaidParty;
        public GUIRaid guiLinker;
        private List<RaidTemplate> raidTemplateList;
        private int selectedIndex;
        private List<RaidStageButtonItem> raidButtons = new List<RaidStageButtonItem>();
        private int possessTicketCount;
        /// <summary>
        /// White marks "not captured yet"; the label's own color is copied in on activation and
        /// restored whenever the player holds at least one ticket.
        /// </summary>
        private Color defaultRaidTicketTextColor = Color.white;
        public DialogRaid.dClickRaidParty eventClicked;
        private PartyType _currentParty;
        private GameObject shopConsumableItemsPopupObject;
        private ShopConsumableItemsPopup shopConsumableItemsPopup;
        /// <summary>
        /// Static and created lazily on first need, so all instances share one delegate; its
        /// handler touches no instance state.
        /// </summary>
        private static Action<MessageBoxAction> notEnoughTicketCallback;

        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();
            base.init(L10n.getText("txt_ui_raid"), base.gameObject);
            // Cached so that gevEnter can compare it with the selected raid's ticket cost without
            // reading the account again.
            this.possessTicketCount = (int)Singleton<Account>.instance.raidTicket;
            // Captures the label's color before updateRaidTicketCount can paint it red; capturing
            // later could store red as the default.
            if (Color.white == this.defaultRaidTicketTextColor)
                this.defaultRaidTicketTextColor = this.guiLinker.raidTicket.color;
            // Order matters: the template list and selectedIndex must exist before the buttons are
            // marked and the board is drawn.
            this.initRaidTableInfo();
            this.setRaidButtons();
            this.updateContents();
        }

        public override void revertPartyInfo()
        {
            base.revertPartyInfo();
            this.dialogRaidParty.resetParty();
        }

        private void initRaidTableInfo()
        {
            this.raidTemplateList = BaseDataTable<RaidTable, RaidTemplate, DataCode.Value>.instance.getAll();
            // Selection starts on the first raid, or -1 when the table returned nothing.
            if (this.raidTemplateList != null && 0 < this.raidTemplateList.Count)
                this.selectedIndex = 0;
            else
                this.selectedIndex = -1;
        }

        private void setRaidButtons()
        {
            if (null == this.raidTemplateList)
                return;
            if (this.raidTemplateList.Count <= 0)
                return;
            this.raidButtons.Clear();
            for (int index = 0; index < this.raidTemplateList.Count; ++index)
            {
                GameObject buttonObject = this.guiLinker.stageBtnGridCtrl.addItem(false);
                RaidStageButtonItem raidButton = buttonObject.GetComponent<RaidStageButtonItem>();
                // Only the button whose index equals selectedIndex starts toggled on. Each button
                // reports its raid code through raidButtonSelected.
                raidButton.update(index, this.raidTemplateList[index], index == this.selectedIndex);
                raidButton.raidButtonSelected += new Action<DataCode.Value>(this.gevSelectRaidButton);
                this.raidButtons.Add(raidButton);
            }
            // Grid layout is recalculated once, after all buttons are added.
            this.guiLinker.stageBtnGridCtrl.reposition();
        }

        private void updateContents()
        {
            this.uiUpdate();
            // The menu starts on the party group saved in SupporterManager. The group buttons
            // change only _currentParty until tryRaidStart writes it back.
            this._currentParty = Singleton<SupporterManager>.instance.selectedRaidPartyType;
            this.dialogRaidParty.setGroup(this._currentParty, DataCode.Value.Invalid);
            this.updateBoard();
            this.updateAutoSkill();
        }

        private void updateBoard()
        {
            DataCode.Value code;
            RaidTemplate raidTemplate;
            SceneTemplate sceneTemplate;
            if (this.raidTemplateList == null)
                return;
            if (this.selectedIndex >= this.raidTemplateList.Count)
                return;

            code = this.raidTemplateList[this.selectedIndex].raidCode;

            raidTemplate = BaseDataTable<RaidTable, RaidTemplate, DataCode.Value>.instance.getTemplate(code);
            // The board shows the boss of the raid's first scene.
            DataCode.Value firstSceneCode = raidTemplate.sceneCodeList[0];
            sceneTemplate = BaseDataTable<SceneTable, SceneTemplate, DataCode.Value>.instance.getTemplate(firstSceneCode);
            if (raidTemplate == null)
                return;
            if (sceneTemplate == null)
                return;

            this.guiLinker.raidTitle.text = L10n.getDataCodeName(code);
            this.guiLinker.recommandLevel.text = raidTemplate.level_recommand.ToString();
            this.guiLinker.raidImage.mainTexture = MonoSingleton<ResourceManager>.instance.loadRaidTexture(raidTemplate.bg_texture);
            this.guiLinker.monsterName.text = L10n.getDataCodeName(sceneTemplate.bossNpcCode);
            this.guiLinker.desc.text = L10n.getDataCodeDesc(code);
            // The description panel is collapsed on every board refresh; gevExplain opens or
            // closes it from the toggle.
            this.guiLinker.descToggle.value = false;
            this.guiLinker.descRoot.SetActive(this.guiLinker.descToggle.value);
            this.guiLinker.useRaidTicketCost.text = raidTemplate.ticketCount.ToString();

            this.updateRaidTicketCount();
        }

        private void updateRaidTicketCount()
        {
            this.possessTicketCount = (int)Singleton<Account>.instance.raidTicket;
            this.guiLinker.raidTicket.text = this.possessTicketCount.ToString();
            // With 0 tickets the count turns red; with 3 it keeps the captured default color.
            this.guiLinker.raidTicket.color = 0 < this.possessTicketCount ? this.defaultRaidTicketTextColor : Color.red;
        }

        private void updateAutoSkill()
        {
            uint autoSkillCost;
            bool useAutoSkill;
            autoSkillCost = PropertyTable.autoSkillCost;
            this.guiLinker.autoSkillCost.text = autoSkillCost.ToString();
            // The toggle is on only when the saved Raid auto setting is on and gold covers the
            // cost. For example, with a cost of 100 and 50 gold it comes up off.
            if (this.isUseAutoSkill(AutoValueType.Raid))
                useAutoSkill = this.enoughGold(autoSkillCost);
            else
                useAutoSkill = false;
            this.guiLinker.autoSkillToggle.Set(useAutoSkill, true);
        }

        private void tryRaidStart()
        {
            bool raidUseAutoSkill;
            RaidTemplate raidTemplate;
            // The party group chosen in this menu is saved before the start, so the game uses it.
            Singleton<SupporterManager>.instance.selectRaidParty(this._currentParty, null, "Raid");
            raidUseAutoSkill = this.guiLinker.autoSkillToggle.value;
            MonoSingleton<GameManager>.instance.raidUseAutoSkill = raidUseAutoSkill;
            this.setAutoSkill(AutoValueType.Raid, raidUseAutoSkill);
            // Online play asks the server to start. Offline play loads the first scene of the raid
            // whose code gevEnter stored on GameManager.
            if (MonoSingleton<GameManager>.instance.isOnline)
            {
                MonoSingleton<GameManager>.instance.reqStartRaid();
                return;
            }
            raidTemplate = BaseDataTable<RaidTable, RaidTemplate, DataCode.Value>.instance.getTemplate(MonoSingleton<GameManager>.instance.raidTableCode);
            MonoSingleton<GameManager>.instance.playGame(raidTemplate.sceneCodeList[0], MonoSingleton<GameManager>.instance.raidUseAutoSkill, TeamType.none);
        }

        public void gevEnter()
        {
            RaidTemplate raidTemplate;
            DataCode.Value code;
            if (!MonoSingleton<DialogMenuManager>.hasInstance())
                return;
            // Cleared first, so any early return below leaves no stale raid code behind.
            MonoSingleton<GameManager>.instance.raidTableCode = DataCode.Value.Invalid;
            if (this.raidTemplateList == null)
                return;
            if (this.selectedIndex >= this.raidTemplateList.Count)
                return;
            raidTemplate = this.raidTemplateList[this.selectedIndex];
            if (raidTemplate == null)
                return;
            code = raidTemplate.raidCode;
            if (code == default(DataCode.Value))
                return;

            // A ticket shortage blocks entry only online. For example, a cost of 2 with 1 ticket
            // held shows a yes/no prompt that leads to the shop, while offline play goes ahead.
            if ((int)raidTemplate.ticketCount > this.possessTicketCount && MonoSingleton<GameManager>.instance.isOnline)
            {
                if (DialogRaid.notEnoughTicketCallback == null)
                    DialogRaid.notEnoughTicketCallback = new Action<MessageBoxAction>(DialogRaid.onNotEnoughTicketAnswer);
                MonoSingleton<CommonMessageBox>.instance.showYesNo(L10n.getText("txt_msg_not_enough_raid_ticket"), DialogRaid.notEnoughTicketCallback);
                return;
            }

            MonoSingleton<GameManager>.instance.raidTableCode = code;
            // tryRaidStart runs only through GameManager's full-inventory check.
            MonoSingleton<GameManager>.instance.checkFullInvenAndRun(new Action(this.tryRaidStart));
        }

        public void gevExplain()
        {
            this.guiLinker.descRoot.SetActive(this.guiLinker.descToggle.value);
        }

        public void gevAutoSkill()
        {
            // Gold is checked only when the toggle is switched on. If gold falls short, closing
            // the message unchecks the toggle again.
            if (!this.guiLinker.autoSkillToggle.value)
                return;
            if (!this.enoughGold(PropertyTable.autoSkillCost))
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_not_enough_gold"), new Action<MessageBoxAction>(this.onNotEnoughGoldClosed));
        }

        /// <summary>
        /// Switches the shown party. SupporterManager is not updated until tryRaidStart.
        /// </summary>
        public void gevPartyGroup1()
        {
            this._currentParty = PartyType.RaidParty1;
            this.dialogRaidParty.setGroup(this._currentParty, DataCode.Value.Invalid);
        }

        public void gevPartyGroup2()
        {
            this._currentParty = PartyType.RaidParty2;
            this.dialogRaidParty.setGroup(this._currentParty, DataCode.Value.Invalid);
        }

        public void gevPartyGroup3()
        {
        }

        public void gevSetRaidParty()
        {
            if (!MonoSingleton<DialogMenuManager>.hasInstance())
                return;
            // Opens the supporter screen for the party type saved in SupporterManager, not for
            // _currentParty.
            MonoSingleton<DialogMenuManager>.instance.openSupporter(Singleton<SupporterManager>.instance.selectedRaidPartyType);
        }

        public void gevSelectRaidButton(DataCode.Value raidCode)
        {
            int clickedIndex;
            if (this.raidTemplateList == null)
                return;
            if (this.raidTemplateList.Count <= 0)
                return;
            clickedIndex = -1;
            // raidButtons was built in the same order as raidTemplateList, so one index serves
            // both. Every button is set, so only the matching one stays on.
            for (int index = 0; index < this.raidTemplateList.Count; ++index)
            {
                if (this.raidTemplateList[index].raidCode == raidCode)
                {
                    this.raidButtons[index].setToggle(true);
                    clickedIndex = index;
                }
                else
                    this.raidButtons[index].setToggle(false);
            }
            if (clickedIndex == -1)
                return;
            // Clicking the raid that is already selected leaves the board as it is.
            if (clickedIndex == this.selectedIndex)
                return;
            this.selectedIndex = clickedIndex;
            this.updateBoard();
        }

        public void gevAddRaidTicket()
        {
            ConsumableItemTemplate template;
            template = BaseDataTable<ConsumableItemTable, ConsumableItemTemplate, DataCode.Value>.instance.getTemplate(PropertyTable.raidTicketCode);
            // Buying is refused once the held tickets reach the item's max stack. For example,
            // with a max of 10 and 10 held, only the message shows.
            if (template.entry.max_stack_count <= Singleton<Account>.instance.raidTicket)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_mxg_cant_buy_have_full"), (Action<MessageBoxAction>)null);
                return;
            }
            this.shopConsumableItemsPopup = GUIObject.activate<ShopConsumableItemsPopup>(ref this.shopConsumableItemsPopupObject, this.guiLinker.prefabConsumableItemsPopup, this.transform);
            this.shopConsumableItemsPopup.gameObject.SetActive(true);
            // The popup offers raid tickets with a quantity of 1. updateRaidTicketCount is passed
            // in so the count label can be refreshed.
            this.shopConsumableItemsPopup.update(ConsumableItemType.Value.RaidTicket, 1, new Action(this.updateRaidTicketCount));
        }

        public void gevHelpTutorial_Raid()
        {
            this.openHelpPage(TutorialCategory.raid, 0);
        }

        private static void onNotEnoughTicketAnswer(MessageBoxAction actionType)
        {
            // Only a Yes answer opens the item category of the shop.
            if (actionType != MessageBoxAction.Yes)
                return;
            MonoSingleton<DialogMenuManager>.instance.openShopMenu(ShopCategory.Item);
        }

        private void onNotEnoughGoldClosed(MessageBoxAction action)
        {
            // The auto-skill toggle is turned back off once the not-enough-gold message closes.
            this.guiLinker.autoSkillToggle.Set(false, true);
        }

        /// <summary>
        /// Delegate type of eventClicked, which carries one bool.
        /// </summary>
        public delegate void dClickRaidParty(bool setRaidParty);
    }
}
