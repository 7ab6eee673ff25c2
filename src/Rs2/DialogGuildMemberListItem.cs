/*
 * Fills one row of a guild list with either a guild member or a guild history entry, and turns
 * clicks on that row into events. Callers pass data through setMemberInfo or setHistory. Each of
 * these first resets the row in initialize, which clears the time text, hides every button,
 * restores the saved layout and clears the manager icon. It then redraws the row in updateContent,
 * according to the ShowType set in the inspector. The gev methods receive button clicks, open a
 * Yes/No confirmation where the action needs one, and raise the public events carrying the
 * member's ids.
 */
using Rs2;
using Rs2.Protocol;
using System;
using UnityEngine;

namespace Rs2 {
    public class DialogGuildMemberListItem : MonoBehaviour {
        /// <summary>
        /// Each value's integer is also its index into guiLinker.buttons, so that array must hold
        /// the button objects in this order: ShowInfo at 0, Deport at 1, Accept at 2 and Refusal at
        /// 3.
        /// </summary>
        public enum ButtonType {
            ShowInfo,
            Deport,
            Accept,
            Refusal,
        }

        /// <summary>
        /// Selects both the data source and the buttons. History reads _history, and every other
        /// mode reads _memberInfo. Normal shows info, Managing adds deport, Acception shows accept,
        /// refuse and info, and Delegation shows no buttons.
        /// </summary>
        public enum ShowType {
            None,
            Normal,
            History,
            Managing,
            Delegation,
            Acception,
        }

        [Serializable]
        public struct GUIGuildMemberItem {
            // 캐릭터 아바타
            public UITexture portrait;
            // 직책
            public UILabel jobName;
            // 계정 이름
            public UILabel accountName;
            // 캐릭터 이름
            public UILabel levelAndAvatarName;
            // 매니저 아이콘
            public UISprite managerIcon;
            // 역사 문구
            public UILabel historicDesc;
            // 버튼들
            public GameObject[] buttons;
            // 역사 발생 시간
            public UILabel historicTime;
            // 출석을 체크해줍니다.
            public GameObject attendance;
            // 출석 체크창 위치
            public Transform attendanceTransform;

            public UIWidget deportBaseWidget;

            public Transform timeLogTransform;

            public UIWidget timeLogBaseWidget;
        }

        /// <summary>
        /// Set per prefab in the inspector and never changed by this class, so one row object
        /// always renders in a single mode.
        /// </summary>
        [SerializeField]
        private ShowType _showType;
        [SerializeField]
        private GUIGuildMemberItem guiLinker;

        private GuildMemberInfo _memberInfo;
        /// <summary>
        /// Zero stands for "no master" in isManager, so a zero id never marks anyone as manager
        /// there.
        /// </summary>
        private ulong _masterId;
        private ulong _subMasterId;
        private GuildHistory _history;
        private bool _attendanced;
        /// <summary>
        /// Holds the manager icon's sprite name as authored on the prefab. It is captured once,
        /// because initialize blanks the sprite right after reading it.
        /// </summary>
        private string managerIconName;
        // 레이아웃 기본값
        private bool _layoutSaved;
        /// <summary>
        /// Base layout values recorded by the first resetLayout call. Later fills restore them so
        /// that the Managing offsets do not pile up.
        /// </summary>
        private int _deportBaseWidth;
        private Vector3 _timeLogPos;
        private int _timeLogBaseWidth;
        private Vector3 _attendancePos;

        // 버튼 핸들러들
        public event Action<ulong> eventShowUserInfo = avatarId => { };
        /// <summary>
        /// Each event starts with an empty handler, so raising one with no subscribers does nothing
        /// instead of throwing.
        /// </summary>
        public event Action<ulong> eventDeport = accountId => { };
        public event Action<GuildMemberInfo> eventAccept = memberInfo => { };
        public event Action<ulong> eventRefusal = accountId => { };

        // 정보 획득
        public GuildMemberInfo guildMemberInfo { get { return _memberInfo; } }

        /// <summary>
        /// True only when both ids are non-zero, the member is set and the ids match. In Managing
        /// mode this hides the Deport button on the master's own row.
        /// </summary>
        private bool isManager {
            get {
                if (0 == _masterId || null == _memberInfo || 0 == _memberInfo.accountId) {
                    return false;
                }
                return _masterId == _memberInfo.accountId;
            }
        }

