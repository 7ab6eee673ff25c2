using Schemas;

namespace Rs2
{
    /// <summary>
    /// One row gives the lock cost for one pairing of lock count and pet grade.
    /// </summary>
    public class PetSkillCombineTemplate : BaseDataTemplate<Schemas.pet_skill_combine_t>
    {
        public PetSkillCombineTemplate(Schemas.pet_skill_combine_t entry) : base(entry) { }

        #region Generated Template Impl...

        /// <summary>
        /// 잠금 옵션 개수:
        /// </summary>
        public uint lockCount { get { return entry.LockCount; } }
        /// <summary>
        /// 펫 희귀도:
        /// </summary>
        public uint petGrade { get { return entry.PetGrade; } }

        /// <summary>
        /// 잠금 옵션 추가 비용:
        /// </summary>
        public uint price { get { return entry.LockPrice; } }
        #endregion
    }
}
