/*
 * Groups references to a quest popup's labels, buttons, scroll view, grid and texture, with no
 * logic of its own.
 */
using System;
using UnityEngine;

namespace Rs2
{
	/// <summary>
	/// Lets Unity serialize this plain class as a field of a component, so these references can be
	/// set in the inspector.
	/// </summary>
	[Serializable]
	public class GUIQuestPopup
	{
		public GameObject[] notDailyQuestObjects;

		public UILabel title;

		public UIButton helpButton;

		public UILabel restTime;

		public UIScrollView scrollView;

		public GridController gridCtrl;

		public UITexture npcTexture;

		public UILabel npcName;

		public UILabel comment;

		public GameObject stateButton;

		public UISprite stateButtonSprite;

		public UILabel stateButtonLabel;

		public GameObject receiveButton;

		public GameObject shortcutButton;

		public UILabel shortcutButtonLabel;
	}
}
