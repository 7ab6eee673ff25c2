/*
 * Shows the player's prefix scroll inventory as a scrollable grid and lets them either attach a
 * scroll to a character (sell mode) or pick scrolls of one grade for a rank-up field (rank-up
 * mode). Opening or refreshing goes through getPrefixInventoryData or initInventory into
 * updateInventory, which restarts the updatePrefixList coroutine to rebuild _scrollList and the
 * grid slots. Clicks toggle positions in _selectedPrefixes and mirror them into the
 * PrefixRankUpField, while grade blocking keeps the choices to a single non-Legend grade.
 * setDialogEquipment must be called before any refresh, because updateInventory always calls into
 * _dialogEquipment.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rs2.Protocol;

namespace Rs2
{
    public class PrefixRankUp : MonoBehaviour
    {
        [SerializeField] UIScrollView scrollView;                // 슬롯을 담고 있는 스크롤
        [SerializeField] GridController gridController;          // 실제로 동적생성되는 그리드
        [SerializeField] GridController emptyGridController;     // 더미 그리드 (없을때 생성)
        [SerializeField] UIDragScrollView scrollViewDragger;     // 스크롤바 스크롤을 위해 사용하는 버튼
        [SerializeField] GameObject filterPopup;                 // 접두사 필터 팝업
        [SerializeField] UILabel      filterLabel;               // 접두사 필터 텍스트
        [SerializeField] UILabel      itemCount;                 // 현재 갯수/최대 갯수를 나타내는 라벨
        [SerializeField] UILabel      emptyItemLabel;            // 접두사 데이터가 없을 시 표시할 문자열
        [SerializeField] UIButton     openRankUpButton;          // 접두사 랭크업 팝업을 열기위한 버튼 
        [SerializeField] string       enableButtonSprite;        // 활성화 된 상태의 접두사 팝업 열기 버튼 스프라이트 이름   
        [SerializeField] string       disableButtonSpirte;       // 비활성화 된 상태의 접두사 팝업 열기 버튼 스프라이트 이름

        /// <summary>
        /// Invalid means no filter, so every grade is listed.
        /// </summary>
        PrefixData.Grade         _filterGrade               = PrefixData.Grade.Invalid;
        List<ScrollSlot>        _scrollList = new List<ScrollSlot>();                    // 접두사 어빌리티 목록
        DialogEquipment         _dialogEquipment;               // 관리 UI (캐릭터 창, 교체, etc...)
        PrefixRankUpField       _prefixRankUpField;             // 접두사 랭크업 UI
        PrefixListSelectMode    _selectMode;                    // 어떠한 형식으로 접두사 리스트를 보여줄 지 설정 판매, 랭크업
        /// <summary>
        /// Holds positions in _scrollList rather than item ids, so it is only valid until the list
        /// is rebuilt; refreshes and filter changes clear it for that reason.
        /// </summary>
        List<int>               _selectedPrefixes = new List<int>();              // 현재 선택된 접두사 슬롯 인덱스
        /// <summary>
        /// Advances by one on each tutorialAddPrefixScroll call, so successive calls select
        /// successive list positions.
        /// </summary>
        int                     tutorialCompositeIndex;         // 튜토리얼 진행 중 추가할 접두사 인덱스
        Coroutine               _updatePrefixListCoroutine;     // 실행중인 스크롤 리스트 코루틴

        public PrefixData _selectAttachdata { get; private set; }    // 현재 특수 장착 목록에서 선택한 접두사

        public void openPrefixInventory()
        {
            getPrefixInventoryData();
        }

        /// <summary>
        /// Clears the selection indices without touching the rank-up field, then rebuilds in
        /// rank-up mode.
        /// </summary>
        public void refreshPrefixInventory()
        {
            _selectMode = PrefixListSelectMode.RankUp;

            _selectedPrefixes.Clear();

            initInventory();
        }

        /// <summary>
        /// Returns to sell mode and re-enables every slot, which also deselects everything and
        /// unlocks the open button.
        /// </summary>
        public void closeRankUpField()
        {
            _selectMode = PrefixListSelectMode.Sell;
            releaseAllGrades();
        }

        public void removeSelectedScroll(int index)
        {
            removePrefixScroll(index);
        }

        public void setDialogEquipment( DialogEquipment dialogEquipment )
        {
            _dialogEquipment = dialogEquipment;
        }

        bool isPlayingTutorial
        {
            get
            {
                return MonoSingleton<TutorialManager>.hasInstance() && MonoSingleton<TutorialManager>.instance.isPlaying( TutorialCategory.prefixComposite );
            }
        }

        /// <summary>
        /// Selects the next list entry for the tutorial and scrolls so it is visible. For example,
        /// with index 0 and 10 entries the vertical drag amount is (0+2)/10 = 0.2.
        /// </summary>
        public void tutorialAddPrefixScroll()
        {
            if ( !isPlayingTutorial )
            {
                return;
            }

            addPrefixScroll( tutorialCompositeIndex );

            float dragAmount = (float)(tutorialCompositeIndex+2) / (float)_scrollList.Count;

            scrollView.SetDragAmount( 0,dragAmount,false );

            tutorialCompositeIndex++;
        }

        /// <summary>
        /// Only rebuilds when the object is active in the hierarchy; it refreshes the inventory's
        /// new-item marks first so updatePrefixList reads current isNew flags.
        /// </summary>
        void initInventory()
        {
            if ( !gameObject.activeInHierarchy )
            {
                return;
            }

            Singleton<Account>.instance.prefixInventory.updateNewItems();

            updateInventory( true );
        }

        /// <summary>
        /// A clean inventory is rebuilt at once. A dirty one is fetched from the server when
        /// online, with initInventory as the callback, and rebuilt from local data when offline.
        /// </summary>
        void getPrefixInventoryData()
        {
            if ( !Singleton<Account>.instance.prefixInventory.isDirty )
            {
                updateInventory( true );

                return;
            }

            if ( MonoSingleton<GameManager>.instance.isOnline )
            {
                MonoSingleton<ContentManager>.instance.reqGetPrefixScrollList(initInventory);
            }
            else
            {
                initInventory();
            }
        }

        /// <summary>
        /// Any rebuild still running is stopped before a new one starts, so two coroutines never
        /// fill the same grids. The update parameter is not read.
        /// </summary>
        public void updateInventory(bool update = true)
        {
            if ( !gameObject.activeSelf )
            {
                return;
            }

            filterLabel.text = Colors.makeColorNGUIText(PrefixData.getText(_filterGrade), Colors.getPrefixGradeColor(_filterGrade));

            filterPopup.SetActive(false);

            if ( _updatePrefixListCoroutine != null )
            {
                StopCoroutine( _updatePrefixListCoroutine );
                
                _updatePrefixListCoroutine = null;
            }

            _updatePrefixListCoroutine = StartCoroutine( updatePrefixList() );

            _dialogEquipment.updateCharacterSlot();
        }

        IEnumerator updatePrefixList()
        {
            // Both grids are emptied and one frame is awaited so the removed slots are gone before
            // new ones are added.
            gridController.removeAllItem();
            emptyGridController.removeAllItem();

            yield return null;

            _scrollList.Clear();

            PrefixInventory inventory = Singleton<Account>.instance.prefixInventory;
            PrefixData[] prefixes = null;

            // During the prefix composite tutorial the list comes from tutorial input codes
            // instead of the real inventory.
            if ( isPlayingTutorial )
            {
                prefixes = getPrefixesForTutorial();
            }
            else
            {
                prefixes = inventory.getScrollsData();
            }

            int count = prefixes.Length;

            for ( int i = 0; i < count; ++i )
            {
                PrefixData data = prefixes[i];

                // The grade filter decides which entries get a slot, but isNew below is still set
                // on every entry, filtered or not.
                if ( _filterGrade == PrefixData.Grade.Invalid || data.prefixGrade == _filterGrade )
                {
                    ScrollSlot newSlot = new ScrollSlot();

                    newSlot.prefixData = data;

                    _scrollList.Add( newSlot );
                }

                data.isNew = inventory.isNewItemKey(data.itemId);
            }

            // List.Sort is not stable, so entries that compare equal may come out in any order.
            _scrollList.Sort( sortScrolls );

            this.scrollViewDragger.scrollView = this.scrollView;

            int possibleAmount = inventory.getPossiblePrefixAmount();

            // The count shows all prefixes in the inventory, not only those passing the filter,
            // against the slot capacity.
            this.itemCount.text = string.Format("{0}/{1}", prefixes.Length, possibleAmount);

            // The placeholder grid gets one empty slot per capacity unit, and the real grid is
            // moved onto it so the filled slots cover the first placeholders.
            for ( int i = 0; i < possibleAmount; ++i )
            {
                emptyGridController.addItem(false);
            }
            
            emptyGridController.reposition();

            gridController.transform.localPosition = emptyGridController.transform.localPosition;

            if ( _scrollList != null && _scrollList.Count > 0 )
            {
                createItems();

                this.emptyItemLabel.text = string.Empty;
            }
            else
            {
                this.emptyItemLabel.text = L10n.getText( "txt_ui_inventory_no_prefix" );
            }

            // The scroll is reset first and then any saved scroll amount is reapplied, so a
            // rebuild keeps the player's scroll position when that component exists.
            scrollView.ResetPosition();

            var scroll = this.scrollView.GetComponent<SaveScrollAmount>();

            if ( null != scroll )
            {
                scroll.applySavedScrollAmount(true);
            }

            // In rank-up mode the rebuild drops any selection and disables Legend slots, and the
            // open button stays locked while the field is open.
            if ( _selectMode == PrefixListSelectMode.RankUp )
            {
                blockLastGradeScrolls();
            }

            lockOpenMenuBtn(_selectMode == PrefixListSelectMode.RankUp);
        }

        /// <summary>
        /// Each slot is named with its list position, shown with its data and wired for attach and
        /// click events. eventItemClick uses the index it receives as a position in _scrollList, so
        /// grid order must match list order.
        /// </summary>
        void createItems()
        {
            int count = _scrollList.Count;

            for ( int i = 0; i < count; ++i )
            {
                GameObject slotObject = gridController.addItem(false);
                slotObject.name = string.Format("{0}_{1}", slotObject.name, i);
                _scrollList[i].prefixItemSlot = slotObject.GetComponent<PrefixItemSlot>();
                _scrollList[i].prefixItemSlot.updateData(_scrollList[i].prefixData);
                _scrollList[i].prefixItemSlot.eventAttach += attachScroll;

                GridItemClick gridClick = slotObject.GetComponent<GridItemClick>();
                gridClick.eventClicked += eventItemClick;
            }

            gridController.reposition();
        }
        
        /// <summary>
        /// Clicks only matter in rank-up mode; deactivated slots are ignored and active ones toggle
        /// between selected and unselected.
        /// </summary>
        void eventItemClick(int index)
        {
            if( _selectMode == PrefixListSelectMode.RankUp )
            {
                if ( !_scrollList[index].prefixItemSlot.isActivated )
                {
                    return;
                }

                if ( _selectedPrefixes.Contains( index ) )
                {
                    removePrefixScroll( index );
                }
                else
                {
                    addPrefixScroll( index );
                }
            }
        }

        /// <summary>
        /// Removing the last selection restores the default rank-up blocking, so every non-Legend
        /// grade can be picked again.
        /// </summary>
        void removePrefixScroll( int index )
        {
            _selectedPrefixes.Remove( index );

            _scrollList[index].prefixItemSlot.selectScroll( false );

            if ( _selectedPrefixes.Count == 0 )
            {
                blockLastGradeScrolls();
            }

            _prefixRankUpField.removeItem( index );
        }

        /// <summary>
        /// The first selection locks the grade to that scroll's grade. This happens before the
        /// full-field check, so blocking applies even if the field has no room and nothing is
        /// selected.
        /// </summary>
        void addPrefixScroll( int index )
        {
            if ( _selectedPrefixes.Count == 0 )
            {
                blockOtherGradeScrolls( _scrollList[index].prefixData.prefixGrade );
            }

            // getEmptyIndex returning -1 means the rank-up field is full, and the click is
            // ignored.
            if( _prefixRankUpField.getEmptyIndex() == -1 )
            {
                return;
            }

            _scrollList[index].prefixItemSlot.selectScroll( true );
            
            _selectedPrefixes.Add( index );

            _prefixRankUpField.setItem( index, _scrollList[index].prefixData );
        }

        /// <summary>
        /// Needs _prefixRankUpField whenever there are selections; selections are only made through
        /// addPrefixScroll, which already uses the field.
        /// </summary>
        void deselectAllPrefixes()
        {
            int count = _scrollList.Count;
            for ( int i = 0; i < count; ++i )
            {
                _scrollList[i].prefixItemSlot.selectScroll( false );
            }

            int amount = _selectedPrefixes.Count;

            for ( int i = 0; i < amount; ++i )
            {
                _prefixRankUpField.removeItem( _selectedPrefixes[i] );
            }

            _selectedPrefixes.Clear();
        }

        /// <summary>
        /// Leaves active only slots whose grade equals the given grade and is not Legend. Picking a
        /// Normal scroll, for example, disables every Masterpiece, Artifact and Legend slot.
        /// </summary>
        void blockOtherGradeScrolls( PrefixData.Grade grade )
        {
            int count = _scrollList.Count;

            for (int i = 0; i < count; ++i)
            {
                ScrollSlot scrollSlot = _scrollList[i];

                if ( scrollSlot.prefixData.prefixGrade != grade )
                {
                    scrollSlot.prefixItemSlot.activateScroll(false);
                    continue;
                }

                if ( scrollSlot.prefixData.prefixGrade == PrefixData.Grade.Legend )
                {
                    scrollSlot.prefixItemSlot.activateScroll( false );
                    continue;
                }

                scrollSlot.prefixItemSlot.activateScroll(true);
            }
        }

        /// <summary>
        /// Default rank-up state: no selection, every slot active except Legend ones, and the open
        /// button locked.
        /// </summary>
        void blockLastGradeScrolls()
        {
            deselectAllPrefixes();

            int count = _scrollList.Count;

            for (int i = 0; i < count; ++i)
            {
                if ( _scrollList[i].prefixData.prefixGrade == PrefixData.Grade.Legend )
                {
                    _scrollList[i].prefixItemSlot.activateScroll(false);
                    continue;
                }

                _scrollList[i].prefixItemSlot.activateScroll(true);
            }

            lockOpenMenuBtn( true );
        }

        /// <summary>
        /// Selections are dropped before re-enabling, because the indices they hold would not match
        /// a rebuilt list.
        /// </summary>
        void releaseAllGrades()
        {
            int count = _scrollList.Count;

            deselectAllPrefixes();

            for ( int i = 0; i < count; ++i )
            {
                _scrollList[i].prefixItemSlot.activateScroll( true );
            }

            lockOpenMenuBtn( false );
        }

        /// <summary>
        /// Asks for confirmation with the sale price filled into the text, and sends the sell
        /// request only on Yes.
        /// </summary>
        void sellScroll( PrefixData prefixData )
        {
            MonoSingleton<CommonMessageBox>.instance.showYesNo( string.Format(L10n.getText("txt_prefix_sell"), prefixData.getPrefixPrice), messageBoxAction =>
            {
                if (messageBoxAction == MessageBoxAction.Yes)
                {
                    MonoSingleton<ContentManager>.instance.reqSellPrefix( this, prefixData.itemId );
                }
            } );
        }

        /// <summary>
        /// Removes the sold scroll from the local inventory by its uid and rebuilds the list.
        /// </summary>
        public void showSellResult( PrefixSellResult result )
        {
            Singleton<Account>.instance.prefixInventory.removeScroll( (ulong)result.uid );

            initInventory();
        }

        /// <summary>
        /// Only works in sell mode. The chosen data is kept in _selectAttachdata and the character
        /// slots show their attach effect.
        /// </summary>
        void attachScroll( PrefixData data )
        {
            if (_selectMode == PrefixListSelectMode.RankUp)
            {
                return;
            }

            _dialogEquipment.enableCharacterSlotAttachEffect(true);

            _selectAttachdata = data;
        }

        /// <summary>
        /// Order: equipped first, then new, then higher grade, then higher prefix code, then higher
        /// blessed type.
        /// </summary>
        int sortScrolls( ScrollSlot lhs, ScrollSlot rhs )
        {
            if ( lhs.prefixData.isEquipped && !rhs.prefixData.isEquipped )
            {
                return -1;
            }

            if ( !lhs.prefixData.isEquipped && rhs.prefixData.isEquipped )
            {
                return 1;
            }

            return compareIsNew( lhs.prefixData, rhs.prefixData );
        }

        /// <summary>
        /// Two new entries compare equal here, so grade, code and blessed type only order entries
        /// that are both not new.
        /// </summary>
        int compareIsNew( PrefixData lhs, PrefixData rhs )
        {
            if(lhs.isNew && rhs.isNew)
            {
                return 0;
            }
            if(lhs.isNew && !rhs.isNew)
            {
                return -1;
            }
            if (!lhs.isNew && rhs.isNew)
            {
                return 1;
            }
            return compareGrade( lhs, rhs );   
        }

        int compareGrade( PrefixData lhs, PrefixData rhs )
        {
            if ( lhs.grade > rhs.grade )
            {
                return -1;
            }

            if ( lhs.grade < rhs.grade )
            {
                return 1;
            }
            
            return compareIndex( lhs, rhs );
        }

        int compareIndex( PrefixData lhs, PrefixData rhs )
        {
            if((int)lhs.prefixCode > (int)rhs.prefixCode)
            {
                return -1;
            }
            if ((int)lhs.prefixCode < (int)rhs.prefixCode)
            {
                return 1;
            }

            return compareBlessed( lhs, rhs );
        }

        /// <summary>
        /// Higher blessed type first. For example, lhs 1 and rhs 3 give 2, so lhs sorts after rhs.
        /// </summary>
        int compareBlessed( PrefixData lhs, PrefixData rhs )
        {
            return rhs.blessedType - lhs.blessedType;
        }

        /// <summary>
        /// Buys one more prefix inventory expansion unless the maximum count is already reached.
        /// </summary>
        public void gevBuyInvenSlot()
        {
            Account account = Singleton<Account>.instance;
            
            // 최대 확장 갯수를 초과하지 못하도록
            if ( account.prefixExpansionItemCount == PropertyTable.equiExpandMaxCount )
            {
                MonoSingleton<CommonMessageBox>.instance.showOk( L10n.getText("txt_ui_extension_max"), null );
                return;
            }
            
            // The price grows with each expansion. For example, with a ratio of 50 and two
            // expansions already bought, the cost is 50 × 3 = 150 cash.
            uint expandCost = PropertyTable.costPrefixExpandRatio * (account.prefixExpansionItemCount + 1);

            MonoSingleton<CommonPayBox>.instance.purchaseTextOnly( PaymentMethod.Cash, expandCost, L10n.getText("txt_ui_purchase_prefix_extention"), L10n.getText("txt_ui_prefix case_extension"), (PaymentMessageBoxAction clickedType) =>
            {
                if ( PaymentMessageBoxAction.PurchaseOk == clickedType )
                {
                    MonoSingleton<ContentManager>.instance.expandPrefixInvnetory( this, expandCost );
                }
            }, null );
        }

        /// <summary>
        /// Picking the current grade just closes the popup. A new grade drops the selection,
        /// because list positions change, and then rebuilds.
        /// </summary>
        void setGradeFilter( PrefixData.Grade grade )
        {
            if ( _filterGrade == grade )
            {
                filterPopup.SetActive( false );

                return;
            }

            _filterGrade = grade;

            releaseAllGrades();

            updateInventory();
        }

        /// <summary>
        /// Locking grays the label on the button's first child, swaps in the disabled sprite, and
        /// turns off both the button and its collider so clicks cannot reach it.
        /// </summary>
        void lockOpenMenuBtn( bool btnLock )
        {
            Transform labelTransform = openRankUpButton.transform.GetChild(0);

            if ( null != labelTransform )
            {
                UILabel label = labelTransform.GetComponent<UILabel>();

                if ( label != null )
                {
                    label.color = !btnLock ? Color.white : Color.gray;
                }
            }

            if( !btnLock )
            {
                openRankUpButton.normalSprite = enableButtonSprite;
            }
            else
            {
                openRankUpButton.normalSprite = disableButtonSpirte;
            }

            openRankUpButton.enabled = !btnLock;

            openRankUpButton.GetComponent<Collider>().enabled = !btnLock;
        }

        /// <summary>
        /// Builds one PrefixData per tutorial input code, using the list position as its item id.
        /// </summary>
        PrefixData[] getPrefixesForTutorial()
        {
            List<PrefixData> prefixes = new List<PrefixData>();

            if( !MonoSingleton<TutorialController>.hasInstance() )
            {
                return null;
            }

            var codes = MonoSingleton<ContentManager>.instance.getInputDataCodes( TutorialCategory.prefixComposite );

            for(int i = 0, count = codes.Length; i < count;++i )
            {
                prefixes.Add( new PrefixData( codes[i], (ulong)i, 0 ) );
            }

            return prefixes.ToArray();
        }

        #region Event Callbacks

        /// <summary>
        /// Opens the rank-up field through the dialog and keeps it for setItem and removeItem
        /// calls, then starts in the default rank-up blocking state with attach effects off.
        /// </summary>
        public void gevOpenRankUp()
        {
            _prefixRankUpField = _dialogEquipment.openRankUpField();

            _selectMode = PrefixListSelectMode.RankUp;

            blockLastGradeScrolls();

            _dialogEquipment.enableCharacterSlotAttachEffect(false);
        }

        /// <summary>
        /// Toggles the filter popup; setGradeFilter and updateInventory close it.
        /// </summary>
        public void gevOpenFilterPopup()
        {
            filterPopup.SetActive(!filterPopup.activeSelf);
        }

        public void gevFilterTotal()
        {
            setGradeFilter( PrefixData.Grade.Invalid );
        }

        public void gevFilterNormal()
        {
            setGradeFilter(PrefixData.Grade.Normal);
        }

        public void gevFilterMasterpiece()
        {
            setGradeFilter(PrefixData.Grade.Masterpiece);
        }

        public void gevFilterArtifact()
        {
            setGradeFilter(PrefixData.Grade.Artifact);
        }

        public void gevFilterLegend()
        {
            setGradeFilter(PrefixData.Grade.Legend);
        }
        #endregion
    }
}
