using System;
using System.Collections.Generic;
using System.Globalization;

namespace Rs2
{
    /// <summary>
    /// Read-only view over one npc_t row; baseStats and moveSpeed stay null until initialize runs,
    /// and every other property reads the row on each access.
    /// </summary>
    public class NpcTemplate : BaseDataTemplate<Schemas.npc_t>
    {
        /// <summary>
        /// 기본 스탯 :
        /// </summary>
        public BaseStats baseStats { get; private set; }

        public NpcTemplate(Schemas.npc_t entry)
            : base(entry)
        {
            initialize();
        }

        /// <summary>
        /// NPC 코드 :
        /// </summary>
        public DataCode.Value npcCode { get { return (DataCode.Value)entry.npc_code; } }

        /// <summary>
        /// NPC 그룹 코드 :
        /// </summary>
        public int npcGroupCode { get { return NpcCode.getNpcGroupCode(this.npcCode); } }

        /// <summary>
        /// NPC 타입 :
        /// </summary>
        public NpcType.Value npcType { get { return (NpcType.Value)entry.npc_type; } }

        /// <summary>
        /// 정예 몬스터 등급 :
        /// </summary>
        public MonsterGrade.Value monsterGrade { get { return (MonsterGrade.Value)entry.monster_grade; } }

        /// <summary>
        /// NPC 인덱스 :
        /// </summary>
        public int npcGroupIndex { get { return NpcCode.getNpcGroupIndex(this.npcCode); } }

        /// <summary>
        /// 서포터의 NPC 최소 인덱스
        /// </summary>
        public int npcMinIndex { get { return entry.min_index; } }

        /// <summary>
        /// NPC 등급 :
        /// </summary>
        public ItemGrade.Value npcOriginGrade { get { return (ItemGrade.Value)(entry.min_index / 5 + 1); } }

        /// <summary>
        /// NPC 속성 : 
        /// </summary>
        public ElementType elementType { get { return (ElementType)entry.monster_element_type; } }

        /// <summary>
        /// NPC 크기 :
        /// </summary>
        public NpcSize.Value npcSize { get { return (NpcSize.Value)entry.size; } }
        
        /// <summary>
        /// NPC 역할 타입 : 
        /// </summary>
        public RoleType.Value roleType { get { return (RoleType.Value)entry.role_type; } }
        
        /// <summary>
        /// NPC 세부 역할 타입 :
        /// </summary>
        public SubRoleType.Value subRoleType { get { return (SubRoleType.Value)entry.subrole_type; } }
        
        /// <summary>
        /// NPC Target 역할 타입 :
        /// </summary>
        public RoleType.Value targetRoleType { get { return (RoleType.Value)entry.target_role_type; } }

        /// <summary>
        /// NPC Target 세부 역할 타입 :
        /// </summary>
        public SubRoleType.Value targetSubRoleType { get { return (SubRoleType.Value)entry.target_subrole_type; } }

        /// <summary>
        /// Target 기반 경계치 포인트 : 
        /// </summary>
        public int targetBasedThreatPoint { get { return entry.target_based_threat_point; } }
        
        /// <summary>
        /// 어그로 초기화 시간 :
        /// </summary>
        public float aggroResetDuration { get { return entry.aggro_reset_duration; } }

        /// <summary>
        /// 메인 웨폰 사용 방식 :
        /// </summary>
        public EquipType.Value mainWeaponUseType { get { return (EquipType.Value)entry.mainWeapon_useType; } }

        /// <summary>
        /// 서브 웨폰 사용 방식 :
        /// </summary>
        public EquipType.Value subWeaponUseType { get { return (EquipType.Value)entry.subWeapon_useType; } }

        /// <summary>
        /// 메인 웨폰 코드 
        /// </summary>
        public DataCode.Value mainWeaponCode { get { return (DataCode.Value)entry.main_weapon_code; } }