        private bool isSubManager {
            get {
                if (!Singleton<Account>.instance.guild.isValid) {
                    return false;
                }
                if (0 == _subMasterId || null == _memberInfo || 0 == _memberInfo.accountId) {
                    return false;
                }
                return _subMasterId == _memberInfo.accountId;
            }
        }


        /// <summary>
        /// Stores the member and the guild's master and submaster ids, then rebuilds the row.
        /// _history is left as it was.
        /// </summary>
        public void setMemberInfo(GuildMemberInfo memberInfo, ulong master, ulong subMaster, bool attendanced) {
            _memberInfo = memberInfo;
            _masterId = master;
            _subMasterId = subMaster;
            _attendanced = attendanced;
            initialize();
            this.updateContent();
        }

        /// <summary>
        /// Replaces only the history entry. Member fields kept from an earlier setMemberInfo still
        /// feed the level label, the icon and the attendance mark if they are set.
        /// </summary>
        public void setHistory(GuildHistory history) {
            _history = history;
            initialize();
            updateContent();
        }

        /// <summary>
        /// Puts the row back into its blank state so that nothing from a previous fill remains. Any
        /// time, button, offset or icon that the next updateContent does not set again stays
        /// cleared.
        /// </summary>
        private void initialize() {
            // 역사 시간 설정
            if (null != guiLinker.historicTime) {
                guiLinker.historicTime.text = string.Empty;
            }

            // 버튼들을 모두 끕니다.
            updateButtons(false);

            // 레이아웃을 기본값으로 되돌립니다.
            resetLayout();

            // 매니저 아이콘을 끕니다.
            if (null != guiLinker.managerIcon) {
                // 매니저를 관리하는 스프라이트가 없다면...
                if (string.IsNullOrEmpty(managerIconName)) {
                    // Runs only while the name is still empty. After the first run the sprite has
                    // been blanked, so reading it again would lose the prefab's name.
                    managerIconName = guiLinker.managerIcon.spriteName;
                }
                // 아이콘을 제거합니다.
                guiLinker.managerIcon.spriteName = string.Empty;
            }

            // 출석 체크창을 끕니다.
            if (null != guiLinker.attendance) {
                guiLinker.attendance.SetActive(false);
            }

        }

        /// <summary>
        /// The first call only records the widget sizes and positions and returns without changing
        /// anything. initialize calls this before updateButtons applies any offset, so the recorded
        /// values are the untouched prefab values.
        /// </summary>
        private void resetLayout() {
            // 처음에는 기본값을 저장하고, 그 뒤로는 되돌립니다.
            if (!_layoutSaved) {
                if (null != guiLinker.deportBaseWidget) {
                    _deportBaseWidth = guiLinker.deportBaseWidget.width;
                }
                if (null != guiLinker.timeLogTransform) {
                    _timeLogPos = guiLinker.timeLogTransform.localPosition;
                }
                if (null != guiLinker.timeLogBaseWidget) {
                    _timeLogBaseWidth = guiLinker.timeLogBaseWidget.width;
                }
                if (null != guiLinker.attendanceTransform) {
                    _attendancePos = guiLinker.attendanceTransform.localPosition;
                }
                _layoutSaved = true;
                return;
            }

            // On every later call, each widget that exists is put back to its recorded base. Null
            // widgets are skipped both times.
            if (null != guiLinker.deportBaseWidget) {
                guiLinker.deportBaseWidget.width = _deportBaseWidth;
            }
            if (null != guiLinker.timeLogTransform) {
                guiLinker.timeLogTransform.localPosition = _timeLogPos;
            }
            if (null != guiLinker.timeLogBaseWidget) {
                guiLinker.timeLogBaseWidget.width = _timeLogBaseWidth;
            }
            if (null != guiLinker.attendanceTransform) {
                guiLinker.attendanceTransform.localPosition = _attendancePos;
            }
        }

