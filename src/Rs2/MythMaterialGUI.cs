/*
 * Groups two material icon-and-amount label pairs with a cost label; every reference stays null
 * until assigned.
 */
using UnityEngine;
using System;

namespace Rs2
{
	[Serializable]
	public class MythMaterialGUI
	{
		public UISprite materialSprite1 = null;
		public UISprite materialSprite2 = null;
		public UILabel materialAmount1 = null;
		public UILabel materialAmount2 = null;
		
		public UILabel cost = null;
	}
}
