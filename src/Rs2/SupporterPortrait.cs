using UnityEngine;
using System;
using Rs2;

namespace Rs2 {
    /// <summary>
    /// HUD slot of one supporter in battle: its skill button, grade and role frames, level and
    /// buff icons.
    /// </summary>
    [Serializable]
    public class SupporterPortrait {
        public SupporterSkillButton skillButton;
        public UISprite gradeFrame;
        public UISprite roleFrame;
        public UILabel levelLabel;
        public BuffIconGrid buffGrid;
        public GameObject buffFxParent;

        public Npc npc { get; private set; }

        /// <summary>
        /// Raid party slot of the supporter, or -1 outside a raid party.
        /// </summary>
        public int raidPartyIndex { get; private set; }

        /// <summary>
        /// True from initialize(Npc, int) until the slot is given up; a slot can be hidden
        /// while it stays occupied.
        /// </summary>
        public bool isOccupied { get; private set; }

        public PortraitEffect buffFxEffect { get; private set; }

        // ACCESSORS

        public GameObject gameObject {
            // The portrait's visibility is the skill button's object, as with the pet portrait.
            get { return skillButton.gameObject; }
        }

        // INTERFACE

        /// <summary>
        /// Shows npc in this slot: its skill on the button, its frames and level, and a buff grid
        /// emptied of the previous supporter's buffs.
        /// </summary>
        public void initialize(Npc npc, int raidPartyIndex) {
            this.npc = npc;
            this.raidPartyIndex = raidPartyIndex;

            NpcTemplate npcTemplate = npc.npcTemplate;
            // The supporter's one active skill is skill number 1 on its NPC AI.
            this.skillButton.init(npc, 1, npcTemplate.iconName);
            initialize(npcTemplate, npcTemplate.npcGroupIndex, npc.npcLevel);

            this.buffGrid.reset();
            this.addBuffFxEffectObject();

            occupied(true);
            this.setActive(true);
            updateState();
        }

        /// <summary>
        /// Shows the frames and level of a supporter that is not in the field (the next one to
        /// tag in); grade is the NPC group index.
        /// </summary>
        public void initialize(NpcTemplate npcTemplate, int grade, int level) {
            if (this.gradeFrame != null)
                this.gradeFrame.spriteName = ContentHelper.Supporter.getFrameByGradeInBattle(grade);
            if (this.roleFrame != null)
                this.roleFrame.spriteName = ContentHelper.Supporter.getFrameByTypeInBattle(npcTemplate.roleType);
            if (this.levelLabel != null)
                this.levelLabel.text = string.Format("Lv{0}", level);
        }

        bool _isActive;
        public virtual void setActive(bool on) {
            gameObject.SetActive(on);
            _isActive = on;
        }

        public bool isActive() {
            // True only after initialize has set a supporter; calling setActive(true) alone is
            // not enough.
            return _isActive && npc != null;
        }

        public void updateState() {
            // An empty slot has no owner to check the skill against.
            if (npc == null)
                return;

            this.skillButton.updateState(npc, true);
        }

        public void resetCooldownTime() {
            this.skillButton.reset();
        }

        // SKILL METHODS

        public void skillCasted(SkillTemplate skillTemplate, int fixedCooldownTime) {
            // A positive fixed cooldown overrides the stat-based cooldown, and only then is the
            // button told the skill has a cooldown.
            bool hasCooldown = (fixedCooldownTime > 0);

            float cooldownTime;
            if (fixedCooldownTime > 0)
                cooldownTime = fixedCooldownTime;
            else
                cooldownTime = npc.avatarStats.getCooldownTime(skillTemplate);

            this.skillButton.pressed(cooldownTime, hasCooldown);

            // The skill balloon shows only when no fixed cooldown was given.
            if (hasCooldown)
                return;

            skillButton.displaySkillBalloon(skillTemplate.skillGroupCode);
        }

        // BUFF EFFECT

        public void setBuffEffect(PortraitFxType type, bool isOn) {
            // Does nothing when the effect object was never created, such as when the setting is
            // off.
            if (null == this.buffFxEffect) return;

            this.buffFxEffect.setFx(type, isOn);
        }

        protected virtual void occupied(bool on) {
            isOccupied = on;
            if (!on)
                npc = null;
        }

        void addBuffFxEffectObject() {
            if (!Settings.isPortraitBuffFxOn())
                return;

            if (null == this.buffFxParent)
                return;

            // Loaded once per portrait and reused when another supporter takes the slot.
            if (null == this.buffFxEffect) {
                GameObject buffFxObject = MonoSingleton<ResourceManager>.instance.loadGui("PortraitEffect", this.buffFxParent.transform);

                buffFxObject.transform.localPosition = Vector.zero3;
                buffFxObject.transform.localScale = this.buffFxParent.transform.localScale;

                this.buffFxEffect = buffFxObject.GetComponent<PortraitEffect>();
            }

            this.buffFxEffect.initialize();
        }
    }
}
