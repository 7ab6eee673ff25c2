/*
 * Ties an NPC in the square to an area trigger and a head-message UI, and opens the dialog for its
 * event type when the local player enters or stays in the area. initialize stores the type and
 * subscribes the enter and stay handlers. For Boundary it deactivates the trigger object, and for
 * other types it caches the collider and starts with the trigger off. runEvent stops the player,
 * turns the trigger off and lets doEvent pick the dialog, and every dialog call is skipped when no
 * DialogMenuManager instance exists. Shop and compose types get the AlwaysPop helper, which is
 * wired to doEvent, while the other types get the plain helper.
 */
using UnityEngine;

namespace Rs2 {
	/**
	 * @brief	NPC 설정 스크립트
	 */
	public class SquareNpc : MonoBehaviour {
		/// <summary>
		/// addHeadMessage sets at most one of these two helpers, depending on the event type, and
		/// both stay null for Boundary or a null prefab.
		/// </summary>
		public SquareNpcHeadMessageHelper headMessage { get; private set; }
		public SquareNpcHeadMessageHelperAlwaysPop headMessageAlwaysPop { get; private set; }
		
		private Transform _transform;					// 트랜스폼 캐싱
		private SquareEventType _eventType;			// 이벤트 타입
		private AreaTrigger _areaTrigger;				// 영역 캐싱
		/// <summary>
		/// This stays null for Boundary, and enableTriggerCollider returns before reading it for
		/// that type.
		/// </summary>
		private Collider _triggerCollider;			// 영역 콜라이더 캐싱
		
		private void Awake() {
			_transform = transform;
		}
		
		private void OnDestory() {
			_areaTrigger.eventPlayerEnter -= onEventEnter;
			_areaTrigger.eventPlayerStay -= onEventStay;
		}
		private void runEvent(BaseCharacter character) {

			if (!character.isLocalPlayer()){
				return;
			}

			character.cachedCharacterMovement.stop();
			// The trigger is turned off before the dialog opens, and nothing in this class turns
			// it back on except an outside call to enableTriggerCollider(true).
			enableTriggerCollider(false);
			doEvent();
		}
		// 이벤트 실행
		private void doEvent() {
			// Boundary and any unlisted type fall through without opening anything.
			switch (_eventType) {
				case SquareEventType.EventShop:
					if (DialogMenuManager.hasInstance()) {
						DialogMenuManager.instance.openEventShop();
					}
					break;
					
				case SquareEventType.Achievement:
					if (DialogMenuManager.hasInstance()) {
						DialogMenuManager.instance.openAchievement();
					}
					break;

				case SquareEventType.Compose:
					if (DialogMenuManager.hasInstance()) {
						DialogMenuManager.instance.openCompose();
					}
					break;
				
				// The four quest types share one popup, which receives the event type itself.
				case SquareEventType.DailyQuest:
				case SquareEventType.ChallengeQuest:
				case SquareEventType.JobChangeQuest:
				case SquareEventType.EventQuest:
					if (DialogMenuManager.hasInstance()) {
						DialogMenuManager.instance.openQuestPopup(_eventType);
					}
					break;
				
				case SquareEventType.FishShop:
					if (DialogMenuManager.hasInstance()) {
						DialogMenuManager.instance.openFishShop();
					}
					break;
					
				case SquareEventType.LedendaryEquipmentShop:
					if (DialogMenuManager.hasInstance()) {
						DialogMenuManager.instance.openSummonShop(SummonShopType.Legendary);
					}
					break;
					
				case SquareEventType.NormalEquipmentShop:
					if (DialogMenuManager.hasInstance()) {
						DialogMenuManager.instance.openSummonShop(SummonShopType.Normal);
					}
					break;
			}
		}
		
		// 헤드 메시지 추가
		private void addHeadMessage(GameObject headMsgPrefab) {
			// Boundary NPCs and a missing prefab get no head message, so both helper properties
			// remain null.
			if(SquareEventType.Boundary == _eventType)
				return;
			if(null == headMsgPrefab)
				return;
			GameObject msgObj = NGUITools.AddChild(SquareManager.instance.hudRoot, headMsgPrefab);
			
			// 상점, 합성
			if (_eventType == SquareEventType.FishShop
				|| _eventType == SquareEventType.NormalEquipmentShop
				|| _eventType == SquareEventType.LedendaryEquipmentShop
				|| _eventType == SquareEventType.Compose
				|| _eventType == SquareEventType.EventShop
				) {
				headMessageAlwaysPop = msgObj.GetComponent<SquareNpcHeadMessageHelperAlwaysPop>();
				headMessageAlwaysPop.setTarget(_transform, _eventType);
				// The helper receives doEvent as its action, so it can open the same dialog that
				// the trigger opens.
				headMessageAlwaysPop.setEventAction(doEvent);
			} else {
				headMessage = msgObj.GetComponent<SquareNpcHeadMessageHelper>();
				headMessage.setTarget(_transform, _eventType);
			}
		}
		
		// 이벤트 시작시 호출된다.
		private void onEventEnter(BaseCharacter character, AreaTrigger trigger) {
			runEvent(character);
		}
		
		// 이벤트 진행중 호출된다.
		private void onEventStay(BaseCharacter character, AreaTrigger trigger) {
			runEvent(character);
		}
		
		// 이벤트 타입, 트리거 설정등을 초기화 해준다.
		public void initialize(SquareEventType eventType, AreaTrigger areaTrigger, GameObject headMsgPrefab) {
			_eventType = eventType;
			_areaTrigger = areaTrigger;
			_areaTrigger.eventPlayerEnter += onEventEnter;
			_areaTrigger.eventPlayerStay += onEventStay;
			// A Boundary area is deactivated outright, and its collider is never cached.
			if (_eventType == SquareEventType.Boundary) {
				_areaTrigger.gameObject.SetActive(false);
			} else {
				_triggerCollider = areaTrigger.GetComponent<Collider>();
				enableTriggerCollider(false);
			}
			// This call comes last because addHeadMessage branches on the _eventType stored above.
			addHeadMessage(headMsgPrefab);
		}
		
		// 사라지게 할지
		public void enableTriggerCollider(bool value) {
			if (_eventType == SquareEventType.Boundary) {
				return;
			}
			
			_triggerCollider.enabled = value;
			_areaTrigger.enabled = value;
		}
		

		public void showExclamationMark(bool show) {
			// This does nothing for types that use the AlwaysPop helper or that have no head
			// message.
			if( headMessage == null)
				return;
			headMessage.showExclamationMark(show);
		}
		
		public void showIcon(bool show) {
			// This does nothing unless the NPC is a shop or compose type with a head message.
			if( headMessageAlwaysPop == null)
				return;
			headMessageAlwaysPop.showIcon(show);
		}
	}
}
