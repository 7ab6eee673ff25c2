/*
 * Pairs a tooltip's status controller object with its level slider.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct ItemTooltipLevelSlider
	{
		public GameObject statusController;

		public UISlider levelSlider;
	}
}
