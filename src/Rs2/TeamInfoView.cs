/*
 * Shows a team as a row of member cards, one TeamMemberInfo per transform in membersTransform.
 * Awake sizes the card arrays and caches the Account and SupporterManager singletons. After that,
 * open or setPageIndex must run to create the cards before any other method uses them, because the
 * array entries start out null. updateParty and selectParty store the party type and pick a fill
 * routine. Normal and raid parties put the account's active avatar in slot 0 and supporters from
 * slot 1 on, while total war and guild total war parties fill from slot 0.
 */
namespace Rs2 {
	using UnityEngine;

	public class TeamInfoView : MonoBehaviour {
		[SerializeField]
		private Transform[]				membersTransform;
		/// <summary>
		/// Holds the object each card lives on; a null entry marks a slot whose card has not been
		/// created yet, which setMembersInfo checks.
		/// </summary>
		private GameObject[]			_membersInfoObject;
		private TeamMemberInfo[]		_membersInfo;
		[SerializeField]
		private GameObject				supporters;
		private Account					_account;
		private SupporterManager		_supporterManager;
		private PartyType				_partyType;
		private int						_pageIndex;
		/// <summary>
		/// Scale multiplier used only for non-inventory cards; it defaults to 0, so setScale must
		/// run before setPageIndex creates the cards.
		/// </summary>
		private float					_cardScale;
		public int pageIndex					{ get { return _pageIndex; } }




		/// <summary>
		/// Both arrays take the length of membersTransform, so slot i in each maps to the same
		/// transform; their entries stay null until setMembersInfo runs.
		/// </summary>
		private void Awake() {
			int size;
			size = membersTransform.Length;
			this._membersInfo = new TeamMemberInfo[size];
			this._membersInfoObject = new GameObject[size];
			_account = Singleton<Account>.instance;
			_supporterManager = Singleton<SupporterManager>.instance;
		}

		/// <summary>
		/// Builds the cards in non-inventory mode, which uses _cardScale and adds drag scrolling.
		/// </summary>
		public void setPageIndex(int index) {
			this._pageIndex = index;
			setMembersInfo(false);
		}

		public void setScale(float scale) {
			this._cardScale = scale;
		}

		/// <summary>
		/// Builds the cards in inventory mode at a fixed scale of 0.62.
		/// </summary>
		public void open() {
			setMembersInfo(true);
		}

		/// <summary>
		/// Replaces only the card in slot 0.
		/// </summary>
		public void setOtherUserInfo(AvatarBase avatarBase) {
			_membersInfo[0].setAvatarCard(avatarBase, 0);
		}

		public void hideSupportersInfo(bool isHide) {
			supporters.SetActive(!isHide);
		}

		/// <summary>
		/// Each of these setters passes the same delegate to every card, so each one throws if
		/// called before the cards exist.
		/// </summary>
		public void setOpenSupporterListAction(TeamMemberInfo.dTeamMemberInfoAction openSupportersList) {
			int size = _membersInfo.Length;
			for (int i = 0; i < size; i++) {
				_membersInfo[i].setOpenListAction(openSupportersList);
			}
		}

		public void setRefreshMemberInfoListAction(TeamMemberInfo.dTeamMemberInfoAction refreshList) {
			int size = _membersInfo.Length;
			for (int i = 0; i < size; i++) {
				_membersInfo[i].setRefreshListAction(refreshList);
			}
		}

		public void setLoadAvatarDelegate(DialogEquipment.dLoadSelectedAvatar loadSelectedAvatar) {
			int size = _membersInfo.Length;
			for (int i = 0; i < size; i++) {
				_membersInfo[i].setLoadAvatarDelegate(loadSelectedAvatar);
			}
		}

		/// <summary>
		/// Normal and raid parties start at slot 1 because slot 0 holds the account's own active
		/// avatar, while total war kinds have no reserved slot; any other party type does nothing.
		/// </summary>
		public void readyToInsert(DataCode.Value avatarCode) {
			int size;
			if (PartyDef.isNormalParty(_partyType) || PartyDef.isRaidParty(_partyType)) {
				size = _membersInfo.Length;
				for (int i = 1; i < size; i++) {
					_membersInfo[i].readyToInsert(avatarCode);
				}
			} else if (PartyDef.isTotalWarParty(_partyType) || PartyDef.isGuildTotalWarParty(_partyType)) {
				size = _membersInfo.Length;
				for (int i = 0; i < size; i++) {
					_membersInfo[i].readyToInsert(avatarCode);
				}
			}
		}

