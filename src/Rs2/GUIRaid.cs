/*
 * Serializable struct grouping the raid screen's inspector-assigned widgets: stage grid, labels,
 * image, description toggle, auto-skill controls and raid ticket cost.
 */
using UnityEngine;

namespace Rs2
{
	[System.Serializable]
	public struct GUIRaid {
		public GridController	stageBtnGridCtrl;
		public UILabel			raidTitle;
		public UILabel 			recommandLevel;
		public UILabel 			raidTicket;
		public UITexture		raidImage;
        public UILabel			monsterName;
        public GameObject descRoot;
        public UILabel desc;
        public UIToggle descToggle;
        public UIButton autoSkillButton;
        public UILabel autoSkillCost;

		// UseRaidTicket-Start
		public UISprite	useRaidTicketIcon;
		public UILabel	useRaidTicketCost;
		// UseRaidTicket-End

		public GameObject prefabConsumableItemsPopup;

		/// <summary>
		/// Looks up the UIToggle on autoSkillButton on every read instead of storing it.
		/// </summary>
		public UIToggle autoSkillToggle
		{
			get { return autoSkillButton.GetComponent<UIToggle>(); }
		}
    }
}
