/*
 * Turns EasyTouch gestures into game input events: each touch is raycast from the main play camera
 * against touchableLayers, and the hit point is passed to the subscribers of five delegate events.
 * setEventHandlers attaches one of two handler sets. The square set first handles taps on players
 * and square NPCs, then falls through to the common handlers. Timestamps and isTouching, set at
 * touch start, decide whether a release is a quick tap that evades or a hold that keeps issuing
 * moves. Cameras added as UI cameras go into EasyTouch's NGUI camera list and layer mask.
 */
using System;
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using UnityEngine;

namespace Rs2 {
public class InputManager : MonoSingleton<InputManager> {
	#region 선언
	public delegate void MoveByTouchDelegate(Transform target, Vector3 hitPosition);

	public delegate void MoveByPressDelegate(Vector3 hitPosition);

	public delegate bool TouchDelegate(Vector3 position);

	public delegate void EvadeDelegate(Vector3 position);

	public delegate void MoveToSquareNpc(Transform target, Vector3 hitPosition);

	public LayerMask touchableLayers;

	/// <summary>
	/// Seconds. A release sooner than this after touch start raises evade, and a hold at least this
	/// long makes onTouchDown start repeating move-by-touch.
	/// </summary>
	public float tapToEvadeTimeout;

	/// <summary>
	/// True only between a touch start that no subscriber consumed and the next touch up or handler
	/// change. onTouchDown and onTouchUp ignore input while it is false.
	/// </summary>
	public bool isTouching { get; private set; }

	private TouchDelegate _touchDown;

	private EvadeDelegate _evade;

	private MoveByTouchDelegate _moveByTouch;

	private MoveByPressDelegate _moveByPress;

	private MoveToSquareNpc _moveToSquareNpc;

	private Camera _mainCamera;

	/// <summary>
	/// Time since level load at touch start; getTapDeltaTime measures the hold from here.
	/// </summary>
	private float _lastHoldingTime;

	/// <summary>
	/// Time of the last move-by-touch sent during a hold, used to keep repeats at least 0.01
	/// seconds apart.
	/// </summary>
	private float _lastTouchTime;

	/// <summary>
	/// The explicit accessors store the backing delegates in fields, so the handlers can null-check
	/// and invoke them directly.
	/// </summary>
	public event TouchDelegate eventTouch {
		add {
			_touchDown = ( TouchDelegate ) Delegate.Combine ( _touchDown, value );
		}

		remove {
			_touchDown = ( TouchDelegate ) Delegate.Remove ( _touchDown, value );
		}
	}

	public event EvadeDelegate eventEvade {
		add {
			_evade = ( EvadeDelegate ) Delegate.Combine ( _evade, value );
		}

		remove {
			_evade = ( EvadeDelegate ) Delegate.Remove ( _evade, value );
		}
	}

	public event MoveByTouchDelegate eventMoveByTouch {
		add {
			_moveByTouch = ( MoveByTouchDelegate ) Delegate.Combine ( _moveByTouch, value );
		}

		remove {
			_moveByTouch = ( MoveByTouchDelegate ) Delegate.Remove ( _moveByTouch, value );
		}
	}

	public event MoveByPressDelegate eventMoveByPress {
		add {
			_moveByPress = ( MoveByPressDelegate ) Delegate.Combine ( _moveByPress, value );
		}

		remove {
			_moveByPress = ( MoveByPressDelegate ) Delegate.Remove ( _moveByPress, value );
		}
	}

	public event MoveToSquareNpc eventMoveToSquareNpc {
		add {
			_moveToSquareNpc = ( MoveToSquareNpc ) Delegate.Combine ( _moveToSquareNpc, value );
		}

		remove {
			_moveToSquareNpc = ( MoveToSquareNpc ) Delegate.Remove ( _moveToSquareNpc, value );
		}
	}
	#endregion

	public static bool isEasyTouchExists () {
		return UnityEngine.Object.FindObjectOfType ( typeof ( EasyTouch ) ) != null;
	}

