/*
 * Serializable supporter summary widgets: battle power, role and element labels with sprites, and
 * an exp bar with value.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct SupporterMain
	{
		public UILabel battlePower;
		public UILabel roleLabel;
		public UISprite roleSprite;
		public UILabel elementLabel;
		public UISprite elementSprite;
		public UIProgressBar exp;
		public UILabel expValue;
	}
}
