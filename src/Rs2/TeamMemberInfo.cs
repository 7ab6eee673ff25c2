/*
 * Drives one party slot in a party management dialog. It shows or hides a drag-drop card for the
 * slot's avatar and writes slot changes into SupporterManager for the party kind given to
 * setPartyType. Callers inject the open-list, refresh-list and load-avatar delegates before those
 * actions can do anything. registMember picks a branch by party type; each party branch checks
 * that the slot doesn't already hold the same code, updates the party, plays an equip or take-off
 * sound and calls the refresh delegate. Normal and raid parties are written at slot _index - 1,
 * while the two total war kinds use _index unchanged.
 */
using UnityEngine;

namespace Rs2
{
	public class TeamMemberInfo	: MonoBehaviour
	{
		#region members					
		[SerializeField] GameObject		selectArrow;
        [SerializeField] GameObject		selectedBorders;
		[SerializeField] UIToggle		toggleBtn;		
		[SerializeField] Transform		scaler;		
        [SerializeField] GameObject     plusIcon;
        [SerializeField] GameObject     humanIcon;

		/// <summary>
		/// Parameterless callback type used for both the open-list and refresh-list actions.
		/// </summary>
		public delegate void dTeamMemberInfoAction();		

		//--------------------------------------------------------------

		GameObject					_teamMemeberDragDropItemObject;
		/// <summary>
		/// Set by openCard and null until a card has been opened, which is why the level, state and
		/// focus updates below return early while it is null.
		/// </summary>
		TeamMemberDragDropItem		_teamMemberDragDropItem;

		DialogEquipment.dLoadSelectedAvatar	_loadSelectedAvatar;

        /// <summary>
        /// Serialized, so it can also come from the inspector; registMember uses it to choose which
        /// party is written.
        /// </summary>
        [SerializeField] PartyType _currentPartyType;

        dTeamMemberInfoAction	_openList;
		dTeamMemberInfoAction	_refreshList;		

        /// <summary>
        /// Slot number: normal and raid registration subtract 1 from it, total war registration
        /// uses it as is.
        /// </summary>
        [SerializeField] int    _index;
        /// <summary>
        /// DataCode.Value.Invalid while the slot shows no avatar.
        /// </summary>
        DataCode.Value 			_avatarCode;
		UIDragScrollView    	_dragScrollView;

		public DialogPartyManagement partyManagement;
        #endregion				

        #region gets & sets
        public int index
        {
            get
            {
                return _index;
            }            
        }

        public DataCode.Value avatarCode
        { 
            get
            {
                return _avatarCode;
            }
        }

        #endregion

        #region Unity events
        /// <summary>
        /// The arrow starts hidden and is shown by readyToInsert when a valid code is about to be
        /// placed.
        /// </summary>
        void	Awake()
		{
			selectArrow.SetActive(false);							
		}
        #endregion

        #region public functions			
		public	void	setPartyType(		PartyType					partyType					) 
		{
            _currentPartyType = partyType;

		}

		public	void	setOpenListAction(	dTeamMemberInfoAction		openListAction				)
		{
            _openList = openListAction;
		}

        public void setRefreshListAction(dTeamMemberInfoAction refreshListAction)
        {
            _refreshList = refreshListAction;
        }

        public	void	setLoadAvatarDelegate( DialogEquipment.dLoadSelectedAvatar loadSelectedAvatar ) 
		{
			_loadSelectedAvatar = loadSelectedAvatar;
		}

		/// <summary>
		/// Clears the arrow and stores the index first, then either opens a card and keeps the
		/// avatar's code, or marks the slot Invalid and hides the card.
		/// </summary>
		public	void	setAvatarCard( AvatarBase avatarBase, int index )
		{			
			activateArrow(false);
            _index = index;                

			if(null != avatarBase)
			{
				openCard(avatarBase);
				_avatarCode		= avatarBase.dataCode;				
			}
			else
			{
				_avatarCode		= DataCode.Value.Invalid;
                closeCard();
			}
		}		

		/// <summary>
		/// localScale is set outright, but the widget size is multiplied by its current size and
		/// rounded up. For example, width 101 at scale 0.85 becomes 86, and a second call shrinks
		/// it again.
		/// </summary>
		public	void	setScale(float scale)
		{
			scaler.localScale = new Vector3(scale, scale, 1);

			{
	            UIWidget		widget	= this.gameObject.GetComponent<UIWidget>();
	            widget.width		= Mathf.CeilToInt(widget.width	* scale);
	            widget.height		= Mathf.CeilToInt(widget.height	* scale);
            }
        }

