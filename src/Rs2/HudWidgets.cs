/*
 * References to HUD objects: the top, top-left, top-right, bottom-left and bottom-right anchors,
 * plus player info, pause and chat buttons, the hp and cp potions, play time and gold.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct HudWidgets
	{
		public GameObject top;

		public GameObject topLeft;

		public GameObject topRight;

		public GameObject bottomLeft;

		public GameObject bottomRight;

		public GameObject playerInfo;

		public GameObject pauseButton;

		public GameObject chatButton;

		public GameObject hpPotion;

		public GameObject cpPotion;

		public GameObject playTime;

		public GameObject gold;
	}
}
