/*
 * Serializable set of UI widgets for one prefix result slot: icon, grade, name and option labels,
 * confirm and reroll buttons with reroll price, two tween effects and a blessed icon.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct PrefixResultSlot
	{
		public UISprite prefixIcon;
		public UISprite prefixGrade;
		public UILabel prefixName;
		public UILabel prefixOption;
		public UILabel menuLabel;
		public UILabel rerollLabel;
		public UILabel rerollPriceLabel;
		public GameObject confirmBtn;
		public GameObject confirmBtn_center;
		public GameObject rerollBtn;
		public UITweener brightFX;
		public UITweener scaleFX;
		public UISprite blessedIcon;
	}
}
