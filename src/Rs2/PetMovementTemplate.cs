namespace Rs2
{
    /// <summary>
    /// Spawn offsets and movement coefficients for one pet, passed through from the row unchanged.
    /// </summary>
    public class PetMovementTemplate : BaseDataTemplate<Schemas.pet_movement_t>
    {
        public PetMovementTemplate(Schemas.pet_movement_t entry) : base(entry) { }

        /// <summary>
        /// 펫 소환 위치 거리
        /// </summary>
        public float spawnDistance { get { return entry.spawn_distance; } }

        /// <summary>
        /// 펫 소환 위치 높이
        /// </summary>
        public float spawnHeight { get { return entry.spawn_height; } }

        /// <summary>
        /// 펫 스킬 타입
        /// </summary>
        public PetSkillType skillType { get { return (PetSkillType)entry.pet_skill_type; } }

        /// <summary>
        /// 펫 이동 방식 타입
        /// </summary>
        public PetMoveType moveType { get { return (PetMoveType)entry.movement_type; } }

        /// <summary>
        /// 펫 선도 계수
        /// </summary>
        public float connectionStrength { get { return entry.connection_strength; } }

        /// <summary>
        /// 펫 회전 계수
        /// </summary>
        public float rotationStrength { get { return entry.rotation_strength; } }

        /// <summary>
        /// 펫 작은 회전 이동 루트 타입에서 회전 만료 시작 거리 계수
        /// </summary>
        public float floatingTypeRotationStartDistance { get { return entry.floatingtype_rotation_start_distance; } }

        /// <summary>
        /// 지상형 타입에서 플레이어 주변을 도는 경로에서 펫 이동속도 계수
        /// </summary>
        public float groundTypeMoveSpeed { get { return entry.groundtype_movespeed; } }

        /// <summary>
        /// 지상형 타입에서 플레이어 주변을 도는 경로에서 회전 만료 시작 거리 계수
        /// </summary>
        public float groundTypePassedbyRotationStartDistance { get { return entry.groundtype_passedby_rotation_start_distance; } }
    }
}
