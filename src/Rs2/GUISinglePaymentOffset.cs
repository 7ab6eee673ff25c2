/*
 * Pairs a PaymentMethod with a 2D offset; GUIShopItemIcon.singlePaymentOffset holds an array of
 * these pairs.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct GUISinglePaymentOffset
	{
		public PaymentMethod paymentMethod;

		public Vector2 offset;
	}
}
