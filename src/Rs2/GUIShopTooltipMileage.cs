/*
 * References for a mileage tooltip: title, info text, icon, item label, and a progress bar with
 * its ratio label.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct GUIShopTooltipMileage
	{
		public UILabel mileageTitle;

		public UILabel mileageInfo;

		public UISprite mileageIcon;

		public UILabel itemLabel;

		public UIProgressBar progressBar;

		public UILabel progressRaio;
	}
}
