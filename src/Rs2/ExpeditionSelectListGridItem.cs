/*
 * Fills a compact list cell with a mini avatar card and a coloured success-rate label. The two
 * setters are independent, and the mini card is activated under parent whenever setAvatarCard
 * runs.
 */
using System;
using UnityEngine;

namespace Rs2
{

	public class ExpeditionSelectListGridItem : MonoBehaviour
	{
		[Serializable]
		public struct GUIExpeditionSelcetList
		{
			public UILabel	successRate;
		}

		[SerializeField]
		private Transform	parent;

		[SerializeField]
		private GUIExpeditionSelcetList			guiLinker;

		private GameObject	_avatarCardObject	= null;
		private AvatarCard	_avatarCard;

		public void setAvatarCard(AvatarBase avatarBase)
		{
			this.openCard();

			this._avatarCard.setAvatarCard(avatarBase, false, PartyType.None, true);
		}

		public void setSuccessRate(float rate)
		{
			// Rates of 40 or less turn red: 40 shows as "40.00%" in red, and 40.01 as "40.01%" in
			// white.
			Color color = (rate <= 40f) ? Color.red : Color.white;

			this.guiLinker.successRate.text	= Colors.makeColorNGUIText(string.Format("{0:F2}%", rate), color);
		}

		private void openCard()
		{
			this._avatarCard	= GUIObject.activate<AvatarCard>(ref this._avatarCardObject, "AvatarCardMini", this.parent);
		}
	}
}