        public void selectBG(bool isInventory)
        {
            plusIcon.SetActive(isInventory);
            humanIcon.SetActive(!isInventory);
        }

		/// <summary>
		/// Reuses an existing UIDragScrollView, so repeated calls don't stack components.
		/// </summary>
		public	void	addDragScrollView()
		{
			_dragScrollView	= this.gameObject.GetComponent<UIDragScrollView>();

			if(null == _dragScrollView) 
			{
				_dragScrollView	= this.gameObject.AddComponent<UIDragScrollView>();
			}
		}

		public void activateArrow(bool isSelectFromList)
		{						
			selectArrow.SetActive(isSelectFromList);
		}

		public void setToggle(bool state)
		{
			toggleBtn.Set(state, true);
		}

		public void readyToInsert(DataCode.Value avatarCode)
		{			
			// The arrow appears only for a valid pending code, and the toggle is cleared either
			// way.
			activateArrow(DataCode.isValid(avatarCode));
			setToggle(false);
		}

		public	void	setNormalPartyMember(int slot, DataCode.Value npcCode)
		{			
			Singleton<SupporterManager>.instance.updateNormalParty(slot, npcCode);

            // A code of 0 means the slot was emptied, so the take-off sound plays instead of the
            // equip sound.
            if (0 != npcCode)
			{
				MonoSingleton<AudioManager>.instance.playEffectSound("UI_Equip_001");
			}
			else
			{
				MonoSingleton<AudioManager>.instance.playEffectSound("UI_Take Off_001");
			}

            // Refresh runs after the manager update so the list shows the new party.
            if(null != _refreshList)
            {
                _refreshList();
            }
		}

		public	void	setRaidPartyMember(int slot, DataCode.Value npcCode)
		{						
			Singleton<SupporterManager>.instance.updateRaidParty(slot, npcCode);

			if(0 != npcCode)
			{
				MonoSingleton<AudioManager>.instance.playEffectSound("UI_Equip_001");
			}
			else
			{
				MonoSingleton<AudioManager>.instance.playEffectSound("UI_Take Off_001");
			}

			if(null != _refreshList)
			{
				_refreshList();
			}
		}


		/// <summary>
		/// The code is removed from the total war party data before it is written to the slot of
		/// the currently selected total war party type.
		/// </summary>
		public	void	setTotalWarPartyMember(int slot, DataCode.Value npcCode)
		{	
			SupporterManager	supporterManager = Singleton<SupporterManager>.instance;

			supporterManager.removeTotalWarPartyMember(npcCode);
			supporterManager.updateTotalWarParty(supporterManager.selectedTotalWarPartyType, slot, npcCode);

			// Unlike the normal and raid paths, emptiness is tested with DataCode.isValid rather
			// than a comparison with 0.
			if(DataCode.isValid(npcCode))
			{
				MonoSingleton<AudioManager>.instance.playEffectSound("UI_Equip_001");
			}
			else
			{	
				MonoSingleton<AudioManager>.instance.playEffectSound("UI_Take Off_001");
			}

			if(null != _refreshList)
			{
				_refreshList();
			}
		}

        public	void	setGuildTotalWarPartyMember(int slot, DataCode.Value npcCode)
		{
			SupporterManager	supporterManager = Singleton<SupporterManager>.instance;

			supporterManager.removeGuildTotalWarPartyMember(npcCode);
			supporterManager.updateGuildTotalWarParty(supporterManager.selectedGuildTotalWarPartyType, slot, npcCode);

            if (DataCode.isValid(npcCode))
			{
				MonoSingleton<AudioManager>.instance.playEffectSound("UI_Equip_001");
			}
			else
			{	
				MonoSingleton<AudioManager>.instance.playEffectSound("UI_Take Off_001");
			}

			if(null != _refreshList)
			{
				_refreshList();
			}
        }

		/// <summary>
		/// The code is stored before dispatch. The first matching party predicate wins, and a type
		/// matching none of the branches does nothing beyond storing the code.
		/// </summary>
		public	void	registMember(DataCode.Value supporterCode)
		{			
			_avatarCode = supporterCode;

			if(PartyDef.isNormalParty(_currentPartyType))
			{
				registSupporter();		
			}			
			else if(PartyDef.isRaidParty(_currentPartyType))
            {
				registRaidParty();
			}
            else if(PartyDef.isTotalWarParty(_currentPartyType))
			{
				registTotalWarParty();
			}
            else if(PartyDef.isGuildTotalWarParty(_currentPartyType))
			{
				registGuildTotalWarParty();
			}
			else if(_currentPartyType == PartyType.SupporterExpChange)
			{
				// The exp-change path only updates this card and asks partyManagement, which must
				// be assigned, to check the slot against other cards.
				Supporter supporter = Singleton<Account>.instance.getSupporter(supporterCode);

                setAvatarCard(supporter, _index);
                partyManagement.checkExpChangeSameCard(_index);
			}
		}

