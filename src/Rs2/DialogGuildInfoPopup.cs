using System;
using UnityEngine;
using Rs2.Protocol;
using Rs2;

namespace Rs2
{
    //길드의 상세 정보 팝업
    //길드원 관리, 길드원 요청 관리
    public class DialogGuildInfoPopup : MonoBehaviour
    {
        [SerializeField]
        private GUIGuildMembersBase guiGuildMembers; //길드원 관리용 Gui Object

        [SerializeField]
        private GUIGuildInfoBase guiGuildInfos; //길드 정보 관리용 Gui Object

        /// <summary>
        /// Kept from the last setGuildInfo call so later requests can tell which guild is on
        /// screen.
        /// </summary>
        private GuildInfo _guildInfo; //UI에 표시하고 있는 길드 정보, 최상위에서 넘겨받음
        private GUIGuildMembersBase.ShowType _showType; //유저 타입에 따라 표시가 달라짐, 최상위에서 넘겨받음

        private enum TabType
        {
            GuildMembers,
            Ranking,
        }

        //활성화 시 호출
        void OnEnable()
        {
            // Handlers are reassigned on every enable, so whatever the member list held before is
            // replaced rather than added to.
            guiGuildMembers.eventRelayRefusal = reqRefuseToGuildMember; //거부하기
            guiGuildMembers.eventRelayShowInfo = reqShowGuildMemberInfo;
            guiGuildMembers.eventRelayAccept = reqAcceptToGuildMember; //수락하기
            guiGuildMembers.eventRelayDeport = reqDeportGuildMember; //추방하기
        }

        //UI 데이터 갱신
        public void setGuildInfo(GUIGuildMembersBase.ShowType showType, GuildInfoResult guild)
        {
            // setGuildInfo must run before the member list is used, since the info and show type
            // are only set here.
            _guildInfo = guild.info; // guildInfo은 일단 여기에서 임시로 꽂아줌, 다른 길드인지 구별하기 위함
            _showType = showType;

            // The member cap arrives as another numeric type and is cast to int for the list.
            guiGuildMembers.updateContents(_showType, guild.memberList, guild.attendance, _guildInfo.master, _guildInfo.subMaster, (int)guild.info.maxMember); //길드원 리스트 업데이트
            guiGuildInfos.updateContents(_guildInfo); //길드 정보 업데이트
        }

        //유저 정보 확인
        public void reqShowGuildMemberInfo(ulong avatarId)
        {
            MonoSingleton<SessionManager>.instance.getOtherUserInfoByAvatarId(avatarId,
                (result, value, retryCallback) =>
                {
                    // On failure the error handler gets the retry callback, so the user can repeat
                    // the lookup without reopening the popup.
                    if (SessionManager.isOK(result))
                        MonoSingleton<DialogMenuManager>.instance.openUserInfo((OtherUserInfo)value);
                    else
                        MonoSingleton<SessionManager>.instance.requestErrorAction(result, (Action)retryCallback);
                }
            );
        }

        //길드원 제명 요청
        public void reqDeportGuildMember(ulong id)
        {

        }

        //신청 수락
        public void reqAcceptToGuildMember(GuildMemberInfo memberInfo)
        {

        }

        //지원 거절
        public void reqRefuseToGuildMember(ulong id)
        {

        }

        //닫기
        public void gevClose()
        {
            // Only hides the object; the stored guild info stays until the next setGuildInfo.
            gameObject.SetActive(false);
        }
    }
}
