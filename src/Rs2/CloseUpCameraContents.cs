/*
 * Plain serializable data holder for a GameObject, a UICamera and a zoom distance.
 */
using UnityEngine;

namespace Rs2
{
	[System.Serializable]
	public class CloseUpCameraContents
	{
		public GameObject addRootCloseUp;
		public UICamera entityCamera;
		public float normalZoomDistance;
	}
}