        /// <summary>
        /// Chooses the nickname and player code from the history entry or the member, loads the
        /// player template and fills the portrait and labels. It then turns on the mode's buttons
        /// and writes the time and, for history rows, the event description.
        /// </summary>
        private void updateContent() {
            DataCode.Value playerCode = DataCode.Value.Invalid;
            string accountName = string.Empty;
            PlayerTemplate playerTemplate = null;
            string managerIcon;
            string historyDesc = string.Empty;

            // 히스토리 표시라면...
            if (_showType == ShowType.History) {
                // History rows take their nickname and code from the entry itself, not from a
                // member.
                playerCode = _history.playerCode;
                accountName = _history.nickname;
            }
            // 아니라면...
            else {
                // 데이터를 얻는다.
                playerCode = _memberInfo.playerCode;
                accountName = _memberInfo.nickname;
            }

            // Player template을 얻어옵니다.
            if (DataCode.Value.Invalid != playerCode) {
                // An Invalid code skips the lookup, which leaves the template null and selects the
                // fallback branch below.
                playerTemplate = PlayerTable.instance.getTemplate(playerCode);
            }

            // 캐릭터 아바타를 갱신합니다.
            if (null == playerTemplate) {
                // With no template, the row shows the guild hall manager portrait and localized
                // fixed texts instead of a player. The level label, the manager icon and the
                // attendance mark are then left as initialize left them.
                guiLinker.portrait.mainTexture = ResourceManager.instance.loadCardIconTexture(PropertyTable.assetGuildhallManagerSpriteName);
                guiLinker.jobName.text = L10n.getText("txt_ui_guildhall_manager_job");
                guiLinker.accountName.text = L10n.getText("txt_ui_guildhall_manager_name");
            }
            else {
                guiLinker.portrait.mainTexture = ResourceManager.instance.loadCardIconTexture(playerTemplate.portraitName);
                guiLinker.jobName.text = L10n.getDataCodeName(playerTemplate.playerCode);
                guiLinker.accountName.text = accountName;
                if (null != guiLinker.levelAndAvatarName && null != _memberInfo) {
                    // Shows the level and then the character name. For example, level 12 gives
                    // "Lv12 " followed by the name.
                    guiLinker.levelAndAvatarName.text = string.Format("Lv{0} {1}", _memberInfo.level, _memberInfo.name);
                }

                // 추가 정보가 있따면...
                if (null != guiLinker.managerIcon && null != _memberInfo) {
                    managerIcon = string.Empty;
                    // The master gets the sprite captured from the prefab. Because the check
                    // compares raw ids, a row whose account id equals the master id matches here
                    // even when both are zero.
                    if (_masterId == _memberInfo.accountId) {
                        managerIcon = managerIconName;
                    }
                    else if (_subMasterId == _memberInfo.accountId) {
                        // A submaster gets the same sprite name with "_Sub" appended, so a
                        // captured name "X" becomes "X_Sub". Anyone else keeps the empty name and
                        // shows no icon.
                        managerIcon = string.Format("{0}_Sub", managerIconName);
                    }
                    guiLinker.managerIcon.spriteName = managerIcon;
                }

                // 출석 체크 창이 유효하다면...
                if (null != guiLinker.attendance) {
                    // The attendance mark follows the flag passed to setMemberInfo.
                    guiLinker.attendance.SetActive(_attendanced);
                }
            }

            // 버튼들을 켭니다.
            updateButtons(true);

            // Delegation has no case here, so its time text stays empty from initialize. Normal,
            // Managing and Acception show the member's update time in 24-hour "yyyy-MM-dd
            // HH:mm:ss" form.
            switch (_showType) {
                case ShowType.Normal:
                case ShowType.Managing:
                case ShowType.Acception:
                    // 역사 발생 시간을 갱신합니다.
                    guiLinker.historicTime.text = _memberInfo.updateTime.ToString("yyyy-MM-dd HH:mm:ss");
                    break;
                case ShowType.History:
                    // Maps each history type to a localized sentence. The upgrade types build a
                    // "facility reached level" message from the facility's text key and the level
                    // stored in _history.value.
                    switch (_history.historyType) {
                        case GuildHistory.HistoryType.Join:
                            historyDesc = L10n.getText("txt_msg_guild_history_join");
                            break;
                        case GuildHistory.HistoryType.Leave:
                            historyDesc = L10n.getText("txt_msg_guild_history_leave");
                            break;
                        case GuildHistory.HistoryType.Deport:
                            historyDesc = L10n.getText("txt_msg_guild_history_deport");
                            break;
                        case GuildHistory.HistoryType.AppointManager:
                            historyDesc = L10n.getText("txt_msg_guild_history_appoint_manager");
                            break;
                        case GuildHistory.HistoryType.AppointSubManager:
                            historyDesc = L10n.getText("txt_msg_guild_history_appoint_submanager");
                            break;
                        case GuildHistory.HistoryType.ReleaseSubManager:
                            historyDesc = L10n.getText("txt_msg_guild_history_release_submanager");
                            break;
                        case GuildHistory.HistoryType.ChangeNotice:
                            historyDesc = L10n.getText("txt_msg_guild_history_change_notice");
                            break;
                        case GuildHistory.HistoryType.ChangeIntroduction:
                            historyDesc = L10n.getText("txt_msg_guild_history_change_introduction");
                            break;
                        case GuildHistory.HistoryType.ChangeEmblem:
                            historyDesc = L10n.getText("txt_msg_guild_history_change_emblem");
                            break;
                        case GuildHistory.HistoryType.upgradeGuildHallComplete:
                            historyDesc = getLevelHistoryComment("txt_ui_guild_hall", _history.value);
                            break;
                        case GuildHistory.HistoryType.upgradeCampfireComplete:
                            historyDesc = getLevelHistoryComment("txt_ui_guild_brazier", _history.value);
                            break;
                        case GuildHistory.HistoryType.upgradeOrbComplete:
                            historyDesc = getLevelHistoryComment("txt_ui_guild_orb", _history.value);
                            break;
                        case GuildHistory.HistoryType.upgradeFirewoodComplete:
                            historyDesc = getLevelHistoryComment("txt_ui_guild_wood_pile", _history.value);
                            break;
                        case GuildHistory.HistoryType.upgradeFlagComplete:
                            historyDesc = getLevelHistoryComment("txt_ui_guild_flag", _history.value);
                            break;
                        case GuildHistory.HistoryType.upgradeWeaponHolderComplete:
                            historyDesc = getLevelHistoryComment("txt_ui_guild_weapon_dock", _history.value);
                            break;
                        case GuildHistory.HistoryType.upgradeShopComplete:
                            historyDesc = getLevelHistoryComment("txt_ui_guild_shop", _history.value);
                            break;
                        // Unlisted history types show an empty description but still get their
                        // time written below.
                        default:
                            historyDesc = string.Empty;
                            break;
                    }

                    // 역사 발생 시간을 갱신합니다.
                    guiLinker.historicTime.text = _history.regtime.ToString("yyyy-MM-dd HH:mm:ss");
                    // Only history rows write historicDesc, and member modes never touch it.
                    guiLinker.historicDesc.text = historyDesc;
                    break;
            }
        }

