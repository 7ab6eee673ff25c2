/*
 * Runs one row of a guild list. setGuildInfo first hides every button, then stores the guild and
 * show type and fills in the emblem, names and auto-join sign. It then turns back on the buttons
 * that the show type allows. Button clicks go to the gev methods, which raise events carrying the
 * stored guild, so setGuildInfo must run before clicks produce useful events.
 */
using System;
using UnityEngine;
using Rs2.Protocol;
using Rs2;

namespace Rs2
{
    //목록 리스트 하나 관리
    public class DialogGuildListItem : MonoBehaviour
    {
        public enum ShowType
        {
            None,
            Requested, //내가 신청한 길드 목록
            ReCmdOrSearch, //추천 길드 or 검색 길드 목록
        }

        /// <summary>
        /// These values are also used as indexes into guiLinker.buttons, so the array must be
        /// ordered ShowInfo (0), Join (1), Cancel (2).
        /// </summary>
        public enum ButtonType
        {
            ShowInfo, //정보보기
            Join, //길드 가입
            Cancel, //가입 취소
        }

        [System.Serializable]
        public struct GUIGuildItem
        {
            public UISprite guildEmblem; //길드 엠블럼
            public UILabel guildName; //길드 이름
            public UILabel managerName; //길드 매니저
            public GameObject autoJoin; //자동 가입을 알려주는 사인
            public GameObject[] buttons; //버튼 묶음, 개별적으로 Setting
        }

        [SerializeField]
        private ShowType _showType; //어떤 목록에 속해있느냐에 따라 버튼 구성이 달라짐

        [SerializeField]
        private GUIGuildItem guiLinker; //GUI 연결


        /// <summary>
        /// Each event starts with an empty handler, so raising it with no subscriber does not
        /// throw.
        /// </summary>
        public event Action<GuildSimpleInfo> eventShowInfo = (guildInfo) => { };
        public event Action<GuildSimpleInfo> eventJoinGuild = (guildInfo) => { };
        public event Action<GuildSimpleInfo> eventCancelJoin = (guildInfo) => { };
        private GuildSimpleInfo _guildInfo;


        public void setGuildInfo(GuildSimpleInfo guildInfo, ShowType showType)
        {
            initialize();

            _guildInfo = guildInfo;

            _showType = showType;
            updateContent();
        }

        private void initialize()
        {
            updateButtons(false);
        }

        private void updateContent()
        {
            // Until a guild is set, the fields are left as they are and the buttons stay hidden
            // from initialize.
            if (_guildInfo == null)
                return;

            guiLinker.guildEmblem.spriteName = _guildInfo.guildEmblem;
            guiLinker.guildName.text = _guildInfo.guildName;
            guiLinker.managerName.text = _guildInfo.masterName;
            // The auto-join sign is optional and shows only when applyType is 1.
            if (null != guiLinker.autoJoin)
                guiLinker.autoJoin.SetActive(1 == _guildInfo.applyType);

            updateButtons(true);
        }

        //버튼 상태 갱신
        private void updateButtons(bool activation)
        {
            if (!activation)
            {
                // Each array index is cast to ButtonType, so with three buttons indexes 0 to 2 map
                // to ShowInfo, Join and Cancel.
                for (int i = 0; i < guiLinker.buttons.Length; ++i)
                {
                    setButtonActivation((ButtonType)i, false);
                }
                return;
            }

            // For ShowType.None neither branch runs, so every button stays hidden.
            if (_showType == ShowType.Requested)
            {
                setButtonActivation(ButtonType.Cancel, true);
                setButtonActivation(ButtonType.ShowInfo, true);
                return;
            }
            else if (_showType == ShowType.ReCmdOrSearch)
            {
                setButtonActivation(ButtonType.Join, true);
                setButtonActivation(ButtonType.ShowInfo, true);
                return;
            }
        }

        private void setButtonActivation(ButtonType type, bool activation)
        {
            // A null slot in the array is skipped, so a row may leave out a button.
            if (null == guiLinker.buttons[(int)type])
                return;

            guiLinker.buttons[(int)type].SetActive(activation);
        }

        //정보보기
        public void gevShowGuildInfo()
        {
            // Clicking before setGuildInfo raises no event here.
            if (_guildInfo == null)
                return;

            eventShowInfo((GuildSimpleInfo)_guildInfo);
        }

        //길드 가입 신청
        public void gevJoinGuild()
        {
            eventJoinGuild((GuildSimpleInfo)_guildInfo);
        }

        //가입 신청 취소
        public void gevCancelJoinning()
        {
            eventCancelJoin((GuildSimpleInfo)_guildInfo);
        }
    }
}
