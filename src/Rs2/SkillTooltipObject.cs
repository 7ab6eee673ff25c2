/*
 * Serializable widgets for a skill tooltip: icon, labels for level, name, type, range, cooldown
 * and CP use or gain, plus a scroll view, a grid and description labels.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct SkillTooltipObject
	{
		public UISprite icon;
		public UILabel level;
		public UILabel name;
		public UILabel execution;
		public UILabel type;
		public UILabel effectiveRange;
		public UILabel coolTime;
		public UILabel consumptionCP;
		public UILabel earnCP;
		public UIScrollView scrollRoot;
		public UIGrid gridRoot;
		public UILabel[] descriptions;
	}
}
