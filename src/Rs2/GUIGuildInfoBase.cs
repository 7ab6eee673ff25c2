/*
 * Fills a guild summary panel from a GuildInfo. The mark, name and master come straight from it.
 * What the text block and level show depends on whether the guild is the account's own valid
 * guild: that guild shows its notice and guild hall level, while any other guild shows its
 * introduction and guildLv.
 */
using System;
using UnityEngine;
using Rs2.Protocol;

namespace Rs2
{
    [Serializable]
    public class GUIGuildInfoBase : MonoBehaviour
    {
        [SerializeField]
        private UISprite guildMark;

        [SerializeField]
        private UILabel    guildName;

        [SerializeField]
        private UILabel    guildLevel;

        [SerializeField]
        private UILabel    guildManager;

        [SerializeField]
        private UILabel    guildContentsTitle;

        [SerializeField]
        private UILabel    guildContents;

        [SerializeField]
        private UILabel    guildPoint;

        public void updateContents(GuildInfo guildInfo)
        {
            guildMark.spriteName = guildInfo.guildEmblem;
            guildName.text = guildInfo.guildName;
            guildManager.text = guildInfo.masterName;

            // guildPoint and guildContentsTitle may be left unassigned on some panels, so they are
            // null-checked, while the other labels must be set.
            if (null != guildPoint)
            {
                guildPoint.text = L10n.toIntString(guildInfo.guildPoint);
            }

            Account account = Singleton<Account>.instance;

            // For the own-guild case, the account must have a guild, that guild must be valid, and
            // its id must match the one shown.
            if (account.guild != null && account.guild.isValid && guildInfo.guildId == account.guild.guildId)
            {
                if (null != guildContentsTitle)
                {
                    guildContentsTitle.text = L10n.getText("txt_ui_notice");
                }

                // A null or empty notice falls back to a localized placeholder text.
                if (string.IsNullOrEmpty(account.guild.guildInfo.notice))
                {
                    guildContents.text = L10n.getText("txt_ui_notice_contents_max");
                }
                else
                {
                    guildContents.text = account.guild.guildInfo.notice;
                }

                // The own guild's level is read from its guild hall object level rather than from
                // guildLv.
                guildLevel.text = string.Format("Lv{0}", guildInfo.getGuildObjectLevel(GuildHallItemType.GuildHall));
            }
            else
            {
                if (null != guildContentsTitle)
                {
                    guildContentsTitle.text = L10n.getText("txt_ui_introduction_contents");
                }

                guildContents.text = guildInfo.introduction;
                guildLevel.text = string.Format("Lv{0}", guildInfo.guildLv);
            }
        }
    }
}
