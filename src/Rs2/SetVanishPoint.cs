/*
 * Shifts the vanishing point of the attached camera by rebuilding its projection matrix as an
 * off-center perspective frustum, with the shift scaled by screen aspect. On Awake it applies that
 * shift. When both this component and the game manager ask for a forced camera ratio, it then
 * creates a copy camera that draws only the force camera ratio layer into a fixed viewport rect,
 * moves the origin camera to depth -1 and sets the UI camera's depth. OnEnable and OnDisable
 * toggle the copy along with this component, and updateForceCamera keeps the copy's local pose
 * matched to the origin camera.
 */
using System.Runtime.CompilerServices;
using UnityEngine;


namespace Rs2
{
	public class SetVanishPoint : MonoBehaviour
	{
		public static float leftAlignOffset;
		public float offsetX;
		[SerializeField]
		public bool refresh;
		public bool shouldApplyForceCameraRatio;
		public string uICameraName;
		public float uiCameraDepth;
		public bool isFollowOriginCamera;
		public float fieldOfView;
		public float copyCameraDepth;
		public int[] originCamExcludeLayers;
		public Rect iPhoneXRect;
		public Rect galaxyS8Rect;
		private UnityEngine.Camera cameraForForceCameraRatio;
		
		 [MethodImpl(MethodImplOptions.NoInlining)] private void Awake()
		{
			// The shift is applied to the origin camera only; the copy created afterwards keeps
			// its own projection.
			adjustCamera();
			checkForceCameraRatio();
		}
		
		 [MethodImpl(MethodImplOptions.NoInlining)] private void Start()
		{
		}
		
		 [MethodImpl(MethodImplOptions.NoInlining)] private void OnEnable()
		{
			// The copy is parented to the origin's parent, not to this object, so it must be shown
			// and hidden by hand.
			if(null != cameraForForceCameraRatio)
			{
				cameraForForceCameraRatio.gameObject.SetActive(true);
			}
		}
		
		 [MethodImpl(MethodImplOptions.NoInlining)] private void OnDisable()
		{
			if(null != cameraForForceCameraRatio)
			{
				cameraForForceCameraRatio.gameObject.SetActive(false);
			}
		}
		
		 [MethodImpl(MethodImplOptions.NoInlining)] public void setVanishingPoint(UnityEngine.Camera cam, Vector2 perspectiveOffset)
		{
			Matrix4x4 projectionMatrix = cam.projectionMatrix;
			// Recovers the near-plane window size from m00 = 2*near/width; e.g. near 0.3 and m00
			// 1.5 give width 0.4. Height comes from m11 the same way.
			float width = 2f * cam.nearClipPlane / projectionMatrix.m00;
			float height = 2f * cam.nearClipPlane / projectionMatrix.m11;
			// Centers the window and then subtracts the offset, so both edges move by the same
			// amount and the width stays unchanged.
			float left = (0f - width) * 0.5f - perspectiveOffset.x;
			float right = left + width;
			float bottom = (0f - height) * 0.5f - perspectiveOffset.y;
			float top = bottom + height;
			cam.projectionMatrix = PerspectiveOffCenter(left, right, bottom, top, cam.nearClipPlane, cam.farClipPlane);
		}
		
		 [MethodImpl(MethodImplOptions.NoInlining)] public static Matrix4x4 PerspectiveOffCenter(float left, float right, float bottom, float top, float near, float far)
		{
			// Builds an off-center perspective matrix. m02 and m12 are nonzero only for an
			// asymmetric window; e.g. left -0.3 and right 0.1 give m02 = -0.2/0.4 = -0.5.
			float scaleX = 2f * near / (right - left);
			float scaleY = 2f * near / (top - bottom);
			float offsetRight = (right + left) / (right - left);
			float offsetTop = (top + bottom) / (top - bottom);
			float depthScale = - (far + near) / (far - near);
			float depthOffset = (0f - (2f * far * near)) / (far - near);
			// Placing -1 in m32 copies -z into w for the perspective divide; entries that are not
			// assigned stay zero from default.
			float perspective = -1f;
			Matrix4x4 result = default(Matrix4x4);
			result.m00 = scaleX;
			result.m01 = 0f;
			result.m02 = offsetRight;
			result.m03 = 0f;
			result.m11 = scaleY;
			result.m12 = offsetTop;
			result.m13 = 0f;
			result.m20 = 0f;
			result.m21 = 0f;
			result.m22 = depthScale;
			result.m23 = depthOffset;
			result.m30 = 0f;
			result.m31 = 0f;
			result.m32 = perspective;
			result.m33 = 0f;
			return result;
		}
		
		 [MethodImpl(MethodImplOptions.NoInlining)] public void adjustCamera()
		{
			// The ratio is the screen's height/width against 720/1280, so a 1280x720 landscape
			// screen gives 1 and the full offsetX is applied; a wider screen gives less than 1 and
			// a larger shift.
			float ratio = (float)Screen.height / (float)Screen.width * Common.uiWidth / Common.uiHeight;
			// Dividing by a ratio below 1 enlarges the shift; e.g. ratio 0.75 turns offsetX 0.1
			// into about 0.133.
			setVanishingPoint(GetComponent<UnityEngine.Camera>(), new Vector2(offsetX / ratio, 0f));
		}
		
