/*
 * Serializable bundle of widgets for an option-addition panel: current and next option text,
 * chance labels, scroll count, and a gold cost button.
 */
using UnityEngine;
using System;

namespace Rs2
{
	[Serializable]
	public class OptionAdditionGUI
	{
		public UILabel optionInfo = null;
		public UILabel nextOptionInfo = null;
		
		public UILabel chance = null;
		public UILabel addChance = null;
		
		public UILabel scrollAmount = null;
		public UILabel scrollLabel = null;
		
		public UIButton goldCostButton = null;
		public GameObject goldCostIcon = null;
		public GameObject scrollActive = null;
		public GameObject nextOptionArrow = null; 
		
		/// <summary>
		/// Nested material group reuses the same layout and stays null until assigned.
		/// </summary>
		public MythMaterialGUI material = null;
	}
}
