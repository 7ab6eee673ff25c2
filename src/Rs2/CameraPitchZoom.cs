/*
 * Pitches and zooms a camera around a pivot point set above a target's CharacterController, driven
 * either by OnDrag/OnPress messages or, when InputManager reports EasyTouch present, by EasyTouch
 * drag, touch and pinch events. Every input path funnels into rotateCamera for pitch and
 * zoomCamera for distance, and the shared easyEventType keeps drags, pinches and taps from being
 * handled at the same time. Zooming raises or lowers the pivot toward the head bone found in
 * OnEnable, and coroutines zoom or rotate the camera back above camMinPosY. Taps on the target
 * play an emote or run a close-up attack combo that waits for attackEndCallback between steps.
 * setTarget must come before enabling, since OnEnable does nothing without a target.
 */
using System;
using System.Collections;
using HedgehogTeam.EasyTouch;
using UnityEngine;

namespace Rs2
{
  public class CameraPitchZoom : MonoBehaviour
  {
    /// <summary>
    /// Read as an integer: 0 ignores drags, below 2 records drags without pitching, 3 and above
    /// looks up the head bone in OnEnable, and only TotallyEnable allows taps, pinches and auto
    /// zooms.
    /// </summary>
    [SerializeField]
    private AllowEventType allowEvent;
    public static string UpperBodyName = "UpperBody";
    public static string LowerBodyName = "LowerBody";
    private Transform _transform;
    private Transform _target;
    private float rotateSpeed;
    private float zoomSpeed;
    private float lookAtOffsetY;
    private float minZoomDistance;
    private float maxZoomDistance;
    private float zoomAmountLimit;
    private float dragAmountLimit;
    private float camMinPosY;
    private float midCamAngleX;
    private float minCamAngleX;
    private float maxCamAngleX;
    /// <summary>
    /// Gesture state shared by all handlers; a touch counts as a tap only if it is still Touching
    /// on release, so drags and pinches cancel it.
    /// </summary>
    private EasyEventType easyEventType;
    private Vector3 defaultCamPos;
    private Vector3 defaultCamRot;
    /// <summary>
    /// World-space point the camera orbits with RotateAround and moves toward or away from when
    /// zooming; its y is raised and lowered by processElevation.
    /// </summary>
    private Vector3 rotateAxisX;
    private float defaultRotateAxisPosY;
    private float defaultCameraDistance;
    /// <summary>
    /// Distance the auto zoom-out returns to, recorded when the auto zoom-in starts; 0 when none is
    /// pending, so a later pitch-up never zooms out.
    /// </summary>
    private float storedMaxDistance;
    private CharacterController npcCharCtlr;
    private bool _usingEasyTouch;
    private bool _disablePinchInOut;
    private bool _nextComboSteb;
    private bool _equipMode;
    /// <summary>
    /// Each coroutine field is null while its coroutine is not running and is checked before
    /// another is started.
    /// </summary>
    private Coroutine autoZoomInCoroutine;
    private Coroutine autoZoomOutCoroutine;
    private Coroutine autoRotateUpCoroutine;
    private Coroutine closeUpAttackCorutine;
    /// <summary>
    /// Scales pinch deltas so the same finger movement gives a similar zoom on screens of different
    /// pixel size.
    /// </summary>
    private float _offsetRatio;
    private bool _attackEnd;

    private float cameraDistance
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get
      {
        // Straight-line distance from the camera to the pivot, recomputed on each read.
        return (rotateAxisX - _transform.position).magnitude;
      }
    }

    private float defaultHeadPos { get; set; }

    /// <summary>
    /// Vertical gap still left between the pivot and the head; it shrinks as the pivot rises.
    /// </summary>
    private float prevRotateAxisOffsetToHead { get; set; }

