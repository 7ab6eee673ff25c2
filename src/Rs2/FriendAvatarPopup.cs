/*
 * Lists another account's avatars that meet a raid's minimum level and lets the user pick one.
 * open stores the account, raid template and nickname, then rebuilds the grid with one
 * FriendAvatarItem per eligible avatar. Each row gets selectAvatar as its callback. selectAvatar
 * sends the choice through MatchingManager, closes the popup and then runs the optional select
 * callback. Every way of closing runs through gevClosePopup: the close button, a selection, or the
 * GUIDepthObject close event. It hides the popup, hides the shared avatar info view and runs the
 * optional close callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Rs2
{
	public class FriendAvatarPopup : MonoBehaviour
	{
        [SerializeField] UIScrollView _scrollView;
        [SerializeField] GridController _gridController;
        [SerializeField] UILabel _noticeLabel;

        ulong _accountId;
        RaidTemplate _raidTemplate;
        string _nickName;
        Action _selectAction;
        Action _closeAction;

        void Awake()
        {
            GUIDepthObject depthObject = GetComponent<GUIDepthObject>();

            // Depth-driven closes use the same close path as the button, so the info view is
            // hidden and the close callback runs in either case.
            depthObject.closeEvent = onDepthObjectClose;
        }

        /// <summary>
        /// raidTemplate must not be null, because updateContent reads its level_min for every
        /// avatar.
        /// </summary>
        public void open(ulong accountId, List<Protocol.SimpleAvatarInfo> list, RaidTemplate raidTemplate, string targetNickname)
        {
            _accountId = accountId;
            _raidTemplate = raidTemplate;
            _nickName = targetNickname;

            updateContent(list);
        }

        public void setSelectAction(Action callback)
        {
            _selectAction = callback;
        }

        public void setCloseAction(Action callback)
        {
            _closeAction = callback;
        }

        void updateContent(List<Protocol.SimpleAvatarInfo> list)
        {
            // Clears rows from an earlier open, so reopening does not stack old entries under the
            // new ones.
            _gridController.removeAllItem();

            bool hasItem = false;
            for (int i = 0, imax = list.Count; i < imax; ++i)
            {
                var info = list[i];

                // Avatars below the raid's minimum are skipped. With level_min 30 and avatars at
                // levels 25 and 40, only the level 40 avatar gets a row.
                if (info.level < _raidTemplate.level_min)
                {
                    continue;
                }

                hasItem = true;
                addItem(info);
            }

            // The notice shows only when no row was added, which includes an empty list.
            _noticeLabel.enabled = hasItem == false;

            // Lays out the grid after all rows are added, then resets the scroll view to fit the
            // new content.
            _gridController.reposition();
            _scrollView.ResetPosition();
        }

        void addItem(Protocol.SimpleAvatarInfo info)
        {
            var item = _gridController.addItem(false);
            var selectAvatar = item.GetComponent<FriendAvatarItem>();

            selectAvatar.setAvatarInfo(_accountId, info);
            selectAvatar.setSelectAction(this.selectAvatar);
        }

        void selectAvatar(FriendAvatarItem item)
        {
            MatchingManager.instance.selectFriendSyncRaid(
                _accountId, item.avatarId, _raidTemplate.raidCode,
                Account.instance.id, MultiPlayRaidManager.instance.raidLobbyKey, _nickName);

            // The popup closes before _selectAction runs, so the close callback fires ahead of the
            // select callback.
            gevClosePopup();

            if (_selectAction != null)
            {
                _selectAction();
            }
        }

        public void gevClosePopup()
        {
            gameObject.SetActive(false);

            // The shared avatar info view is hidden only if an instance exists.
            if (CommonAvatarInfo.hasInstance())
            {
                CommonAvatarInfo.instance.hide();
            }

            if (_closeAction != null)
            {
                _closeAction();
            }
        }

        void onDepthObjectClose()
        {
            gevClosePopup();
        }
    }
}
