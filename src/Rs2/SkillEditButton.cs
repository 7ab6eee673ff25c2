/*
 * Drives one slot of a skill-point allocation dialog. initSlot shows a locked placeholder;
 * setSkillButton binds a Skill plus two DialogSkillEdit callbacks (tooltip display and
 * remaining-pool query), derives the per-level cost _useSp and cap _maxLevel from the skill kind,
 * then refreshes the level text and button locks. Points spent here are held in _addedPoint, and
 * levels gained are _addedPoint / _useSp. gevAddPoint and gevSubtractPoint, called from the GUI,
 * change the points, re-query the pool and show the tooltip with the pending gain. _isAliveSlot
 * keeps resetPoint and lockAddPoint from touching placeholder or hidden slots.
 */
using UnityEngine;
using Rs2;

namespace Rs2 {
    public class SkillEditButton : MonoBehaviour {

        [System.Serializable]
        public struct GUISkillEditButton {
            public UISprite skillIcon;
            public Animation skillEffect;
            public UISprite skillBase;
            public UISprite btnBase;
            public UIButton skillBtn;
            public UIButton addBtn;
            public string activeAddButtonSprite;
            public string deactiveAddButtonSprite;
            public UIButton subtractBtn;
            public string activeSubtractButtonSprite;
            public string deactiveSubtractButtonSprite;
            public UILabel skillName;
            public UILabel skillLevel;
            public UILabel skillPoint;
            public UIToggle skillFocus;
            public GameObject selectSprite;
        }

        [SerializeField]
        private GUISkillEditButton guiSkillBtn;

        /// <summary>
        /// Set only by setSkillButton.
        /// </summary>
        public int slotIndex { get; private set; }

        /// <summary>
        /// Snapshot of the skill level taken in setLevel; destLevel builds on it.
        /// </summary>
        private int _currnetLevel;

        /// <summary>
        /// Points allocated in this slot but not yet applied to the skill; the subtract button is
        /// enabled only while this is positive.
        /// </summary>
        private int _addedPoint;
        public int addedPoint {
            get { return _addedPoint; }
        }

        private Skill _skill;

        /// <summary>
        /// True after setSkillButton, false after initSlot or hideSlot.
        /// </summary>
        private bool _isAliveSlot;

        private DialogSkillEdit.dShowSkillTooltip _showSkillTooltip;

        private DialogSkillEdit.dGetRemainPoint _getRemainPoint;

        /// <summary>
        /// Both are set by setMaxLevelAndUseSp, so anything dividing by _useSp depends on
        /// setSkillButton having run.
        /// </summary>
        private int _maxLevel;

        private int _useSp;

        /// <summary>
        /// Level the skill would reach: current 3, cost 2, 4 points added gives 3 + 2 = 5, narrowed
        /// to byte.
        /// </summary>
        public byte destLevel {
            get { return (byte)(_currnetLevel + (_addedPoint / _useSp)); }
        }

        /// <summary>
        /// Init the skill edit slot.
        /// </summary>
        public void initSlot() {
            guiSkillBtn.skillName.text = string.Empty;
            lockAddBtn(true);
            // Cleared before lockSubtractBtn, which reads _addedPoint, so the subtract button ends
            // up locked.
            _addedPoint = 0;
            lockSubtractBtn();
            lockSkillBtn(true);
            guiSkillBtn.skillLevel.text = string.Empty; 
            _isAliveSlot = false;
            guiSkillBtn.skillIcon.spriteName = "SKL_Lock";
            guiSkillBtn.skillPoint.text = string.Empty;

            this.gameObject.SetActive(true);
        }