	/// <summary>
	/// The camera is cached once; while it is null every raycast returns an empty hit.
	/// </summary>
	private void Start () {
		_mainCamera = MainPlayCamera.instance.mainCamera;
		initEasyTouch ();
	}

	/// <summary>
	/// Guards against subscribing the same handler set twice.
	/// </summary>
	private bool _isEventHandlerSet;

	/// <summary>
	/// The chat dialog camera is registered as a UI camera whenever this component is enabled and
	/// removed again when it is disabled.
	/// </summary>
	private void OnEnable () {
		if ( ChatDialogManager.hasInstance () ) {
			addUICamera ( ChatDialogManager.instance.getChatDialogCamera () );
		}
	}

	private void OnDisable () {
		if ( ChatDialogManager.hasInstance () ) {
			removeUICamera ( ChatDialogManager.instance.getChatDialogCamera () );
		}
	}

	private void OnDestroy () {
		setEventHandlers ( false );
	}

	/// <summary>
	/// Enabling while already enabled is ignored even if isInSquare differs, so switching mode
	/// needs a call with false first. squareMode records which set was attached so that the same
	/// set is detached.
	/// </summary>
	public void setEventHandlers ( bool value, bool isInSquare = false ) {
		if ( value ) {
			if ( !_isEventHandlerSet ) {
				_isEventHandlerSet = true;
			} else {
				return;
			}

			squareMode = isInSquare;
			if ( squareMode ) {
				EasyTouch.On_TouchStart += square_OnTouchStart;
				EasyTouch.On_TouchDown += square_OnTouchDown;
				EasyTouch.On_TouchUp += square_OnTouchUp;
			} else {
				EasyTouch.On_TouchStart += onTouchStart;
				EasyTouch.On_TouchDown += onTouchDown;
				EasyTouch.On_TouchUp += onTouchUp;
			}
		} else {
			if ( !_isEventHandlerSet ) {
				return;
			}

			if ( squareMode ) {
				EasyTouch.On_TouchStart -= square_OnTouchStart;
				EasyTouch.On_TouchDown -= square_OnTouchDown;
				EasyTouch.On_TouchUp -= square_OnTouchUp;
			} else {
				EasyTouch.On_TouchStart -= onTouchStart;
				EasyTouch.On_TouchDown -= onTouchDown;
				EasyTouch.On_TouchUp -= onTouchUp;
			}

			squareMode = false;
			_isEventHandlerSet = false;
		}

		isTouching = false;
	}

	/// <summary>
	/// Null or already-listed cameras are ignored. Otherwise the camera's layer bit is ORed into
	/// nGUILayers; for a camera on layer 5, bit 1 &lt;&lt; 5 is set.
	/// </summary>
	public void addUICamera ( Camera camera ) {
		if ( null == camera ) {
			return;
		}

		EasyTouch easyTouch = EasyTouch.instance;
		int index = easyTouch.nGUICameras.FindIndex ( ( Camera c ) => c == camera );
		if ( index > -1 ) {
			return;
		}

		easyTouch.nGUICameras.Add ( camera );
		easyTouch.nGUILayers = ( int ) easyTouch.nGUILayers | 1 << camera.gameObject.layer;
	}

	/// <summary>
	/// Null or unlisted cameras are ignored; a listed camera is removed and its layer bit flipped
	/// in nGUILayers with XOR.
	/// </summary>
	public void removeUICamera ( Camera camera ) {
		if ( null == camera ) {
			return;
		}

		EasyTouch easyTouch = EasyTouch.instance;
		int index = easyTouch.nGUICameras.FindIndex ( ( Camera c ) => ( c == camera ) );
		if ( index <= -1 ) {
			return;
		}

		easyTouch.nGUICameras [ index ] = null;
		easyTouch.nGUICameras.RemoveAt ( index );

		easyTouch.nGUILayers = ( int ) easyTouch.nGUILayers ^ 1 << camera.gameObject.layer;
	}

