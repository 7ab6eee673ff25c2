/*
 * Holds the inspector-assigned widgets of one shop item entry: icon, name, description, payment
 * display, free-summon timer, and the new, limited-time, sale and hot badges. As a serializable
 * struct it is stored inline on its owning component and copied by value, but the widget
 * references in each copy still point to the same scene objects.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct GUIShopItemIcon
	{
		public UISprite itemIcon;

		public UILabel itemName;

		public UILabel itemDesc;

		/// <summary>
		/// The two pivot, height and Y position sets give the description two layouts, one with a
		/// progress bar under it and one without.
		/// </summary>
		public UIWidget.Pivot itemDescPivot_WithProgressBar;

		public int itemDescHeight_WithProgressBar;

		public float itemDescPosY_WithProgressBar;

		public UIWidget.Pivot itemDescPivot_NoProgressBar;

		public int itemDescHeight_NoProgressBar;

		public float itemDescPosY_NoProgressBar;

		public GameObject singlePaymentObject;

		/// <summary>
		/// Each entry pairs a PaymentMethod with an offset for the single-payment display.
		/// </summary>
		public GUISinglePaymentOffset[] singlePaymentOffset;

		public GameObject multiPaymentObject;

		public GUIPaymentInfo singlePaymentInfo;

		public GUIPaymentInfo mainPaymentInfo;

		public GUIPaymentInfo subPaymentInfo;

		public GameObject freeSummon;

		public UILabel freeTime;

		public UIProgressBar timeProgress;

		public GameObject newIcon;

		public GameObject limitedTimeProduct;

		public UILabel limitedTimeLabel;

		public UIProgressBar limitedTimeProgress;

		public GameObject saleProduct;

		public UILabel saleRatioLabel;

		public UILabel saleTimeLabel;

		public UIProgressBar saleTimeProgress;

		public GameObject hotProduct;

		public GameObject packageDetailInfoButton;
	}
}
