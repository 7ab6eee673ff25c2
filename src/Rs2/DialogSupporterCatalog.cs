/*
 * Shows a grid of supporter cards, one per supporter group, filtered by grade and by role. On
 * activation, initCatalogData records which groups the account owns and, the first time, builds
 * parallel lists of group codes and their lowest-grade templates. updateCatalog then stops any
 * running build and starts updateContent, which filters and sorts those templates and then starts
 * createItems to fill the grid a few cards per frame. Filter buttons change the shared filter
 * fields and rerun updateCatalog; clicking a card either shows a warning or opens the detail view.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Rs2.Protocol;

namespace Rs2  {

    public class DialogSupporterCatalog : DialogBase
    {
        [SerializeField]
        GUIDialogSupporterCatalog guiLinker;
        [SerializeField]
        GameObject prefabDialogSupporterDetail;

        GameObject dialogSupporterDetailObj = null;

        DialogSupporterDetail dialogDetail = null;    

        /// <summary>
        /// Invalid means no grade filter; any other grade keeps only groups whose minimum grade
        /// equals it.
        /// </summary>
        ItemGrade.Value _filterGrade = ItemGrade.Value.Invalid;
        /// <summary>
        /// Filled together with _supporterTemplateList, so index i in both lists refers to the same
        /// supporter group; built once and reused on later activations.
        /// </summary>
        List<int> _supporterNpcGroupCodes = null;
        List<NpcTemplate> _supporterTemplateList = null;
        List<NpcTemplate> _filteredSuppoerter = new List<NpcTemplate>();
        List<int> _possedNpcGroupCodes = new List<int>();
        /// <summary>
        /// Boundary means all roles are shown.
        /// </summary>
        RoleType.Value        _filterRoleType   = RoleType.Value.Boundary;

        /// <summary>
        /// These handles are kept so that a new refresh can stop an unfinished one before the grid
        /// is rebuilt.
        /// </summary>
        Coroutine _updateContentCoroutine = null;
        Coroutine _createItemsCoroutine   = null;

        /// <summary>
        /// Set when a filter changes so the next updateCatalog scrolls the view back to its start,
        /// then cleared there.
        /// </summary>
        bool runReposition = false;
        public override void onActivateDialogMenu()
        {
            base.onActivateDialogMenu();
            init(L10n.getText("txt_ui_supporter_catalog"), gameObject);
            base.uiUpdate();

            // Ownership must be gathered before updateCatalog, because updateContent counts owned
            // groups from _possedNpcGroupCodes.
            initCatalogData();
            updateCatalog();
        }

        void initCatalogData()
        {
            // 소유중인 슈포터 데이터 정리
            _possedNpcGroupCodes.Clear();

            Dictionary<DataCode.Value, Supporter>.Enumerator sporters = Singleton<Account>.instance.supporters;
            foreach(KeyValuePair<DataCode.Value, Supporter> entry in sporters)
            {
                DataCode.Value npcCode = entry.Key;
                int npcGroupCode = NpcCode.getNpcGroupCode (npcCode);

                _possedNpcGroupCodes.Add (npcGroupCode);
            }

            // 기본데이터 정리
            if (_supporterNpcGroupCodes == null && _supporterTemplateList == null)
            {
                _supporterNpcGroupCodes = new List<int>(200);
                _supporterTemplateList = new List<NpcTemplate>(200);

                foreach(NpcTemplate template in BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.templates)
                {
                    // Only templates that need at least one card to evolve are listed, and the
                    // first qualifying template seen for a group claims that group.
                    if ((template.cardsToEvolve() <= 0))
                        continue;
                    if (_supporterNpcGroupCodes.Contains(template.npcGroupCode))
                        continue;

                    _supporterNpcGroupCodes.Add(template.npcGroupCode);
                    // The card for a group is its lowest-grade template, looked up by group code
                    // and minimum grade rather than taken from the template being iterated.
                    DataCode.Value dataCode = NpcCode.getDataCode(template.npcGroupCode, ContentHelper.Supporter.getMinGrade(template.npcGroupCode));
                    _supporterTemplateList.Add(BaseDataTable<NpcTable, NpcTemplate, DataCode.Value>.instance.getTemplate(dataCode));
                }
            }
        }

        void updateCatalog()
        {
            // 레벨필터 갱신.
            guiLinker.filterLabel.text = Colors.makeColorNGUIText(ItemGrade.getText(_filterGrade), Colors.getGradeColor(_filterGrade));
            guiLinker.filterPopup.SetActive(false);

            // Stopping both coroutines keeps an earlier build from adding stale cards after the
            // grid is cleared.
            if (null != _updateContentCoroutine)
            {
                StopCoroutine(_updateContentCoroutine);
                _updateContentCoroutine = null;
            }

            if (null != _createItemsCoroutine)
            {
                StopCoroutine(_createItemsCoroutine);
                _createItemsCoroutine = null;
            }
            
            // 스크롤바 초기화.
            if (runReposition)
            {
                guiLinker.scrollview.ResetPosition();
                runReposition = false;
            }

            _updateContentCoroutine = StartCoroutine(updateContent());
        }

        IEnumerator updateContent()
        {
            int possessedSupporterCount = 0, totalSupporterCount = 0;

            _filteredSuppoerter.Clear();

            guiLinker.gridController.removeAllItem();

            // Waits one frame after clearing the grid before filtering and building.
            yield return null;

            // 리스트에서 표시할 내용을 정리.
            int count = _supporterNpcGroupCodes.Count;
            for (int i = 0; i < count; i++)
            {
                int npcGroupCode = _supporterNpcGroupCodes[i];

                // 등급체크.
                if (_filterGrade != ItemGrade.Value.Invalid && NpcCode.getNpcGrade(ContentHelper.Supporter.getMinGrade(npcGroupCode)) != _filterGrade)
                    continue;

                // For example, with the dealer filter and no grade filter, a tanker group is
                // skipped and adds to neither count, so the label shows totals for the current
                // filters only.
                if ((_filterRoleType == RoleType.Value.Boundary) || _filterRoleType == _supporterTemplateList[i].roleType)
                {
                    _filteredSuppoerter.Add(_supporterTemplateList[i]);

                    if (_possedNpcGroupCodes.Exists(value => value == npcGroupCode))
                        possessedSupporterCount++;

                    totalSupporterCount++;
                }
            }

            _filteredSuppoerter.Sort(sortSupporters);

            // StartCoroutine runs createItems up to its first yield at once, so up to seven cards
            // already exist before the count label below is set.
            _createItemsCoroutine = StartCoroutine(createItems());

            guiLinker.possessedSupporterCount.text = string.Format("{0} : {1} / {2}", L10n.getText("txt_ui_supporter_count"), possessedSupporterCount, totalSupporterCount);
        }

        IEnumerator createItems()
        {
            Account account = Singleton<Account>.instance;

            int count = _filteredSuppoerter.Count;
            for (int i = 0; i < count; i++)
            {
                GameObject item = guiLinker.gridController.addItem(true);
                GameObject indexObj = item;
                // Each click is routed to doSelect, which reads the index as a position in
                // _filteredSuppoerter, because cards are added in that list's order.
                indexObj.GetComponent<GridItemClick>().eventClicked += doSelect;

                SupporterCardItem cardItem = item.GetComponent<SupporterCardItem>();
                NpcTemplate npc = _filteredSuppoerter[i];
                int npcGroupCode = npc.npcGroupCode;

                Rs2.Protocol.CatalogData catalogData = account.getSupporterCatalogData(npcGroupCode);

                // A card counts as collected when catalog data exists and shows a reward when that
                // data's hasReward is non-zero.
                cardItem.updateCatalogContents(npc, (null != catalogData), ((null != catalogData) && (0 != catalogData.hasReward)));

                // Yields after every seventh card; with 20 supporters, cards 1–7, 8–14 and 15–20
                // are added over three frames.
                if ((i + 1) % 7 == 0)
                    yield return null;
            }
        }

        void doSelect(int index)
        {
            NpcTemplate npcTemplate = _filteredSuppoerter[index];

            // Groups without catalog data only get a warning, while owned ones open the view with
            // the current filters passed along.
            if (Singleton<Account>.instance.getSupporterCatalogData(npcTemplate.npcGroupCode) == null)
                MonoSingleton<CommonMessageBox>.instance.showOk(L10n.getText("txt_msg_warning_not_have_supporter"), null);
            else
                MonoSingleton<DialogMenuManager>.instance.openSupporterCatalogView(npcTemplate, _filterGrade, _filterRoleType);
        }

        /// <summary>
        /// Returns 0 for groups without catalog data, so they sort as having no reward.
        /// </summary>
        private byte hasSupporterCatalogReward(int supporterId)
        {
            Rs2.Protocol.CatalogData catalog = Singleton<Account>.instance.getSupporterCatalogData(supporterId);
            if (catalog == null)
                return 0;

            return catalog.hasReward;
        }

        /// <summary>
        /// Order: groups with a larger hasReward value first, then ascending role value, then
        /// descending npcGroupIndex, then descending group code.
        /// </summary>
        private int sortSupporters(NpcTemplate lhs, NpcTemplate rhs)
        {
            int diff = 0;

            byte lhsHasReward = hasSupporterCatalogReward(lhs.npcGroupCode);
            byte rhsHasReward = hasSupporterCatalogReward(rhs.npcGroupCode);

            // The bytes widen to int, so the result can be negative; for example, lhs 1 and rhs 0
            // gives -1, which puts lhs first.
            diff = rhsHasReward - lhsHasReward;
            if (diff != 0) return diff;

            diff = ((byte)lhs.roleType) - ((byte)rhs.roleType);
            if (diff != 0) return diff;

            diff = rhs.npcGroupIndex - lhs.npcGroupIndex;
            if (diff != 0) return diff;

            return rhs.npcGroupCode - lhs.npcGroupCode;
        }

        /// <summary>
        /// Picking the grade already in use only closes the popup; updateCatalog closes it after a
        /// real change.
        /// </summary>
        void setGradeFilter(ItemGrade.Value grade)
        {
            if (_filterGrade == grade)
            {
                guiLinker.filterPopup.SetActive(false);
                return;
            }

            _filterGrade = grade;

            runReposition = true;

            updateCatalog();
        }

        void setRoleTypeFilter(RoleType.Value role)
        {
            // Choosing the role already in use leaves the grid as it is.
            if (_filterRoleType == role)
                return;

            _filterRoleType = role;
            runReposition = true;

            if (null != _updateContentCoroutine)
            {
                StopCoroutine(_updateContentCoroutine);
                _updateContentCoroutine = null;
            }

            if (null != _createItemsCoroutine)
            {
                StopCoroutine(_createItemsCoroutine);
                _createItemsCoroutine = null;
            }

            updateCatalog();
        }

        #region gui_event_processor
        public void gevShowAll()        { setRoleTypeFilter(RoleType.Value.Boundary); }
        public void gevShowTankerType() { setRoleTypeFilter(RoleType.Value.tanker); }
        public void gevShowDealerType() { setRoleTypeFilter(RoleType.Value.dealer); }
        public void gevShowSupporterType() { setRoleTypeFilter(RoleType.Value.supporter); }

        public void gevOpenFilterPopup()
        {
            // Toggles the grade popup; a later grade choice closes it again.
            guiLinker.filterPopup.SetActive(!guiLinker.filterPopup.activeSelf);
        }

        public void gevFilterTotal() 
        { 
            // Invalid clears the grade filter, so groups of every grade are shown.
            setGradeFilter(ItemGrade.Value.Invalid);
        }

        public void gevFilterNormal()
        {
            setGradeFilter(ItemGrade.Value.Normal);
        }

        public void gevFilterMasterpiece()
        {
            setGradeFilter(ItemGrade.Value.Masterpiece);
        }

        public void gevFilterArtifact()
        {
            setGradeFilter(ItemGrade.Value.Artifact);
        }

        public void gevFilterLegend()
        {
            setGradeFilter(ItemGrade.Value.Legend);
        }

        public void gevFilterMythic()
        {
            setGradeFilter(ItemGrade.Value.Mythic);
        }
        #endregion

        [SerializeField]
        GameObject[] hideMythContent;
    }
}   // Rs2
