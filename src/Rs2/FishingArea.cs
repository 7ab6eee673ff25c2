/*
 * Binds a fishing spot to an AreaTrigger and reacts to characters entering, staying in and leaving
 * it. initialize must run first: it stores the trigger and subscribes the three handlers that
 * OnDestroy removes. It can also spawn a head message under the SquareManager's hudRoot.
 * getTargetPos picks a point near a character, and both enterMenu (local player) and
 * setFishingOtherPlayer (remote players) turn the character to face that point before opening
 * fishing or throwing a rod.
 */
using UnityEngine;

namespace Rs2 {
	public class FishingArea : MonoBehaviour {
		private Transform	_transform;
		private AreaTrigger	_areaTrigger;
		private Collider	_triggerCollider;
		/// <summary>
		/// Overwritten on every getTargetPos call, so it only holds the last offset computed.
		/// </summary>
		private Vector3		_targetPos;

		public FishingAreaHeadMessageHelper	headMessage { get; private set; }
		public bool							hasPlayerIn { get; private set; }

		private void Awake() {
			_transform = transform;
		}

		private void OnDestroy() {
			_areaTrigger.eventPlayerEnter -= onEventEnter;
			_areaTrigger.eventPlayerStay -= onEventStay;
			_areaTrigger.eventPlayerLeave -= onEventLeave;
		}

		public void initialize(AreaTrigger areaTrigger, GameObject headMsgPrefab, bool hideHeadMessage) {
			_areaTrigger = areaTrigger;
			_triggerCollider = areaTrigger.GetComponent<Collider>();

			_areaTrigger.eventPlayerEnter += onEventEnter;
			_areaTrigger.eventPlayerStay += onEventStay;
			_areaTrigger.eventPlayerLeave += onEventLeave;

			if(!hideHeadMessage) {
				addHeadMessage(headMsgPrefab);
			}
		}

		/// <summary>
		/// Distance is measured on the XZ plane only. Circular areas aim 80% of the way toward the
		/// area's position: player at (0,0,0) and area at (10,0,0) give distance 10, direction
		/// (1,0,0) and target (8,0,0). Other shapes offset from the player along the area's reverse
		/// forward by that same distance.
		/// </summary>
		public Vector3 getTargetPos(Transform playerTS) {
			float distance = 0;
			distance = Vector2.Distance(new Vector2(playerTS.position.x, playerTS.position.z), new Vector2(_transform.position.x, _transform.position.z));

			if(_areaTrigger.areaKind == AreaTrigger.AreaShape.Circular) {
				_targetPos = _transform.position - playerTS.position;
				_targetPos = _targetPos.normalized;

				_targetPos = _targetPos * distance * 0.8f;
			} else {
				_targetPos = -_transform.forward;
				_targetPos *= distance;
			}

			return playerTS.position + _targetPos;
		}

		public void showHeadMessageHelper() {
			if(headMessage != null) {
				headMessage.gameObject.SetActive(true);
			}
		}

		public void hideHeadMessageHelper() {
			if(headMessage != null) {
				headMessage.gameObject.SetActive(false);
			}
		}

		public void enterMenu() {
			Player player = null;
			Vector3 targetPos = Vector3.zero;
			float angle = default(float);
			if(MonoSingleton<SquareManager>.hasInstance()) {
				player = MonoSingleton<SquareManager>.instance.localPlayer;

				player.isMoveToFishing = false;
				player.cachedCharacterMovement.stop();

				targetPos = getTargetPos(player.cachedTransform);
				// Atan2 gives the direction from target to player; a yaw of -angle - 90 turns the
				// player to face the target, since Unity yaw 0 looks along +z and grows clockwise.
				angle = Mathf.Rad2Deg * Mathf.Atan2(player.cachedTransform.position.z - targetPos.z, player.cachedTransform.position.x - targetPos.x);
				player.cachedTransform.localRotation = Quaternion.Euler(new Vector3(0, -angle - 90, 0));
			}

			// Runs even without a SquareManager, in which case no player is stopped or turned.
			MonoSingleton<FishingController>.instance.openFishing();
		}

		public void enableTriggerCollider(bool value) {
			_areaTrigger.enabled = value;
		}

		private void addHeadMessage(GameObject headMsgPrefab) {
			GameObject headMessageObject = NGUITools.AddChild(MonoSingleton<SquareManager>.instance.hudRoot, headMsgPrefab);
			headMessage = headMessageObject.GetComponent<FishingAreaHeadMessageHelper>();
			headMessage.setFishingArea(this);
			headMessage.setTarget(_transform);
		}

		private void setFishingOtherPlayer(BaseCharacter character) {
			if(character.isLocalPlayer()) return;

			Vector3 targetPos = getTargetPos(character.cachedTransform);
			float angle = Mathf.Rad2Deg * Mathf.Atan2(character.cachedTransform.position.z - targetPos.z, character.cachedTransform.position.x - targetPos.x);
			var angleOrigin = character.cachedTransform.eulerAngles.y;
			var characterAngle = character.cachedTransform.eulerAngles.y;

			// Yaws of 180 or more are reduced by 180 before comparing with angle; if they differ
			// by over 120 degrees the character is left unmarked and unturned.
			if(characterAngle >= 180) {
				angleOrigin = character.cachedTransform.eulerAngles.y - 180;
			}

			if(Mathf.Abs(angle - angleOrigin) > 120) return;

			var player = character as Player;
			player.isCheckedInFishingArea = true;
			player.cachedTransform.localRotation = Quaternion.Euler(new Vector3(0, -angle - 90, 0));
			MonoSingleton<FishingController>.instance.throwRodOtherPlayer(player, player.cachedTransform.eulerAngles.y);
		}

		private void onEventEnter(BaseCharacter character, AreaTrigger trigger) {
			var player = character as Player;

			// Remote players already marked as checked are skipped, so their turn and rod throw
			// happen at most once while marked; the local player always passes.
			if(!character.isLocalPlayer() &&
				player.isCheckedInFishingArea) {
				return;
			}

			setFishingOtherPlayer(character);

			// A character that was walking toward fishing gets the menu opened on arrival.
			if(player.isMoveToFishing) {
				enterMenu();
			}
			player.isInFishingArea = true;
			hasPlayerIn = true;
		}

		private void onEventStay(BaseCharacter character, AreaTrigger trigger) {
			var player = character as Player;
			if(!character.isLocalPlayer() &&
			   player.isCheckedInFishingArea) {
				return;
			}

			setFishingOtherPlayer(character);

			player.isCheckedInFishingArea = true;
			player.isInFishingArea = true;
			hasPlayerIn = true;
		}

		private void onEventLeave(BaseCharacter character, AreaTrigger trigger) {
			var player = character as Player;
			if(!character.isLocalPlayer() &&
			   player.isCheckedInFishingArea) {
				return;
			}

			setFishingOtherPlayer(character);

			// Leaving clears hasPlayerIn outright, even if other players are still inside.
			player.isCheckedInFishingArea = true;
			player.isInFishingArea = false;
			hasPlayerIn = false;
		}
	}
}
