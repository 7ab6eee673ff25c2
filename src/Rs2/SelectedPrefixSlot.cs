/*
 * Serializable widgets for the selected prefix slot: icon, grade and text labels, an effect
 * Animation, attach and detach controls with detach price, and three sprite-name strings for the
 * attach button's disabled, attach and detach looks.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct SelectedPrefixSlot
	{
		public UISprite prefixIcon;
		public UISprite prefixGrade;
		public UILabel prefixName;
		public UILabel prefixGradeLabel;
		public UILabel prefixOptionLabel;
		public Animation effectAnimation;
		public UILabel attachBtnLabel;
		public UILabel detachBtnLabel;
		public UILabel detachPriceLabel;
		public GameObject detachIcon;
		public UIButton attachBtnBg;
		public string diableButtonSprite;
		public string attachButtonSprite;
		public string detachButtonSprite;
		public UISprite blessedIcon;
	}
}
