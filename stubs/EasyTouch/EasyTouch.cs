// Stand-in for HedgehogTeam's EasyTouch: the touch manager. It holds its cameras, layers and
// enabled state and the game's gesture handlers; this device has no touch screen, so no gesture
// is ever raised.
using System.Collections.Generic;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
	public class EasyTouch : MonoBehaviour
	{
		public enum SwipeDirection
		{
			None,
			Left,
			Right,
			Up,
			Down,
			Other
		}

		public delegate void TouchStartHandler(Gesture gesture);
		public delegate void TouchDownHandler(Gesture gesture);
		public delegate void TouchUpHandler(Gesture gesture);
		public delegate void DragStartHandler(Gesture gesture);
		public delegate void DragHandler(Gesture gesture);
		public delegate void DragEndHandler(Gesture gesture);
		public delegate void PinchHandler(Gesture gesture);
		public delegate void PinchInHandler(Gesture gesture);
		public delegate void PinchOutHandler(Gesture gesture);
		public delegate void PinchEndHandler(Gesture gesture);

		public static event TouchStartHandler On_TouchStart;
		public static event TouchDownHandler On_TouchDown;
		public static event TouchUpHandler On_TouchUp;
		public static event DragStartHandler On_DragStart;
		public static event DragHandler On_Drag;
		public static event DragEndHandler On_DragEnd;
		public static event PinchHandler On_Pinch;
		public static event PinchInHandler On_PinchIn;
		public static event PinchOutHandler On_PinchOut;
		public static event PinchEndHandler On_PinchEnd;

		private static EasyTouch _instance;

		public bool enable = true;
		public List<Camera> touchCameras = new List<Camera>();
		public List<Camera> nGUICameras = new List<Camera>();
		public LayerMask nGUILayers;
		public LayerMask pickableLayers3D;

		/// <summary>
		/// The scene's EasyTouch; one is made when the scene has none.
		/// </summary>
		public static EasyTouch instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<EasyTouch>();
					if (_instance == null)
					{
						_instance = new GameObject("EasyTouch").AddComponent<EasyTouch>();
					}
				}
				return _instance;
			}
		}

		private void Awake()
		{
			if (_instance == null)
			{
				_instance = this;
			}
		}

		public static void SetEnabled(bool enable)
		{
			instance.enable = enable;
		}

		public static bool GetEnabled()
		{
			return instance.enable;
		}

		public static void AddCamera(Camera cam, bool guiCam = false)
		{
			if (cam != null && !instance.touchCameras.Contains(cam))
			{
				instance.touchCameras.Add(cam);
			}
		}

		public static void RemoveCamera(Camera cam)
		{
			instance.touchCameras.Remove(cam);
		}

		public static void Set3DPickableLayer(LayerMask mask)
		{
			instance.pickableLayers3D = mask;
		}
	}
}
