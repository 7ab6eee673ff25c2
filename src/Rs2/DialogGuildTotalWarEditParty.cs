/*
 * Edits the three guild total war parties on a horizontally scrolled page view, where supporters
 * are assigned to parties by drag and drop. open stores the requested party, wires callbacks into
 * the supporter list and each TeamInfoView, then scrolls to that party's page. Centering a page,
 * whether by swipe, toggle or arrow button, updates _partyType, tells SupporterManager which party
 * is selected and refreshes the toggles, arrows and title. Auto-set fills the current party from
 * the account's supporters by role and refreshes every view. Drags in progress are cancelled on
 * deactivation, on app resume and on multi-touch.
 */
using System.Collections.Generic;
using UnityEngine;
using Value = Rs2.DataCode.Value;

namespace Rs2
{
    public class DialogGuildTotalWarEditParty : DialogBase
    {
        /// <summary>
        /// Dragged items are parented under this root while a drag is in progress, and
        /// releaseDropItems clears its children.
        /// </summary>
        [SerializeField]
        private UIDragDropRoot _dragDropRoot;

        /// <summary>
        /// Snaps the scroll view onto one team page; open assigns its onCenter callback.
        /// </summary>
        [SerializeField]
        private UICenterOnChild _currentUICenter;

        [SerializeField]
        private GameObject _rightArrow;

        [SerializeField]
        private GameObject _leftArrow;

        /// <summary>
        /// One toggle per party, indexed the same way as _guildTotalWarTeams.
        /// </summary>
        [SerializeField]
        private UIToggle[] _toggles;

        /// <summary>
        /// One page per party, indexed by the party type's value minus 201, so the array needs at
        /// least three entries.
        /// </summary>
        [SerializeField]
        private TeamInfoView[] _guildTotalWarTeams;

        [SerializeField]
        private UILabel _teamNameLabel;

        [SerializeField]
        private SupporterController _supporterController;

        [SerializeField]
        private UIPanel _scrollViewPanel;

        /// <summary>
        /// The selected party, set by open, updateByCategory and onCenter; auto-set fills this
        /// party.
        /// </summary>
        private PartyType _partyType;

        private SupporterManager _supporterManager;

        /// <summary>
        /// Filled in sorted order by classifySupporters and drained by getTanker, getDealer and
        /// getHealer within one auto-set.
        /// </summary>
        private Queue<Value> _healerQueue = new Queue<Value>();
        
        private Queue<Value> _tankerQueue = new Queue<Value>();

        private Queue<Value> _dealerQueue = new Queue<Value>();

        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();

            // Re-enables the drag root that onDeactivateDialogMenu disables.
            _dragDropRoot.enabled = true;

            init(L10n.getText("txt_ui_totalwar_editteam_title"), gameObject);

            // Cached for onCenter and classifySupporters.
            _supporterManager = SupporterManager.instance;

            uiUpdate();
        }

        public override void backFromOtherDialogMenu()
        {
            base.backFromOtherDialogMenu();

            // The supporter list is rebuilt only when the account reports new supporters, while
            // the party UI and all team pages are refreshed each time the dialog regains focus.
            if (Singleton<Account>.instance.hasNewSupporter() == true)
            {
                _supporterController.setSupporterList(PartyType.GuildTotalWarParty1);
            }

            setCurrentPartyUI();

            refreshTeamInfoView();
        }

        public override void onDeactivateDialogMenu()
        {
            // Drags are cancelled before the root is disabled, so no dragged copy is left under
            // it.
            releaseDropItems();

            _dragDropRoot.enabled = false;

            base.onDeactivateDialogMenu();
        }

        private void OnApplicationPause(bool pauseState)
        {
            // pauseState is false when the app resumes, so any drag left over from before the
            // pause is dropped.
            if (pauseState == false)
            {
                releaseDropItems();
            }
        }

        private void Update()
        {
            // Any second touch cancels drags on every frame it is present.
            if (Input.touchCount > 1)
            {
                releaseDropItems();
            }
        }

        public void open(PartyType partyType)
        {
            // Resets sorting, reloads the supporter list and routes the list's info requests to
            // openAvatarInfo.
            _supporterController.resetSortType();
            _supporterController.setSupporterList(PartyType.GuildTotalWarParty1);
            _supporterController.openUserInfo = openAvatarInfo;

            _currentUICenter.onCenter = new UICenterOnChild.OnCenterCallback(onCenter);

            // Must be set before updateTeamInfoView, which scrolls to this party.
            _partyType = partyType;

            updateTeamInfoView();
        }

        private void releaseDropItems()
        {
            // An empty root means nothing is being dragged, so the search is skipped.
            int cnt = _dragDropRoot.transform.childCount;

            if (cnt > 0)
            {
                SupporterDragDropItem[] dropItems = _dragDropRoot.transform.GetComponentsInChildren<SupporterDragDropItem>();
                int dropItemCnt = dropItems.Length;

                // Dragged supporter copies are destroyed, then team member items still under the
                // root are sent back to their original slots.
                List<GameObject> removeItems = new List<GameObject>();

                for (int i = 0; i < dropItemCnt; ++i)
                {
                    removeItems.Add(dropItems[i].gameObject);
                }

                for (int i = removeItems.Count - 1; i >= 0; --i)
                {
                    NGUITools.Destroy(removeItems[i]);
                }

                TeamMemberDragDropItem[] memberDragDropItems = _dragDropRoot.transform.GetComponentsInChildren<TeamMemberDragDropItem>();
                int memberCnt = memberDragDropItems.Length;

                for (int i = 0; i < memberCnt; ++i)
                {
                    memberDragDropItems[i].backToOriginPos();
                }
            }
        }

