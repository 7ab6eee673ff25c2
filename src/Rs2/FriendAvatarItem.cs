/*
 * Shows one avatar from another account as a list entry, with a mini avatar card, a name label and
 * a level line. setAvatarInfo fills the entry and keeps the account and avatar ids. The two button
 * events either open the shared avatar detail view for those ids or hand this entry to the select
 * callback supplied by the owner.
 */
using UnityEngine;

namespace Rs2
{
	public class FriendAvatarItem : MonoBehaviour
	{
        [SerializeField] FriendAvatarItemUI _guiLinker;
        [SerializeField] Transform _avatarCardTransform;

        public ulong avatarId { get; private set; }

        /// <summary>
        /// Kept next to avatarId so the detail view opens the avatar under the account it belongs
        /// to.
        /// </summary>
        ulong _accountId;
        AvatarCard _avatarCard;
        GameObject _avatarCardObject;
        System.Action<FriendAvatarItem> _selectAction;

        public void setAvatarInfo(ulong accountId, Protocol.SimpleAvatarInfo info)
        {
            _accountId = accountId;
            avatarId = info.avatarId;

            var template = BaseDataTable<PlayerTable, PlayerTemplate, DataCode.Value>.instance
                .getTemplate(info.playerCode);

            createAvatarCard(template, info.name, (int)info.level);

            _guiLinker.avatarName.text = info.name;
            // With level 12, this reads "Lv12 " followed by the localized name of the player code.
            _guiLinker.avatarDesc.text = string.Format(
                "Lv{0} {1}", info.level, L10n.getDataCodeName(info.playerCode));
        }

        public void setSelectAction(System.Action<FriendAvatarItem> selectAction)
        {
            _selectAction = selectAction;
        }

        void createAvatarCard(PlayerTemplate template, string avatarName, int level)
        {
            _avatarCard = GUIObject.activate<AvatarCard>(
                ref _avatarCardObject, "AvatarCardMini", _avatarCardTransform);

            _avatarCard.updatePlayerContents(template, avatarName, false, level);
        }

        public void gevShowAvatarInfo()
        {
            CommonAvatarInfo.instance.openAvatarInfo(_accountId, avatarId);
        }

        /// <summary>
        /// The select callback runs without a null check, so setSelectAction must be called before
        /// this event can fire.
        /// </summary>
        public void gevSelectFriendAvatar()
        {
            _selectAction(this);
        }
    }
}
