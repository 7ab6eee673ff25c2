/*
 * Shows the avatar cards of one raid party and edits its members through SupporterManager, which
 * holds the party data. Every edit or party switch ends in updateContents, which rereads the
 * party, marks it selected and redraws each slot card. A supporter code passed to ready stays
 * pending in _registSupporter across party switches and re-enables until a member is set or
 * released.
 */
namespace Rs2
{
	using UnityEngine;

	// 레이드에 나갈수 있는 팀 구성 화면
	public class DialogRaidParty : MonoBehaviour
	{
		public delegate void dChangeSelectMode();		// 조력자 선택 리스트로 변경
		public delegate void dOpenDetailView(DataCode.Value supporterCode);		// 선택한 조력자의 세부 칸으로 이동

		// 아바타 카드 참조
		[SerializeField]
		private Transform[]		transformAvatarCard;

		// 멤버 카드 오브젝트 배열
		private GameObject[]	_avatarCardObject;

		// 멤버 카트 프리팹
		private AvatarCard[]	_avatarCard;

		// 리스트화면으로 이동
		public dChangeSelectMode	selectFromList;
		public dChangeSelectMode	showDetailView;
		public dOpenDetailView		openDetailView;

		/// <summary>
		/// Pending supporter code; Invalid means nothing is waiting.
		/// </summary>
		private DataCode.Value _registSupporter = DataCode.Value.Invalid;
		// 현재 파티 타입
		private PartyType _currentParty;

		public void OnEnable() {
			// Shows the party type the manager currently has selected each time this screen is
			// enabled.
			setGroup( Singleton<SupporterManager>.instance.selectedRaidPartyType, _registSupporter );
		}

		// 파티 맴버 리스트 카드 준비
		public void ready( DataCode.Value supporterCode ) {
			_registSupporter = supporterCode;

			// An invalid code still overwrites the pending value, but the cards are not redrawn.
			if( !DataCode.isValid( supporterCode ) )
				return;

			setGroup( _currentParty, _registSupporter );
		}

		// 파티를 선택해 보여준다
		public void setGroup( PartyType party, DataCode.Value npcCode = DataCode.Value.Invalid ) {
			_currentParty = party;

			updateContents( _currentParty );
		}

		// 파이 갱신
		public void resetParty() {
			updateContents( _currentParty );
		}

		// 팀 맴버 조력자 갱신
		private void updateContents( PartyType party ) {
			var supporterManager = Singleton<SupporterManager>.instance;
			var partyList = supporterManager.getRaidParty( party );
			supporterManager.selectRaidParty( party, null, "Raid Party" );
			var partyMembers = partyList.getMembers ();

			// The card arrays are built once, sized by the number of slot transforms, and are
			// reused on later calls.
			if( _avatarCard == null ) {
				int count = transformAvatarCard.Length;
				_avatarCardObject = new GameObject[ count ];
				_avatarCard = new AvatarCard[ count ];
			}

			// Assumes the party has no more members than there are slot transforms; otherwise
			// transformAvatarCard[i] goes out of range.
			for( int i = 0; i < partyMembers.Length; ++i ) {
				Supporter member = partyMembers [ i ];

				// Empty slots are hidden rather than drawn blank.
				transformAvatarCard [ i ].gameObject.SetActive ( member != null );

				if( member != null ) {
					_avatarCard [ i ] = GUIObject.activate<AvatarCard> ( ref _avatarCardObject [ i ], "AvatarCard", transformAvatarCard [ i ] );
					_avatarCard [ i ].updateSupporterContents( member.npcTemplate, member, true );
				}
			}
		}

		// 같은 조력자가 이미 있는 자리가 아니면 추가 가능함
		private bool isVaildPosition( PartyType party, int slotIndex, DataCode.Value value ) {
			var currentParty = Singleton<SupporterManager>.instance.getRaidParty( party );
			Supporter[] members = currentParty.getMembers ();
			Supporter target = members [ slotIndex ];

			if( target == null )
				return true;

			// Example: if the slot holds supporter A, passing A returns false and passing B
			// returns true; an empty slot accepts any code.
			if( value == target.dataCode )
				return false;

			return true;
		}

		// 파티원 넣기 
		public void setPartyMember( PartyType party, int memberIndex, DataCode.Value npcCode ) {
			// With an invalid code the party is left unchanged, but the sound, redraw and pending
			// reset still run.
			if( DataCode.isValid( npcCode ) ) {
				var currentParty = Singleton<SupporterManager>.instance.getRaidParty( party );
				currentParty.setMember( memberIndex, npcCode ); 
			}

			MonoSingleton<AudioManager>.instance.playEffectSound( "UI_Equip_001" );
			updateContents( party );
			_registSupporter = DataCode.Value.Invalid;
		}

		// 파티원 제외
		public void releasePartyMember( PartyType party, int memberIndex, DataCode.Value npcCode ) {
			if( DataCode.isValid( npcCode ) ) {
				var currentParty = Singleton<SupporterManager>.instance.getRaidParty( party );
				// Removal is keyed by the supporter code, not by memberIndex.
				currentParty.removeMember( npcCode );
			}

			MonoSingleton<AudioManager>.instance.playEffectSound( "UI_Take Off_001" );
			updateContents( party );
			_registSupporter = DataCode.Value.Invalid;
		}

		public void gevPartyGroup1() {
			setGroup( PartyType.RaidParty1, _registSupporter );
		}

		public void gevPartyGroup2() {
			setGroup( PartyType.RaidParty2, _registSupporter );
		}
	}
}
