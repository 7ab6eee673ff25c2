/*
 * Serializable widgets for one skill icon: sprite, skill point label and button.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct SkillIconUI
	{
		public UISprite skillIcon;
		public UILabel skillPointLabel;
		public UIButton skillBtn;
	}
}
