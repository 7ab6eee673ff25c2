using System;
using UnityEngine;
using System.Collections.Generic;

namespace Rs2
{
    /// <summary>
    /// 전투 리자트 창
    /// 서포터 / 플레이어의 정보 및 경험치를 컨트롤하는 곳
    /// </summary>
    public class BattleResultMenu : MonoBehaviour
    {
        /// <summary>
        /// UI 정보 클래스
        /// </summary>
        [SerializeField]
        private GUIBattleRessult guiLinker;     // UI 정보가 연결된 클래스
        
        /// <summary>
        /// 플래이어 정보 설정 함수
        /// </summary>
        /// <param name="avatar">플래이어 AvatarBase</param>
        public void setPlayerInfo(AvatarBase avatar)
        {
            guiLinker.playerInfo.initialize(avatar);
        }

        /// <summary>
        /// 서포터들 정보 설정 함수
        /// </summary>
        /// <param name="avatars">서포터 목록</param>
        public void setSupportersInfo(List<Supporter> avatars)
        {
            // Every slot is visited: slots past the supporter count are hidden so later experience
            // updates skip them.
            int maxCount = guiLinker.supporterInfo.Length;
            // A null list is treated as no supporters, hiding all slots.
            int supporterCount = (avatars != null) ? avatars.Count : 0;
            for (int i = 0; i < maxCount; ++i)
            {
                if (i >= supporterCount)
                {
                    guiLinker.supporterInfo[i].gameObject.SetActive(false);
                    continue;
                }
                guiLinker.supporterInfo[i].gameObject.SetActive(true);
                guiLinker.supporterInfo[i].initialize(avatars[i]);
            }

        }

        /// <summary>
        /// 경험치를 바로 표시하는 함수
        /// </summary>
        /// <param name="gainExp">현재 경험치</param>
        public void gainExpImmediate(ulong gainExp)
        {
            int supporterIndex = 0, supporterCount;
            // The player bar is updated first, then only supporter slots that are active in the
            // hierarchy.
            guiLinker.playerInfo.gainExpImmediate();
            supporterCount = guiLinker.supporterInfo.Length;
            for (; supporterIndex < supporterCount; supporterIndex++)
            {
                // Hidden slots had no supporter set, so they are skipped.
                if (!guiLinker.supporterInfo[supporterIndex].gameObject.activeInHierarchy) continue;
                guiLinker.supporterInfo[supporterIndex].gainExpImmediate(gainExp);
            }
        }

        /// <summary>
        /// 경험치를 프로그래스바로 표현하는 함수
        /// </summary>
        /// <param name="gainExp">현재 경험치</param>
        /// <param name="callBack">경험치 증가가 끝난 후 동작할 함수</param>
        public void gainExp(ulong gainExp, Action callBack)
        {
            // The callback goes only to the player's info, so it marks the end of the player's
            // fill, not the supporters'.
            guiLinker.playerInfo.gainExpPlayerInfo(callBack);
            int supporterIndex = 0, supporterCount;
            supporterCount = guiLinker.supporterInfo.Length;
            for (; supporterIndex < supporterCount; supporterIndex++)
            {
                if (!guiLinker.supporterInfo[supporterIndex].gameObject.activeInHierarchy)continue;
                guiLinker.supporterInfo[supporterIndex].gainExpSupporterInfo(gainExp);
            }
        }
    }
}
