/*
 * Serializable widgets for a supporter's combo, active and passive skills, each with sprite,
 * button and name label; only the active skill has a level label.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct SupporterSkillUI
	{
		public UISprite comboSkillSprite;
		public UISprite activeSkillSprite;
		public UISprite passiveSkillSprite;
		public UIButton comboSkillBtn;
		public UIButton activeSkillBtn;
		public UIButton passiveSkillBtn;
		public UILabel comboSkillName;
		public UILabel activeSkillName;
		public UILabel passiveSkillName;
		public UILabel activeSkillLevel;
	}
}