        /// <summary>
        /// 서브 웨폰 코드 
        /// </summary>
        public DataCode.Value subWeaponCode { get { return (DataCode.Value)entry.sub_weapon_code;  } }

        /// <summary>
        /// 이동 속도 :
        /// </summary>
        public MoveSpeed moveSpeed { get; private set; }
        
        /// <summary>
        /// 스킬 Smooth 유무 :
        /// </summary>
        public bool shouldSmoothCombo { get { return entry.combo_smooth == 0 ? false : true; } }
        
        /// <summary>
        /// 공격 포인트 방식 타입 : 
        /// </summary>
        public AttackPointType attackPointType { get { return (AttackPointType)entry.attack_point_type; } }
                
        // Supporter
        public DespawnMethod.Value despawnMethod { get { return (DespawnMethod.Value)entry.despawn_method; } }                
        /// <summary>
        /// Icon and inventory camera settings pass the row values through unchanged, with only the
        /// camera type cast to its enum.
        /// </summary>
        public string iconName { get { return entry.portrait_name; } }
        public float inventoryStandAngle { get { return entry.Inventory_start_angle; } }
        public InventoryCamType.Value inventoryCamType { get { return (InventoryCamType.Value)entry.Inventory_camera_type; } }

        /// <summary>
        /// PVP HP 비율 :
        /// </summary>        
        public float pvpHpRate
        {
            // A stored rate of zero means no PVP override, so the getter returns 1 and leaves HP
            // unscaled; any nonzero value, negative included, is returned as is.
            get
            {
                if (entry.pvp_hp_rate != 0 )
                    return entry.pvp_hp_rate;
                else
                    return 1f;
            }        
        }

        /// <summary>
        /// 이탈 AI 정보 : (ex. WAgro/temp1/temp2/...)
        /// </summary>
        public RetreatInfo retreatInfo { get { return string.IsNullOrEmpty(entry.retreat_ai) ? null : new RetreatInfo(entry.retreat_ai); } }
        
        /// <summary>
        /// 텍스쳐 가지고 있는 지 여부: 
        /// </summary>
        public bool hasTexture() { return !string.IsNullOrEmpty(entry.texture_name); }

        /// <summary>
        /// 어씬더 승급에 필요한 서포터 카드 수 : 
        /// </summary>
        public uint cardsToEvolve() { return entry.supporter_up; }

        /// <summary>
        /// 서포터가 사용하는 돌진 거리와 속도 정보
        /// </summary>
        public void queryMaxDashDistance(out float maxDashDistance, out float dashSpeed, out float dashRate)
        {
            // Outputs start at zero so a row with no dash data reports no dash rather than leaving
            // the caller's values unset.
            maxDashDistance = 0;
            dashSpeed = 0;
            dashRate = 0;

            if (!string.IsNullOrEmpty(entry.max_dash_distance_and_speed))
            {
                // Expected text is "distance/speed" or "distance/speed/rate", for example
                // "6/12/0.5" gives distance 6, speed 12, rate 0.5.
                var split = entry.max_dash_distance_and_speed.Split('/');

                // Convert.ToSingle uses the invariant culture, and a missing second field or
                // non-numeric text throws instead of falling back to zero.
                maxDashDistance = Convert.ToSingle(split[0], CultureInfo.InvariantCulture);
                dashSpeed = Convert.ToSingle(split[1], CultureInfo.InvariantCulture);
                // With only two fields the rate defaults to 1, so "6/12" gives distance 6, speed
                // 12, rate 1.
                dashRate = split.Length > 2 ? Convert.ToSingle(split[2], CultureInfo.InvariantCulture) : 1.0f;
            }
        }

        /// <summary>
        /// 서포터의 연계 스킬 : 
        /// </summary>
        public DataCode.Value getSupportersComboSkill()
        {
            // The group column is returned only when DataCode.isValid accepts it; otherwise
            // callers get Invalid rather than the raw number.
            if (DataCode.isValid((DataCode.Value)entry.combo_skill_group)) { return (DataCode.Value)entry.combo_skill_group; }
            return DataCode.Value.Invalid;
        }

