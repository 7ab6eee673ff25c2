/*
 * Groups serializable references to labels, a texture, a button and a sprite for one info panel,
 * and exposes the button's toggle.
 */
namespace Rs2
{
	[System.Serializable]
	public struct GUIExpeditionBattleInfo
	{
		public UILabel title;

		public UITexture monsterImage;

		public UILabel monsterName;

		public UIButton autoSkillButton;

		public UILabel autoSkillCost;

		public UISprite enterFatigueIcon;

		public UILabel enterFatigueCostLabel;

		public UIToggle autoSkillToggle
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// The lookup runs on every read and yields null if the button's object has no
				// UIToggle.
				return autoSkillButton.GetComponent<UIToggle>();
			}
		}
	}
}
