/*
 * Runs a singleton camera that, in the Follow state, moves a separate follow point toward the
 * target, sets the camera behind it at an eased distance and height, then applies pitch and a yaw
 * that may turn toward a lock-on target, with an optional fading shake on top. The boss encounter
 * and finish effects leave Follow and move the camera with a TweenTransform toward one shared
 * destination transform. finishBossEncounter is what returns the camera to Follow. Blackouts run
 * as a coroutine that fades out, holds, then fades in through BlackoutInfo.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
	public class MainPlayCamera : MonoSingleton<MainPlayCamera>
	{
		/// <summary>
		/// In BossEncounter and Finished, LateUpdate does nothing, so tweens move the camera
		/// without being overwritten.
		/// </summary>
		private enum CameraState
		{
			Follow,
			BossEncounter,
			Finished
		}

		[SerializeField]
		private Transform target;

		[SerializeField]
		private Transform lockOnTarget;

		public float offsetY;

		public float rotationX;

		public float rotationY;

		public float distance;

		public float extraDistance;

		public bool useZoom;

		public float zoomSpeed;

		public BlackoutInfo blackoutInfo;

		public bool useLockOn;

		public float smoothAngleY;

		[SerializeField]
		private float finishFxDuration;

		private Transform _transform;

		private CameraState _cameraState;

		private float _shakeAmount;

		private float _shakeDuration;

		/// <summary>
		/// Shake progress from 0 to 1; the shake offset scales by 1 minus this value.
		/// </summary>
		private float _shakeStep;

		private float _currentAngleY;

		private float _targetAngleY;

		private float _yVelocity;

		private Vector3 _prevPosition;

		private Quaternion _prevRotation;

		/// <summary>
		/// Created on first use and reused by lookAt and stopBossEncounter, so each new effect
		/// overwrites the last destination.
		/// </summary>
		private Transform _fxDestination;

		private UITweener _fxTween;

		private Coroutine _blackoutCoroutine;

		private GameObject _bgCameraObject;

		/// <summary>
		/// Lags behind the target in X and Z; the camera is placed relative to it and looks at it.
		/// </summary>
		private Transform _smoothFollowTarget;

		/// <summary>
		/// Compared with the squared XZ drift, so 4 means the follow point waits until the target
		/// is 2 units away.
		/// </summary>
		private float _followCameraThreshold;

		private float _followCameraSpeed;

		public Camera mainCamera { get; private set; }

		public Transform cachedTransform
		{
			get
			{
				return _transform;
			}
		}

		public bool isShaking { get; private set; }

		public float currentDistance { get; private set; }

		public float currentZoomSpeed { get; private set; }

		public Transform targetTS
		{
			get
			{
				return target;
			}
		}

		/// <summary>
		/// Returns early unless forced ratios are needed; the background camera gets ratios only
		/// when blackoutInfo is set.
		/// </summary>
		public override void Init()
		{
			base.Init();
			_transform = base.transform;
			mainCamera = GetComponent<Camera>();
			currentDistance = distance;
			currentZoomSpeed = zoomSpeed;
			_currentAngleY = rotationY;
			if (!MonoSingleton<GameManager>.instance.needForceCameraRatio)
			{
				return;
			}
			MonoSingleton<ForceCameraRatioManager>.instance.CalculateAndSetCameraRatios(mainCamera);
			if (blackoutInfo != null)
			{
				MonoSingleton<ForceCameraRatioManager>.instance.CalculateAndSetCameraRatios(blackoutInfo.backgroundCamera);
			}
		}

		private void Start()
		{
			StartCoroutine(waitAndInit());
		}

		/// <summary>
		/// Runs after every Update in the frame. Shake is added after the position is rebuilt, so
		/// offsets from earlier frames do not build up.
		/// </summary>
		private void LateUpdate()
		{
			switch (_cameraState)
			{
			case CameraState.Follow:
				followCamera();
				if (isShaking)
				{
					updateShakeCameraTransform();
				}
				break;
			}
		}

		/// <summary>
		/// Each HUD object is touched only if its singleton exists.
		/// </summary>
		public void enableMainCamera(bool enable)
		{
			if (mainCamera != null)
			{
				mainCamera.enabled = enable;
			}
			if (MonoSingleton<SquareManager>.hasInstance() && null != MonoSingleton<SquareManager>.instance.hudRoot)
			{
				MonoSingleton<SquareManager>.instance.hudRoot.SetActive(enable);
			}
			if (MonoSingleton<HudController>.hasInstance())
			{
				if (null != MonoSingleton<HudController>.instance.hudRoot)
				{
					MonoSingleton<HudController>.instance.hudRoot.SetActive(enable);
				}
			}
			if (MonoSingleton<TargetIndicator>.hasInstance() && null != MonoSingleton<TargetIndicator>.instance.gameObject)
			{
				MonoSingleton<TargetIndicator>.instance.gameObject.SetActive(enable);
			}
		}

		/// <summary>
		/// The follow point is created only once. A new target does not move it, so with smoothing
		/// on the camera glides over from the old spot.
		/// </summary>
		public void setTarget(Transform t)
		{
			target = t;
			createFollowPoint();
		}

		private void createFollowPoint()
		{
			if (_smoothFollowTarget == null && target != null)
			{
				_smoothFollowTarget = new GameObject("CameraFollowPoint").transform;
				_smoothFollowTarget.position = target.position;
			}
		}

		public void lockOn(Transform t)
		{
			lockOnTarget = t;
		}

		/// <summary>
		/// Example: forward (0,-0.6,0.8) gives backward (0,0,-0.8), because the flattened vector is
		/// not normalized. With target up = Y, the destination is the target plus (0,1.2,-3.2),
		/// looking 1 unit above the target.
		/// </summary>
		public void playFinish()
		{
			_cameraState = CameraState.Finished;
			Vector3 lookAtOffset = default(Vector3);
			lookAtOffset.x = 0f;
			lookAtOffset.y = 1f;
			lookAtOffset.z = 0f;
			Vector3 backward = -_transform.forward;
			backward.y = 0f;
			Vector3 destOffset = backward * 4f + target.up * 1.2f;
			lookAt(target, lookAtOffset, destOffset, finishFxDuration);
		}

		/// <summary>
		/// Ignored while a shake runs or outside Follow, so a new shake never restarts a running
		/// one.
		/// </summary>
		public void playShake(float amount, float duration)
		{
			if (isShaking)
			{
				return;
			}
			if (_cameraState != CameraState.Follow)
			{
				return;
			}
			_shakeAmount = amount;
			_shakeDuration = duration;
			_shakeStep = 0f;
			isShaking = true;
		}

		public void stopShake()
		{
			isShaking = false;
		}

		/// <summary>
		/// Sets only the goal distance; followCamera eases toward it. A speed of 0 or less falls
		/// back to zoomSpeed.
		/// </summary>
		public void zoom(float distance, float speed = 0f)
		{
			if (useZoom)
			{
				this.distance = distance;
				currentZoomSpeed = ((speed > 0f) ? speed : zoomSpeed);
			}
		}

		/// <summary>
		/// Skipped while a blackout is active.
		/// </summary>
		public void playBlackout(float delay, float duration, float maxFadeOutAlpha, bool isBossEncounter = false)
		{
			if (!blackoutInfo.isActivated)
			{
				_blackoutCoroutine = StartCoroutine(doPlayBlackout(delay, duration, maxFadeOutAlpha, isBossEncounter));
			}
		}

		public void stopBlackout()
		{
			if (_blackoutCoroutine == null)
			{
				return;
			}
			StopCoroutine(_blackoutCoroutine);
			_blackoutCoroutine = null;
			blackoutInfo.deactivate(mainCamera);
		}

		/// <summary>
		/// Saves the pose so stopBossEncounter can tween back to it.
		/// </summary>
		public void startBossEncounter(Transform bossT, float duration, Vector3 lookAtOffset, Vector3 destOffset)
		{
			_cameraState = CameraState.BossEncounter;
			_prevPosition = _transform.position;
			_prevRotation = _transform.rotation;
			lookAt(bossT, lookAtOffset, destOffset, duration);
		}

		/// <summary>
		/// Tweens back to the saved pose, but the state stays BossEncounter until
		/// finishBossEncounter. The tween is kept so that call can disable it.
		/// </summary>
		public void stopBossEncounter(float duration)
		{
			if (_fxDestination == null)
			{
				_fxDestination = new GameObject("CameraTweenDestination").transform;
			}
			else
			{
				_fxDestination.parent = null;
			}
			_fxDestination.position = _prevPosition;
			_fxDestination.rotation = _prevRotation;
			_fxTween = playFxTween(_transform, _fxDestination, duration);
		}

		public void finishBossEncounter()
		{
			if (_fxTween != null)
			{
				_fxTween.enabled = false;
			}
			_cameraState = CameraState.Follow;
		}

		private void setDefaultCameraTransform()
		{
			if (null != target)
			{
				return;
			}
			if (MonoSingleton<SceneManager>.instance.isTotalWar)
			{
				return;
			}
			if (!MonoSingleton<PlayerSpawnPoints>.hasInstance())
			{
				return;
			}
			target = MonoSingleton<PlayerSpawnPoints>.instance.defaultSpawnPoint.transform;
			// Sets the full distance at once, so the camera does not zoom in from a stale value.
			currentDistance = distance + extraDistance;
			// The follow point is created here or in setTarget; until then updateCameraTransform
			// returns early.
			createFollowPoint();
			updateCameraTransform();
		}

		private void followCamera()
		{
			// Lerp by speed times deltaTime. Example: current 5, goal 10, speed 2, dt 0.05 gives t
			// 0.1 and 5.5.
			currentDistance = Mathf.Lerp(currentDistance, distance + extraDistance, currentZoomSpeed * Time.deltaTime);
			updateCameraTransform();
		}

		/// <summary>
		/// Without lock-on this returns the fixed rotationY. With lock-on but no target, it holds
		/// the last angle.
		/// </summary>
		private float getRotationY()
		{
			if (!useLockOn)
			{
				return rotationY;
			}
			if (lockOnTarget == null)
			{
				return _currentAngleY;
			}
			// Turns when the lock-on target is off screen, or is nearer the camera in XZ than the
			// player.
			bool shouldTurn = !CameraUtil.isVisible(mainCamera, lockOnTarget, 0f);
			if (!shouldTurn)
			{
				float targetSqrDistance = Vector.getSqrDistanceXZ(target, _transform);
				float lockOnSqrDistance = Vector.getSqrDistanceXZ(lockOnTarget, _transform);
				shouldTurn = targetSqrDistance > lockOnSqrDistance;
			}
			if (!shouldTurn)
			{
				return _currentAngleY;
			}
			Vector3 toLockOn = lockOnTarget.position - target.position;
			toLockOn.y = 0f;
			toLockOn.Normalize();
			// Signed yaw from world forward to the flat direction from the player to the lock-on
			// target, smoothed by smoothAngleY.
			_targetAngleY = Vector.getSignedAngle(Vector.forward3, toLockOn, Vector.up3);
			_currentAngleY = Mathf.SmoothDampAngle(_currentAngleY, _targetAngleY, ref _yVelocity, smoothAngleY);
			return _currentAngleY;
		}

		private void updateCameraTransform()
		{
			if (target == null)
			{
				return;
			}
			if (_smoothFollowTarget == null)
			{
				return;
			}
			float signedAngle = getRotationY();
			Vector3 followPosition = _smoothFollowTarget.position;
			Vector3 targetPosition = target.position;
			// When both speed and threshold are zero, the follow point snaps to the target each
			// frame.
			if (_followCameraSpeed == 0f && _followCameraThreshold == 0f)
			{
				_smoothFollowTarget.position = target.position;
			}
			else
			{
				Vector2 drift = new Vector2(targetPosition.x - followPosition.x, targetPosition.z - followPosition.z);
				if (drift.sqrMagnitude > _followCameraThreshold)
				{
					float x = Mathf.Lerp(followPosition.x, targetPosition.x, _followCameraSpeed * Time.deltaTime);
					float z = Mathf.Lerp(followPosition.z, targetPosition.z, _followCameraSpeed * Time.deltaTime);
					// Height always snaps; only X and Z lag.
					_smoothFollowTarget.position = new Vector3(x, target.position.y, z);
				}
			}
			Vector3 cameraPosition = _smoothFollowTarget.position;
			// Offsets along world -Z, not the target's facing. Pitch and yaw are then applied as
			// orbits around world axes, pitch first.
			cameraPosition -= Vector.forward3 * currentDistance;
			cameraPosition.y += offsetY;
			_transform.position = cameraPosition;
			_transform.LookAt(_smoothFollowTarget);
			if (rotationX != 0f)
			{
				_transform.RotateAround(_smoothFollowTarget.position, Vector.right3, rotationX);
			}
			if (signedAngle != 0f)
			{
				_transform.RotateAround(_smoothFollowTarget.position, Vector.up3, signedAngle);
			}
		}

		private void updateShakeCameraTransform()
		{
			if (_shakeStep >= 1f)
			{
				isShaking = false;
				return;
			}
			// Example: duration 0.5 and dt 0.1 give step 0.2, so the offset is 0.8 times the
			// amount. Shaking ends on the frame after the step reaches 1.
			_shakeStep = Mathf.Clamp01(_shakeStep + Time.deltaTime / _shakeDuration);
			_transform.position += Random.onUnitSphere * _shakeAmount * (1f - _shakeStep);
		}

		private void lookAt(Transform entityT, Vector3 lookAtOffset, Vector3 destOffset, float duration)
		{
			Vector3 lookAtPosition = entityT.position + lookAtOffset;
			if (_fxDestination == null)
			{
				_fxDestination = new GameObject("CameraTweenDestination").transform;
			}
			// The destination sits at the entity plus destOffset and faces the entity plus
			// lookAtOffset.
			_fxDestination.position = entityT.position + destOffset;
			_fxDestination.LookAt(lookAtPosition);
			playFxTween(_transform, _fxDestination, duration);
		}

		private UITweener playFxTween(Transform from, Transform to, float duration)
		{
			TweenTransform tweenTransform = TweenTransform.Begin(base.gameObject, duration, from, to);
			tweenTransform.method = UITweener.Method.EaseOut;
			tweenTransform.steeperCurves = true;
			// The tween follows scaled time, so a time scale of 0 halts it.
			tweenTransform.ignoreTimeScale = false;
			return tweenTransform;
		}

		private void activateBGCamera(bool isActive)
		{
			// The background camera is loaded on the first activation only; later calls just
			// toggle it.
			if (null != _bgCameraObject)
			{
				_bgCameraObject.SetActive(isActive);
				return;
			}
			if (!isActive)
			{
				return;
			}
			_bgCameraObject = MonoSingleton<ResourceManager>.instance.loadGui("BGCamera");
			_bgCameraObject.transform.localScale = Vector.one3;
			_bgCameraObject.transform.localPosition = new Vector3(0f, -10000f, 0f);
		}

		private IEnumerator doPlayBlackout(float delay, float duration, float maxFadeOutAlpha, bool isBossEncounter)
		{
			// The blackout activates at once, even before the delay. fadeOut and fadeIn are polled
			// each frame until they return true.
			blackoutInfo.activate(mainCamera, maxFadeOutAlpha, isBossEncounter, target);
			if (delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}
			while (!blackoutInfo.fadeOut())
			{
				yield return null;
			}
			yield return new WaitForSeconds(duration);
			while (!blackoutInfo.fadeIn())
			{
				yield return null;
			}
			blackoutInfo.deactivate(mainCamera);
			// The handle is cleared so a later stopBlackout does nothing.
			_blackoutCoroutine = null;
		}

		private IEnumerator waitAndInit()
		{
			// Waits only while a LevelConfigManager exists and is not loaded; without one, the
			// default transform is set at once.
			while (MonoSingleton<LevelConfigManager>.hasInstance() && !MonoSingleton<LevelConfigManager>.instance.isLevelConfigLoaded)
			{
				yield return null;
			}
			setDefaultCameraTransform();
		}
	}
}
