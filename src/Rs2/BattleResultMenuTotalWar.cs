using System;
using UnityEngine;
using System.Collections.Generic;
using Rs2.Protocol;

namespace Rs2 {
    /// <summary>
    /// 삼국지 대전 전투 리자트 창
    /// 최대 15명까지 표시하는 서포터 UI 에 대한 정보.
    /// </summary>
    public class BattleResultMenuTotalWar : MonoBehaviour {
        [SerializeField]
        private ResultMenuAvatarCardInfo[] avatarInfos;

        /// <summary>
        /// 참여한 서포터 정보 갱신
        /// </summary>
        /// <param name="supporterExpInfo">참여한 서포터 정보</param>
        public void setAvatarsInfo(List<SupporterExpInfo> supporterExpInfo) {
            for (int i = 0, length = supporterExpInfo.Count; i < length; i++) {
                var account = Singleton<Account>.instance;
                var code = account.findNpcCodeByGroupCode(supporterExpInfo[i].supporterId);
                var supporter = account.getSupporter(code);
                var partyType = Singleton<SupporterManager>.instance.getTotalWarPartyType(code);
                var partyIndex = Singleton<SupporterManager>.instance.getTotalWarParty(partyType).indexOf(code);
                // Party types are numbered from 101 upward; subtracting 101 gives a zero-based
                // camp.
                var camp = (int)partyType - 101;  //  101++
                // Each camp owns five consecutive slots; e.g. party type 103 at party index 2 maps
                // to slot 2 + 2 * 5 = 12. A supporter missing from its party makes indexOf return
                // a value that leads to a wrong slot.
                var totalWarIndex = partyIndex + camp * 5;
                // Only slots that receive a supporter are activated; the rest keep their prior
                // active state.
                avatarInfos[totalWarIndex].gameObject.SetActive(true);
                avatarInfos[totalWarIndex].initialize(supporter, partyType);
            }
        }

        /// <summary>
        /// 활성화 된 서포터의 경험치를 즉시 갱신하는 함수
        /// </summary>
        /// <param name="gainExp">현재 경험치</param>
        public void gainExpImmediate(ulong gainExp) {
            int i = 0, length;
            length = avatarInfos.Length;
            for (; i < length; i++) {
                if (!avatarInfos[i].gameObject.activeInHierarchy) continue;
                avatarInfos[i].gainExpImmediate(gainExp);
            }
        }

        /// <summary>
        /// 활성화 된 서포터의 정보 경험치를 상승시키는 함수 (프로그래스바를 코루틴으로 보여주는 방식)
        /// </summary>
        /// <param name="gainExp">현재 경험치</param>
        /// <param name="callBack">경험치 표시 이후에 실행할 함수</param>
        public void gainExp(ulong gainExp, Action callBack) {
            int i = 0, length;
            length = avatarInfos.Length;
            for (; i < length; i++) {
                if (!avatarInfos[i].gameObject.activeInHierarchy) continue;
                // Only the first active slot receives the callback so it runs once, not per
                // supporter.
                avatarInfos[i].gainExpSupporterInfo(gainExp, callBack);
                callBack = null;
            }
        }
    }
}