        private void updateTeamInfoView()
        {
            float scale = 1.0f;

            for (PartyType type = PartyType.GuildTotalWarParty1; type <= PartyType.GuildTotalWarParty3; ++type)
            {
                // Example: a party type whose value is 202 gives page index 1, the second page.
                int pageIndex = (int)type - 201;
                TeamInfoView view = _guildTotalWarTeams[pageIndex];
                view.setScale(scale);
                view.setPageIndex(pageIndex);
                view.setRefreshMemberInfoListAction(refreshTeamInfoView);
                view.updateParty(type);
                view.setLoadAvatarDelegate(openAvatarInfo);
            }

            // Pressed supporters are drawn 1.4 times the page scale, which is 1.4 here.
            _supporterController.setPressedScale(1.4f * scale);
            setSelectedPartyCenter();
        }

        private void setSelectedPartyCenter()
        {
            int partyIndex = (int)_partyType - 201;

            // Shifting the panel left by the page's x and the clip offset right by the same amount
            // keeps the clip area over that page; a page at x = 640 puts the panel at -640 with
            // clip offset 640.
            Vector3 selectedPos = _guildTotalWarTeams[partyIndex].transform.localPosition;

            float clipOffsetX = selectedPos.x;

            _scrollViewPanel.transform.localPosition = new Vector3(-clipOffsetX, 0.0f, 0.0f);
            _scrollViewPanel.clipOffset = new Vector2(clipOffsetX, 0.0f);

            // Called directly so the selection state, toggles and title are set at once rather
            // than only after a centering callback.
            onCenter(_guildTotalWarTeams[partyIndex].gameObject);
        }

        private void refreshTeamInfoView()
        {
            PartyType partyType = PartyType.GuildTotalWarParty1;

            while(partyType <= PartyType.GuildTotalWarParty3)
            {
                int pageIndex = (int)partyType - 201;
                TeamInfoView view = _guildTotalWarTeams[pageIndex];
                // Each of the three pages is redrawn before the supporter list updates its states.
                view.updateParty(partyType);
                partyType = partyType + 1;
            }

            _supporterController.updateSupporterStates();
        }

        private void openAvatarInfo(Value avatarCode)
        {
            DialogMenuManager.instance.openSupporterInfo(avatarCode, InfoTabType.InfoTab);
        }

        private void updateByCategory(PartyType partyType)
        {
            // Requests are ignored while the centering component is missing or disabled.
            if (null == _currentUICenter)
                return;

            if (false == _currentUICenter.enabled)
                return;

            _partyType = partyType;

            // Only starts centering; the selection UI is updated later, when the scroll view
            // reports the centered page through onCenter.
            _currentUICenter.CenterOn(_guildTotalWarTeams[(int)_partyType - 201].transform);
        }

        private void setCurrentPartyUI()
        {
            for (PartyType partyType = PartyType.GuildTotalWarParty1; partyType <= PartyType.GuildTotalWarParty3; ++partyType)
            {
                // Only the toggle of the selected party is switched on.
                _toggles[(int)partyType - 201].Set(_partyType == partyType, true);
            }

            // The right arrow hides on the last party (value 203) and the left arrow on the first
            // (value 201).
            _rightArrow.SetActive((int)_partyType < 203);

            _leftArrow.SetActive((int)_partyType > 201);
            int partyIndex = (int)_partyType - 201;

            // Index 0, 1 and 2 complete the key with first, second and third.
            string text = "txt_ui_totalwar_team_";

            if (partyIndex == 1)
            {
                text += "second";
            }
            else if (partyIndex == 2)
            {
                text += "third";
            }
            else if(partyIndex == 0)
            {
                text += "first";
            }

            _teamNameLabel.text = L10n.getText(text);
        }

        private void onCenter(GameObject centerdObject)
        {
            // An object without a TeamInfoView leaves the selection unchanged, but the supporter
            // controller still receives the team views.
            TeamInfoView selectTeam = centerdObject.GetComponent<TeamInfoView>();

            if (null != selectTeam)
            {
                // Reverses the page index mapping: page index 2 gives party type value 203.
                _partyType = (PartyType)(201 + selectTeam.pageIndex);

                _supporterManager.selectGuildTotalWarParty(_partyType);

                setCurrentPartyUI();
            }

            _supporterController.setTeamInfoView(_guildTotalWarTeams);
        }

        public void gevSelectTeam1()
        {
            updateByCategory(PartyType.GuildTotalWarParty1);
        }

        public void gevSelectTeam2()
        {
            updateByCategory(PartyType.GuildTotalWarParty2);
        }

