/*
 * Wraps one info label in a serializable group the inspector can assign.
 */
using UnityEngine;
using System;

namespace Rs2
{
	[Serializable]
	public class MythOptionInfoGUI
	{
		public UILabel info = null;
	}
}
