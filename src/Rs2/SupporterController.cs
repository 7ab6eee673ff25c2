/*
 * Shows a set of supporters as a sorted, role-filtered grid inside a scroll view, either for the
 * local account or for another user. setSupporterList or setOtherUserSupporterList fills
 * _supporters, and updateSupporters then restarts the updateSupporterList coroutine, which sorts,
 * filters and builds the grid items. The same coroutine records what it shows in
 * _filteredSupporters and the item lists, which later calls index into. Sort type, role filter and
 * direction are loaded from Settings by resetSortType, changed by the gev handlers, and written
 * back to Settings at the end of every finished rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

//-------------------------------------------------------------------
namespace Rs2
{
    public class SupporterController : MonoBehaviour
    {
        /// <summary>
        /// Signature of openUserInfo, which receives the data code of the supporter whose grid item
        /// was clicked.
        /// </summary>
        public delegate void dSupporterControllerAction(DataCode.Value avatarCode);

        /// <summary>
        /// Its movement axis decides which axis the drag items move on, and whether the list fits
        /// without scrolling.
        /// </summary>
        [SerializeField] private UIScrollView					scrollView;
        [SerializeField] private GridController					gridController;
        [SerializeField] private SupporterGUIObejct             guiLinker;
        [SerializeField] private UIToggle                       filterSelectAllToggle;
        [SerializeField] private UIToggle                       filterSelectDealer;
        [SerializeField] private UIToggle                       filterSelectTanker;
        [SerializeField] private UIToggle                       filterSelectSupporter;

        public dSupporterControllerAction                       openUserInfo;

        /// <summary>
        /// Full source list, in the current sort order once a rebuild has run. Nothing in this list
        /// is filtered out.
        /// </summary>
        private List<Supporter>                                 _supporters = new List<Supporter>();
        /// <summary>
        /// Supporters that actually got a grid item, in grid order. In own-list mode it is
        /// index-aligned with _supporterItems, and in other-user mode with _supporterCardItems,
        /// because each supporter is added right after its item component.
        /// </summary>
        private List<Supporter>                                 _filteredSupporters = new List<Supporter>();
        /// <summary>
        /// Drag-and-drop items, filled only when _isMine is true.
        /// </summary>
        private List<SupporterDragDropItem>                     _supporterItems = new List<SupporterDragDropItem>();
        /// <summary>
        /// Read-only card items, filled only when showing another user's supporters.
        /// </summary>
        private List<SupporterCardItem>                         _supporterCardItems = new List<SupporterCardItem>();

        /// <summary>
        /// Ordering and filter state. A _filterRoleType of RoleType.Value.Boundary means no role
        /// filter.
        /// </summary>
        private SortType                                        _sortType;
        private RoleType.Value                                  _filterRoleType;
        private bool                                            _isAscending;

        /// <summary>
        /// The running rebuild, kept so that a new rebuild can stop it before starting.
        /// </summary>
        private Coroutine                                       _updateSupporterListCoroutine;
        /// <summary>
        /// Team views that receive readyToInsert when a drag item reports a pending insert. The
        /// single view, the array and the list can be set independently, and each one that is not
        /// null gets the call.
        /// </summary>
        private TeamInfoView                                    _teamInfoView;
        private TeamInfoView[]                                  _teamInfoViewArray;
        private List<TeamInfoView>                              _teamInfoViewList;
        private TeamMemberInfo[]                                _expTeamMemberInfo;

        /// <summary>
        /// True for the local account's supporters and false for another user's. It chooses between
        /// drag items and read-only cards.
        /// </summary>
        private bool                                            _isMine;
        /// <summary>
        /// Once setPressedScale has run, this stays true, so items created by later rebuilds also
        /// get _pressedScale.
        /// </summary>
        private bool                                            _isCustomPressedScale;
        private float                                           _pressedScale;

        private Account                                         _account;
        /// <summary>
        /// Party being edited. PartyType.None means no party context, and then
        /// _account.sortedPartyMembers is left untouched.
        /// </summary>
        private PartyType                                       _currentPartyType;
        
        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void resetSortType()
        {
            // Reads the saved sort rules into the three fields by reference, then shows them on
            // the label, toggles and arrow. The list is not rebuilt here.
            Settings.getSupporterSortRules(ref _sortType, ref _filterRoleType, ref _isAscending);
            setSortTypeUI();
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setTeamInfoView(TeamInfoView teamInfo)
        {
            // Only stores the reference; readyToInsert uses it when a drag item is about to be
            // inserted.
            _teamInfoView = teamInfo;
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setTeamInfoView(TeamInfoView[] teamInfoArray)
        {
            _teamInfoViewArray = teamInfoArray;
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setTeamInfoView(List<TeamInfoView> teamInfoList)
        {
            _teamInfoViewList = teamInfoList;
        }
        
        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setTeamMemberInfo(TeamMemberInfo[] member)
        {
            _expTeamMemberInfo = member;
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setPressedScale(float scale)
        {
            // Applies the scale to the items that already exist. The flag makes
            // updateSupporterList apply it to items created later.
            _pressedScale = scale;

            _isCustomPressedScale = true;

            for (int i = 0, cnt = _supporterItems.Count; i < cnt; i++)
            {
                _supporterItems[i].setCustomPressedScale(_pressedScale);
            }
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setSupporterList(PartyType partyType = PartyType.None)
        {
            // Always shows the local account's list. When the account reports no supporters,
            // reqSupporters is called with setSupporters as its callback, so the rebuild runs once
            // that call completes. Otherwise the grid is built from the account's current data
            // straight away.
            _account = Singleton<Account>.instance;
            _isMine = true;
            _currentPartyType = partyType;
            if (_account.supporterCount <= 0)
            {
                _account.reqSupporters(true, setSupporters);
            }
            else
            {
                setSupporters();
            }
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setOtherUserSupporterList(List<Rs2.Protocol.SupporterInfo> supporterInfo)
        {
            // Each protocol entry is wrapped in a new Supporter, replacing any earlier list. The
            // party type is reset to None, so this mode never touches _account.sortedPartyMembers.
            _supporters.Clear();
            for (int i = 0, cnt = supporterInfo.Count; i < cnt; i++)
            {
                _supporters.Add(new Supporter(supporterInfo[i]));
            }

            _isMine = false;
            _currentPartyType = PartyType.None;

            updateSupporters();
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void updateSupporterStates()
        {
            // Refreshes the cards in place without rebuilding or re-sorting. It reads
            // _supporterItems with the same index as _filteredSupporters, which matches only how
            // own-list rebuilds fill them.
            if (false == gameObject.activeInHierarchy)
                return;

            for (int i = 0, cnt = _filteredSupporters.Count; i < cnt; i++)
            {
                Supporter supporter = _filteredSupporters[i];
                SupporterDragDropItem dragDropItem = _supporterItems[i];

                dragDropItem.setAvatarCard(supporter, _currentPartyType);

                // In a total war or guild total war party, a card is marked when SupporterManager
                // reports the supporter as assigned to a party of the same kind.
                if (PartyDef.isTotalWarParty(_currentPartyType))
                {
                    PartyType partyType = Singleton<SupporterManager>.instance.getTotalWarPartyType(supporter.dataCode);
                    dragDropItem.setTotalWarParty(PartyDef.isTotalWarParty(partyType));
                }
                else if (PartyDef.isGuildTotalWarParty(_currentPartyType))
                {
                    PartyType partyType = Singleton<SupporterManager>.instance.getGuildTotalWarPartyType(supporter.dataCode);
                    dragDropItem.setTotalWarParty(PartyDef.isGuildTotalWarParty(partyType));
                }
            }
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void focusAvatar(DataCode.Value avatarCode)
        {
            // Each item is focused only if its code matches and unfocused otherwise, so a code
            // that matches no item clears the focus on every item.
            for (int i = 0, cnt = _supporterItems.Count; i < cnt; i++)
            {
                _supporterItems[i].focusAvatar(_supporterItems[i].supporterCode == avatarCode);
            }
            for (int i = 0, cnt = _supporterCardItems.Count; i < cnt; i++)
            {
                _supporterCardItems[i].focusAvatar(_supporterCardItems[i].supporterCode == avatarCode);
            }
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setSupporters()
        {
            // Walks the account's supporter enumerator and keeps each entry's Value, replacing the
            // previous contents of _supporters.
            var e = _account.supporters;
            _supporters.Clear();
            while (e.MoveNext())
            {
                _supporters.Add(e.Current.Value);
            }
            updateSupporters();
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void updateSupporters()
        {
            // The sort label is updated even when the object is inactive, so the next activation
            // already shows the right text.
            setSortStandardLabelText();

            // Unity cannot start a coroutine on an inactive GameObject, so an inactive controller
            // skips the rebuild entirely.
            if (false == gameObject.activeInHierarchy)
                return;

            // Stops any rebuild that is still waiting on its frame yield, so two runs never fill
            // the same lists and grid in turn.
            if (null != _updateSupporterListCoroutine)
            {
                StopCoroutine(_updateSupporterListCoroutine);
                _updateSupporterListCoroutine = null;
            }
            _updateSupporterListCoroutine = StartCoroutine(updateSupporterList());
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setSortStandardLabelText()
        {
            // Only the three known sort types change the label. Any other value leaves the
            // previous text.
            var sortType = _sortType;
            switch (sortType)
            {
                case SortType.Level:    guiLinker.sortStandard.text = L10n.getText("txt_ui_level");       break;
				case SortType.Grade:    guiLinker.sortStandard.text = L10n.getText("txt_ui_grade");       break;
				case SortType.Evolve:   guiLinker.sortStandard.text = L10n.getText("txt_ui_evolution");   break;
            }
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setSortTypeUI()
        {
            setSortStandardLabelText();

            // Exactly one toggle is turned on, the one matching the current filter. Boundary
            // selects the "all" toggle.
            filterSelectAllToggle.Set(_filterRoleType == RoleType.Value.Boundary, true);
            filterSelectDealer.Set(_filterRoleType == RoleType.Value.dealer, true);
            filterSelectTanker.Set(_filterRoleType == RoleType.Value.tanker, true);
            filterSelectSupporter.Set(_filterRoleType == RoleType.Value.supporter, true);

            // The arrow sprite is flipped vertically while _isAscending is true and drawn
            // unflipped otherwise, the same rule that gevToggleSortDirection applies.
            if (_isAscending)
            {
                guiLinker.sortArrow.flip = UIBasicSprite.Flip.Vertically;
            }
            else
            {
                guiLinker.sortArrow.flip = UIBasicSprite.Flip.Nothing;
            }
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator updateSupporterList()
        {
            // Clears all derived lists and the grid before rebuilding, so the index alignment
            // between _filteredSupporters and the item lists starts over.
            _filteredSupporters.Clear();
            _supporterItems.Clear();
            _supporterCardItems.Clear();
            gridController.removeAllItem();

            if (_currentPartyType != PartyType.None)
            {
                // sortedPartyMembers is rebuilt on each rebuild. In a regular party the active
                // avatar goes first, followed by every supporter shown in grid order. In total war
                // and guild total war parties only the shown supporters are added.
                _account.sortedPartyMembers.Clear();

                //  시작 서포터 정보
                if (false == PartyDef.isTotalWarParty(_currentPartyType) && false == PartyDef.isGuildTotalWarParty(_currentPartyType))
                {
                    _account.sortedPartyMembers.Add(_account.activeAvatar.dataCode);
                }
            }

            // Waits one frame after clearing and before sorting. A rebuild started during that
            // frame stops this run before it adds any item.
            yield return null;

            // Tutorial mode applies while the Basic or the supporter-registration tutorial is
            // playing.
            bool isTutorial = MonoSingleton<TutorialManager>.hasInstance()
                && (MonoSingleton<TutorialManager>.instance.isPlaying(Rs2.Protocol.TutorialCategory.Basic)
                    || MonoSingleton<TutorialManager>.instance.isPlaying(Rs2.Protocol.TutorialCategory.registerSupperters));

            if (isTutorial)
            {
                // Tutorial order puts supporters that can evolve first, then uses sortCardCount.
                // That sort still reads the previous _isAscending, because the forced values below
                // are set only after sorting. They are then shown in the UI and saved at the end
                // of the run.
                _supporters.Sort(sortTutorial);

                _sortType = SortType.Grade;
                _filterRoleType = RoleType.Value.Boundary;
                _isAscending = true;
                setSortTypeUI();
            }
            else
            {
                // New supporters are moved to the front only in the local account's list, and
                // never for TotalWarParty1 or GuildTotalWarParty1.
                bool isNewFirst = _isMine
                    && _currentPartyType != PartyType.TotalWarParty1
                    && _currentPartyType != PartyType.GuildTotalWarParty1;

                switch(_sortType)
                {
                    // The cast gives both branches of the conditional a common delegate type,
                    // since two method groups alone have no type.
                    case SortType.Grade:    _supporters.Sort(isNewFirst ? (Comparison<Supporter>)sortNewAfterGrade : sortGrade);           break;
                    case SortType.Level:    _supporters.Sort(isNewFirst ? (Comparison<Supporter>)sortNewAfterLevel : sortLevel);           break;
                    case SortType.Evolve:   _supporters.Sort(isNewFirst ? (Comparison<Supporter>)sortNewAfterCardCount : sortCardCount);   break;
                }
            }

            // While the Basic tutorial plays, items get no click handler, so clicking a card does
            // not open user info.
            bool isClickBlocked = MonoSingleton<TutorialManager>.hasInstance()
                && MonoSingleton<TutorialManager>.instance.isPlaying(Rs2.Protocol.TutorialCategory.Basic);

            for (int i = 0, cnt = _supporters.Count; i < cnt; i++)
            {
                Supporter supporter = _supporters[i];

                // A supporter is skipped when its data code is invalid, or when a role filter is
                // active and its role differs. Skipped supporters get no item and do not appear in
                // _filteredSupporters.
                if (false == DataCode.isValid(supporter.dataCode))
                    continue;

                if (_filterRoleType != RoleType.Value.Boundary && _filterRoleType != supporter.npcTemplate.roleType)
                    continue;

                // A null item from the grid is skipped in the same way.
                GameObject item = gridController.addItem(false);
                if (null == item)
                    continue;

                // The number comes from the position in _supporters, not in the filtered list, so
                // names can skip numbers. For example, the fifth supporter is named
                // SupporterCardItem_5 even when earlier ones were filtered out.
                item.gameObject.name = string.Format("{0}{1}", "SupporterCardItem_", i + 1);

                if (false == isClickBlocked)
                {
                    // The handler gets an index that doWhenSupporterSelected looks up in
                    // _filteredSupporters.
                    item.GetComponent<GridItemClick>().eventClicked += doWhenSupporterSelected;
                }

                if (_isMine)
                {
                    SupporterDragDropItem dragDropItem = item.GetComponent<SupporterDragDropItem>();
                    if (null == dragDropItem)
                        continue;

                    // Drag items report a pending insert back through readyToInsert, which
                    // forwards it to the registered team views.
                    dragDropItem.readyToInsert = new SupporterDragDropItem.dReadyToInsert(readyToInsert);
                    dragDropItem.setAvatarCard(supporter, _currentPartyType);
                    // Drags follow the scroll view's axis.
                    dragDropItem.setDragMovement(scrollView.movement);

                    if (PartyDef.isTotalWarParty(_currentPartyType))
                    {
                        PartyType totalWarPartyType = Singleton<SupporterManager>.instance.getTotalWarPartyType(supporter.dataCode);
                        dragDropItem.setTotalWarParty(PartyDef.isTotalWarParty(totalWarPartyType));
                    }
                    else if (PartyDef.isGuildTotalWarParty(_currentPartyType))
                    {
                        PartyType guildTotalWarPartyType = Singleton<SupporterManager>.instance.getGuildTotalWarPartyType(supporter.dataCode);
                        dragDropItem.setTotalWarParty(PartyDef.isGuildTotalWarParty(guildTotalWarPartyType));
                    }

                    if (_isCustomPressedScale)
                    {
                        dragDropItem.setCustomPressedScale(_pressedScale);
                    }

                    // The item and its supporter are appended together, which keeps the two lists
                    // index-aligned.
                    _supporterItems.Add(dragDropItem);
                    _filteredSupporters.Add(supporter);

                    if (_currentPartyType != PartyType.None)
                    {
                        _account.sortedPartyMembers.Add(supporter.dataCode);
                    }
                }
                else
                {
                    SupporterCardItem cardItem = item.GetComponent<SupporterCardItem>();
                    if (null == cardItem)
                        continue;

                    // Other users' supporters are shown as read-only friend cards, built from the
                    // data code and current experience only.
                    cardItem.setfriendSupporterCard(supporter.dataCode, supporter.currentExperience, true);

                    _supporterCardItems.Add(cardItem);
                    _filteredSupporters.Add(supporter);
                }
            }

            gridController.reposition();
			// The count shows the supporters that were actually displayed, after filtering, not
			// the size of the full list.
			guiLinker.hasCardCount.text = string.Format("{0} : {1}", L10n.getText("txt_ui_supporter_count"), _filteredSupporters.Count);

            //  스크롤뷰 설정
            scrollView.ResetPosition();

            // The check uses the positions set by ResetPosition just above. When the content fits
            // along the movement axis, the scroll view would not move, so each drag item is told
            // to move freely instead.
            bool isFits = false;
            if (scrollView.movement == UIScrollView.Movement.Vertical)
            {
                isFits = false == scrollView.shouldMoveVertically;
            }
            else if (scrollView.movement == UIScrollView.Movement.Horizontal)
            {
                isFits = false == scrollView.shouldMoveHorizontally;
            }

            if (isFits)
            {
                for (int j = 0, cnt = _supporterItems.Count; j < cnt; j++)
                {
                    _supporterItems[j].freeMoveWhenScrollviewFits();
                }
            }

            //  정렬 데이터 저장
            Settings.setSupporterSortRules(_sortType, _filterRoleType, _isAscending);
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void readyToInsert(DataCode.Value supporterCode)
        {
            // The supporter code goes to every registered target. Null entries in the view array
            // and list are skipped.
            if (null != _teamInfoView)
            {
                _teamInfoView.readyToInsert(supporterCode);
            }

            if (null != _teamInfoViewArray)
            {
                for (int i = 0, cnt = _teamInfoViewArray.Length; i < cnt; i++)
                {
                    TeamInfoView teamInfoView = _teamInfoViewArray[i];
                    if (null == teamInfoView)
                        continue;
                    teamInfoView.readyToInsert(supporterCode);
                }
            }

            if (null != _teamInfoViewList)
            {
                for (int i = 0, cnt = _teamInfoViewList.Count; i < cnt; i++)
                {
                    TeamInfoView teamInfoView = _teamInfoViewList[i];
                    if (null == teamInfoView)
                        continue;
                    teamInfoView.readyToInsert(supporterCode);
                }
            }

            if (null != _expTeamMemberInfo)
            {
                for (int i = 0, cnt = _expTeamMemberInfo.Length; i < cnt; i++)
                {
                    _expTeamMemberInfo[i].readyToInsert(supporterCode);
                }
            }
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void doWhenSupporterSelected(int index)
        {
            // Indices at or beyond the filtered count are ignored, and so is an entry whose data
            // code is invalid.
            if (index >= _filteredSupporters.Count)
                return;
            
            DataCode.Value supporterCode = _filteredSupporters[index].dataCode;
            if (false == DataCode.isValid(supporterCode))
                return;
            openUserInfo(supporterCode);
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setRoleTypeFilter(RoleType.Value role)
        {
            // Choosing the filter that is already active returns early and does not rebuild.
            if (_filterRoleType == role)
                return;

            _filterRoleType = role;

            updateSupporters();
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int sortNewAfterGrade(Supporter lhs, Supporter rhs)
        {
            // Used when new supporters come first. A new supporter sorts before one that is not
            // new, and when both or neither are new, evolvability and then grade decide.
            bool isLhsNew = _account.isNewSupporter(lhs.dataCode);
            bool isRhsNew = _account.isNewSupporter(rhs.dataCode);

            if (true == isLhsNew && false == isRhsNew)
                return -1;
            if (false == isLhsNew && true == isRhsNew)
                return 1;

            return compareEvolvableGrade(lhs, rhs);
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int compareEvolvableGrade(Supporter lhs, Supporter rhs)
        {
            // Puts supporters that can evolve ahead of those that cannot. Otherwise grade order
            // decides.
            bool isLhsEvolution = lhs.isEvolutionable();
            bool isRhsEvolution = rhs.isEvolutionable();

            if (true == isLhsEvolution && false == isRhsEvolution)
                return -1;
            if (false == isLhsEvolution && true == isRhsEvolution)
                return 1;

            return sortGrade(lhs, rhs);
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int sortNewAfterLevel(Supporter lhs, Supporter rhs)
        {
            // Same new-first rule as sortNewAfterGrade, but the remaining order is evolvability
            // and then level.
            bool isLhsNew = _account.isNewSupporter(lhs.dataCode);
            bool isRhsNew = _account.isNewSupporter(rhs.dataCode);

            if (true == isLhsNew && false == isRhsNew)
                return -1;
            if (false == isLhsNew && true == isRhsNew)
                return 1;

            return compareEvolvableGradeLevel(lhs, rhs);
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int compareEvolvableGradeLevel(Supporter lhs, Supporter rhs)
        {
            bool isLhsEvolution = lhs.isEvolutionable();
            bool isRhsEvolution = rhs.isEvolutionable();

            if (true == isLhsEvolution && false == isRhsEvolution)
                return -1;
            if (false == isLhsEvolution && true == isRhsEvolution)
                return 1;

            return sortLevel(lhs, rhs);
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int sortNewAfterCardCount(Supporter lhs, Supporter rhs)
        {
            // Same new-first rule, but the remaining order is evolvability and then cards still
            // needed.
            bool isLhsNew = _account.isNewSupporter(lhs.dataCode);
            bool isRhsNew = _account.isNewSupporter(rhs.dataCode);

            if (true == isLhsNew && false == isRhsNew)
                return -1;
            if (false == isLhsNew && true == isRhsNew)
                return 1;

            return compareEvolvableCardCount(lhs, rhs);
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int compareEvolvableCardCount(Supporter lhs, Supporter rhs)
        {
            bool isLhsEvolution = lhs.isEvolutionable();
            bool isRhsEvolution = rhs.isEvolutionable();

            if (true == isLhsEvolution && false == isRhsEvolution)
                return -1;
            if (false == isLhsEvolution && true == isRhsEvolution)
                return 1;
            
            return sortCardCount(lhs, rhs);
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int sortLevel(Supporter lhs, Supporter rhs)
        {
            // Level difference, rhs minus lhs. For example, rhs at level 30 and lhs at level 10
            // give 20 when _isAscending is true, so the level-30 supporter sorts first. When
            // _isAscending is false the sign flips and lower levels come first. Equal levels fall
            // back to compareGrade.
            int compareResult = rhs.currentLevel - lhs.currentLevel;
            if (compareResult == 0)
                return compareGrade(lhs, rhs);

            return _isAscending ? compareResult : -compareResult;
        }
        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int sortGrade(Supporter lhs, Supporter rhs)
        {
            // Same pattern on groupIndex. With _isAscending true, the higher groupIndex sorts
            // first. Equal values fall back to compareLevel.
            int compareResult = rhs.groupIndex - lhs.groupIndex;
            if (compareResult == 0)
                return compareLevel(lhs, rhs);

            return _isAscending ? compareResult : -compareResult;
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int sortTutorial(Supporter lhs, Supporter rhs)
        {
            bool isLhsEvolution = lhs.isEvolutionable();
            bool isRhsEvolution = rhs.isEvolutionable();

            if (false == isLhsEvolution && true == isRhsEvolution)
                return 1;
            if (true == isLhsEvolution && false == isRhsEvolution)
                return -1;
            
            return sortCardCount(lhs, rhs);
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int sortCardCount(Supporter lhs, Supporter rhs)
        {
            // Cards still needed is supporter_up minus cardCount. For example, with supporter_up
            // at 10, lhs holding 7 cards needs 3 and rhs holding 2 needs 8. That gives 3 - 8 = -5,
            // so with _isAscending true the supporter closest to its target sorts first. Ties fall
            // back to compareGrade.
            int lhsCardCount = (int)lhs.npcTemplate.entry.supporter_up - lhs.cardCount;
            int rhsCardCount = (int)rhs.npcTemplate.entry.supporter_up - rhs.cardCount;

            int compareResult = lhsCardCount - rhsCardCount;
            if (compareResult == 0)
                return compareGrade(lhs, rhs);

            return _isAscending ? compareResult : -compareResult;
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int compareLevel(Supporter lhs, Supporter rhs)
        {
            // Tie-breaker for sortGrade. It uses the same direction rule as sortLevel, and equal
            // levels go on to role.
            int compareResult = rhs.currentLevel - lhs.currentLevel;
            if (compareResult == 0)
                return compareRole(lhs.npcTemplate, rhs.npcTemplate);

            return _isAscending ? compareResult : -compareResult;
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int compareGrade(Supporter lhs, Supporter rhs)
        {
            // Tie-breaker for sortLevel and sortCardCount. It uses the same direction rule as
            // sortGrade, and equal values go on to role.
            int compareResult = rhs.groupIndex - lhs.groupIndex;
            if (compareResult == 0)
                return compareRole(lhs.npcTemplate, rhs.npcTemplate);

            return _isAscending ? compareResult : -compareResult;
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int compareRole(NpcTemplate lhs, NpcTemplate rhs)
        {
            // Role, sub-role and element comparisons ignore _isAscending, so the higher enum value
            // always sorts first at these levels. Supporters equal at every level can end up in
            // any order, because List.Sort is not stable.
            int compareResult = (byte)rhs.roleType - (byte)lhs.roleType;
            if (compareResult != 0)
                return compareResult;

            return compareSubRole(lhs, rhs);
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int compareSubRole(NpcTemplate lhs, NpcTemplate rhs)
        {
            int compareResult = (byte)rhs.subRoleType - (byte)lhs.subRoleType;
            if (compareResult != 0)
                return compareResult;

            return compareElement(lhs, rhs);
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int compareElement(NpcTemplate lhs, NpcTemplate rhs)
        {
            // Last tie-breaker. Equal element types compare as 0.
            return (int)rhs.elementType - (int)lhs.elementType;
        }
        
        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevToggleSortDirection()
        {
            // Flips the direction and the arrow sprite, then rebuilds. The new direction is saved
            // when that rebuild finishes.
            _isAscending = !_isAscending;
            if (_isAscending)
            {
                guiLinker.sortArrow.flip = UIBasicSprite.Flip.Vertically;
            }
            else
            {
                guiLinker.sortArrow.flip = UIBasicSprite.Flip.Nothing;
            }
            updateSupporters();
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevToggleSortType()
        {
            // Cycles Grade to Level to Evolve and back to Grade. Any other value stays as it is,
            // but the list is still rebuilt.
            switch (_sortType)
            {
                case SortType.Grade:    _sortType = SortType.Level;     break;
				case SortType.Level:    _sortType = SortType.Evolve;    break;
				case SortType.Evolve:   _sortType = SortType.Grade;     break;
            }

            updateSupporters();
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevShowAll()
        {
            // Boundary clears the role filter, so every supporter with a valid code is shown.
            setRoleTypeFilter(RoleType.Value.Boundary);
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevShowTankerType()
        {
            setRoleTypeFilter(RoleType.Value.tanker);
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevShowDealerType()
        {
            setRoleTypeFilter(RoleType.Value.dealer);
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevShowSupporterType()
        {
            setRoleTypeFilter(RoleType.Value.supporter);
        }

        //----------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void gevClose()
        {
            // Only hides the object. The lists and grid are kept, and an unfinished rebuild
            // coroutine stops with the object, so its rules are not saved.
            gameObject.SetActive(false);
        }
    }
}
