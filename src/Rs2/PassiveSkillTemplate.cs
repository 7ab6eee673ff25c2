namespace Rs2
{
    /// <summary>
    /// baseless groupTemplate and buffTemplate are resolved once in initialize and stay null until
    /// it runs.
    /// </summary>
    public class PassiveSkillTemplate : BaseDataTemplate<Schemas.passive_skill_t>
    {
        #region Generated Template Impl...

        public PassiveSkillTemplate(Schemas.passive_skill_t entry)
            : base(entry)
        {
            initialize();
        }

        /// <summary>
        /// 스킬 코드 : 
        /// </summary>
        public DataCode.Value skillCode { get { return (DataCode.Value)entry.skill_code; } }

        /// <summary>
        /// 스킬 그룹 코드 : 
        /// </summary>
        public DataCode.Value skillGroupCode { get { return SkillCode.getSkillGroup(this.skillCode); } }

        /// <summary>
        /// 스킬 레벨 :
        /// </summary>
        public int skillLevel { get { return SkillCode.getSkillLevel(this.skillCode); } }

        /// <summary>
        /// 스킬 그룹 템플릿 :
        /// </summary>
        public SkillGroupTemplate groupTemplate { get; private set; }

        /// <summary>
        /// 버프 템플릿 :
        /// </summary>
        public BuffTemplate buffTemplate { get; private set; }

        /// <summary>
        /// 적용타입 : 
        /// </summary>
        public SkillTargetType.Value targetType { get { return (SkillTargetType.Value)entry.target_type; } }

        /// <summary>
        /// 초기화 :
        /// </summary>
        private void initialize()
        {
            // The group code comes from the skill code, so SkillGroupTable must be loaded before
            // this table initializes.
            this.groupTemplate = SkillGroupTable.instance.getTemplate(this.skillGroupCode);
            this.buffTemplate = DataTableUtil.getBuffTemplate(this.entry.buff_code);
            // Runs last so any checks see both resolved templates.
            checkInvariant();
        }

        /// <summary>
        /// 불변 체크 :
        /// </summary>
        private void checkInvariant()
        {
        }

        #endregion
    }
}
