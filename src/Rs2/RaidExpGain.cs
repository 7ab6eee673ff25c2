/*
 * Shows one avatar's personal raid reward. Awake creates a mini avatar card under avatarCardRoot,
 * and setAvatar fills that card along with the level, name, exp, score and coin labels and the exp
 * bar. setAvatar must be called before setExpProgressbar, which animates the bar for the stored
 * avatar and redraws the card when the bar calls back.
 */
using UnityEngine;
using System;
using Rs2.Multi;

namespace Rs2
{
    /// <summary>
    /// Groups the labels and the progress bar so they can be linked as one block in the inspector.
    /// </summary>
    [Serializable]
    public class RaidExpGainGUI
    {
        public UILabel levelLabel;
        public UILabel nameLabel;
        public UILabel expLabel;
        public AvatarExpProgressBar progresbar = null;
        public UILabel raidPoint = null;
        public UILabel coinAmount = null;

    }

    public class RaidExpGain : MonoBehaviour
    {
        [SerializeField] RaidExpGainGUI guiLinker;
        [SerializeField] Transform avatarCardRoot;
        private GameObject _avatarCardObject = null;
        private AvatarCard _avatarCard = null;

        private AvatarBase _curAvatar;

        void Awake()
        {
            createAvatarCard();
        }

        public void setAvatar(AvatarBase avatar, RaidReward.PersonalReward reward) {
            _curAvatar = avatar;
            // The card's own level label is turned off because the level is shown in levelLabel
            // instead.
            _avatarCard.setAvatarCard(avatar, false, PartyType.None, true);
            _avatarCard.enableLevelLabel(false);

            guiLinker.levelLabel.text = string.Format("Lv{0}", avatar.currentLevel);
            guiLinker.expLabel.text = L10n.toIntString(reward.addExp);
            guiLinker.nameLabel.text = avatar.name;
            // Shows the localized score title, then ":", then the formatted point count.
            guiLinker.raidPoint.text = string.Format(L10n.getText("txt_ui_raid_rank_score") + ":{0}", L10n.toIntString(reward.point));
            guiLinker.coinAmount.text = L10n.toIntString(reward.coin);

            guiLinker.progresbar.initialize(avatar, false);
        }

        public void setExpProgressbar()
        {
            StartCoroutine(guiLinker.progresbar.gainExpProgressBar(_curAvatar, changeAvatarCard, null));
        }

        void createAvatarCard()
        {
            _avatarCard = GUIObject.activate<AvatarCard>(ref _avatarCardObject, "AvatarCardMini", avatarCardRoot);
        }

        /// <summary>
        /// Redraws the card with the same arguments as setAvatar, so after the animation it
        /// reflects the avatar's updated state.
        /// </summary>
        void changeAvatarCard() {
            _avatarCard.setAvatarCard(_curAvatar, false, PartyType.None, true);
        }        
    }


}
