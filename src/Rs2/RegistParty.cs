/*
 * Serializable pair of widget arrays, arrow sprites and tab toggles, for the RegistParty UI.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct RegistParty
	{
		public UISprite[] arrows;
		public UIToggle[] tabs;
	}
}
