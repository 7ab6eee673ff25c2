/*
 * Serializable root object plus one TutorialStepGUI per tutorial step.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct TutorialGUI
	{
		public GameObject addRoot;
		public TutorialStepGUI[] _tutorialGuiSteps;
	}
}
