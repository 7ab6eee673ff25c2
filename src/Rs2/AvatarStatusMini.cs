/*
 * Serializable struct of four UILabel references for HP, attack and defence values.
 */
using System;

namespace Rs2
{
	[Serializable]
	public struct AvatarStatusMini
	{
		public UILabel hpLabelValue;

		public UILabel physicalAttackValue;

		public UILabel magicalAttackValue;

		public UILabel defenceValue;
	}
}
