/*
 * Skill button bound to one pet. init stores the PetEntity and sets the icon from its data code. A
 * click asks that pet's AI to cast its active skill, and updateState combines cooldown and pet
 * presence into the base usable state. displaySkillBalloon uses a coroutine to show the localized
 * skill-group name in a balloon for _skillDisplayTime seconds.
 */
using System.Collections;
using UnityEngine;

namespace Rs2
{
    public class PetSkillButton : GaugeButton
    {
        private PetEntity _petEntity;

        [SerializeField]
        private GameObject fx;

        [SerializeField]
        private GameObject skillBalloonRoot;
        [SerializeField]
        private UILabel skillName;
        [SerializeField]
        private UISprite skillBalloonSpr;
        [SerializeField]
        private float _skillDisplayTime;
        private bool adjustedNameFlag;

        /// <summary>
        /// 초기화.
        /// </summary>
        public void init(PetEntity petEntity)
        {
            _petEntity = petEntity;
            DataCode.Value dataCode = petEntity.petData.getDataCode();
            iconSprite.atlas = ContentHelper.Item.getAtlas(dataCode);
            iconSprite.spriteName = ContentHelper.Item.getIconName(dataCode);
        }

        public void gevButtonClicked()
        {
            this._petEntity.petAI.castActiveSkill();
        }

        /// <summary>
        /// 스킬 그룹의 이름을 표시하는 말풍선을 출력한다.
        /// </summary>
        public void displaySkillBalloon(DataCode.Value skillGroupCode)
        {
            // Unity cannot start a coroutine on an inactive object, so the balloon is skipped in
            // that case.
            if (base.gameObject.activeInHierarchy == false)
            {
                return;
            }

            this.setShowFX(false);
            base.StartCoroutine(this.showSkillName(L10n.getDataCodeName(skillGroupCode)));
        }

        public void updateState(PetEntity pet, bool defaultUsable = true)
        {
            bool isUsable = defaultUsable;

            // The button is usable only if the caller allows it, it is not cooling down, and a pet
            // is given.
            if (isUsable)
            {
                if (isCoolingDown)
                {
                    isUsable = false;
                }

                if (pet == null)
                {
                    isUsable = false;
                }
            }

            base.updateState(isUsable);
        }

        public void hideSkillBalloon()
        {
            this.setShowBalloon(false);
        }

        private void setShowFX(bool active)
        {
            if (null == fx) { return; }

            fx.SetActive(active);
        }
        private IEnumerator showSkillName(string name)
        {
            int prevLabelWidth;

            prevLabelWidth = this.skillName.width;
            this.skillName.text = name;

            if (this.adjustedNameFlag == false)
            {
                // Keeps the balloon's padding around the label. For example, with a balloon of 120
                // and an old label of 80, a new label of 100 makes the balloon 140. The flag
                // limits this resize to the first name shown.
                this.skillBalloonSpr.width = this.skillName.width + (this.skillBalloonSpr.width - prevLabelWidth);
                this.adjustedNameFlag = true;
            }

            this.setShowBalloon(true);

            yield return new WaitForSeconds(this._skillDisplayTime);

            this.setShowBalloon(false);
        }

        private void setShowBalloon(bool active)
        {
            if(null != skillBalloonRoot)
            {
                this.skillBalloonRoot.SetActive(active);
            }
        }
    }
}