        public void gevSelectTeam3()
        {
            updateByCategory(PartyType.GuildTotalWarParty3);
        }

        public void gevSelectPrevTeam()
        {
            // Prev and next stop at the ends, matching the arrows hidden by setCurrentPartyUI.
            if ((int)_partyType <= 201)
                return;
            updateByCategory(_partyType - 1);
        }

        public void gevSelectNextTeam()
        {
            if ((int)_partyType >= 203)
                return;
            updateByCategory(_partyType + 1);
        }

        public void gevAutoSet()
        {
            classifySupporters();
        }

        private void classifySupporters()
        {
            _healerQueue.Clear();
            _tankerQueue.Clear();
            _dealerQueue.Clear();

            List<Supporter> healer = new List<Supporter>();
            List<Supporter> tanker = new List<Supporter>();
            List<Supporter> dealer = new List<Supporter>();

            Dictionary<Value, Supporter>.Enumerator supporterEnum = Account.instance.supporters;

            while(supporterEnum.MoveNext() == true)
            {
                KeyValuePair<Value, Supporter> keyValue = supporterEnum.Current;
                Supporter supporter = keyValue.Value;

                // Supporters that isAnotherGuildTotalWarPartyMember reports for a party other than
                // the current one are skipped; supporters with any role besides the three checked
                // below are not queued.
                if (_supporterManager.isAnotherGuildTotalWarPartyMember(_partyType, supporter.dataCode) == true)
                    continue;

                // The supporter role is what fills the healer queue.
                if (supporter.npcTemplate.roleType == RoleType.Value.supporter)
                {
                    healer.Add(supporter);
                }
                else if (supporter.npcTemplate.roleType == RoleType.Value.tanker)
                {
                    tanker.Add(supporter);
                }
                else if (supporter.npcTemplate.roleType == RoleType.Value.dealer)
                {
                    dealer.Add(supporter);
                }
            }

            GameManager gameManager = GameManager.instance;

            // Each list is ordered by its GameManager comparer, so its earlier entries are
            // dequeued first.
            healer.Sort(gameManager.compareHealer);
            tanker.Sort(gameManager.compareTanker);
            dealer.Sort(gameManager.compareDealer);

            int healerCount = healer.Count;

            for(int index = 0; index < healerCount; ++index)
            {
                _healerQueue.Enqueue(healer[index].dataCode);
            }

            int tankerCount = tanker.Count;

            for (int index = 0; index < tankerCount; ++index)
            {
                _tankerQueue.Enqueue(tanker[index].dataCode);
            }

            int dealerCount = dealer.Count;

            for (int index = 0; index < dealerCount; ++index)
            {
                _dealerQueue.Enqueue(dealer[index].dataCode);
            }

            // Slots 0 and 1 take tankers, 2 and 3 dealers and 4 a healer, and each getter falls
            // back to other roles. With one tanker, three dealers and no healer: slot 0 gets the
            // tanker, slot 1 the first dealer, slots 2 and 3 the other two dealers, and slot 4
            // gets Value.Invalid.
            _supporterManager.updateGuildTotalWarParty(_partyType, 0, getTanker());
            _supporterManager.updateGuildTotalWarParty(_partyType, 1, getTanker());
            _supporterManager.updateGuildTotalWarParty(_partyType, 2, getDealer());
            _supporterManager.updateGuildTotalWarParty(_partyType, 3, getDealer());
            _supporterManager.updateGuildTotalWarParty(_partyType, 4, getHealer());

            AudioManager.instance.playEffectSound("UI_Equip_001");

            refreshTeamInfoView();
        }

        /// <summary>
        /// Falls back from tanker to dealer to healer, and returns Value.Invalid once all three
        /// queues are empty.
        /// </summary>
        private Value getTanker()
        {
            if(_tankerQueue.Count > 0)
            {
                return _tankerQueue.Dequeue();
            }

            if(_dealerQueue.Count > 0)
            {
                return _dealerQueue.Dequeue();
            }

            if(_healerQueue.Count > 0)
            {
                return _healerQueue.Dequeue();
            }

            return Value.Invalid;
        }

        /// <summary>
        /// Falls back from dealer to tanker to healer, and returns Value.Invalid once all three
        /// queues are empty.
        /// </summary>
        private Value getDealer()
        {
            if(_dealerQueue.Count > 0)
            {
                return _dealerQueue.Dequeue();
            }

            if(_tankerQueue.Count > 0)
            {
                return _tankerQueue.Dequeue();
            }

            if(_healerQueue.Count > 0)
            {
                return _healerQueue.Dequeue();
            }

            return Value.Invalid;
        }

        /// <summary>
        /// Falls back from healer to dealer to tanker, and returns Value.Invalid once all three
        /// queues are empty.
        /// </summary>
        private Value getHealer()
        {
            if(_healerQueue.Count > 0)
            {
                return _healerQueue.Dequeue();
            }

            if(_dealerQueue.Count > 0)
            {
                return _dealerQueue.Dequeue();
            }

            if(_tankerQueue.Count > 0)
            {
                return _tankerQueue.Dequeue();
            }

            return Value.Invalid;
        }
    }
}