		public void updateParty(PartyType partyType) {
			_partyType = partyType;
			if (PartyDef.isNormalParty(_partyType)) {
				updateNormalParty();
			} else if (PartyDef.isRaidParty(_partyType)) {
				updateRaidParty();
			} else if (PartyDef.isTotalWarParty(_partyType)) {
				updateTotalWarParty();
			} else if (PartyDef.isGuildTotalWarParty(_partyType)) {
				updateGuildTotalWarParty();
			}
		}

		/// <summary>
		/// Same as updateParty, except that total war and guild total war parties also report the
		/// selection to the supporter manager once the cards are filled.
		/// </summary>
		public void selectParty(PartyType partyType) {
			_partyType = partyType;
			if (PartyDef.isNormalParty(_partyType)) {
				updateNormalParty();
			} else if (PartyDef.isRaidParty(_partyType)) {
				updateRaidParty();
			} else if (PartyDef.isTotalWarParty(_partyType)) {
				selectTotalWarParty();
			} else if (PartyDef.isGuildTotalWarParty(_partyType)) {
				selectGuildTotalWarParty();
			}
		}

		/// <summary>
		/// Always reads the current normal party, whatever _partyType holds; member i maps to slot
		/// i + 1. With 4 slots and 5 members, members 0 to 2 go to slots 1 to 3 and members 3 and 4
		/// are skipped.
		/// </summary>
		public void updateMembersLevel() {
			NormalParty normalParty;
			Supporter[] members;
			int size;
			if (null != _membersInfo[0]) {
				_membersInfo[0].updateAvatarLevel(_account.activeAvatar);
			}
			normalParty = _supporterManager.getCurrentNormalParty();
			members = normalParty.getMembers();
			size = _membersInfo.Length;
			for (int i = 0; i < members.Length; i++) {
				// The bounds test runs before the null check indexes _membersInfo[i + 1], so a
				// member list longer than the slot count is skipped.
				if (i + 1 < size && null != _membersInfo[i + 1]) {
					_membersInfo[i + 1].updateAvatarLevel(members[i]);
				}
			}
		}

		/// <summary>
		/// Sets the party type on every card first, then updates states with the same slot offset
		/// used when the party was filled: shifted by one for normal and raid, unshifted for total
		/// war kinds.
		/// </summary>
		public void updateMembersState(PartyType partyType) {
			int size;
			for (int i = 0; i < _membersInfo.Length; i++) {
				_membersInfo[i].setPartyType(partyType);
			}
			size = _membersInfo.Length;
			if (PartyDef.isNormalParty(partyType)) {
				NormalParty normalParty = _supporterManager.getNormalParty(partyType);
				Supporter[] rawDatas = normalParty.getMembers();
				for (int i = 0; i < rawDatas.Length; i++) {
					if (i + 1 < size) {
						_membersInfo[i + 1].updateSupporterState(rawDatas[i]);
					}
				}
			} else if (PartyDef.isRaidParty(partyType)) {
				RaidParty raidParty = _supporterManager.getRaidParty(partyType);
				Supporter[] rawDatas = raidParty.getMembers();
				for (int i = 0; i < rawDatas.Length; i++) {
					if (i + 1 < size) {
						_membersInfo[i + 1].updateSupporterState(rawDatas[i]);
					}
				}
			} else if (PartyDef.isTotalWarParty(partyType)) {
				RaidParty totalWarParty = _supporterManager.getTotalWarParty(partyType);
				Supporter[] rawDatas = totalWarParty.getMembers();
				for (int i = 0; i < rawDatas.Length; i++) {
					if (i < size) {
						_membersInfo[i].updateSupporterState(rawDatas[i]);
					}
				}
			} else if (PartyDef.isGuildTotalWarParty(partyType)) {
				RaidParty guildTotalWarParty = _supporterManager.getGuildTotalWarParty(partyType);
				Supporter[] rawDatas = guildTotalWarParty.getMembers();
				for (int i = 0; i < rawDatas.Length; i++) {
					if (i < size) {
						_membersInfo[i].updateSupporterState(rawDatas[i]);
					}
				}
			}
		}