        public void setSkillButton(int index, Skill skill, DialogSkillEdit.dShowSkillTooltip showSkillTooltip, DialogSkillEdit.dGetRemainPoint getRemainPoint, int addedPoint = 0) {
            this.slotIndex = index;
            this._skill = skill;
            this._isAliveSlot = true;
            this._showSkillTooltip = showSkillTooltip;
            this._getRemainPoint = getRemainPoint;

            lockSkillBtn(false);

            guiSkillBtn.skillName.text = L10n.getDataCodeName(skill.skillGroupTemplate.skillGroupCode);
            KeyValue skillIconInfo = skill.skillGroupTemplate.getSkillIconInfo();
            Gui.setSprite(guiSkillBtn.skillIcon, skillIconInfo);

            setMaxLevelAndUseSp(skill);

            this.gameObject.SetActive(true);
            // Runs after _isAliveSlot is set and after the cost is known, since resetPoint returns
            // early on dead slots and setLevel divides by _useSp.
            resetPoint(_getRemainPoint(), addedPoint);
            lockSubtractBtn();
        }

        public void hideSlot() {
            _isAliveSlot = false;

            this.gameObject.SetActive(false);
        }

        public void resetPoint(int remainPoint, int addedPoint = 0) {
            // The value is stored even for a dead slot; only the level refresh is skipped.
            this._addedPoint = addedPoint;

            if(!_isAliveSlot)
                return;

            setLevel(remainPoint);
        }

        public void lockAddPoint(bool pointLock) {
            if (_isAliveSlot == false)
                return;

            // Reaching the cap locks the add button whatever pointLock says; below the cap the
            // caller's pointLock decides.
            int destLevel = _skill.level + (_addedPoint / _useSp);
            bool isMaxLevel = destLevel >= _maxLevel;

            lockAddBtn(isMaxLevel ? true : pointLock);
        }

        private void setMaxLevelAndUseSp(Skill skill) {

            // Kinds are checked in this order, so a skill matching several flags takes the first
            // branch: active or transform-active cost 2 TSP per level up to 20, passive 1 SP up to
            // 10, combo caps at 1 and costs 1 SP when it is the avatar's own combo group,
            // otherwise 2 TSP.
            if (skill.isActive) {
                _maxLevel = 20;
                _useSp = 2;
                guiSkillBtn.skillPoint.text = string.Format(Colors.transSkillPointColor, "TSP " + _useSp.ToString());
            } else if (skill.isTransformActive) {
                _maxLevel = 20;
                _useSp = 2;
                guiSkillBtn.skillPoint.text = string.Format(Colors.transSkillPointColor, "TSP " + _useSp.ToString());
            } else if (skill.isPassvie) {
                _maxLevel = 10;
                _useSp = 1;
                guiSkillBtn.skillPoint.text = string.Format(Colors.skillPointColor, "SP " + _useSp.ToString());
            } else if (skill.isCombo) {
                _maxLevel = 1;
                if (isNormalCombo()) {
                    _useSp = 1;
                    guiSkillBtn.skillPoint.text = string.Format(Colors.skillPointColor, "SP " + _useSp.ToString());
                } else {
                    _useSp = 2;
                    guiSkillBtn.skillPoint.text = string.Format(Colors.transSkillPointColor, "TSP " + _useSp.ToString());
                }

            }
            
        }

        private void setLevel(int remainPoint) {

            _currnetLevel = _skill.level;

            // Example: skill level 18, cost 2, 4 points added gives 20, which meets the cap of 20,
            // so the text "20 / 20" turns red and the add button locks.
            int level = _skill.level + (_addedPoint / _useSp);
            bool isMaxLevel = level >= _maxLevel;
            string levelText = string.Format("{0} / {1}", level, _maxLevel);

            if(isMaxLevel) {
                levelText = Colors.makeColorNGUIText(levelText, Color.red);
            }

            guiSkillBtn.skillLevel.text = levelText;

            // check button
            lockAddBtn(isMaxLevel || remainPoint < _useSp);
            lockSubtractBtn();
        }

        /// <summary>
        /// skill level 정보창 잠금
        /// </summary>
        /// <param name="btnLock">true: 잠금 / false: 잠금 해제</param>
        private void lockSkillBtn(bool btnLock) {
            // The UIButton component and its collider are toggled together so a locked button
            // neither reacts nor receives clicks.
            guiSkillBtn.skillBtn.enabled = !btnLock;
            guiSkillBtn.skillBtn.gameObject.GetComponent<Collider>().enabled = !btnLock;
        }