        /// <summary>
        /// Fills the shared level-change template with the localized facility name as argument 0
        /// and the level as argument 1.
        /// </summary>
        private string getLevelHistoryComment(string type, int level) {
            return string.Format(L10n.getText("txt_msg_guild_history_level_change_2"), L10n.getText(type), level);
        }

        /// <summary>
        /// With false, hides every entry in the buttons array by casting each index to ButtonType.
        /// With true, shows only the buttons that the current ShowType needs, and it never hides
        /// any.
        /// </summary>
        private void updateButtons(bool activation) {
            if (!activation) {
                // 모든 버튼을 끕니다.
                for (int i = 0; i < guiLinker.buttons.Length; ++i) {
                    // Loops over the array's full length, so it also reaches slots beyond the four
                    // named button types.
                    setButtonActivation((ButtonType)i, false);
                }
            }
            // 버튼 상태를 설정할 필요가 있는 상태라면...
            else {
                switch (_showType) {
                    case ShowType.Managing: {
                        setButtonActivation(ButtonType.ShowInfo, true);

                        // Deport is offered for every member except the master. The width and
                        // position shifts that follow are applied only together with that button.
                        bool isActivationDeport = !isManager;

                        if (isActivationDeport) {
                            // Showing the Deport button widens its base by 58 and moves the time
                            // log and attendance marks left by about 68. Each of these is an
                            // offset from the base size or position, which initialize restores
                            // before every fill.
                            setButtonActivation(ButtonType.Deport, true);

                            if (null != guiLinker.deportBaseWidget) {
                                guiLinker.deportBaseWidget.width += 58;
                            }

                            if (null != guiLinker.timeLogTransform) {
                                //타임 로그 트렌스폼에서
                                Vector3 lop = guiLinker.timeLogTransform.localPosition;
                                lop.x -= 67.7f;
                                guiLinker.timeLogTransform.localPosition = lop;
                            }

                            if (null != guiLinker.timeLogBaseWidget) {
                                guiLinker.timeLogBaseWidget.width -= 68;
                            }

                            if (null != guiLinker.attendanceTransform) {
                                Vector3 localPos = guiLinker.attendanceTransform.localPosition;
                                localPos.x -= 68;
                                guiLinker.attendanceTransform.localPosition = localPos;
                            }
                        }
                        break;
                    }
                    // Normal rows only let the user open the member's info.
                    case ShowType.Normal:
                        setButtonActivation(ButtonType.ShowInfo, true);
                        break;
                    // Delegation leaves all buttons hidden.
                    case ShowType.Delegation:
                        break;
                    // Applicant rows get both answer buttons plus the info button.
                    case ShowType.Acception:
                        setButtonActivation(ButtonType.Accept, true);
                        setButtonActivation(ButtonType.Refusal, true);
                        setButtonActivation(ButtonType.ShowInfo, true);
                        break;
                }
            }
        }

