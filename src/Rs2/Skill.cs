/*
 * Represents one skill of a character, identified by a category, a skill group code and a level,
 * and resolves the matching template data. The constructor stores the category and group, looks up
 * the group template, then calls upgradeTo. upgradeTo derives the per-level skill code from the
 * group and the level, and setSkillTemplate loads either the active-style template or the passive
 * template, chosen by category. Later level changes go through upgradeTo in the same way.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Rs2 {
	[System.Serializable]
	public class Skill {
		#region Member methods

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SkillGroupTemplate _skillGroupTemplate = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SkillTemplate _skillTemplate = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PassiveSkillTemplate _passiveSkillTemplate = null;
		public SkillCategory.Value category;
		public int groupCode;
		public int level;

        public DataCode.Value groupDataCode {[MethodImpl(MethodImplOptions.NoInlining)] get { return (DataCode.Value) groupCode; }}
        /// <summary>
        /// Reads through skillTemplate, which setSkillTemplate fills only for the transform,
        /// active, transform-active and combo categories.
        /// </summary>
        public DataCode.Value skillCode {[MethodImpl(MethodImplOptions.NoInlining)] get { return skillTemplate.skillCode; }}

        public SkillGroupTemplate skillGroupTemplate {[MethodImpl(MethodImplOptions.NoInlining)] get { return _skillGroupTemplate; } [MethodImpl(MethodImplOptions.NoInlining)] private set { _skillGroupTemplate = value; }}
        public SkillTemplate skillTemplate {[MethodImpl(MethodImplOptions.NoInlining)] get { return _skillTemplate; } [MethodImpl(MethodImplOptions.NoInlining)] private set { _skillTemplate = value; }}
        public PassiveSkillTemplate passiveSkillTemplate {[MethodImpl(MethodImplOptions.NoInlining)] get { return _passiveSkillTemplate; } [MethodImpl(MethodImplOptions.NoInlining)] private set { _passiveSkillTemplate = value; }}
        public bool isCombo => category == SkillCategory.Value.Combo;
        public bool isActive => category == SkillCategory.Value.Active;
        public bool isPassvie => category == SkillCategory.Value.Passive;
        public bool isTransformActive => category == SkillCategory.Value.TransformActive;
        public bool isTransform => category == SkillCategory.Value.Transform;

        /// <summary>
        /// The skill of skillGroupCode in category at level, with its templates looked up.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Skill(SkillCategory.Value category, DataCode.Value skillGroupCode, int level) {
            this.category = category;
            this.groupCode = (int)skillGroupCode;
            skillGroupTemplate = BaseDataTable<SkillGroupTable, SkillGroupTemplate, DataCode.Value>.instance.getTemplate(skillGroupCode);
            // Must come after groupCode is set, because upgradeTo builds the skill code from
            // groupDataCode.
            upgradeTo(level);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void upgradeTo(int level) {
            this.level = level;

            // The code depends on both group and level, so each level change looks up a new
            // template.
            DataCode.Value skillCode = SkillCode.make(groupDataCode, level);

            setSkillTemplate(skillCode);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isValid() {
            // Passive skills pass at any level, while the other categories need a level of at
            // least 1: a passive skill at level 0 is valid, an active skill at level 0 is not.
            return SkillCategory.isValid(category) && DataCode.isValid(groupDataCode) && (isPassvie || 0 < level);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool isUpgraded() => level > 20;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getUpgradeLevel() => isUpgraded() ? level - 20 : 0;

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void setSkillTemplate(DataCode.Value skillCode) {
            // Categories outside these five load neither template.
            if (isTransform || isActive || isTransformActive || isCombo) {
                skillTemplate = SkillTable.instance.getTemplate(skillCode);
            }
            else if (isPassvie) {
                passiveSkillTemplate = PassiveSkillTable.instance.getTemplate(skillCode);
            }
        }

		#endregion Member methods
	} // class Skill
} // namespace Rs2
