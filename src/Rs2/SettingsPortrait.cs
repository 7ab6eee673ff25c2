/*
 * Fills a settings portrait with the avatar template's icon, the avatar's level and name, and the
 * account nickname. Nothing changes when the avatar or its template is missing.
 */
using System;

namespace Rs2
{
	[Serializable]
	internal class SettingsPortrait
	{
		public UITexture icon;
		public UILabel level;
		public UILabel name;
		public UILabel accountNickname;
		
		public void init(Avatar avatar)
		{
			if (avatar == null || avatar.playerTemplate == null)
			{
				return;
			}
			var playerTemplate = avatar.playerTemplate;
			icon.mainTexture = MonoSingleton<ResourceManager>.instance.loadCardIconTexture(playerTemplate.portraitName);
			level.text = string.Format("Lv{0}", avatar.currentLevel);
			name.text = avatar.name;

			accountNickname.text = Singleton<Account>.instance.accountNick;
		}
	}
}
