/*
 * References for one summoned supporter card: card back, active and passive skill names, card
 * amount and ratio sprite.
 */
using System;

namespace Rs2
{
	[Serializable]
	public struct GUISummonSupporter
	{
		public UISprite cardBack;

		public UILabel activeSkillName;

		public UILabel passiveSkillName;

		public UILabel supporterCardAmount;

		public UISprite supporterCardRatio;
	}
}
