/*
 * Serializable widgets for a supporter detail view: name, role and element with sprites, main and
 * sub weapon, combo, active and passive skill icons with names, label arrays for basic, attack and
 * defence abilities plus one other ability label, description button, window and text, level
 * slider, grade stars, grade and type labels, and previous and next buttons.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct SupporterDetail
	{
		public UILabel name;
		public UISprite roleSprite;
		public UILabel roleLabel;
		public UISprite elementSprite;
		public UILabel elementLabel;
		public UILabel mainWeapon;
		public UILabel subWeapon;
		public UISprite comboSkill;
		public UILabel comboName;
		public UISprite activeSkill;
		public UILabel activeName;
		public UISprite passiveSkill;
		public UILabel passiveName;
		public UILabel[] characterBasicAbility;
		public UILabel[] characterAttackAbility;
		public UILabel[] characterDefenceAbility;
		public UILabel characterEtcAbility;
		public GameObject descriptionBtn;
		public GameObject descriptionWindow;
		public UILabel descriptionLabel;
		public GameObject statusController;
		public UISlider levelSlider;
		public GradeStar gradeStar;
		public UILabel gradeLabel;
		public UILabel supporterType;
		public UIButton prevSupporterBtn;
		public UIButton nextSupporterBtn;
	}
}