		 [MethodImpl(MethodImplOptions.NoInlining)] private void checkForceCameraRatio()
		{
			// Both flags must be set; otherwise no copy is made and the UI camera depth is left
			// untouched.
			if (!shouldApplyForceCameraRatio)
			{
				return;
			}
			if (!MonoSingleton<GameManager>.instance.needForceCameraRatio)
			{
				return;
			}
			// The copy is built once; later calls only reactivate it if it was hidden.
			if (null == cameraForForceCameraRatio)
			{
				UnityEngine.Camera originCamera = GetComponent<UnityEngine.Camera>();
				if (null != originCamera)
				{
					GameObject copyObject = new GameObject(originCamera.name + "_Copy");
					// The copy lives on the force camera ratio layer and its culling mask is that
					// layer's bit, so it draws only objects on that same layer.
					copyObject.layer = Layers.forceCameraRatioLayer;
					copyObject.AddComponent<skipForceCameraRatio>();
					cameraForForceCameraRatio = copyObject.AddComponent<UnityEngine.Camera>();
					// Clearing nothing lets the copy draw over the image already rendered by the
					// origin camera.
					cameraForForceCameraRatio.clearFlags = CameraClearFlags.Nothing;
					cameraForForceCameraRatio.cullingMask = 1 << Layers.forceCameraRatioLayer;
					cameraForForceCameraRatio.fieldOfView = fieldOfView;
					cameraForForceCameraRatio.depth = copyCameraDepth;
					float screenWidth = (float)Screen.width;
					float screenHeight = (float)Screen.height;
					// Screens 2.165 or more times wider than tall get iPhoneXRect; e.g. 2340x1080
					// (about 2.167) does, while 2220x1080 (about 2.056) gets galaxyS8Rect.
					if (screenWidth / screenHeight >= 2.165f)
					{
						cameraForForceCameraRatio.rect = iPhoneXRect;
					}
					else
					{
						cameraForForceCameraRatio.rect = galaxyS8Rect;
					}
					Transform copyTransform = copyObject.transform;
					Transform originTransform = originCamera.transform;
					// Same parent and local pose make the copy look from the origin camera's
					// viewpoint.
					copyTransform.parent = originTransform.parent;
					copyTransform.localPosition = originTransform.localPosition;
					copyTransform.localRotation = originTransform.localRotation;
					copyTransform.localScale = new Vector3(1f, 1f, 1f);
					originCamera.depth = -1f;
					if (originCamExcludeLayers != null && originCamExcludeLayers.Length > 0)
					{
						// -1 sets every bit, then each listed layer's bit is cleared; e.g.
						// excluding layers 8 and 9 clears 0x300. An empty or null list leaves the
						// mask as it was.
						originCamera.cullingMask = -1;
						for (int i = 0; i < originCamExcludeLayers.Length; i++)
						{
							originCamera.cullingMask &= ~(1 << originCamExcludeLayers[i]);
						}
					}
					CameraPitchZoom cameraPitchZoom = originCamera.GetComponent<CameraPitchZoom>();
					if (cameraPitchZoom != null)
					{
						cameraPitchZoom.setAllowEvent(AllowEventType.JustVerticalRotation);
					}
					MonoSingleton<ForceCameraRatioManager>.instance.CalculateAndSetCameraRatios(originCamera);
				}
			}
			else if (!cameraForForceCameraRatio.gameObject.activeSelf)
			{
				cameraForForceCameraRatio.gameObject.SetActive(true);
			}
			UnityEngine.Camera uiCamera = null;
			// Name lookup comes first. The HUD camera is used only when no object with that name
			// exists, not when the found object lacks a Camera.
			GameObject uiCameraObject = GameObject.Find(uICameraName);
			if (null != uiCameraObject)
			{
				uiCamera = uiCameraObject.GetComponent<UnityEngine.Camera>();
			}
			else if (MonoSingleton<HudController>.hasInstance())
			{
				uiCamera = MonoSingleton<HudController>.instance.guiCamera;
			}
			if (null != uiCamera)
			{
				uiCamera.depth = uiCameraDepth;
			}
		}
		
		 [MethodImpl(MethodImplOptions.NoInlining)] public void updateForceCamera()
		{
			// Only local position and rotation follow the origin; nothing happens until
			// checkForceCameraRatio has created the copy.
			if (!isFollowOriginCamera)
			{
				return;
			}
			if (!shouldApplyForceCameraRatio)
			{
				return;
			}
			if (!MonoSingleton<GameManager>.instance.needForceCameraRatio)
			{
				return;
			}
			if (null == cameraForForceCameraRatio)
			{
				return;
			}
			UnityEngine.Camera originCamera = GetComponent<UnityEngine.Camera>();
			if (null != originCamera)
			{
				Transform copyTransform = cameraForForceCameraRatio.transform;
				Transform originTransform = originCamera.transform;
				copyTransform.localPosition = originTransform.localPosition;
				copyTransform.localRotation = originTransform.localRotation;
			}
		}
		
		 [MethodImpl(MethodImplOptions.NoInlining)] static SetVanishPoint()
		{
			leftAlignOffset = -0.0035f;
		}
	}
	
	 /// <summary>
	 /// Empty marker component added to the copy camera's object.
	 /// </summary>
	 public class skipForceCameraRatio : MonoBehaviour
	{
	}
}
