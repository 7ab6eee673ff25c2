/*
 * Runs the supporter party screen, which has two paged party editors (normal and raid) and an
 * experience-change mode with two supporter slots. Activation caches the Account and
 * SupporterManager singletons, and every later method relies on them. openPartyManagement and the
 * category buttons go through updateByCategory, which asks ContentManager to set the party, picks
 * the matching scroll view, grid and centering component, and then rebuilds the pages. When a page
 * is centered, onCenter records its index and updates the label, the selected party in
 * SupporterManager and the arrows. Auto-set ranks the owned supporters by role and battle power,
 * caches the result, and writes its first entries into the party slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rs2
{
    /// <summary>
    /// Dialog for editing supporter parties. _partyType is the shared state that decides which
    /// branch most methods take.
    /// </summary>
    public class DialogPartyManagement : DialogBase
    {
        #region INSPECTOR FIELDS
        [SerializeField]
        private UIDragDropRoot dragDropRoot;
        [SerializeField]
        private UIScrollView normalPartyScrollView;
        [SerializeField]
        private UIScrollView raidPartyScrollView;
        [SerializeField]
        private GridController normalGridController;
        [SerializeField]
        private GridController raidGridController;
        [SerializeField]
        private UICenterOnChild normalUICenter;
        [SerializeField]
        private UICenterOnChild raidUICenter;
        [SerializeField]
        private UILabel partyLabel;
        [SerializeField]
        private GridController indexButtonGridController;
        [SerializeField]
        private GameObject leftArrow;
        [SerializeField]
        private GameObject rightArrow;
        [SerializeField]
        private GameObject backLeftArrow;
        [SerializeField]
        private GameObject backRightArrow;
        [SerializeField]
        private GameObject autoEquip;
        [SerializeField]
        private UIToggle[] toggles;

        // 서포터 관련 변수
        [SerializeField]
        private SupporterController supporterController;
        [SerializeField]
        private GameObject expChangeObject;
        [SerializeField]
        private TeamMemberInfo[] supporterInfo;
        #endregion

        #region Private Variables
        /// <summary>
        /// Holds the popup object; GUIObject.activate receives it by ref, so both exp buttons reuse
        /// one popup instance.
        /// </summary>
        private GameObject _expChangeObject;
        private ExpChangePopup _expChangePopup;
        private UIScrollView _currentScrollView;
        private GridController _currentGridController;
        private UICenterOnChild _currentUICenter;
        /// <summary>
        /// The page most recently reported by onCenter. It is null until a page has been centered,
        /// and the page buttons and refreshes check for that.
        /// </summary>
        private TeamInfoView _currentTeamInfoView;
        /// <summary>
        /// Rebuilt on every page refresh. A list index equals that view's page index, so
        /// _teamInfoViewList[_currentPageIndex] is the centered page.
        /// </summary>
        private List<TeamInfoView> _teamInfoViewList = new List<TeamInfoView>();

        private PartyType _partyType;
        private int _currentPageIndex;
        /// <summary>
        /// Set to the party-count maximum for the active category. It bounds gevNextPage and
        /// decides whether the right arrow is shown.
        /// </summary>
        private int _currentPageCount;
        /// <summary>
        /// Set to 1 for both paged categories. It scales each page and, multiplied by 1.4, the card
        /// size while a card is pressed.
        /// </summary>
        private float _cardScale;

        /// <summary>
        /// Runs parallel to _teamInfoViewList: one toggle per page, at the same index.
        /// </summary>
        private List<UIToggle> _indexButtonList = new List<UIToggle>();

        private Account _account;
        private SupporterManager _supporterManager;
        /// <summary>
        /// Auto-set ranking, built on the first auto-set and reused by later ones until
        /// deactivation clears it.
        /// </summary>
        private List<DataCode.Value> _sortedSupporter;
        #endregion // Private Variables

        #region Interface
        private void setCurrentPartyType(PartyType partyType)
        {
            _partyType = partyType;
        }
        #endregion // Interface

        #region Contents Callback Function
        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();

            // Enabled for as long as the dialog is active and disabled again on deactivation.
            dragDropRoot.enabled = true;

            init(L10n.getText("txt_ui_supporter_management"), gameObject);

            // These two fields must be set before any category, centering or auto-set method runs.
            _account = Singleton<Account>.instance;
            _supporterManager = Singleton<SupporterManager>.instance;

            MonoSingleton<AudioManager>.instance.stopVoices();
            MonoSingleton<AudioManager>.instance.stopAndPlayEffectSound("Voice_Party");

            uiUpdate();
        }

        public override void backFromOtherDialogMenu()
        {
            base.backFromOtherDialogMenu();

            // Rebuilds the supporter list only when supporters were added while another dialog was
            // open; otherwise the existing list is kept.
            if (_account.hasNewSupporter())
            {
                supporterController.setSupporterList(_partyType);
            }

            updateByCategory(_partyType);
            refreshTeamInfoView();
        }

        public override void onDeactivateDialogMenu()
        {
            // Clears drags that are still in progress before the drag root is disabled, so no
            // dragged clone outlives the dialog.
            releaseDropItems();

            dragDropRoot.enabled = false;

            base.onDeactivateDialogMenu();

            ContentManager contentManager = MonoSingleton<ContentManager>.instance;
            // Commits the party being edited when the screen is left. It passes no callback
            // because the page views are not rebuilt afterwards.
            contentManager.reqSetParty(_partyType, null, "PartyManagement Deactivate");

            // Drops the cached auto-set ranking, so the next visit ranks the supporters again from
            // the current account.
            if (_sortedSupporter != null)
            {
                _sortedSupporter.Clear();
                _sortedSupporter = null;
            }

            Singleton<Account>.instance.clearNewSupporters();

            refreshTeamInfoView();
        }

        public override void closeDialogMenu()
        {
            base.closeDialogMenu();

            // Checks hasInstance before touching the square manager, so closing outside that scene
            // skips the respawn.
            if (MonoSingleton<SquareManager>.hasInstance())
            {
                MonoSingleton<SquareManager>.instance.respawnSupporters();
            }
        }

        public override void revertPartyInfo()
        {
            base.revertPartyInfo();

            updateTeamInfoView();
        }
        #endregion // Contents Callback Function

        #region Unity Callback Function
        private void OnApplicationPause(bool pauseState)
        {
            // Runs on resume (pauseState false) and cancels drags that were interrupted by the
            // pause.
            if (false == pauseState)
            {
                releaseDropItems();
            }
        }

        private void Update()
        {
            // A second finger on the screen cancels every drag in progress. This runs every frame
            // while the component is active.
            if (1 < Input.touchCount)
            {
                releaseDropItems();
            }
        }
        #endregion // Unity Callback Function

        #region Public Methods
        public void openPartyManagement(PartyType partyType)
        {
            // The sort order is reset and the list is rebuilt for the requested party before the
            // pages are built.
            supporterController.resetSortType();
            supporterController.setSupporterList(partyType);
            supporterController.openUserInfo = openAvatarInfo;
            updateByCategory(partyType);

            // Only refreshes member states if a page was centered earlier; on first open this view
            // is still null.
            if (null != _currentTeamInfoView)
            {
                _currentTeamInfoView.updateMembersState(_partyType);
            }

            // The centering callbacks are attached here. Until this runs, centering a page does
            // not update the page index, label or selection.
            normalUICenter.onCenter = onCenter;
            raidUICenter.onCenter = onCenter;
        }

        // 같은 카드 연속으로 올림을 방지하기 위해
        public void checkExpChangeSameCard(int index)
        {
            // Empties the other slot when both exp slots hold the same avatar. Mathf.Abs(index -
            // 1) maps slot 0 to 1 and slot 1 to 0, so the slot just filled keeps the card. This
            // expects exactly two slots and an index of 0 or 1.
            if (supporterInfo[0].avatarCode == supporterInfo[1].avatarCode)
            {
                int otherIndex = Mathf.Abs(index - 1);
                supporterInfo[otherIndex].setAvatarCard(null, otherIndex);
            }
        }
        #endregion // Public Methods

        #region Private Methods
        private void releaseDropItems()
        {
            SupporterDragDropItem[] supporterDragDropItems;
            TeamMemberDragDropItem[] teamMemberDragDropItems;
            int supporterDragDropItemsLength;
            int teamMemberDragDropItemsLength;
            int releaseTargetCount;
            List<GameObject> releaseTargets;

            // Anything parented under the drag root is an item still being dragged. Supporter
            // clones are destroyed, while team-member items are sent back to their original
            // positions.
            if (0 < dragDropRoot.transform.childCount)
            {
                supporterDragDropItems = dragDropRoot.transform.GetComponentsInChildren<SupporterDragDropItem>();
                releaseTargets = new List<GameObject>();
                supporterDragDropItemsLength = supporterDragDropItems.Length;

                for (int supporterIndex = 0; supporterIndex < supporterDragDropItemsLength; ++supporterIndex)
                {
                    releaseTargets.Add(supporterDragDropItems[supporterIndex].gameObject);
                }

                // Destroys from the last item to the first, working from the separate list built
                // above rather than the component array.
                releaseTargetCount = releaseTargets.Count - 1;
                while (0 <= releaseTargetCount)
                {
                    NGUITools.Destroy(releaseTargets[releaseTargetCount]);
                    --releaseTargetCount;
                }

                teamMemberDragDropItems = dragDropRoot.transform.GetComponentsInChildren<TeamMemberDragDropItem>();
                teamMemberDragDropItemsLength = teamMemberDragDropItems.Length;

                for (int teamMemberIndex = 0; teamMemberIndex < teamMemberDragDropItemsLength; ++teamMemberIndex)
                {
                    teamMemberDragDropItems[teamMemberIndex].backToOriginPos();
                }
            }
        }

        #region Open Avatar Info
        private void openAvatarInfo(DataCode.Value avatarCode)
        {
            MonoSingleton<DialogMenuManager>.instance.openSupporterInfo(avatarCode, InfoTabType.InfoTab);
        }
        #endregion // Open Avatar Info

        #region Update Party
        /// <summary>
        /// Redraws the centered page for the current party type and then refreshes the supporter
        /// list states. Pages use this as their refresh action, and auto-set calls it too.
        /// </summary>
        private void refreshTeamInfoView()
        {
            if (null != _currentTeamInfoView)
            {
                _currentTeamInfoView.updateParty(_partyType);
            }

            supporterController.updateSupporterStates();
        }

        /// <summary>
        /// Switches the screen to partyType. If the current and requested types are in the same
        /// category, the layout is kept, the party is requested only when the type actually
        /// changes, and the pages are rebuilt. For example, going from NormalParty1 to NormalParty2
        /// requests NormalParty2 and rebuilds, while asking for the current type again only
        /// rebuilds. A change of category also swaps the panels and arrows.
        /// </summary>
        private void updateByCategory(PartyType partyType)
        {
            if (PartyDef.isSameCategory(_partyType, partyType))
            {
                if (_partyType != partyType)
                {
                    // The pages are rebuilt twice: once right away below, and again through
                    // updateTeamInfoView when the request calls back.
                    MonoSingleton<ContentManager>.instance.reqSetParty(partyType, updateTeamInfoView, "PartyManagement, is same category");
                    setCurrentPartyType(partyType);
                }

                updateTeamInfoView();
                return;
            }

            MonoSingleton<ContentManager>.instance.reqSetParty(partyType, updateTeamInfoView, "PartyManagement, update by category");
            setCurrentPartyType(partyType);

            // Clears the current view references. The exp-change branch does not set them again,
            // which is why updateTeamInfoView returns early for that type and the page buttons
            // check for null.
            hideAllPanels();
            if (PartyDef.isNormalParty(_partyType))
            {
                _currentUICenter = normalUICenter;
                _currentGridController = normalGridController;
                _currentScrollView = normalPartyScrollView;
                _currentScrollView.gameObject.SetActive(true);
                _cardScale = 1f;
                // The page count for the arrows and the next-page bound comes from the category
                // maximum, not from the number of pages built.
                _currentPageCount = PartyDef.maxNormalPartyCount;

                expChangeObject.SetActive(false);
                backRightArrow.SetActive(true);
                backLeftArrow.SetActive(true);
                indexButtonGridController.gameObject.SetActive(true);
                autoEquip.SetActive(true);
            }
            else if (PartyDef.isRaidParty(_partyType))
            {
                _currentUICenter = raidUICenter;
                _currentGridController = raidGridController;
                _currentScrollView = raidPartyScrollView;
                _currentScrollView.gameObject.SetActive(true);
                _cardScale = 1f;
                _currentPageCount = PartyDef.maxRaidPartyCount;

                expChangeObject.SetActive(false);
                backRightArrow.SetActive(true);
                backLeftArrow.SetActive(true);
                indexButtonGridController.gameObject.SetActive(true);
                autoEquip.SetActive(true);
            }
            else if (_partyType == PartyType.SupporterExpChange)
            {
                // Exp-change mode hides both party scroll views and the paging controls and shows
                // only the two-slot exchange panel.
                normalPartyScrollView.gameObject.SetActive(false);
                raidPartyScrollView.gameObject.SetActive(false);

                expChangeObject.SetActive(true);
                rightArrow.SetActive(false);
                leftArrow.SetActive(false);
                backRightArrow.SetActive(false);
                backLeftArrow.SetActive(false);
                indexButtonGridController.gameObject.SetActive(false);
                autoEquip.SetActive(false);

                partyLabel.text = L10n.getText("txt_msg_expchange_exp_supporter");
                // Both exchange slots are cleared each time this mode is entered, so no earlier
                // selection carries over.
                resetExpExchangeSupporter();

                if (null != _currentTeamInfoView)
                {
                    _currentTeamInfoView.updateParty(_partyType);
                }

                // Gives the supporter list the exchange slots as its drop targets. toggles[2] is
                // the exp-change tab, alongside toggles[0] and toggles[1] set in setPartyPosition.
                supporterController.setTeamMemberInfo(supporterInfo);
                toggles[2].Set(true, true);
            }

            // With _cardScale at 1, a pressed card is drawn at 1.4 times its size.
            supporterController.setPressedScale(1.4f * _cardScale);
            updateTeamInfoView();
        }
        #endregion // Update Party

        #region Setting
        /// <summary>
        /// Rebuilds every page and index toggle for the active category, then scrolls to the
        /// selected party. In exp-change mode it does nothing.
        /// </summary>
        private void updateTeamInfoView()
        {
            GameObject item = null;
            GameObject indexItem = null;
            TeamInfoView teamInfoView = null;
            UIToggle indexButton = null;

            // Defaults to the normal range. If _partyType is in neither category, the normal pages
            // are built.
            PartyType indexCount = PartyType.NormalParty1;
            PartyType partyCount = PartyType.NormalParty1;
            PartyType boundary = PartyType.NormalBoundary;

            #region Supporter Experience Change
            if (_partyType == PartyType.SupporterExpChange)
            {
                return;
            }
            #endregion // Supporter Experience Change

            _currentGridController.removeAllItem();
            _teamInfoViewList.Clear();
            indexButtonGridController.removeAllItem();
            _indexButtonList.Clear();

            if (PartyDef.isNormalParty(_partyType))
            {
                partyCount = PartyType.NormalParty1;
                boundary = PartyType.NormalBoundary;
            }
            else if (PartyDef.isRaidParty(_partyType))
            {
                partyCount = PartyType.RaidParty1;
                boundary = PartyType.RaidBoundary;
            }

            indexCount = partyCount;
            // Builds one page for each type from the first of the category up to the boundary (not
            // included). Page index is the type minus the first type, so NormalParty1 becomes page
            // 0.
            while (indexCount < boundary)
            {
                item = _currentGridController.addItem(true);
                teamInfoView = item.GetComponent<TeamInfoView>();

                teamInfoView.setScale(_cardScale);
                teamInfoView.setPageIndex((int)indexCount - (int)partyCount);
                // Each page gets the refresh and avatar-info callbacks, so edits and info requests
                // on any page come back to this dialog.
                teamInfoView.setRefreshMemberInfoListAction(refreshTeamInfoView);
                teamInfoView.updateParty(indexCount);
                teamInfoView.setLoadAvatarDelegate(openAvatarInfo);

                _teamInfoViewList.Add(teamInfoView);

                indexItem = indexButtonGridController.addItem(true);
                indexButton = indexItem.GetComponent<UIToggle>();
                // Every index toggle starts off; onCenter switches on the one for the page that
                // gets centered.
                indexButton.Set(false, true);
                _indexButtonList.Add(indexButton);

                ++indexCount;
            }

            // The scroll is reset first so that the offset applied in setPartyPosition starts from
            // a known origin.
            _currentScrollView.ResetPosition();
            setPartyPosition();
        }

        /// <summary>
        /// Scrolls straight to the party SupporterManager has selected, then lets the centering
        /// component snap to it. The category tabs are also synced with the current type.
        /// </summary>
        private void setPartyPosition()
        {
            #region Local Variables
            int centerPage;
            Vector2 contentPos;
            #endregion // Local Variables

            toggles[0].Set(PartyDef.isNormalParty(_partyType), true);
            toggles[1].Set(PartyDef.isRaidParty(_partyType), true);

            centerPage = 0;
            if (PartyDef.isNormalParty(_partyType))
            {
                // Turns the selected type into a page index, using the same offsets that
                // setSelectedPartyType uses in reverse: minus 1 for normal and minus 11 for raid.
                // For example, a selected raid type with value 13 gives page 2.
                centerPage = (int)_supporterManager.selectedNormalPartyType - 1;
            }
            else if (PartyDef.isRaidParty(_partyType))
            {
                centerPage = (int)_supporterManager.selectedRaidPartyType - 11;
            }

            // The page's local position is used as the content offset.
            contentPos = new Vector2(_teamInfoViewList[centerPage].transform.localPosition.x, _teamInfoViewList[centerPage].transform.localPosition.y);

            // Moving the scroll view by the negative offset while setting the panel's clip offset
            // to the same amount keeps the chosen page inside the visible region.
            _currentScrollView.transform.localPosition =
                new Vector3(-contentPos.x, -contentPos.y, _currentScrollView.transform.localPosition.z);

            _currentScrollView.GetComponent<UIPanel>().clipOffset = contentPos;
            _currentUICenter.CenterOn(_teamInfoViewList[centerPage].transform);
        }

        private void hideAllPanels()
        {
            normalPartyScrollView.gameObject.SetActive(false);
            raidPartyScrollView.gameObject.SetActive(false);

            _currentScrollView = null;
            _currentGridController = null;
            _currentUICenter = null;
        }
        #endregion // Setting

        #region Callback
        /// <summary>
        /// Called when a child becomes centered. If that child has no TeamInfoView, the page state
        /// is left as it was and only the supporter list is given the pages again.
        /// </summary>
        private void onCenter(GameObject centeredObject)
        {
            _currentTeamInfoView = centeredObject.GetComponent<TeamInfoView>();

            if (null != _currentTeamInfoView)
            {
                _currentPageIndex = _currentTeamInfoView.pageIndex;

                // Switches on the toggle that matches the centered page.
                _indexButtonList[_currentPageIndex].Set(true, true);
                setPartyLabel();
                setSelectedPartyType();
                activateDirectionArrow();
            }

            supporterController.setTeamInfoView(_teamInfoViewList);
        }
        #endregion // Callback

        #region Normal/Raid Party
        /// <summary>
        /// Labels the page with its category name and a 1-based number; page index 2 shows as "...
        /// 3". The exp-change label is set in updateByCategory instead.
        /// </summary>
        private void setPartyLabel()
        {
            string text = "";

            if (PartyDef.isNormalParty(_partyType))
            {
                text = "txt_ui_normal_party";
            }
            else if (PartyDef.isRaidParty(_partyType))
            {
                text = "txt_ui_raid_party";
            }

            partyLabel.text = string.Format("{0} {1}", L10n.getText(text), _currentPageIndex + 1); 
        }

        /// <summary>
        /// Makes the centered page the selected party. It returns early if that page already
        /// matches _partyType. Otherwise it asks SupporterManager to select the page's type, then
        /// copies back whatever the manager reports as selected, so _partyType follows the manager
        /// even if the selection was not applied.
        /// </summary>
        private void setSelectedPartyType()
        {
            PartyType centerPartyType;
            PartyType centerRaidPartyType;

            if (PartyDef.isNormalParty(_partyType))
            {
                // Page 0 maps to type value 1. The raid branch below uses an offset of 11.
                centerPartyType = (PartyType)(_currentPageIndex + 1);

                if (_partyType == centerPartyType)
                {
                    return;
                }

                _supporterManager.selectNormalParty(centerPartyType, updateTeamInfoView, "PartyManagement OnCenter");

                if (_partyType != _supporterManager.selectedNormalPartyType)
                {
                    setCurrentPartyType(_supporterManager.selectedNormalPartyType);
                }
            }
            else if (PartyDef.isRaidParty(_partyType))
            {
                centerRaidPartyType = (PartyType)(_currentPageIndex + 11);

                if (_partyType == centerRaidPartyType)
                {
                    return;
                }

                _supporterManager.selectRaidParty(centerRaidPartyType, updateTeamInfoView, "PartyManagement OnCenter");

                if (_partyType != _supporterManager.selectedRaidPartyType)
                {
                    setCurrentPartyType(_supporterManager.selectedRaidPartyType);
                }
            }
        }
        #endregion // Normal/Raid Party
        
        private void activateDirectionArrow()
        {
            // With 3 pages, page 0 shows only the right arrow, page 1 shows both, and page 2 shows
            // only the left arrow.
            rightArrow.SetActive(_currentPageIndex < (_currentPageCount - 1));
            leftArrow.SetActive(0 < _currentPageIndex);
        }
        
        #region Exp Exchange
        /// <summary>
        /// A slot whose avatarCode is 0 counts as empty. If any slot is empty, a message is shown
        /// and the exchange is refused.
        /// </summary>
        private bool checkExpExchangeSupporter()
        {
            bool hasEmptySlot = false;
            for (int i = 0; i < supporterInfo.Length; i++)
            {
                if (0 == supporterInfo[i].avatarCode)
                {
                    hasEmptySlot = true;
                    break;
                }
            }

            if (hasEmptySlot)
            {
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_expchange_nothing_supporter"), null);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the supporter list with no party type. The exp popup calls it after it
        /// finishes.
        /// </summary>
        private void supporterListReset()
        {
            supporterController.setSupporterList(PartyType.None);
        }

        private void resetExpExchangeSupporter()
        {
            for (int i = 0; i < supporterInfo.Length; i++)
            {
                supporterInfo[i].resetAvatar();
            }
        }
        #endregion // Exp Exchange

        #region Category Function
        /// <summary>
        /// Normal tab. If the type now being edited is in a different category from the saved
        /// normal selection, it is committed first. The screen then switches to the saved selection
        /// instead of always starting at the first normal party.
        /// </summary>
        public void gevCategoryNormalParty()
        {
            if (!PartyDef.isSameCategory(_partyType, _supporterManager.selectedNormalPartyType))
            {
                MonoSingleton<ContentManager>.instance.reqSetParty(_partyType, updateTeamInfoView, "PartyManagement, deferent category");
            }

            updateByCategory(_supporterManager.selectedNormalPartyType);
        }

        /// <summary>
        /// Raid tab. It follows the same steps as the normal tab, using the saved raid selection.
        /// </summary>
        public void gevCategoryRaidParty()
        {
            if (!PartyDef.isSameCategory(_partyType, _supporterManager.selectedRaidPartyType))
            {
                MonoSingleton<ContentManager>.instance.reqSetParty(_partyType, updateTeamInfoView, "PartyManagement, deferent category");
            }

            updateByCategory(_supporterManager.selectedRaidPartyType);
        }

        public void gevCategoryExpChange()
        {
            updateByCategory(PartyType.SupporterExpChange);
        }
        #endregion // Category Function

        #region Page Moving
        /// <summary>
        /// Does nothing while the centering component is missing or disabled, before any page has
        /// been centered, or on the last page. It does not change _currentPageIndex itself; that
        /// value is updated by onCenter.
        /// </summary>
        public void gevNextPage()
        {
            if (null == _currentUICenter)
            {
                return;
            }

            if (false == _currentUICenter.enabled)
            {
                return;
            }

            if (null == _currentTeamInfoView)
            {
                return;
            }

            if (_currentPageIndex >= (_currentPageCount - 1))
            {
                return;
            }

            _currentUICenter.CenterOn(_teamInfoViewList[_currentPageIndex + 1].transform);
        }

        /// <summary>
        /// This mirrors gevNextPage, with page 0 as the lower bound.
        /// </summary>
        public void gevPrevPage()
        {
            if (null == _currentUICenter)
            {
                return;
            }

            if (false == _currentUICenter.enabled)
            {
                return;
            }

            if (null == _currentTeamInfoView)
            {
                return;
            }

            if (_currentPageIndex <= 0)
            {
                return;
            }

            _currentUICenter.CenterOn(_teamInfoViewList[_currentPageIndex - 1].transform);
        }
        #endregion // Page Moving

        #region Functional Events
        public void gevAutoSet()
        {
            classifySupporters();
        }

        /// <summary>
        /// Runs only when both slots are filled. It activates the popup, opens it in exchange mode
        /// with slot 0 and slot 1 as its two avatars, and registers the list-reset and slot-reset
        /// callbacks. Closing through the depth object routes to the popup's own close handler.
        /// </summary>
        public void gevExpExchange()
        {
            if (checkExpExchangeSupporter())
            {
                _expChangePopup = GUIObject.activate<ExpChangePopup>(ref _expChangeObject, "EXP_Transfer_Popup", transform);
                _expChangePopup.open(supporterInfo[0].avatarCode, supporterInfo[1].avatarCode, ExpChangePopup.ExpChangeType.ExChange);
                _expChangePopup.setCallback(supporterListReset, resetExpExchangeSupporter);

                GUIDepthObject guiDepthObject = _expChangePopup.GetComponent<GUIDepthObject>();
                guiDepthObject.closeEvent = _expChangePopup.gevClose;
            }
        }

        /// <summary>
        /// The same flow as gevExpExchange, but the popup opens in movement mode.
        /// </summary>
        public void gevExpMovement()
        {
            if (checkExpExchangeSupporter())
            {
                _expChangePopup = GUIObject.activate<ExpChangePopup>(ref _expChangeObject, "EXP_Transfer_Popup", transform);
                _expChangePopup.open(supporterInfo[0].avatarCode, supporterInfo[1].avatarCode, ExpChangePopup.ExpChangeType.Movement);
                _expChangePopup.setCallback(supporterListReset, resetExpExchangeSupporter);

                GUIDepthObject guiDepthObject = _expChangePopup.GetComponent<GUIDepthObject>();
                guiDepthObject.closeEvent = _expChangePopup.gevClose;
            }
        }
        #endregion //Functional Events

        #region Set Priority
        /// <summary>
        /// Auto-set. If a ranking is already cached, it is applied to the current party type
        /// directly. Otherwise the owned supporters are grouped by role; RoleType supporter goes
        /// into the healer list, and other roles are left out. Each group is sorted strongest first
        /// and then ranked.
        /// </summary>
        private void classifySupporters()
        {
            List<Supporter> healerSupporter;
            List<Supporter> tankerSupporter;
            List<Supporter> dealerSupporter;

            // With a cached ranking, supporters gained after it was built are not included until
            // the screen is deactivated.
            if (null != _sortedSupporter)
            {
                if (PartyDef.isNormalParty(_partyType))
                {
                    setNormalPartyMember();
                }
                else if (PartyDef.isRaidParty(_partyType))
                {
                    setRaidPartyMember();
                }

                return;
            }

            // Sorting      
            healerSupporter = new List<Supporter>(_account.supporterCount);
            tankerSupporter = new List<Supporter>(_account.supporterCount);
            dealerSupporter = new List<Supporter>(_account.supporterCount);

            foreach (KeyValuePair<DataCode.Value, Supporter> iter in _account.supporters)
            {
                Supporter supporter = iter.Value;

                switch (supporter.npcTemplate.roleType)
                {
                    case RoleType.Value.supporter: healerSupporter.Add(supporter); break;
                    case RoleType.Value.tanker: tankerSupporter.Add(supporter); break;
                    case RoleType.Value.dealer: dealerSupporter.Add(supporter); break;
                }
            }

            // All three groups use the same descending battle-power order before the roles are
            // interleaved.
            healerSupporter.Sort(sortBattlePower);
            tankerSupporter.Sort(sortBattlePower);
            dealerSupporter.Sort(sortBattlePower);

            setOrderOfPrioritySupporter(healerSupporter, tankerSupporter, dealerSupporter);
        }

        /// <summary>
        /// Orders the role groups by the active avatar's role, and the avatar's own role always
        /// comes last. A dealer gets healer, tanker, dealer; a tanker gets healer, dealer, tanker;
        /// a supporter gets tanker, dealer, healer. For any other role nothing is set, the cache
        /// stays null and no party slot changes.
        /// </summary>
        private void setOrderOfPrioritySupporter(List<Supporter> healer, List<Supporter> tanker, List<Supporter> dealer)
        {
            RoleType.Value avatarType = _account.activeAvatar.playerTemplate.roleType;

            if (avatarType == RoleType.Value.dealer)
            {
                setSortedSupporter(healer, tanker, dealer);
            }
            else if (avatarType == RoleType.Value.tanker)
            {
                setSortedSupporter(healer, dealer, tanker);
            }
            else if (avatarType == RoleType.Value.supporter)
            {
                setSortedSupporter(tanker, dealer, healer);
            }
        }

        /// <summary>
        /// Interleaves the three groups round-robin by rank, up to the size of the largest group.
        /// For example, with 2 primary, 1 secondary and 3 third-ranked supporters, the result is
        /// p0, s0, t0, p1, t1, t2. An empty group is simply skipped.
        /// </summary>
        private void setSortedSupporter(List<Supporter> primarySupporter, List<Supporter> secondarySupporter, List<Supporter> thirdRankedSupporter)
        {
            int maxCount = 0;
            int primaryCount = primarySupporter.Count;
            int secondaryCount = secondarySupporter.Count;
            int thirdRankedCount = thirdRankedSupporter.Count;

            if (maxCount < primaryCount)
            {
                maxCount = primaryCount;
            }

            if (maxCount < secondaryCount)
            {
                maxCount = secondaryCount;
            }

            if (maxCount < thirdRankedCount)
            {
                maxCount = thirdRankedCount;
            }

            _sortedSupporter = new List<DataCode.Value>();

            for (int index = 0; index < maxCount; ++index)
            {
                if (index < primaryCount)
                {
                    _sortedSupporter.Add(primarySupporter[index].dataCode);
                }

                if (index < secondaryCount)
                {
                    _sortedSupporter.Add(secondarySupporter[index].dataCode);
                }

                if (index < thirdRankedCount)
                {
                    _sortedSupporter.Add(thirdRankedSupporter[index].dataCode);
                }
            }

            // The new ranking is applied right away to whichever category is active.
            if (PartyDef.isNormalParty(_partyType))
            {
                setNormalPartyMember();
            }
            else if (PartyDef.isRaidParty(_partyType))
            {
                setRaidPartyMember();
            }
        }

        /// <summary>
        /// Sorts in descending order. With lhs at 500 and rhs at 800 the result is 300, which is
        /// positive, so the stronger rhs comes first.
        /// </summary>
        private int sortBattlePower(Supporter lhs, Supporter rhs)
        {
            GameManager gm = MonoSingleton<GameManager>.instance;

            int rhsHp = gm.getAvatarBaseBattlePower(rhs);
            int lhsHp = gm.getAvatarBaseBattlePower(lhs);

            return rhsHp - lhsHp;
        }

        /// <summary>
        /// Fills the two normal slots from the top of the ranking. Any slot without a ranked
        /// supporter is set to Invalid; with only one supporter, slot 0 gets it and slot 1 is
        /// cleared.
        /// </summary>
        private void setNormalPartyMember()
        {
            int sortedSupporterCount = _sortedSupporter.Count;
            int sortedSupporterMaxIndex = sortedSupporterCount - 1;
            int columnCount = 2;

            for (int index = 0; index < columnCount; ++index)
            {
                if (sortedSupporterMaxIndex >= index)
                {
                    _supporterManager.updateNormalParty(index, _sortedSupporter[index]);
                }
                else
                {
                    _supporterManager.updateNormalParty(index, DataCode.Value.Invalid);
                }
            }

            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Equip_001");

            // Redraws the centered page and the list states so that the new members appear.
            refreshTeamInfoView();
        }

        /// <summary>
        /// Works like setNormalPartyMember, but fills five raid slots. With three ranked
        /// supporters, slots 3 and 4 are set to Invalid.
        /// </summary>
        private void setRaidPartyMember()
        {
            int sortedSupporterCount = _sortedSupporter.Count;
            int sortedSupporterMaxIndex = sortedSupporterCount - 1;
            int columnCount = 5;

            for (int index = 0; index < columnCount; ++index)
            {
                if (sortedSupporterMaxIndex >= index)
                {
                    _supporterManager.updateRaidParty(index, _sortedSupporter[index]);
                }
                else
                {
                    _supporterManager.updateRaidParty(index, DataCode.Value.Invalid);
                }
            }

            MonoSingleton<AudioManager>.instance.playEffectSound("UI_Equip_001");

            refreshTeamInfoView();
        }
        #endregion // Set Priority
        #endregion // Private Methods
    }
}
