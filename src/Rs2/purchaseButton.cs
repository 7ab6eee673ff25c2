/*
 * Serializable purchase button parts: root object, button, payment icon, cost and fish cost
 * labels.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct purchaseButton
	{
		public GameObject baseObject;
		public UIButton button;
		public UISprite paymentIcon;
		public UILabel costLabel;
		public UILabel fishCostLabel;
	}
}
