using System;
using UnityEngine;
using UnityEngine.UI;

namespace Rs2 {
	/// <summary>
	/// 오버헤드 합성 화면의 합성 SRPG 카드 오브젝트
	/// </summary>
	public class ComposeCardItem : MonoBehaviour {
	    private GameObject _avatarCardObject;	                // 카드 오브젝트
	    private AvatarCard _avatarCard;			                // 카드 정보 스크립트
	    private Supporter _supporter;		                    // 합성 대상 SRPG
	    public Action<Supporter> callback;	                    // 카드 선택 콜백
        public int currentAmount;                               // 인벤토리 수량

        public Supporter supporter { 
            get { return _supporter; } 
        }                            // 합성 대상 SRPG 반환
        
        public int supporterGroup { 
            // Throws if read before setAvatarCard has set a supporter.
            get { return _supporter.supporterId; }
        }                    // 합성 대상 SRPG 그룹 코드 반환
        
        public DataCode.Value supporterCode { 
            get { return _supporter.dataCode; } 
        }                  // 합성 대상 SRPG 코드 반환

		/// <summary>
		/// 카드 컴포넌트 세팅
		/// </summary>
		/// <param name="supporter">합성 대상 SRPG</param>
		/// <param name="amount">합성 수량</param>
		public void setAvatarCard(Supporter supporter, int amount) {
			_supporter = supporter;
			currentAmount = amount;
			// The card object is created once and reused on later calls.
			if (_avatarCardObject == null) {
				_avatarCard = GUIObject.activate<AvatarCard>(ref _avatarCardObject, "AvatarCardMini", transform);
			}
			
			_avatarCard.updateSupporterContents(supporter.npcTemplate, supporter, false);
			_avatarCard.enableLevelLabel(false);
			_avatarCard.enableCardCount(amount);
			// Cards with zero or negative amount are blocked so they cannot be used for combining.
			_avatarCard.setBlock(amount <= 0);
		}

		/// <summary>
		/// 카드 선택 이벤트
		/// </summary>
		public void gevClick() {
			// Passes the card's supporter to the selection handler; nothing happens when no
			// handler is set.
			if (callback != null) {
				callback(supporter);
			}
		}
	}
}
