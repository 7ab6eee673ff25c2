/*
 * Serializable group of references for a character status panel: labels, a GradeStar, sprites, a
 * progress bar and a GameObject flag. As a struct, copying it copies only these references.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct CharacterStatusUI
	{
		public UILabel playerJobNameLabel;

		public GradeStar supporterGradeStar;

		public UILabel battlePower;

		public UISprite roleSprite;

		public UILabel roleLabel;

		public UILabel gradeLabel;

		public UISprite elementSprite;

		public UILabel elementLabel;

		public UILabel mainWeapon;

		public UILabel subWeapon;

		public UIProgressBar expProgressBar;

		public UILabel expLabel;

		public UILabel hpLabelValue;

		public UILabel physicalAttackValue;

		public UILabel magicalAttackValue;

		public UILabel defenceValue;

		/// <summary>
		/// The type fixes no length for any of these three arrays; whoever fills the struct decides
		/// each length.
		/// </summary>
		public UILabel[] characterBasicAbility;

		public UILabel[] characterAttackAbility;

		public UILabel[] characterDefenceAbility;

		public UILabel characterEtcAbility;

		public UILabel jobChange1;

		public UILabel jobChange2;

		public GameObject newFlag_JogChange;
	}
}