		public	void	loadSelectedAvatar()
		{
			if(null != _loadSelectedAvatar)
			{
				_loadSelectedAvatar(_avatarCode);
			}
		}

		public	void	updateAvatarLevel(AvatarBase avatarBase)
		{
			if(null == _teamMemberDragDropItem)
				return;

			_teamMemberDragDropItem.updateAvatarLevel(avatarBase);
		}

        public void updateSupporterState(AvatarBase avatarBase)
        {
            if (null == _teamMemberDragDropItem) return;
            if (null == avatarBase) return;

            _teamMemberDragDropItem.updateSupporterState(avatarBase);
        }

		public	void	focusAvatar(bool state)
		{
			if(_teamMemberDragDropItem != null)
				_teamMemberDragDropItem.focusAvatar(state);
		}

		public void resetAvatar()
        {
            setAvatarCard(null, _index);
        }

        #endregion

        #region private functions
        void	openCard(AvatarBase avatarBase)
		{			
			// Passes the scaler's current x scale and the party type so the card matches this
			// slot.
			_teamMemberDragDropItem = GUIObject.activate<TeamMemberDragDropItem>(ref _teamMemeberDragDropItemObject, "TeamMemberDragDropItem", this.transform);
			_teamMemberDragDropItem.setAvatarCard(avatarBase, this, scaler.localScale.x, _currentPartyType);
		}

		void	closeCard()
		{	
			// The card object is deactivated, not destroyed, and its reference stays in the field
			// that openCard passes by ref.
			if(null != _teamMemberDragDropItem)
			{
				_teamMemeberDragDropItemObject.SetActive(false);
			}
		}

		/// <summary>
		/// Returns false when there is no current party. Otherwise it is true when the slot is
		/// empty or holds a different code, so dropping the supporter already in slot 2 onto slot 2
		/// is skipped.
		/// </summary>
		bool	isValidNormalPartyPosition(int slot, DataCode.Value value)
		{			
			NormalParty party = Singleton<SupporterManager>.instance.getCurrentNormalParty();

			if(null == party)
				return false;

			Supporter	supporter	= party.getMember(slot);

			return null == supporter || value != supporter.dataCode;
		}

		bool	isValidRaidPartyPosition(int slot, DataCode.Value value)
		{			
			RaidParty party = Singleton<SupporterManager>.instance.getCurrentRaidParty();

			if(null == party)
				return false;

			Supporter	supporter	= party.getMember(slot);

			return null == supporter || value != supporter.dataCode;
		}

		bool	isValidTotalWarPartyPosition(int slot, DataCode.Value value)
		{			
			// The total war party is read through the RaidParty type.
			RaidParty party = Singleton<SupporterManager>.instance.getCurrentTotalWarParty();

			if(null == party)
				return false;

			Supporter	supporter	= party.getMember(slot);

			return null == supporter || value != supporter.dataCode;
		}

        bool isValidGuildTotalWarPartyPosition(int slot, DataCode.Value value)
        {
            RaidParty party = Singleton<SupporterManager>.instance.getCurrentGuildTotalWarParty();

            if (null == party)
                return false;

            Supporter supporter = party.getMember(slot);

            return null == supporter || value != supporter.dataCode;
        }

        void	registSupporter()
        {
            // With _index 3, this checks and writes party slot 2.
            if (!isValidNormalPartyPosition(_index - 1, _avatarCode)) return;
            setNormalPartyMember(_index - 1, _avatarCode);
        }

        void	registRaidParty()
        {
            if (!isValidRaidPartyPosition(_index - 1, _avatarCode)) return;
            setRaidPartyMember(_index - 1, _avatarCode);
        }

        void	registTotalWarParty()
        {
            // No offset here: _index 3 writes slot 3.
            if (!isValidTotalWarPartyPosition(_index, _avatarCode)) return;

            setTotalWarPartyMember(_index, _avatarCode);
        }

        void	registGuildTotalWarParty()
        {
            if (!isValidGuildTotalWarPartyPosition(_index, _avatarCode)) return;
            setGuildTotalWarPartyMember(_index, _avatarCode);
        }

        #endregion

        #region NGUI callback functions
        /// <summary>
        /// NGUI click handler that opens the selection list when a delegate has been set.
        /// </summary>
        public void gevSelectTeamMember()
        {
            if (_openList != null)
            {
                _openList();
            }
        }
		#endregion
	}
}
