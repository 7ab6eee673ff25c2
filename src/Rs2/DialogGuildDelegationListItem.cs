/*
 * Fills one row of a guild delegation list from a guild member record, and reports that member's
 * account id when the row is chosen. Calling setMemberInfo binds the data: it blanks the manager
 * icon while keeping its designer-set sprite name, stores the member, master and sub-master ids,
 * then redraws the row. gevSelectItem reads the toggle cached in Awake and raises
 * eventSelectDelegationTarget only when that toggle is checked.
 */
using System;
using Rs2.Protocol;
using UnityEngine;

namespace Rs2
{
    public class DialogGuildDelegationListItem : MonoBehaviour
    {
        [Serializable]
        public struct GUIGuildDelegationItem
        {
            public UITexture portrait;

            public UILabel jobName;

            public UILabel accountName;

            public UILabel levelAndAvatarName;

            public UISprite managerIcon;
        }

        [SerializeField]
        private GUIGuildDelegationItem guiLinker;

        private GuildMemberInfo _memberInfo;

        private ulong _masterId;

        private ulong _subMasterId;

        private bool _defaultSelected;

        private string managerIconName;

        private UIToggle toggle;

        /// <summary>
        /// Starts with an empty handler, so raising the event needs no null check.
        /// </summary>
        public event Action<ulong> eventSelectDelegationTarget = delegate (ulong id) { };

        private void Awake()
        {
            toggle = GetComponent<UIToggle>();
        }

        public void setMemberInfo(GuildMemberInfo info, ulong master, ulong subMaster, bool defaultSelected)
        {
            initialize();
            _memberInfo = info;
            _masterId = master;
            _subMasterId = subMaster;
            _defaultSelected = defaultSelected;
            updateContent();
        }

        private void initialize()
        {
            if (null != guiLinker.managerIcon)
            {
                // The sprite name is captured only once, because later calls blank spriteName;
                // without this guard a second setMemberInfo would store an empty name.
                if (string.IsNullOrEmpty(managerIconName))
                {
                    managerIconName = guiLinker.managerIcon.spriteName;
                }
                guiLinker.managerIcon.spriteName = string.Empty;
            }
        }

        private void updateContent()
        {
            DataCode.Value playerCode = _memberInfo.playerCode;
            string nickname = _memberInfo.nickname;
            PlayerTemplate template = BaseDataTable<PlayerTable, PlayerTemplate, DataCode.Value>.instance.getTemplate(playerCode);
            guiLinker.portrait.mainTexture = MonoSingleton<ResourceManager>.instance.loadCardIconTexture(template.portraitName);
            guiLinker.jobName.text = L10n.getDataCodeName(template.playerCode);
            guiLinker.accountName.text = nickname;
            if (null != guiLinker.levelAndAvatarName)
            {
                // For example, level 12 with nickname "abc" gives "Lv12 abc".
                guiLinker.levelAndAvatarName.text = string.Format("Lv{0} {1}", _memberInfo.level, _memberInfo.nickname);
            }
            if (null != guiLinker.managerIcon)
            {
                string iconSpriteName = string.Empty;
                // The master check runs first, so an account matching both ids gets the plain
                // icon. With managerIconName "Icon", a sub-master gets "Icon_Sub" and every other
                // member gets an empty sprite.
                if (_masterId == _memberInfo.accountId)
                {
                    iconSpriteName = managerIconName;
                }
                else if (_subMasterId == _memberInfo.accountId)
                {
                    iconSpriteName = string.Format("{0}_Sub", managerIconName);
                }
                guiLinker.managerIcon.spriteName = iconSpriteName;
            }
            // Only switches the toggle on; a row that is not default-selected keeps its current
            // toggle state.
            if (_defaultSelected)
            {
                UIToggle rowToggle = GetComponent<UIToggle>();
                rowToggle.Set(true, true);
            }
        }

        public void gevSelectItem()
        {
            // An unchecked toggle reports no target.
            if (toggle.value)
            {
                this.eventSelectDelegationTarget(_memberInfo.accountId);
            }
        }
    }
}