        /// <summary>
        /// 서포터의 액티브 기술 : 
        /// </summary>
        public DataCode.Value getSupportersActiveSkill()
        {
            // Slots are checked in order 1 to 5 and the first valid code wins, so an empty first
            // slot falls through to later ones.
            if (DataCode.isValid((DataCode.Value)entry.active_1)) { return (DataCode.Value)entry.active_1; }
            if (DataCode.isValid((DataCode.Value)entry.active_2)) { return (DataCode.Value)entry.active_2; }
            if (DataCode.isValid((DataCode.Value)entry.active_3)) { return (DataCode.Value)entry.active_3; }
            if (DataCode.isValid((DataCode.Value)entry.active_4)) { return (DataCode.Value)entry.active_4; }
            if (DataCode.isValid((DataCode.Value)entry.active_5)) { return (DataCode.Value)entry.active_5; }
            return DataCode.Value.Invalid;
        }

        /// <summary>
        /// 서포터가 가진 모든 액티브 기술 : 
        /// </summary>
        public List<DataCode.Value> getAllSupporterActiveSkills()
        {
            var allSkills = new List<DataCode.Value>();
            // Unlike the single lookup, this filters only on zero, so a nonzero code that isValid
            // rejects is still included; the list is empty when all five slots are zero.
            if (entry.active_1 != 0) { allSkills.Add((DataCode.Value)entry.active_1); }
            if (entry.active_2 != 0) { allSkills.Add((DataCode.Value)entry.active_2); }
            if (entry.active_3 != 0) { allSkills.Add((DataCode.Value)entry.active_3); }
            if (entry.active_4 != 0) { allSkills.Add((DataCode.Value)entry.active_4); }
            if (entry.active_5 != 0) { allSkills.Add((DataCode.Value)entry.active_5); }
            return allSkills;
        }

        /// <summary>
        /// 서포터의 패시브 기술 : 
        /// </summary>
        public DataCode.Value getSupportersPassiveSkill()
        {
            // Same first-valid-slot order as the active skill lookup, returning Invalid when none
            // of the five pass.
            if (DataCode.isValid((DataCode.Value)entry.passive_1)) { return (DataCode.Value)entry.passive_1; }
            if (DataCode.isValid((DataCode.Value)entry.passive_2)) { return (DataCode.Value)entry.passive_2; }
            if (DataCode.isValid((DataCode.Value)entry.passive_3)) { return (DataCode.Value)entry.passive_3; }
            if (DataCode.isValid((DataCode.Value)entry.passive_4)) { return (DataCode.Value)entry.passive_4; }
            if (DataCode.isValid((DataCode.Value)entry.passive_5)) { return (DataCode.Value)entry.passive_5; }
            return DataCode.Value.Invalid;
        }

        /// <summary>
        /// 서포터가 가진 모든 패시브 기술 : 
        /// </summary>
        public List<DataCode.Value> getAllSupportersPassiveSkills()
        {
            var allSkills = new List<DataCode.Value>();
            // Only zero is skipped here, without the isValid check used by the single lookup.
            if (entry.passive_1 != 0) { allSkills.Add((DataCode.Value)entry.passive_1); }
            if (entry.passive_2 != 0) { allSkills.Add((DataCode.Value)entry.passive_2); }
            if (entry.passive_3 != 0) { allSkills.Add((DataCode.Value)entry.passive_3); }
            if (entry.passive_4 != 0) { allSkills.Add((DataCode.Value)entry.passive_4); }
            if (entry.passive_5 != 0) { allSkills.Add((DataCode.Value)entry.passive_5); }
            return allSkills;
        }
        
        /// <summary>
        /// 초기화 : 
        /// </summary>
        private void initialize()
        {
            // baseStats receives this template, so it is built after the row is in place.
            baseStats = new BaseStats(this);
            moveSpeed = new MoveSpeed(entry.move_speed);
        }
    }
}
