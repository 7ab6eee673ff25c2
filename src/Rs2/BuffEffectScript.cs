/*
 * Pairs a buff template with the skill level it applies at; the constructor stores both values
 * unchanged.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace Rs2
{
	public struct BuffEffectScript
	{
		public BuffTemplate buffTemplate;

		public int skillLevel;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BuffEffectScript(BuffTemplate buffTemplate, int skillLevel)
		{
			this.buffTemplate = buffTemplate;
			this.skillLevel = skillLevel;
		}
	}
}
