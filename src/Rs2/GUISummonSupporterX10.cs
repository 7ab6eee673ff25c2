/*
 * Holds card position transforms for a multi-card summon; the array length comes from the
 * inspector.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct GUISummonSupporterX10
	{
		public Transform[] cardsPos;
	}
}
