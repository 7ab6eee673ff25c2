/*
 * Fills one row of a guild total-war ranking list with one of two panels: a coop panel for a guild
 * member or a compete panel for a guild. Callers pick the panel with openCoopRankInfo or
 * openCompeteRankInfo, which toggle the panels and set the background. They then fill it with the
 * matching set method. Both set methods use the same rank rule: ranks 1 to 3 show a medal sprite,
 * and every other rank shows a text label.
 */
using UnityEngine;

namespace Rs2
{
    public class GuildTotalWarRankInfoItem : MonoBehaviour
    {
        [SerializeField]
        private GuildTotalWarCoopRankInfo _coopRankInfo;
        [SerializeField]
        private GuildTotalWarCompeteRankInfo _competeRankInfo;
        [SerializeField]
        private UISprite _bgSprite;

        /// <summary>
        /// Passed by ref to GUIObject.activate, so the avatar card it may create stays attached to
        /// this row.
        /// </summary>
        private GameObject _avatarCardObject;

        public void openCoopRankInfo(bool isMine = false)
        {
            _coopRankInfo.baseObject.SetActive(true);         
            _competeRankInfo.baseObject.SetActive(false);            
            setBgSprite(isMine);
        }

        /// <summary>
        /// Fills only the coop panel; openCoopRankInfo is what makes that panel visible.
        /// </summary>
        public void setCoopRankInfo(Protocol.GuildMemberInfo member, ulong totalDamage, int rank)
        {
            var avatarCard = GUIObject.activate<AvatarCard>(ref _avatarCardObject, "AvatarCardMini", _coopRankInfo.avatarCardTransform);
            var template = PlayerTable.instance.getTemplate(member.playerCode);

            avatarCard.updatePlayerContents(template, member.name, false, member.level);

             _coopRankInfo.accountNickLabel.text = member.nickname;

            _coopRankInfo.avatarLevelNameLabel.text = member.name;

            _coopRankInfo.damageLabel.text = L10n.toIntString((ulong)totalDamage);

            setCoopRank(rank);
        }

        public void openCompeteRankInfo(bool isMine = false)
        {
            _coopRankInfo.baseObject.SetActive(false);
            _competeRankInfo.baseObject.SetActive(true);                      
            setBgSprite(isMine);
        }

        public void setCompeteRankInfo(Protocol.GuildTotalWarCompetInfo info)
        {
            _competeRankInfo.emblemSprite.spriteName = info.guildEmblem;
            _competeRankInfo.guildLevelName.text = info.guildName;
            _competeRankInfo.damageLabel.text = L10n.toIntString((long)info.totalDamage);
            setCompeteRank(info.rank);
        }

        private void setCoopRank(int rank)
        {
            // Ranks 1 to 3 show the medal sprite and hide the label. Zero, negative ranks and 4
            // upward use the label, so rank 7 shows the text that getRankText formats.
            if (0 < rank && 3 >= rank)
            {
                _coopRankInfo.rankSprite.gameObject.SetActive(true);
                _coopRankInfo.rankLabel.gameObject.SetActive(false);
                _coopRankInfo.rankSprite.spriteName = getRankText(rank);
            }
            else
            {
                _coopRankInfo.rankLabel.gameObject.SetActive(true);
                _coopRankInfo.rankSprite.gameObject.SetActive(false);
                _coopRankInfo.rankLabel.text = getRankText(rank);
            }
        }
        private void setCompeteRank(int rank)
        {
            if (0 < rank && 3 >= rank)
            {
                _competeRankInfo.rankSprite.gameObject.SetActive(true);
                _competeRankInfo.rankLabel.gameObject.SetActive(false);
                _competeRankInfo.rankSprite.spriteName = getRankText(rank);
            }
            else
            {
                _competeRankInfo.rankLabel.gameObject.SetActive(true);
                _competeRankInfo.rankSprite.gameObject.SetActive(false);
                _competeRankInfo.rankLabel.text = getRankText(rank);
            }
        }

        /// <summary>
        /// Returns a sprite name for ranks 1 to 3 and display text for any other rank, so the
        /// result works as a sprite name only for those three.
        /// </summary>
        private string getRankText(int rank)
        {
            switch (rank)
            {
                case 1:
                    return "Medal_Gold";

                case 2:
                    return "Medal_Silver";

                case 3:
                    return "Medal_Bronze";
            }

            // For any other rank, such as 12, the number is formatted by L10n.toIntString and then
            // put into the localized template through string.Format.
            var text = L10n.getText("txt_ui_guild_totalwar_rank_1");

            return string.Format(text, L10n.toIntString(rank));
        }

        /// <summary>
        /// The player's own row gets SkillBase_B1 and every other row gets SkillBase_B.
        /// </summary>
        private void setBgSprite(bool isMine)
        {
            if (false == isMine)
                _bgSprite.spriteName = "SkillBase_B";
            else
                _bgSprite.spriteName = "SkillBase_B1";
        }
    }
}
