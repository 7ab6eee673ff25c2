/*
 * Serializable array of the GameObjects that make up one tutorial step.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct TutorialStepGUI
	{
		public GameObject[] stepObjects;
	}
}
