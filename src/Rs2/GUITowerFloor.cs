/*
 * References for one tower floor entry: base texture, label, clear marker, reward display,
 * last-floor effect and lock object.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct GUITowerFloor
	{
		public UITexture baseTexture;

		public UILabel floorLabel;

		public GameObject clearObject;

		public UISprite rewardSprite;

		public UISprite rewardGrade;

		public UILabel rewardAmount;

		public GameObject lastFloorFx;

		public GameObject lockObject;

		/// <summary>
		/// lockColor is a Color value kept in the struct, not a widget reference.
		/// </summary>
		public Color lockColor;
	}
}