    /// <summary>
    /// Pivot rise per unit of zoom distance; the value 1 means no head was found and elevation is
    /// switched off.
    /// </summary>
    private float tangentTheta { get; set; }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Awake()
    {
      _transform = transform;
      // Divides a fixed constant by the screen diagonal in pixels, so a screen whose diagonal is
      // twice as long gets half the ratio.
      _offsetRatio = Mathf.Sqrt(1.63984E+06f) / Mathf.Sqrt((float) (Screen.height * Screen.height) + (float) (Screen.width * Screen.width));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnEnable()
    {
      // Without a target there is no pivot, so the camera stays unset until setTarget enables it
      // again.
      if (null == _target)
        return;
      npcCharCtlr = _target.gameObject.GetComponent<CharacterController>();
      rotateAxisX = _target.position;
      Vector3 center = npcCharCtlr.center;
      float y = center.y;
      float height = npcCharCtlr.height;
      center = npcCharCtlr.center;
      // Example: center.y 1 and height 2 give 1 + (2 - 1) / 2 = 1.5 above the target's position,
      // plus lookAtOffsetY.
      float lookAtHeight = y + (height - center.y) / 2f;
      rotateAxisX.y += lookAtOffsetY + lookAtHeight;
      defaultRotateAxisPosY = rotateAxisX.y;
      defaultCamPos = _transform.position;
      defaultCamRot = _transform.localEulerAngles;
      _transform.localEulerAngles = defaultCamRot;
      _transform.position = defaultCamPos;
      // Taken with the camera still at its scene position; assignTangentTheta and the auto zoom-in
      // both rely on this distance.
      defaultCameraDistance = cameraDistance;
      tangentTheta = 1f;
      // Only modes of 3 or more get head tracking; lower modes leave tangentTheta at 1 and narrow
      // the pitch range to midCamAngleX.
      if (3 <= (int) allowEvent)
        assignTangentTheta("Bip001 Head");
      else
        minCamAngleX = midCamAngleX;
      autoZoomInCoroutine = null;
      autoZoomOutCoroutine = null;
      autoRotateUpCoroutine = null;
      // Done last so that handlers never run against a half-initialised pivot.
      setEasyTouch(true);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnDisable()
    {
      setEasyTouch(false);
      closeUpAttackCorutine = null;
      base.enabled = false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnDrag(Vector2 delta)
    {
      // With EasyTouch subscribed, its own handlers do the work and this message is ignored to
      // avoid double rotation.
      if (_usingEasyTouch && EasyTouch.GetEnabled())
        return;
      if ((int) allowEvent == 0)
        return;
      if (easyEventType == EasyEventType.Pinching)
        return;
      // Recorded even when the mode forbids rotation, so a drag still blocks a tap.
      easyEventType = EasyEventType.Dragging;
      if (2 > (int) allowEvent)
        return;
      // Example: delta.y 10 and rotateSpeed 2 give -10 degrees before rotateCamera clamps it.
      rotateCamera(-0.5f * delta.y * rotateSpeed, true);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnPress(bool isDown)
    {
      if (_usingEasyTouch && EasyTouch.GetEnabled())
        return;
      // Releasing ends the current drag; presses themselves change nothing.
      if (!isDown)
        easyEventType = EasyEventType.None;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void setAllowEvent(AllowEventType type)
    {
      allowEvent = type;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Easy_On_Drag(Gesture gesture)
    {
      // Only movement EasyTouch classifies as a swipe pitches the camera.
      if (gesture.swipe == EasyTouch.SwipeDirection.None)
        return;
      if ((int) allowEvent == 0)
        return;
      // Two or more fingers belong to the pinch handlers, not to rotation.
      if (gesture.touchCount >= 2)
        return;
      Vector2 deltaPosition = gesture.swipeVector;
      if (2 <= (int) allowEvent)
        rotateCamera(-0.5f * deltaPosition.y * rotateSpeed, true);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Easy_On_DragStart(Gesture gesture)
    {
      if (gesture.touchCount >= 2)
        return;
      easyEventType = EasyEventType.Dragging;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Easy_On_DragEnd(Gesture gesture)
    {
      if (gesture.touchCount >= 2)
        return;
      easyEventType = EasyEventType.None;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Easy_On_TouchStart(Gesture gesture)
    {
      if (allowEvent != AllowEventType.TotallyEnable)
        return;
      // A touch that starts during a drag or pinch never becomes a tap.
      if (easyEventType == EasyEventType.None)
        easyEventType = EasyEventType.Touching;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Easy_On_TouchUp(Gesture gesture)
    {
      if (allowEvent != AllowEventType.TotallyEnable)
        return;
      if (easyEventType != EasyEventType.Touching)
        return;
      // Plays the tap reaction only when no drag or pinch has replaced the Touching state since
      // the touch began.
      setEmoteAnimation(gesture);
      easyEventType = EasyEventType.None;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Easy_On_Pinch(Gesture gesture)
    {
      easyEventType = EasyEventType.Pinching;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Easy_On_PinchOut(Gesture gesture)
    {
      if (_disablePinchInOut)
        return;
      // Pinch-out zooms in (toward the pivot) and pinch-in zooms out.
      zoomCamera(gesture.deltaPinch, true);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Easy_On_PinchIn(Gesture gesture)
    {
      if (_disablePinchInOut)
        return;
      zoomCamera(gesture.deltaPinch, false);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Easy_On_PinchEnd(Gesture gesture)
    {
      easyEventType = EasyEventType.None;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void setTarget(Transform t)
    {
      _target = t;
      // Enabling runs OnEnable when the component was disabled, which rebuilds the pivot from the
      // new target; the combo flags are cleared so no old tap carries over.
      base.enabled = true;
      _nextComboSteb = false;
      _attackEnd = false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void setCameraType(bool equipMode)
    {
      _equipMode = equipMode;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void disablePinchiInOut(bool disable)
    {
      _disablePinchInOut = disable;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void cameraPosByRatio(float value)
    {
      // Positive values zoom in and others zoom out, by the absolute value taken through the same
      // scaling as a pinch.
      zoomCamera(Mathf.Abs(value), value > 0.0);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void attackEndCallback()
    {
      _attackEnd = true;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void setEasyTouch(bool enable)
    {
      // Without EasyTouch the early return leaves _usingEasyTouch false, so OnDrag and OnPress
      // stay in charge.
      if (enable && !InputManager.isEasyTouchExists())
        return;
      if (enable)
      {
        EasyTouch.On_DragStart += new EasyTouch.DragStartHandler(Easy_On_DragStart);
        EasyTouch.On_Drag += new EasyTouch.DragHandler(Easy_On_Drag);
        EasyTouch.On_DragEnd += new EasyTouch.DragEndHandler(Easy_On_DragEnd);
        // Touch and pinch handlers are subscribed only when allowEvent is TotallyEnable at this
        // moment.
        if (allowEvent == AllowEventType.TotallyEnable)
        {
          EasyTouch.On_TouchStart += new EasyTouch.TouchStartHandler(Easy_On_TouchStart);
          EasyTouch.On_TouchUp += new EasyTouch.TouchUpHandler(Easy_On_TouchUp);
          EasyTouch.On_Pinch += new EasyTouch.PinchHandler(Easy_On_Pinch);
          EasyTouch.On_PinchIn += new EasyTouch.PinchInHandler(Easy_On_PinchIn);
          EasyTouch.On_PinchOut += new EasyTouch.PinchOutHandler(Easy_On_PinchOut);
          EasyTouch.On_PinchEnd += new EasyTouch.PinchEndHandler(Easy_On_PinchEnd);
        }
      }
      else
      {
        // Nothing to remove if the subscription never happened.
        if (!_usingEasyTouch)
          return;
        // Removing freshly created delegates works because C# delegates compare equal by target
        // and method.
        EasyTouch.On_DragStart -= new EasyTouch.DragStartHandler(Easy_On_DragStart);
        EasyTouch.On_Drag -= new EasyTouch.DragHandler(Easy_On_Drag);
        EasyTouch.On_DragEnd -= new EasyTouch.DragEndHandler(Easy_On_DragEnd);
        // allowEvent is read again here, so it decides which handlers are removed at this call.
        if (allowEvent == AllowEventType.TotallyEnable)
        {
          EasyTouch.On_TouchStart -= new EasyTouch.TouchStartHandler(Easy_On_TouchStart);
          EasyTouch.On_TouchUp -= new EasyTouch.TouchUpHandler(Easy_On_TouchUp);
          EasyTouch.On_Pinch -= new EasyTouch.PinchHandler(Easy_On_Pinch);
          EasyTouch.On_PinchIn -= new EasyTouch.PinchInHandler(Easy_On_PinchIn);
          EasyTouch.On_PinchOut -= new EasyTouch.PinchOutHandler(Easy_On_PinchOut);
          EasyTouch.On_PinchEnd -= new EasyTouch.PinchEndHandler(Easy_On_PinchEnd);
        }
      }
      _usingEasyTouch = enable;
      // Any half-finished gesture is dropped on every switch.
      easyEventType = EasyEventType.None;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void setEmoteAnimation(Gesture gesture)
    {
      GameObject pickedObject = gesture.GetCurrentPickedObject(false);
      if (null == pickedObject)
        return;
      GameObject targetObject = (_target).gameObject;
      // Taps count only on the target's own object, compared by instance ID, not on its children.
      if (pickedObject.GetInstanceID() != targetObject.GetInstanceID())
        return;
      Player player = targetObject.GetComponent<Player>();
      if (null == player)
        return;
      BodyTouchType bodyTouchType = getBodyTouchType(gesture);
      // Integer Random.Range excludes its maximum: any tap gives 1 to 4, upper body 1 or 2, lower
      // body 3 or 4.
      int emoteIndex = UnityEngine.Random.Range(1, 5);
      if (bodyTouchType == BodyTouchType.Upper)
        emoteIndex = UnityEngine.Random.Range(1, 3);
      else if (bodyTouchType == BodyTouchType.Lower)
        emoteIndex = UnityEngine.Random.Range(3, 5);
      // Outside equip mode a tap only plays the emote; the emote index is not used by the combo
      // path.
      if (!_equipMode)
      {
        player.cachedCharacterAnimation.emote(emoteIndex);
        return;
      }
      // A next step is already queued, so extra taps are dropped.
      if (_nextComboSteb)
        return;
      if (closeUpAttackCorutine != null)
      {
        // Queues one further combo step for the running coroutine instead of starting a second
        // one.
        _nextComboSteb = true;
        return;
      }
      closeUpAttackCorutine = StartCoroutine(closeUpAttackState(player));
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IEnumerator closeUpAttackState(Player player)
    {
      // Example with combo_count 3: the first tap plays step 1, a tap during it plays step 2 after
      // attackEndCallback, a tap during that plays step 3, then the loop ends.
      int comboStep = 1;
      int comboCount = player.playerTemplate.entry.combo_count;
      while (true)
      {
        // The step advances only when a tap was queued, and never past combo_count.
        if (_nextComboSteb && comboStep < comboCount)
          ++comboStep;
        player.cachedCharacterAnimation.closeUpAttack(comboStep);
        // Cleared after starting the step so only taps made during this step queue the next one.
        _nextComboSteb = false;
        // Waits frame by frame until attackEndCallback sets _attackEnd.
        while (!_attackEnd)
          yield return null;
        _attackEnd = false;
        if (!_nextComboSteb || comboStep >= comboCount)
          break;
      }
      // Step 0 ends the attack; taps in the following second set the flag but it is cleared below,
      // so they are lost.
      player.cachedCharacterAnimation.closeUpAttack(0);
      yield return new WaitForSeconds(1f);
      closeUpAttackCorutine = null;
      _nextComboSteb = false;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void rotateCamera(float angleX, bool applyDragLimit)
    {
      if (angleX == 0.0)
        return;
      // Clamps drag input to plus or minus dragAmountLimit; auto and programmatic calls can pass
      // false to skip this.
      if (applyDragLimit && dragAmountLimit < Mathf.Abs(angleX))
      {
        if (0.0 < angleX)
          angleX = dragAmountLimit;
        else
          angleX = dragAmountLimit * -1f;
      }
      Vector3 localEulerAngles = _transform.localEulerAngles;
      float currCamAngleX = localEulerAngles.x;
      // Converts Unity's 0 to 360 euler x into a signed angle, e.g. 350 becomes -10.
      if (180.0 <= currCamAngleX)
        currCamAngleX = Mathf.Abs(360f - currCamAngleX) * -1f;
      if (0.0 < angleX)
      {
        // Example: current 20, max 30, request 15 is cut to 10 so the pitch ends exactly at 30.
        if (maxCamAngleX <= currCamAngleX)
          angleX = 0.0f;
        else if (maxCamAngleX < angleX + currCamAngleX)
          angleX = maxCamAngleX - currCamAngleX;
      }
      else
      {
        // Same clamp in the other direction against minCamAngleX.
        if (minCamAngleX >= currCamAngleX)
          angleX = 0.0f;
        else if (minCamAngleX > angleX + currCamAngleX)
          angleX = minCamAngleX - currCamAngleX;
      }
      if (angleX == 0.0)
        return;
      // Rotating around the pivot about the camera's own right axis keeps the distance to the
      // pivot unchanged.
      _transform.RotateAround(rotateAxisX, _transform.right, angleX);
      if (allowEvent != AllowEventType.TotallyEnable)
        return;
      // Auto zooms follow a pitch change only in TotallyEnable mode.
      checkAndRunAutoZooms(0.0f < angleX, currCamAngleX);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IEnumerator zoomInToUponMinPosY()
    {
      while (true)
      {
        // Zooms in a fixed amount per game second, still scaled in processZoom; moving toward the
        // pivot lifts a camera that sits below it.
        zoomCamera(800f * TimeManager.gameDeltaTime, true);
        // Reaching the height floor ends the auto zoom-in.
        if (_transform.position.y >= camMinPosY)
        {
          stopAutoZoomInCoroutine();
          yield break;
        }
        if (minZoomDistance >= cameraDistance)
        {
          stopAutoZoomOutCoroutine();
          yield break;
        }
        yield return null;
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IEnumerator zoomOutToUponMinPosY()
    {
      // Zooms back out until the distance recorded at zoom-in time is reached.
      while (storedMaxDistance > cameraDistance)
      {
        zoomCamera(800f * TimeManager.gameDeltaTime, false);
        // Stops early at the floor; storedMaxDistance keeps its value so a later pitch-up can
        // resume.
        if (_transform.position.y <= camMinPosY)
        {
          stopAutoZoomOutCoroutine();
          yield break;
        }
        yield return null;
      }
      stopAutoZoomOutCoroutine();
      // Resets the target so further pitch-ups do not trigger a zoom-out.
      storedMaxDistance = 0.0f;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void checkAndRunAutoZooms(bool pitchUp, float currCamAngleX)
    {
      if (pitchUp)
      {
        if (autoZoomOutCoroutine != null)
          return;
        // Only zooms out when the camera is closer than the recorded distance.
        if (storedMaxDistance <= cameraDistance)
          return;
        // The camera must be above the floor, or the zoom-out would drop it below again.
        if (_transform.position.y > camMinPosY)
        {
          stopAutoZoomInCoroutine();
          autoZoomOutCoroutine = StartCoroutine(zoomOutToUponMinPosY());
        }
      }
      else
      {
        if (autoZoomInCoroutine != null)
          return;
        // Pitching down into or below the floor records the default distance as the return target
        // and zooms in to lift the camera.
        if (_transform.position.y <= camMinPosY)
        {
          stopAutoZoomOutCoroutine();
          storedMaxDistance = defaultCameraDistance;
          autoZoomInCoroutine = StartCoroutine(zoomInToUponMinPosY());
        }
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void stopAutoZoomInCoroutine()
    {
      // Runs at most once, since the field is nulled inside the loop.
      while (autoZoomInCoroutine != null)
      {
        StopCoroutine(autoZoomInCoroutine);
        autoZoomInCoroutine = null;
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void stopAutoZoomOutCoroutine()
    {
      while (autoZoomOutCoroutine != null)
      {
        StopCoroutine(autoZoomOutCoroutine);
        autoZoomOutCoroutine = null;
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void zoomCamera(float deltaPinch, bool isZoomIn)
    {
      // processZoom returns 0 when the zoom was refused and the camera did not move, so elevation
      // is skipped.
      float afterDist = processZoom(deltaPinch, isZoomIn);
      if (afterDist == 0f)
        return;
      processElevation(isZoomIn, afterDist);
      if (autoRotateUpCoroutine != null)
        return;
      if (isZoomIn)
        return;
      // A zoom-out that leaves the camera at or below the floor starts rotating it up, unless that
      // is already running.
      if (_transform.position.y <= camMinPosY)
        autoRotateUpCoroutine = StartCoroutine(rotateUpToUponMinPosY());
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private IEnumerator rotateUpToUponMinPosY()
    {
      while (true)
      {
        // Rotates by rotateSpeed degrees per frame, not scaled by time, with no pitch clamp, until
        // the camera is at or above the floor.
        _transform.RotateAround(rotateAxisX, _transform.right, rotateSpeed);
        if (_transform.position.y >= camMinPosY)
        {
          autoRotateUpCoroutine = null;
          yield break;
        }
        yield return null;
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private bool enableZoom(float currCameraDistance, bool isZoomIn)
    {
      if (isZoomIn)
      {
        // Zoom in is refused at or inside minZoomDistance and zoom out at or beyond
        // maxZoomDistance.
        if (currCameraDistance <= minZoomDistance)
          return false;
      }
      else if (currCameraDistance >= maxZoomDistance)
      {
        return false;
      }
      return true;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private float processZoom(float deltaPinch, bool isZoomIn)
    {
      float currentCameraDistance = cameraDistance;
      if (!enableZoom(currentCameraDistance, isZoomIn))
        return 0.0f;
      Vector3 toAxis = rotateAxisX - _transform.position;
      Vector3 zoomDirection = toAxis.normalized;
      if (!isZoomIn)
        zoomDirection *= -1f;
      // Example: deltaPinch 80, ratio 1 and zoomSpeed 2 give 80 × 0.0125 × 2 = 2 units of
      // movement.
      deltaPinch *= _offsetRatio;
      deltaPinch *= 0.0125f;
      Vector3 zoomStep = zoomDirection * deltaPinch * zoomSpeed;
      Vector3 afterToAxis = rotateAxisX - (_transform.position + zoomStep);
      float afterDist = afterToAxis.magnitude;
      Vector3 afterDirection = afterToAxis.normalized;
      // Refuses any step after which the direction from camera to pivot has a negative world x,
      // returning 0 without moving.
      if (afterDirection.x < 0.0)
        return 0.0f;
      float zoomAmount;
      if (isZoomIn)
      {
        // An overshoot is replaced by a step of the exact gap; example: at 5 with minimum 3, a
        // step that would end at 2 becomes 2 units and ends at 3.
        if (minZoomDistance > afterDist)
        {
          if (minZoomDistance > currentCameraDistance)
            zoomAmount = minZoomDistance - currentCameraDistance;
          else
            zoomAmount = currentCameraDistance - minZoomDistance;
          zoomStep = zoomDirection * zoomAmount;
        }
      }
      else if (maxZoomDistance < afterDist)
      {
        if (maxZoomDistance > currentCameraDistance)
          zoomAmount = maxZoomDistance - currentCameraDistance;
        else
          zoomAmount = currentCameraDistance - maxZoomDistance;
        zoomStep = zoomDirection * zoomAmount;
      }
      // Distance after the step, passed to processElevation to place the pivot.
      afterDist = (rotateAxisX - (_transform.position + zoomStep)).magnitude;
      _transform.position += zoomStep;
      return afterDist;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void assignTangentTheta(string headBipName)
    {
      Transform headTransform = null;
      if (_target != null)
      {
        // GetComponentsInChildren includes the target itself, and the first transform with an
        // equal name wins.
        Transform[] childTransforms = _target.GetComponentsInChildren<Transform>();
        for (int index = 0; index < childTransforms.Length; ++index)
        {
          if ((childTransforms[index]).name.CompareTo(headBipName) == 0)
          {
            headTransform = childTransforms[index];
            break;
          }
        }
        if (headTransform==null)
        {
          // Falls back to a DynamicBoneCollider of that name under the target's DynamicBone.
          DynamicBone dynamicBone = _target.GetComponent<DynamicBone>();
          if (null != dynamicBone)
          {
            DynamicBoneCollider[] colliders = dynamicBone.GetComponentsInChildren<DynamicBoneCollider>();
            if (colliders != null && 0 < colliders.Length)
            {
              for (int index = 0; index < colliders.Length; ++index)
              {
                if ((colliders[index]).name.CompareTo(headBipName) == 0)
                {
                  headTransform = (colliders[index]).transform;
                  break;
                }
              }
            }
          }
        }
      }
      // No head found leaves tangentTheta at 1, which switches elevation off.
      if (null == headTransform)
        return;
      defaultHeadPos = headTransform.position.y;
      Vector3 axisAtHeadHeight = rotateAxisX;
      axisAtHeadHeight.y = headTransform.position.y;
      Vector3 offsetToHead = rotateAxisX - axisAtHeadHeight;
      prevRotateAxisOffsetToHead = offsetToHead.magnitude;
      // Example: a 0.4 gap, default distance 5 and minimum 3 give 0.4 / 2 = 0.2, so the pivot
      // reaches head height at distance 3.
      tangentTheta = prevRotateAxisOffsetToHead / (defaultCameraDistance - minZoomDistance);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private bool enableElevation(bool isZoomIn)
    {
      // Zooming in may raise the pivot only while it is below the head; zooming out may lower it
      // only while it is above its start height.
      if (isZoomIn)
        return defaultHeadPos > rotateAxisX.y;
      return defaultRotateAxisPosY < rotateAxisX.y;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void processElevation(bool isZoomIn, float afterDist)
    {
      if (afterDist == 0.0)
        return;
      if (tangentTheta == 1.0)
        return;
      if (!enableElevation(isZoomIn))
        return;
      Vector3 cameraPosition = _transform.position;
      // Target gap is tangentTheta × (distance − minimum); with the example values, going from 5
      // to 4 gives 0.4 − 0.2 = 0.2 of lift.
      float elevation = prevRotateAxisOffsetToHead - tangentTheta * (afterDist - minZoomDistance);
      if (isZoomIn)
      {
        // Zooming in only ever raises the pivot, and never past head height.
        if (0.0 >= elevation)
          return;
        if (defaultHeadPos < rotateAxisX.y + (double) elevation)
          elevation = defaultHeadPos - rotateAxisX.y;
      }
      else
      {
        // Zooming out only ever lowers it, and never below its height from OnEnable.
        if (0.0 <= elevation)
          return;
        if (defaultRotateAxisPosY > rotateAxisX.y + (double) elevation)
          elevation = defaultRotateAxisPosY - rotateAxisX.y;
      }
      rotateAxisX.y += elevation;
      // The camera moves by the same amount so its view direction toward the pivot is kept.
      cameraPosition.y += elevation;
      _transform.position = cameraPosition;
      // Keeps the remaining gap consistent with the new pivot height for the next zoom.
      prevRotateAxisOffsetToHead -= elevation;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private BodyTouchType getBodyTouchType(Gesture gesture)
    {
      if (gesture != null && null != (gesture).pickedCamera)
      {
        Ray ray = (gesture).pickedCamera.ScreenPointToRay((gesture).position);
        // Casts from the touch point through the camera that picked it, out to twice the maximum
        // zoom distance.
        RaycastHit[] hits = Physics.RaycastAll(ray, maxZoomDistance * 2f);
        if (hits != null)
        {
          for (int index = 0; index < hits.Length; ++index)
          {
            RaycastHit hit = hits[index];
            if (!(null == (hit).collider))
            {
              string name = (hit).collider.name;
              // Returns on the first hit in array order whose collider has the upper or lower body
              // name.
              if (string.Compare(UpperBodyName, name) == 0)
                return BodyTouchType.Upper;
              if (string.Compare(LowerBodyName, name) == 0)
                return BodyTouchType.Lower;
            }
          }
        }
      }
      return BodyTouchType.None;
    }
  }
}
