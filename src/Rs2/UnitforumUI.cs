/*
 * Serializable widgets for a Unitforum entry: title and name labels, job, skill and item icons,
 * and item grade.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct UnitforumUI
	{
		public UILabel titleLabel;

		public UISprite jobIcon;

		public UISprite skillIcon;

		public UISprite itemIcon;

		public UISprite itemGrade;

		public UILabel nameLabel;
	}
}
