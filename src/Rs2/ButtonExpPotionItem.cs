/*
 * Serializable struct that groups four GameObject references for the minus, plus, maximum and
 * cancel buttons.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct ButtonExpPotionItem
	{
		public GameObject minusButton;

		public GameObject plusButton;

		public GameObject maximumButton;

		public GameObject cancelButton;
	}
}
