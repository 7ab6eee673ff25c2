/*
 * Pairs the root object of a PvP reward list with its GridController.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct GUiPvPRewardList
	{
		public GameObject rootObject;

		public GridController gridList;
	}
}
