/*
 * Serializable card count label, sort label and sort arrow sprite.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct SupporterGUIObejct
	{
		public UILabel hasCardCount;
		public UILabel sortStandard;
		public UISprite sortArrow;
	}
}