        /// <summary>
        /// 레벨 증가 버튼 잠금
        /// </summary>
        /// <param name="btnLock">true: 잠금 / false: 잠금 해제</param>
        private void lockAddBtn(bool btnLock) {
            guiSkillBtn.addBtn.enabled = !btnLock;
            guiSkillBtn.addBtn.gameObject.GetComponent<Collider>().enabled = !btnLock;

            // The normal sprite is swapped so the locked state is visible.
            if (!btnLock)
                guiSkillBtn.addBtn.normalSprite = guiSkillBtn.activeAddButtonSprite;
            else
                guiSkillBtn.addBtn.normalSprite = guiSkillBtn.deactiveAddButtonSprite;
        } 

        /// <summary>
        /// 레벨 감소 버튼 잠금
        /// </summary>
        private void lockSubtractBtn() {
            bool btnLock = _addedPoint <= 0;

            guiSkillBtn.subtractBtn.enabled = !btnLock;
            guiSkillBtn.subtractBtn.gameObject.GetComponent<Collider>().enabled = !btnLock;

            if (btnLock)
                guiSkillBtn.subtractBtn.normalSprite = guiSkillBtn.deactiveSubtractButtonSprite;
            else
                guiSkillBtn.subtractBtn.normalSprite = guiSkillBtn.activeSubtractButtonSprite;
        }

        public void setFocus(bool isFilled) {
            // Both branches set the toggle; only gaining focus opens the tooltip, passing the
            // pending level gain.
            if (isFilled) {
                guiSkillBtn.skillFocus.Set(isFilled, true);
                _showSkillTooltip(_skill, _addedPoint / _useSp);
            } else {
                guiSkillBtn.skillFocus.Set(isFilled, true);
            }

        }

        /// <summary>
        /// Non-active skills use the C base sprite pair, active ones the B pair.
        /// </summary>
        private void setBaseSprite(bool isActiveSkill) {
            if (!isActiveSkill) {
                guiSkillBtn.skillBase.spriteName = "SkillBase_C";
                guiSkillBtn.btnBase.spriteName = "SkillBase2_2";
            } else {
                guiSkillBtn.skillBase.spriteName = "SkillBase_B";
                guiSkillBtn.btnBase.spriteName = "SkillBase2";
            }
        }

        private bool isNormalCombo() {
            // A combo counts as normal when its group code equals the combo skill group on the
            // active avatar's template.
            uint comboId = Account.instance.activeAvatar.playerTemplate.entry.combo_skill_group;
            if (comboId == _skill.groupCode)
                return true;

            return false;
        }

        public void gevShowSkillInfo() {
            _showSkillTooltip(_skill, _addedPoint / _useSp);
        }

        /// <summary>
        /// Gui에서 직접 호출 해야 하는 아이
        /// </summary>
        public void gevAddPoint() {
            
            // The cost of one level is added first, and the pool is read afterwards, so setLevel
            // decides the add lock from what the dialog reports at that moment.
            _addedPoint += _useSp;

            int remainPoint = _getRemainPoint();

            setLevel(remainPoint);
            
            // Focus is forced on and the tooltip shows the levels gained, e.g. 4 points at cost 2
            // shows 2.
            guiSkillBtn.skillFocus.Set(true, true);
            _showSkillTooltip(_skill, _addedPoint / _useSp);

        }

        /// <summary>
        /// Gui에서 직접 호출 해야 하는 아이.
        /// </summary>
        public void gevSubtractPoint() {
            // Relies on the subtract button being locked at zero points to keep GUI calls from
            // driving _addedPoint below zero.
            _addedPoint -= _useSp;

            int remainPoint = _getRemainPoint();

            setLevel(remainPoint);

            guiSkillBtn.skillFocus.Set(true, true);
            _showSkillTooltip(_skill, _addedPoint / _useSp);
        }
    }
}