        /// <summary>
        /// Null slots in the array are skipped, so a prefab can leave out any button. The index
        /// must still be within the array's length.
        /// </summary>
        private void setButtonActivation(ButtonType type, bool activation) {
            if (null == guiLinker.buttons[(int)type]) {
                return;
            }

            guiLinker.buttons[(int)type].SetActive(activation);
        }

        /// <summary>
        /// Raises eventShowUserInfo with the avatar id rather than the account id. It does nothing
        /// before a member has been set.
        /// </summary>
        public void gevShowInfo() {
            if (null == _memberInfo) {
                return;
            }
            eventShowUserInfo(_memberInfo.avatarId);
        }

        public void gevDeport() {
            if (null == _memberInfo) {
                return;
            }

            // Asks for confirmation, with the member's nickname filled into the warning text. Only
            // a Yes answer, handled in eventDeportClickYesNo, raises eventDeport.
            MonoSingleton<CommonMessageBox>.instance.showYesNo(string.Format(L10n.getText("txt_msg_guild_warning_deport_member"), _memberInfo.nickname), L10n.getText("txt_ui_guild_deport_memger"), string.Empty, eventDeportClickYesNo);
        }

        public void gevAccept() {
            if (null == _memberInfo) {
                return;
            }

            // Accepting also needs a Yes, after which the whole member object is passed on.
            // Refusal below passes only the account id.
            MonoSingleton<CommonMessageBox>.instance.showYesNo(string.Format(L10n.getText("txt_msg_guild_allow_join"), _memberInfo.nickname), L10n.getText("txt_ui_accept"), string.Empty,eventAcceptClickedYesNo);
        }

        public void gevRefusal() {
            if (null == _memberInfo) {
                return;
            }

            MonoSingleton<CommonMessageBox>.instance.showYesNo(string.Format(L10n.getText("txt_msg_guild_refuse_join"), _memberInfo.nickname), L10n.getText("txt_ui_reject"), string.Empty, eventRefusalClickedYesNo);
        }

        /// <summary>
        /// Reads _memberInfo when the answer arrives, not when the dialog opened, so the event
        /// carries whichever member the row holds at that moment.
        /// </summary>
        private void eventDeportClickYesNo(MessageBoxAction clickType) {
            if(MessageBoxAction.Yes == clickType) {
                eventDeport(_memberInfo.accountId);
            }
        }

        private void eventAcceptClickedYesNo(MessageBoxAction clickedType) {
            if(MessageBoxAction.Yes == clickedType) {
                eventAccept(_memberInfo);
            }
        }

        private void eventRefusalClickedYesNo(MessageBoxAction clickedType) {
            if(MessageBoxAction.Yes == clickedType) {
                eventRefusal(_memberInfo.accountId);
            }
        }

    }
}
