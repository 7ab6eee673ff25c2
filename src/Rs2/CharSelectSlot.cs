/*
 * Fills one character-selection slot either from an avatar record or, when none is given, from the
 * account's slot count. With an avatar, updateData marks the slot as holding a created character,
 * writes its level, name, role mark and portrait, and shows an estimated fatigue value. With null
 * it goes through updateSlotState, which picks between an unpurchased slot showing a price and a
 * purchased empty slot showing the create label, and hides the fatigue display. slotState records
 * which of the three cases was applied last.
 */
using UnityEngine;

using Rs2;

namespace Rs2 {
    public class CharSelectSlot : MonoBehaviour {

        /// <summary>
        /// Inspector-assigned widget references; updateData and its helpers only toggle and fill
        /// these, never create them.
        /// </summary>
        [System.Serializable]
        private struct CharSelectInfo {
            public UISprite portrait;
            public UISprite roleSprite;
            public UILabel level;
            public UILabel name;
            public UILabel expedition;
            public UILabel create;
            public UILabel gold;
            public UILabel cash;
            public UILabel subcash;
            public GameObject goldObject;
            public GameObject cashObject;
            public GameObject fatigueRoot;
            public UILabel fatigueAmount;
        }


        [SerializeField]
        private CharSelectInfo info;

        public charSelectState slotState;
        public int slotindex;

        public void updateData(Avatar avatarInfo) {
            string format;

            if (avatarInfo != null) {
                slotState = charSelectState.CretedCharacter;

                int numberValue = avatarInfo.currentLevel;
                // The level number gets the characterLevelColor format: level 35 becomes "Lv35"
                // inside that format string, then a space and the localized name of the avatar's
                // data code follow it.
                format = string.Format(Colors.characterLevelColor, "Lv" + numberValue.ToString());
            
                info.level.text = string.Format("{0} {1}", format, L10n.getDataCodeName(avatarInfo.dataCode));
                info.name.text = avatarInfo.name;

                // The role mark sprite name comes from the avatar template's role type.
                info.roleSprite.spriteName = ContentHelper.Supporter.getMarkByType(avatarInfo.playerTemplate.roleType);

                info.fatigueAmount.text = getPreCalculatedFatigues(avatarInfo);

                info.fatigueRoot.SetActive(true);
                info.portrait.gameObject.SetActive(true);
                info.roleSprite.enabled = true;
                info.portrait.spriteName = avatarInfo.portaitName;
            } else {
                updateSlotState();
            }
        }

        /// <summary>
        /// 피로도 미리 계산
        /// </summary>
        /// <returns>The pre calculated fatigues.</returns>
        /// <param name="avatar">Avatar.</param>
        private string getPreCalculatedFatigues(Avatar avatar)
        {
            // Fatigue regenerates only while below the cap; at or above the cap the stored value
            // is shown unchanged.
            uint maxFatigue = avatar.getMaxFatigueLimit();
            int currentFatigue = avatar.fatigue;
            if (avatar.fatigue < maxFatigue)
            {
                //시간체크를 해야행! -> 서버 로컬 타임을 참고하나봐염
                System.DateTime updateTime = avatar.fatigueUpdateTime.toServerLocalTime();

                // Elapsed time is measured against TimeManager.serverTime after converting the
                // stored update time with toServerLocalTime, so both sides use the same clock.
                System.TimeSpan ts = TimeManager.serverTime - updateTime;

                //서버에서 계산하는 방법과 동일하개 계산
                currentFatigue = avatar.fatigue + (int)(ts.TotalMinutes/10);

                // Worked example: fatigue 40, cap 100, 35 minutes elapsed gives 35 / 10 = 3.5,
                // truncated to 3, so 43; this clamp stops a long absence from passing the cap,
                // e.g. 2000 minutes would give 240 but shows 100.
                if (maxFatigue <= currentFatigue) {
                    currentFatigue = (int)maxFatigue;
                }
            }

            // Returned as "current / max", e.g. "43 / 100".
            return string.Format("{0} / {1}", currentFatigue, maxFatigue);
        }

        private void updateSlotState() {

            // Indices above the purchased slot count are not yet bought; e.g. with _slotCount 2,
            // slot 3 shows a price while slot 2 shows the create label.
            if (slotindex > Account.instance._slotCount) {
                updateBeforePerchaseSlot();
            } else {
                updatePerchaseSlot();
            }

            // Neither empty state has an avatar, so the fatigue display is hidden in both.
            info.fatigueRoot.SetActive(false);

        }

        private void updateBeforePerchaseSlot() {

            slotState = charSelectState.beforePerchaseSlot;

            // Slot index 2 is priced in gold from avatarCreate1Gold; every other unbought index
            // reads cash and subcash from keys built from slotindex - 1, e.g. slot 4 reads
            // "cost.avatar.create3.cash" and "cost.avatar.create3.subcash".
            if (slotindex == 2)
            {
                info.goldObject.gameObject.SetActive(true);
                info.gold.text = PropertyTable.avatarCreate1Gold.ToString();
            } else {
                info.cashObject.gameObject.SetActive(true);
                info.cash.text = PropertyTable.getUint32("cost.avatar.create" + (slotindex - 1) + ".cash").ToString();
                info.subcash.text = PropertyTable.getUint32("cost.avatar.create" + (slotindex - 1) + ".subcash").ToString();
            }
        }

        private void updatePerchaseSlot() {
            slotState = charSelectState.PerchaseSlot;
            info.create.gameObject.SetActive(true);
        }
    }//class CharSelectSlot

}
