// Stand-in for HedgehogTeam's EasyTouch Gesture: what a gesture event reports (position, swipe,
// finger count, pinch and the camera and object under the finger).
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
	public class Gesture
	{
		public Vector2 position;
		public EasyTouch.SwipeDirection swipe;
		public Vector2 swipeVector;
		public int touchCount;
		public float deltaPinch;
		public Camera pickedCamera;
		public GameObject pickedObject;

		public GameObject GetCurrentPickedObject(bool isTwoFinger = false)
		{
			return pickedObject;
		}
	}
}