		public void focusAvatar(DataCode.Value avatarCode) {
			int size = _membersInfo.Length;
			for (int i = 0; i < size; i++) {
				// Every card is called, so the cards whose avatarCode matches get focus and all
				// others lose it.
				_membersInfo[i].focusAvatar(_membersInfo[i].avatarCode == avatarCode);
			}
		}

		private void updateNormalParty() {
			int size;
			NormalParty normalParty;
			Supporter[] members;
			for (int i = 0; i < _membersInfo.Length; i++) {
				_membersInfo[i].setPartyType(_partyType);
			}
			size = _membersInfo.Length;
			// Slot 0 always shows the active avatar here, so supporters shift up: member i goes to
			// slot i + 1, with i + 1 passed as its position.
			_membersInfo[0].setAvatarCard(_account.activeAvatar, 0);
			normalParty = _supporterManager.getNormalParty(_partyType);
			members = normalParty.getMembers();
			for (int i = 0; i < members.Length; i++) {
				if (i + 1 < size) {
					_membersInfo[i + 1].setAvatarCard(members[i], i + 1);
				}
			}
		}

		private void updateRaidParty() {
			int size;
			RaidParty raidParty;
			Supporter[] members;
			for (int i = 0; i < _membersInfo.Length; i++) {
				_membersInfo[i].setPartyType(_partyType);
			}
			size = _membersInfo.Length;
			// Same layout as updateNormalParty, but read from the raid party.
			_membersInfo[0].setAvatarCard(_account.activeAvatar, 0);
			raidParty = _supporterManager.getRaidParty(_partyType);
			members = raidParty.getMembers();
			for (int i = 0; i < members.Length; i++) {
				if (i + 1 < size) {
					_membersInfo[i + 1].setAvatarCard(members[i], i + 1);
				}
			}
		}

		/// <summary>
		/// With no reserved avatar slot, member i goes straight to slot i, and members beyond the
		/// slot count are dropped.
		/// </summary>
		private void updateTotalWarParty() {
			int size;
			RaidParty raidParty;
			Supporter[] members;
			for (int i = 0; i < _membersInfo.Length; i++) {
				_membersInfo[i].setPartyType(_partyType);
			}
			size = _membersInfo.Length;
			raidParty = _supporterManager.getTotalWarParty(_partyType);
			members = raidParty.getMembers();
			for (int i = 0; i < members.Length; i++) {
				if (i < size) {
					_membersInfo[i].setAvatarCard(members[i], i);
				}
			}
		}

		private void selectTotalWarParty() {
			updateTotalWarParty();
			// The cards are filled before the manager records the selection.
			_supporterManager.selectTotalWarParty(_partyType);
		}

		private void updateGuildTotalWarParty() {
			int size;
			RaidParty raidParty;
			Supporter[] members;
			for (int i = 0; i < _membersInfo.Length; i++) {
				_membersInfo[i].setPartyType(_partyType);
			}
			size = _membersInfo.Length;
			raidParty = _supporterManager.getGuildTotalWarParty(_partyType);
			members = raidParty.getMembers();
			for (int i = 0; i < members.Length; i++) {
				if (i < size) {
					_membersInfo[i].setAvatarCard(members[i], i);
				}
			}
		}

		private void selectGuildTotalWarParty() {
			updateGuildTotalWarParty();
			_supporterManager.selectGuildTotalWarParty(_partyType);
		}

		private void setMembersInfo(bool isInventory) {
			int size;
			bool isNewSlot;
			size = membersTransform.Length;
			for (int i = 0; i < size; i++) {
				// Captured before activate fills the slot through ref, so it tells whether this
				// call created the object.
				isNewSlot = null == _membersInfoObject[i];
				_membersInfo[i] = GUIObject.activate<TeamMemberInfo>(ref _membersInfoObject[i], "TeamMemberBase", membersTransform[i]);
				// An existing object ends the whole method rather than just this slot, so scale,
				// drag scrolling and background are applied only while new objects are being
				// created.
				if (!isNewSlot) {
					return;
				}
				if (isInventory) {
					_membersInfo[i].setScale(0.62f);
				} else {
					// Non-inventory cards get the configurable scale and drag scrolling.
					_membersInfo[i].setScale(1f * _cardScale);
					_membersInfo[i].addDragScrollView();
				}
				// The background choice follows the same inventory flag as the scale.
				_membersInfo[i].selectBG(isInventory);
			}
		}
	}
}
