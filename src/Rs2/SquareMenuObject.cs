/*
 * Connects an area trigger in the square to a menu, so that when the local player enters the area,
 * the player stops and the dialog for the configured menu state opens. initialize must run first:
 * it caches the trigger and its collider, subscribes the enter, stay and leave handlers, and
 * starts with the trigger switched off. Opening the menu or staying inside switches the trigger
 * off, and leaving switches it back on. An optional head message is created under the HUD root,
 * follows this transform and shows a sprite chosen by the menu state.
 */
using UnityEngine;


namespace Rs2 {
	/**
	 * @brief		스퀘어에 등장하는 룰렛머신 또는 상점 오브젝트 설정 스크립트
	 */
	public class SquareMenuObject : MonoBehaviour {
		public SquareMenuHeadMessageHelper headMessage { get; private set; }	// 머리 위에 표시되는 텍스트 출력
		/// <summary>
		/// Set to true only by a stay event from the local player, and cleared on enter, on leave,
		/// in enterMenu and in initialize.
		/// </summary>
		public bool isStayIn { get; private set; }	// 영역 안에 플레이어가 머무르고 있는 지 판단
		
		private Transform _transform;				// 트랜스폼 캐싱
		private AreaTrigger _areaTrigger;			// 영역 캐싱
		private Collider _triggerCollider;			// 영역 콜라이더 캐싱
		private SquareMenuState _menuState;			// 메뉴 타입
		
		private void Awake() {
			_transform = transform;
		}
		
		// 이 클래스가 파괴될때 호출된다.
		private void OnDestroy() {
			_areaTrigger.eventPlayerEnter -= onEventEnter;
			_areaTrigger.eventPlayerStay -= onEventStay;
			_areaTrigger.eventPlayerLeave -= onEventLeave;
		}
		
		// 초기화 함수
		public void initialize(AreaTrigger areaTrigger, GameObject headMsgPrefab, SquareMenuState menuState, bool hideHeadMessage) {
			_areaTrigger = areaTrigger;
			// The collider is fetched once here, and enableTriggerCollider toggles it together
			// with the trigger component.
			_triggerCollider = areaTrigger.GetComponent<Collider>();
			_menuState = menuState;
			_areaTrigger.eventPlayerEnter += onEventEnter;
			_areaTrigger.eventPlayerLeave += onEventLeave;
			_areaTrigger.eventPlayerStay += onEventStay;
			if (!hideHeadMessage) {
				addHeadMessage(headMsgPrefab);
			}
			isStayIn = false;
			// The area starts inactive until enableTriggerCollider(true) is called from elsewhere.
			enableTriggerCollider(false);
		}
		
		// 메뉴 진입
		public void enterMenu() {
			// Menu states other than these two open nothing, but the lines after the switch still
			// reset isStayIn and switch the trigger off.
			switch (_menuState) {
				case SquareMenuState.CarrotFarm:
					DialogMenuManager.instance.openCarrotPoint();
					break;
					
				case SquareMenuState.RouletteMachine:
					DialogMenuManager.instance.openRouletteMenu();
					break;
			}
			isStayIn = false;
			enableTriggerCollider(false);
		}
		
		// on/off 함수
		public void enableTriggerCollider(bool value) {
			_triggerCollider.enabled = value;
			_areaTrigger.enabled = value;
		}
		
		// 헤드 메시지 추가
		private void addHeadMessage(GameObject headMsgPrefab) {
			// The message is parented under the shared HUD root, not under this object, and
			// setTarget ties it to this transform.
			GameObject msgObj = NGUITools.AddChild(SquareManager.instance.hudRoot, headMsgPrefab);
			headMessage = msgObj.GetComponent<SquareMenuHeadMessageHelper>();
			headMessage.setMenuObject(this);
			headMessage.setTarget(_transform);
			
			// The sprite name stays empty for any menu state other than the two handled below.
			string imageName = string.Empty;
			SquareMenuState menuState = _menuState;
			if (menuState == SquareMenuState.CarrotFarm) {
				imageName = "CarrotF";
			} else if (menuState == SquareMenuState.RouletteMachine) {
				imageName = "SlotM"; 
			}
			
			headMessage.setSprite(imageName);
		}
		
		
		// 헤드 메시지 UI를 보여준다.
		public void showHeadMessageHelper() {
			if (null != headMessage) {
				headMessage.gameObject.SetActive(true);
			}
		}
		
		// 헤드 메시지 UI를 숨긴다.
		public void hideHeadMessageHelper() {
			if (null != headMessage) {
				headMessage.gameObject.SetActive(false);
			}
		}
		
		// 이벤트 시작시 호출된다.
		private void onEventEnter(BaseCharacter character, AreaTrigger trigger) {
			// Only the local player reacts, and other characters entering the area are ignored.
			if (!character.isLocalPlayer()) {
				return;
			}
			isStayIn = false;
			character.cachedCharacterMovement.stop();
			enterMenu();
		}
		
		// 이벤트 진행중 호출된다.
		private void onEventStay(BaseCharacter character, AreaTrigger trigger) {
			if (!character.isLocalPlayer()) {
				return;
			}
			isStayIn = true;
			// Staying inside switches the area off without opening the menu again.
			enableTriggerCollider(false);
		}
		
		// 이벤트 종료시 호출된다.
		private void onEventLeave(BaseCharacter character, AreaTrigger trigger) {
			if (!character.isLocalPlayer()) {
				return;
			}
			isStayIn = false;
			// Leaving switches the area back on, so a later entry can open the menu again.
			enableTriggerCollider(true);
		}
	}
}
