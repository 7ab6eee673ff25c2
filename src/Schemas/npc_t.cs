namespace Schemas {
    using System.Xml.Serialization;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class npc_t {
        
        private uint npc_codeField;
        
        private byte npc_typeField;
        
        private uint supporter_upField;
        
        private byte min_indexField;
        
        private bool min_indexFieldSpecified;
        
        private byte monster_gradeField;
        
        private byte monster_element_typeField;
        
        private byte sizeField;
        
        private uint drop_groupIDField;
        
        private ushort attack_point_typeField;
        
        private ushort strengthField;
        
        private float strength_rateField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint npc_code {
            get {
                return this.npc_codeField;
            }
            set {
                this.npc_codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte npc_type {
            get {
                return this.npc_typeField;
            }
            set {
                this.npc_typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint supporter_up {
            get {
                return this.supporter_upField;
            }
            set {
                this.supporter_upField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte min_index {
            get {
                return this.min_indexField;
            }
            set {
                this.min_indexField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool min_indexSpecified {
            get {
                return this.min_indexFieldSpecified;
            }
            set {
                this.min_indexFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte monster_grade {
            get {
                return this.monster_gradeField;
            }
            set {
                this.monster_gradeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte monster_element_type {
            get {
                return this.monster_element_typeField;
            }
            set {
                this.monster_element_typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte size {
            get {
                return this.sizeField;
            }
            set {
                this.sizeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint drop_groupID {
            get {
                return this.drop_groupIDField;
            }
            set {
                this.drop_groupIDField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort attack_point_type {
            get {
                return this.attack_point_typeField;
            }
            set {
                this.attack_point_typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort strength {
            get {
                return this.strengthField;
            }
            set {
                this.strengthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float strength_rate {
            get {
                return this.strength_rateField;
            }
            set {
                this.strength_rateField = value;
            }
        }
        
        private ushort dexterityField;
        
        private float dexterity_rateField;
        
        private ushort conditionField;
        
        private float condition_rateField;
        
        private ushort intelligenceField;
        
        private float intelligence_rateField;
        
        private ushort wisdomField;
        
        private float wisdom_rateField;
        
        private ushort charismaField;
        
        private float charisma_rateField;
        
        private ushort luckyField;
        
        private float lucky_rateField;
        
        private ushort hpField;
        
        private float hp_rateField;
        
        private ushort cpField;
        
        private float cp_rateField;
        
        private ushort attackField;
        
        private float attack_rateField;
        
        private ushort defenseField;
        
        private float defense_rateField;
        
        private float block_rateField;
        
        private float block_absorb_rateField;
        
        private float dodge_rateField;
        
        private float critical_rateField;
        
        private float blow_rateField;
        
        private float critical_resist_rateField;
        
        private float mez_resist_rateField;
        
        private float attack_speedField;
        
        private string move_speedField;
        
        private float max_approach_distanceField;
        
        private byte encounter_threatField;
        
        private float max_seek_distanceField;
        
        private bool max_seek_distanceFieldSpecified;
        
        private string max_dash_distance_and_speedField;
        
        private byte role_typeField;
        
        private bool role_typeFieldSpecified;
        
        private byte subrole_typeField;
        
        private bool subrole_typeFieldSpecified;
        
        private byte target_role_typeField;
        
        private bool target_role_typeFieldSpecified;
        
        private byte target_subrole_typeField;
        
        private bool target_subrole_typeFieldSpecified;
        
        private ushort target_based_threat_pointField;
        
        private bool target_based_threat_pointFieldSpecified;
        
        private float aggro_reset_durationField;
        
        private bool aggro_reset_durationFieldSpecified;
        
        private byte mainWeapon_useTypeField;
        
        private byte subWeapon_useTypeField;
        
        private uint main_weapon_codeField;
        
        private uint sub_weapon_codeField;
        
        private uint combo_skill_groupField;
        
        private byte combo_countField;
        
        private int combo_smoothField;
        
        private uint active_1Field;
        
        private bool active_1FieldSpecified;
        
        private uint active_2Field;
        
        private bool active_2FieldSpecified;
        
        private uint active_3Field;
        
        private bool active_3FieldSpecified;
        
        private uint active_4Field;
        
        private bool active_4FieldSpecified;
        
        private uint active_5Field;
        
        private bool active_5FieldSpecified;
        
        private uint passive_1Field;
        
        private bool passive_1FieldSpecified;
        
        private uint passive_2Field;
        
        private bool passive_2FieldSpecified;
        
        private uint passive_3Field;
        
        private bool passive_3FieldSpecified;
        
        private uint passive_4Field;
        
        private bool passive_4FieldSpecified;
        
        private uint passive_5Field;
        
        private bool passive_5FieldSpecified;
        
        private string retreat_aiField;
        
        private string asset_nameField;
        
        private string texture_nameField;
        
        private string sfx_asset_nameField;
        
        private float mesh_scaleField;
        
        private float lobby_scaleField;
        
        private float Inventory_start_angleField;
        
        private bool Inventory_start_angleFieldSpecified;
        
        private byte Inventory_camera_typeField;
        
        private bool Inventory_camera_typeFieldSpecified;
        
        private string atlas_nameField;
        
        private string portrait_nameField;
        
        private string dialog_portrait_nameField;
        
        private string dialog_voice_asset_nameField;
        
        private string boss_portrait_nameField;
        
        private string loopeffect_1Field;
        
        private string loopeffect_2Field;
        
        private string loopeffect_3Field;
        
        private string spawn_effectField;
        
        private string spawn_soundField;
        
        private string despawn_effectField;
        
        private byte despawn_methodField;
        
        private string footstep_soundField;
        
        private string shout_soundField;
        
        private string wound_soundField;
        
        private string knock_up_soundField;
        
        private string knock_stand_soundField;
        
        private string die_soundField;
        
        private float pvp_hp_rateField;
        
        private bool pvp_hp_rateFieldSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort dexterity {
            get {
                return this.dexterityField;
            }
            set {
                this.dexterityField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float dexterity_rate {
            get {
                return this.dexterity_rateField;
            }
            set {
                this.dexterity_rateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort condition {
            get {
                return this.conditionField;
            }
            set {
                this.conditionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float condition_rate {
            get {
                return this.condition_rateField;
            }
            set {
                this.condition_rateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort intelligence {
            get {
                return this.intelligenceField;
            }
            set {
                this.intelligenceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float intelligence_rate {
            get {
                return this.intelligence_rateField;
            }
            set {
                this.intelligence_rateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort wisdom {
            get {
                return this.wisdomField;
            }
            set {
                this.wisdomField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float wisdom_rate {
            get {
                return this.wisdom_rateField;
            }
            set {
                this.wisdom_rateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort charisma {
            get {
                return this.charismaField;
            }
            set {
                this.charismaField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float charisma_rate {
            get {
                return this.charisma_rateField;
            }
            set {
                this.charisma_rateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort lucky {
            get {
                return this.luckyField;
            }
            set {
                this.luckyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float lucky_rate {
            get {
                return this.lucky_rateField;
            }
            set {
                this.lucky_rateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort hp {
            get {
                return this.hpField;
            }
            set {
                this.hpField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float hp_rate {
            get {
                return this.hp_rateField;
            }
            set {
                this.hp_rateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort cp {
            get {
                return this.cpField;
            }
            set {
                this.cpField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float cp_rate {
            get {
                return this.cp_rateField;
            }
            set {
                this.cp_rateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort attack {
            get {
                return this.attackField;
            }
            set {
                this.attackField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float attack_rate {
            get {
                return this.attack_rateField;
            }
            set {
                this.attack_rateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort defense {
            get {
                return this.defenseField;
            }
            set {
                this.defenseField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float defense_rate {
            get {
                return this.defense_rateField;
            }
            set {
                this.defense_rateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float block_rate {
            get {
                return this.block_rateField;
            }
            set {
                this.block_rateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float block_absorb_rate {
            get {
                return this.block_absorb_rateField;
            }
            set {
                this.block_absorb_rateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float dodge_rate {
            get {
                return this.dodge_rateField;
            }
            set {
                this.dodge_rateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float critical_rate {
            get {
                return this.critical_rateField;
            }
            set {
                this.critical_rateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float blow_rate {
            get {
                return this.blow_rateField;
            }
            set {
                this.blow_rateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float critical_resist_rate {
            get {
                return this.critical_resist_rateField;
            }
            set {
                this.critical_resist_rateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float mez_resist_rate {
            get {
                return this.mez_resist_rateField;
            }
            set {
                this.mez_resist_rateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float attack_speed {
            get {
                return this.attack_speedField;
            }
            set {
                this.attack_speedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string move_speed {
            get {
                return this.move_speedField;
            }
            set {
                this.move_speedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float max_approach_distance {
            get {
                return this.max_approach_distanceField;
            }
            set {
                this.max_approach_distanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte encounter_threat {
            get {
                return this.encounter_threatField;
            }
            set {
                this.encounter_threatField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float max_seek_distance {
            get {
                return this.max_seek_distanceField;
            }
            set {
                this.max_seek_distanceField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool max_seek_distanceSpecified {
            get {
                return this.max_seek_distanceFieldSpecified;
            }
            set {
                this.max_seek_distanceFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string max_dash_distance_and_speed {
            get {
                return this.max_dash_distance_and_speedField;
            }
            set {
                this.max_dash_distance_and_speedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte role_type {
            get {
                return this.role_typeField;
            }
            set {
                this.role_typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool role_typeSpecified {
            get {
                return this.role_typeFieldSpecified;
            }
            set {
                this.role_typeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte subrole_type {
            get {
                return this.subrole_typeField;
            }
            set {
                this.subrole_typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool subrole_typeSpecified {
            get {
                return this.subrole_typeFieldSpecified;
            }
            set {
                this.subrole_typeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte target_role_type {
            get {
                return this.target_role_typeField;
            }
            set {
                this.target_role_typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool target_role_typeSpecified {
            get {
                return this.target_role_typeFieldSpecified;
            }
            set {
                this.target_role_typeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte target_subrole_type {
            get {
                return this.target_subrole_typeField;
            }
            set {
                this.target_subrole_typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool target_subrole_typeSpecified {
            get {
                return this.target_subrole_typeFieldSpecified;
            }
            set {
                this.target_subrole_typeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort target_based_threat_point {
            get {
                return this.target_based_threat_pointField;
            }
            set {
                this.target_based_threat_pointField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool target_based_threat_pointSpecified {
            get {
                return this.target_based_threat_pointFieldSpecified;
            }
            set {
                this.target_based_threat_pointFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float aggro_reset_duration {
            get {
                return this.aggro_reset_durationField;
            }
            set {
                this.aggro_reset_durationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool aggro_reset_durationSpecified {
            get {
                return this.aggro_reset_durationFieldSpecified;
            }
            set {
                this.aggro_reset_durationFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte mainWeapon_useType {
            get {
                return this.mainWeapon_useTypeField;
            }
            set {
                this.mainWeapon_useTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte subWeapon_useType {
            get {
                return this.subWeapon_useTypeField;
            }
            set {
                this.subWeapon_useTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint main_weapon_code {
            get {
                return this.main_weapon_codeField;
            }
            set {
                this.main_weapon_codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint sub_weapon_code {
            get {
                return this.sub_weapon_codeField;
            }
            set {
                this.sub_weapon_codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint combo_skill_group {
            get {
                return this.combo_skill_groupField;
            }
            set {
                this.combo_skill_groupField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte combo_count {
            get {
                return this.combo_countField;
            }
            set {
                this.combo_countField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int combo_smooth {
            get {
                return this.combo_smoothField;
            }
            set {
                this.combo_smoothField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint active_1 {
            get {
                return this.active_1Field;
            }
            set {
                this.active_1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool active_1Specified {
            get {
                return this.active_1FieldSpecified;
            }
            set {
                this.active_1FieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint active_2 {
            get {
                return this.active_2Field;
            }
            set {
                this.active_2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool active_2Specified {
            get {
                return this.active_2FieldSpecified;
            }
            set {
                this.active_2FieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint active_3 {
            get {
                return this.active_3Field;
            }
            set {
                this.active_3Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool active_3Specified {
            get {
                return this.active_3FieldSpecified;
            }
            set {
                this.active_3FieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint active_4 {
            get {
                return this.active_4Field;
            }
            set {
                this.active_4Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool active_4Specified {
            get {
                return this.active_4FieldSpecified;
            }
            set {
                this.active_4FieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint active_5 {
            get {
                return this.active_5Field;
            }
            set {
                this.active_5Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool active_5Specified {
            get {
                return this.active_5FieldSpecified;
            }
            set {
                this.active_5FieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_1 {
            get {
                return this.passive_1Field;
            }
            set {
                this.passive_1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_1Specified {
            get {
                return this.passive_1FieldSpecified;
            }
            set {
                this.passive_1FieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_2 {
            get {
                return this.passive_2Field;
            }
            set {
                this.passive_2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_2Specified {
            get {
                return this.passive_2FieldSpecified;
            }
            set {
                this.passive_2FieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_3 {
            get {
                return this.passive_3Field;
            }
            set {
                this.passive_3Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_3Specified {
            get {
                return this.passive_3FieldSpecified;
            }
            set {
                this.passive_3FieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_4 {
            get {
                return this.passive_4Field;
            }
            set {
                this.passive_4Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_4Specified {
            get {
                return this.passive_4FieldSpecified;
            }
            set {
                this.passive_4FieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_5 {
            get {
                return this.passive_5Field;
            }
            set {
                this.passive_5Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_5Specified {
            get {
                return this.passive_5FieldSpecified;
            }
            set {
                this.passive_5FieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string retreat_ai {
            get {
                return this.retreat_aiField;
            }
            set {
                this.retreat_aiField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string asset_name {
            get {
                return this.asset_nameField;
            }
            set {
                this.asset_nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string texture_name {
            get {
                return this.texture_nameField;
            }
            set {
                this.texture_nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sfx_asset_name {
            get {
                return this.sfx_asset_nameField;
            }
            set {
                this.sfx_asset_nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float mesh_scale {
            get {
                return this.mesh_scaleField;
            }
            set {
                this.mesh_scaleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float lobby_scale {
            get {
                return this.lobby_scaleField;
            }
            set {
                this.lobby_scaleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Inventory_start_angle {
            get {
                return this.Inventory_start_angleField;
            }
            set {
                this.Inventory_start_angleField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Inventory_start_angleSpecified {
            get {
                return this.Inventory_start_angleFieldSpecified;
            }
            set {
                this.Inventory_start_angleFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte Inventory_camera_type {
            get {
                return this.Inventory_camera_typeField;
            }
            set {
                this.Inventory_camera_typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Inventory_camera_typeSpecified {
            get {
                return this.Inventory_camera_typeFieldSpecified;
            }
            set {
                this.Inventory_camera_typeFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string atlas_name {
            get {
                return this.atlas_nameField;
            }
            set {
                this.atlas_nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string portrait_name {
            get {
                return this.portrait_nameField;
            }
            set {
                this.portrait_nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string dialog_portrait_name {
            get {
                return this.dialog_portrait_nameField;
            }
            set {
                this.dialog_portrait_nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string dialog_voice_asset_name {
            get {
                return this.dialog_voice_asset_nameField;
            }
            set {
                this.dialog_voice_asset_nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string boss_portrait_name {
            get {
                return this.boss_portrait_nameField;
            }
            set {
                this.boss_portrait_nameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string loopeffect_1 {
            get {
                return this.loopeffect_1Field;
            }
            set {
                this.loopeffect_1Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string loopeffect_2 {
            get {
                return this.loopeffect_2Field;
            }
            set {
                this.loopeffect_2Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string loopeffect_3 {
            get {
                return this.loopeffect_3Field;
            }
            set {
                this.loopeffect_3Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string spawn_effect {
            get {
                return this.spawn_effectField;
            }
            set {
                this.spawn_effectField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string spawn_sound {
            get {
                return this.spawn_soundField;
            }
            set {
                this.spawn_soundField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string despawn_effect {
            get {
                return this.despawn_effectField;
            }
            set {
                this.despawn_effectField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte despawn_method {
            get {
                return this.despawn_methodField;
            }
            set {
                this.despawn_methodField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string footstep_sound {
            get {
                return this.footstep_soundField;
            }
            set {
                this.footstep_soundField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string shout_sound {
            get {
                return this.shout_soundField;
            }
            set {
                this.shout_soundField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string wound_sound {
            get {
                return this.wound_soundField;
            }
            set {
                this.wound_soundField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string knock_up_sound {
            get {
                return this.knock_up_soundField;
            }
            set {
                this.knock_up_soundField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string knock_stand_sound {
            get {
                return this.knock_stand_soundField;
            }
            set {
                this.knock_stand_soundField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string die_sound {
            get {
                return this.die_soundField;
            }
            set {
                this.die_soundField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float pvp_hp_rate {
            get {
                return this.pvp_hp_rateField;
            }
            set {
                this.pvp_hp_rateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool pvp_hp_rateSpecified {
            get {
                return this.pvp_hp_rateFieldSpecified;
            }
            set {
                this.pvp_hp_rateFieldSpecified = value;
            }
        }
    }
}