	public bool isMoving () {
		return false;
	}

	private void initEasyTouch () {
		EasyTouch easyTouch = EasyTouch.instance;
		// Registers the camera that NGUITools finds for layer 30.
		addUICamera ( NGUITools.FindCameraForLayer ( 30 ) );
	}

	/// <summary>
	/// On a miss, or with no camera, it returns a default hit whose transform is null and whose
	/// point is Vector3.zero. Callers test transform to tell a miss.
	/// </summary>
	private RaycastHit getTouchRaycastResult ( Vector2 touchPosition ) {
		RaycastHit raycastHit = default ( RaycastHit );
		if ( null == _mainCamera ) {
			return raycastHit;
		}

		Ray ray = _mainCamera.ScreenPointToRay ( touchPosition );
		Physics.Raycast ( ray, out raycastHit, float.PositiveInfinity, ( int ) touchableLayers );
		return raycastHit;
	}

	private float getTapDeltaTime () {
		return Time.timeSinceLevelLoad - _lastHoldingTime;
	}

	/// <summary>
	/// Always false while the local player is fishing, so players cannot be picked during fishing.
	/// </summary>
	private bool pickedPlayer ( RaycastHit hit ) {
		if ( isLocalPlayerFishing () ) {
			return false;
		}

		if ( null == hit.transform ) {
			return false;
		}

		Player player = hit.transform.GetComponent < Player > ();
		return null != player;
	}

	#region square
	/// <summary>
	/// Touches that start on a player are dropped. Otherwise any square NPC under the touch is
	/// remembered before the common start logic runs.
	/// </summary>
	private void square_OnTouchStart ( Gesture gesture ) {
		SquareManager.instance.resetAllSquareNpcCollider ();
		RaycastHit hit = getTouchRaycastResult ( gesture.position );

		if ( pickedPlayer ( hit ) ) {
			return;
		}

		checkSquareEventNpc ( hit );
		onTouchStart ( gesture );
	}

	private void square_OnTouchDown ( Gesture gesture ) {
		RaycastHit hit = getTouchRaycastResult ( gesture.position );

		if ( pickedPlayer ( hit ) ) {
			return;
		}

		onTouchDown ( gesture );
	}

	/// <summary>
	/// Releasing on another player opens that player's info popup unless one is already open;
	/// releasing on the local player does nothing. Releasing on the NPC the touch started on moves
	/// toward it, and any other release falls back to onTouchUp.
	/// </summary>
	private void square_OnTouchUp ( Gesture gesture ) {
		RaycastHit hit = getTouchRaycastResult ( gesture.position );

		if ( pickedPlayer ( hit ) ) {
			Player player = hit.transform.GetComponent < Player > ();
			if ( null != player ) {
				if ( player.isLocalPlayer () ) {
					return;
				}

				ulong accountId = player.avatar.id;
				string nickname = player.headMessage.accountNickname;
				if ( CommonOtherUserInfo.instance.isOpen ) {
					return;
				}

				CommonOtherUserInfo.instance.openUserInfoPopup ( accountId, nickname, null );
			}
			return;
		}

		if ( pickedSquareEventNpc ( hit ) ) {
			return;
		}

		onTouchUp ( gesture );
	}

	/// <summary>
	/// Square NPC found at the last touch start. It stays unchanged when that start hit nothing or
	/// the player was fishing.
	/// </summary>
	private SquareNpc touchStartNpc;

	private bool checkSquareEventNpc ( RaycastHit hit ) {
		if ( isLocalPlayerFishing () ) {
			return false;
		}

		if ( null == hit.transform ) {
			return false;
		}

		touchStartNpc = hit.transform.GetComponent < SquareNpc > ();
		return null != touchStartNpc;
	}

