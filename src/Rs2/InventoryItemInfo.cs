/*
 * References to the widgets of one inventory slot: grade, image, state icon, new symbol, count,
 * level, blind, arrow, restriction, bless scroll, two prefix sprites, enchant label, lock icon,
 * myth effect, pet caution and equipped marker.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct InventoryItemInfo
	{
		public UISprite itemGrade;

		public UISprite itemImage;

		public UISprite itemStateIcon;

		public UISprite newSimbol;

		public UILabel itemCount;

		public UILabel itemLevel;

		public GameObject itemBlind;

		public UISprite arrow;

		public UISprite restirct;

		public UISprite blessScroll;

		public UISprite prefix1;

		public UISprite prefix2;

		public UILabel enchantLabel;

		public UISprite itemLockIcon;

		public GameObject mythEffect;

		public GameObject petCautionAP;

		public GameObject isEquip;
	}
}
