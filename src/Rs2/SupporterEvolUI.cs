/*
 * Groups the inspector-assigned widgets of one supporter-evolution panel.
 * activateRepresentativeButton swaps the button between its enabled and disabled sprites.
 */
using System;
using UnityEngine;

namespace Rs2
{
	[Serializable]
	public struct SupporterEvolUI
	{
		public UILabel supporterCardAmount;

		public UIProgressBar supporterCardRatio;

		public UILabel evolBtnLabel;

		public UIButton evolBtn;

		public GameObject evoluteAble;

		public GameObject newIcon;

		public UIButton representativeButton;

		public string enableButtonSprite;

		public string disableButtonSprite;

		public void activateRepresentativeButton(bool isActive)
		{
			// The sprite and the collider switch together, so a button drawn as disabled also
			// stops taking clicks.
			Collider component = this.representativeButton.GetComponent<Collider>();
			if (isActive)
			{
				this.representativeButton.normalSprite = this.enableButtonSprite;
				component.enabled = true;
			}
			else
			{
				this.representativeButton.normalSprite = this.disableButtonSprite;
				component.enabled = false;
			}
		}
	}
}