	/// <summary>
	/// Counts as an NPC tap only when the release hits the same NPC instance, compared by instance
	/// ID. A mismatch resets all NPC colliders. A match enables the NPC's trigger collider and
	/// raises _moveToSquareNpc.
	/// </summary>
	private bool pickedSquareEventNpc ( RaycastHit hit ) {
		if ( isLocalPlayerFishing () ) {
			return false;
		}

		if ( null == hit.transform ) {
			return false;
		}

		if ( null == touchStartNpc ) {
			return false;
		}

		SquareNpc npc = hit.transform.GetComponent < SquareNpc > ();
		if ( null == npc || npc.GetInstanceID () != touchStartNpc.GetInstanceID () ) {
			SquareManager.instance.resetAllSquareNpcCollider ();
			return false;
		}

		npc.enableTriggerCollider ( true );
		_moveToSquareNpc ( hit.transform, hit.point );

		return true;
	}

	private bool squareMode;

	/// <summary>
	/// Returns false when there is no SquareManager or local player.
	/// </summary>
	private bool isLocalPlayerFishing () {
		if ( !SquareManager.hasInstance () ) {
			return false;
		}

		Player local = SquareManager.instance.localPlayer;
		if ( null == local ) {
			return false;
		}

		return CharacterState.Code.fishing == local.currentState.getCode ();
	}
	#endregion

	#region common
	/// <summary>
	/// _touchDown subscribers get the first chance; with several subscribers only the last one's
	/// return value counts. A hit on a player-hittable layer is sent at once as move-by-touch and
	/// never becomes a hold. Any other touch, including a miss, starts a hold.
	/// </summary>
	private void onTouchStart ( Gesture gesture ) {
		RaycastHit hit = getTouchRaycastResult ( gesture.position );
		if ( null != hit.transform ) {
			bool handled = null != _touchDown && _touchDown ( hit.point );
			if ( handled ) {
				return;
			}
			if ( !handled && null != _moveByTouch ) {
				int layer = hit.transform.gameObject.layer;
				if ( Layers.hasLayer ( Layers.playerHittableMask, layer ) ) {
					_moveByTouch ( hit.transform, hit.point );
					return;
				}
			}
		}

		isTouching = true;
		_lastHoldingTime = Time.timeSinceLevelLoad;
		_lastTouchTime = Time.timeSinceLevelLoad;
	}

	/// <summary>
	/// _moveByPress is called on every event, even on a miss. With tapToEvadeTimeout 0.2, at 0.1
	/// seconds into the hold only press runs. From 0.2 seconds on, move-by-touch is sent at most
	/// once per 0.01 seconds.
	/// </summary>
	private void onTouchDown ( Gesture gesture ) {
		RaycastHit hit;
		float deltaTime;
		if ( !isTouching ) {
			return;
		}

		if ( null != _moveByPress ) {
			hit = getTouchRaycastResult ( gesture.position );
			_moveByPress ( hit.point );
		}

		if ( null != _moveByTouch ) {
			deltaTime = getTapDeltaTime ();
			if ( deltaTime >= tapToEvadeTimeout ) {
				deltaTime = Time.timeSinceLevelLoad - _lastTouchTime;
				if ( deltaTime >= 0.01f ) {
					_lastTouchTime = Time.timeSinceLevelLoad;
					hit = getTouchRaycastResult ( gesture.position );
					if ( hit.transform != null ) {
						_moveByTouch ( hit.transform, hit.point );
					}
				}
			}
		}
	}

	/// <summary>
	/// With no evade subscriber it returns at once, leaving isTouching as it is. With a timeout of
	/// 0.2, a release at 0.15 seconds evades toward the hit point, and a release at 0.3 seconds
	/// does not.
	/// </summary>
	private void onTouchUp ( Gesture gesture ) {
		RaycastHit hit;

		if ( null == _evade ) {
			return;
		}

		if ( !isTouching ) {
			return;
		}

		float deltaTime = getTapDeltaTime ();
		if ( deltaTime < tapToEvadeTimeout ) {
			hit = getTouchRaycastResult ( gesture.position );
			if ( hit.transform != null ) {
				_evade ( hit.point );
			}
		}

		isTouching = false;
	}
	#endregion
}
}
