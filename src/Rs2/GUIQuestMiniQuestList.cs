/*
 * Serializable holder of widget references for a quest mini list panel: its root, grid controller
 * and scroll view, plus the state, receive and shortcut buttons with their sprite and labels.
 */
using UnityEngine;

namespace Rs2
{
	[System.Serializable]
	public class GUIQuestMiniQuestList
	{
		/// <summary>
		/// The root object.
		/// </summary>
		public GameObject rootObject;

		public GridController gridCtrl;

		public UIScrollView scrollView;

		public GameObject stateButton;

		public UISprite stateButtonSprite;

		public UILabel stateButtonLabel;

		public GameObject receiveButton;
		
		public GameObject shortcutButton;
		
		public UILabel shortcutButtonLabel;
	}	
}
