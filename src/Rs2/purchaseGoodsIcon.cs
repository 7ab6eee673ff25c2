/*
 * Serializable goods icon: root object, item icon, grade sprite and amount label.
 */
using UnityEngine;
using System;

namespace Rs2
{
	[Serializable]
	public struct purchaseGoodsIcon
	{
		public GameObject baseObject;
		public UISprite itemIcon;
		public UISprite itemGrade;
		public UILabel itemAmount;
	}
}
