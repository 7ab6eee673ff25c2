namespace Schemas {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class player_t {
        
        private uint player_codeField;
        
        private int hp_baseField;
        
        private float hp_rateField;
        
        private int cp_baseField;
        
        private float cp_rateField;
        
        private ushort attackField;
        
        private float attack_rateField;
        
        private ushort defenseField;
        
        private float defense_rateField;
        
        private uint job_change_code_aField;
        
        private uint job_change_code_bField;
        
        private byte avatar_form_typeField;
        
        private uint trans_codeField;
        
        private byte attack_point_typeField;
        
        private byte strengthField;
        
        private float strength_rateField;
        
        private byte dexterityField;
        
        private float dexterity_rateField;
        
        private byte conditionField;
        
        private float condition_rateField;
        
        private byte intelligenceField;
        
        private float intelligence_rateField;
        
        private byte wisdomField;
        
        private float wisdom_rateField;
        
        private byte charismaField;
        
        private float charisma_rateField;
        
        private byte luckyField;
        
        private float lucky_rateField;
        
        private float block_rateField;
        
        private float block_absorb_rateField;
        
        private float dodge_rateField;
        
        private float critical_rateField;
        
        private float blow_rateField;
        
        private float critical_resist_rateField;
        
        private float mez_resist_rateField;
        
        private string move_speedField;
        
        private string t_move_speedField;
        
        private float attack_speedField;
        
        private ushort max_seek_distanceField;
        
        private string max_dash_distanceField;
        
        private string max_grab_dash_distanceField;
        
        private uint goldField;
        
        private uint main_weapon_codeField;
        
        private uint sub_weapon_codeField;
        
        private ushort weapon_typeField;
        
        private ushort subweapon_typeField;
        
        private float right_weapon_scaleField;
        
        private float left_weapon_scaleField;
        
        private ushort encounter_threatField;
        
        private uint combo_skill_groupField;
        
        private byte combo_countField;
        
        private float combo_rangeField;
        
        private bool combo_rangeFieldSpecified;
        
        private string combo_range_effectField;
        
        private uint transform_combo_skill_groupField;
        
        private byte transform_combo_countField;
        
        private float transform_combo_rangeField;
        
        private bool transform_combo_rangeFieldSpecified;
        
        private string transform_combo_range_effectField;
        
        private uint active_1Field;
        
        private bool active_1FieldSpecified;
        
        private uint active_up_1Field;
        
        private bool active_up_1FieldSpecified;
        
        private uint active_2Field;
        
        private bool active_2FieldSpecified;
        
        private uint active_up_2Field;
        
        private bool active_up_2FieldSpecified;
        
        private uint active_3Field;
        
        private bool active_3FieldSpecified;
        
        private uint active_up_3Field;
        
        private bool active_up_3FieldSpecified;
        
        private uint active_4Field;
        
        private bool active_4FieldSpecified;
        
        private uint active_up_4Field;
        
        private bool active_up_4FieldSpecified;
        
        private uint active_5Field;
        
        private bool active_5FieldSpecified;
        
        private uint active_up_5Field;
        
        private bool active_up_5FieldSpecified;
        
        private uint active_6Field;
        
        private bool active_6FieldSpecified;
        
        private uint active_up_6Field;
        
        private bool active_up_6FieldSpecified;
        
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
        
        private uint passive_6Field;
        
        private bool passive_6FieldSpecified;
        
        private uint passive_7Field;
        
        private bool passive_7FieldSpecified;
        
        private uint passive_8Field;
        
        private bool passive_8FieldSpecified;
        
        private uint passive_9Field;
        
        private bool passive_9FieldSpecified;
        
        private uint passive_10Field;
        
        private bool passive_10FieldSpecified;
        
        private uint passive_11Field;
        
        private bool passive_11FieldSpecified;
        
        private uint passive_12Field;
        
        private bool passive_12FieldSpecified;
        
        private uint passive_13Field;
        
        private bool passive_13FieldSpecified;
        
        private uint passive_14Field;
        
        private bool passive_14FieldSpecified;
        
        private uint passive_15Field;
        
        private bool passive_15FieldSpecified;
        
        private uint passive_16Field;
        
        private bool passive_16FieldSpecified;
        
        private uint transformField;
        
        private bool transformFieldSpecified;
        
        private uint transform_active_1Field;
        
        private bool transform_active_1FieldSpecified;
        
        private uint transform_active_2Field;
        
        private bool transform_active_2FieldSpecified;
        
        private uint transform_active_3Field;
        
        private bool transform_active_3FieldSpecified;
        
        private uint transform_active_4Field;
        
        private bool transform_active_4FieldSpecified;
        
        private uint transform_active_5Field;
        
        private bool transform_active_5FieldSpecified;
        
        private uint transform_active_6Field;
        
        private bool transform_active_6FieldSpecified;
        
        private string grab_skill_groupField;
        
        private string role_typeField;
        
        private string trans_role_typeField;
        
        private string avatar_asset_nameField;
        
        private string transform_asset_nameField;
        
        private string transform_effectField;
        
        private string transform_cutsceneField;
        
        private string sfx_asset_nameField;
        
        private string sfx_victory_asset_nameField;
        
        private string sfx_emotion_asset_nameField;
        
        private string sfx_ui_asset_nameField;
        
        private string sfx_job_asset_nameField;
        
        private string atlas_nameField;
        
        private string portrait_nameField;
        
        private string dialog_portrait_nameField;
        
        private string dialog_voice_asset_nameField;
        
        private string emblem_nameField;
        
        private string loopeffect_1Field;
        
        private string loopeffect_2Field;
        
        private string loopeffect_3Field;
        
        private string footstep_soundField;
        
        private string block_soundField;
        
        private string shout_soundField;
        
        private string wound_soundField;
        
        private string die_soundField;
        
        private string scale_lobbyField;
        
        private float Inventory_start_angleField;
        
        private bool Inventory_start_angleFieldSpecified;
        
        private byte Inventory_camera_typeField;
        
        private bool Inventory_camera_typeFieldSpecified;
        
        private float camera_idle_distField;
        
        private float camera_move_distField;
        
        private float camera_combat_distField;
        
        private float pvp_hp_rateField;
        
        private bool pvp_hp_rateFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint player_code {
            get {
                return this.player_codeField;
            }
            set {
                this.player_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int hp_base {
            get {
                return this.hp_baseField;
            }
            set {
                this.hp_baseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float hp_rate {
            get {
                return this.hp_rateField;
            }
            set {
                this.hp_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int cp_base {
            get {
                return this.cp_baseField;
            }
            set {
                this.cp_baseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float cp_rate {
            get {
                return this.cp_rateField;
            }
            set {
                this.cp_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort attack {
            get {
                return this.attackField;
            }
            set {
                this.attackField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float attack_rate {
            get {
                return this.attack_rateField;
            }
            set {
                this.attack_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort defense {
            get {
                return this.defenseField;
            }
            set {
                this.defenseField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float defense_rate {
            get {
                return this.defense_rateField;
            }
            set {
                this.defense_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint job_change_code_a {
            get {
                return this.job_change_code_aField;
            }
            set {
                this.job_change_code_aField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint job_change_code_b {
            get {
                return this.job_change_code_bField;
            }
            set {
                this.job_change_code_bField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte avatar_form_type {
            get {
                return this.avatar_form_typeField;
            }
            set {
                this.avatar_form_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint trans_code {
            get {
                return this.trans_codeField;
            }
            set {
                this.trans_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte attack_point_type {
            get {
                return this.attack_point_typeField;
            }
            set {
                this.attack_point_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte strength {
            get {
                return this.strengthField;
            }
            set {
                this.strengthField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float strength_rate {
            get {
                return this.strength_rateField;
            }
            set {
                this.strength_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte dexterity {
            get {
                return this.dexterityField;
            }
            set {
                this.dexterityField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float dexterity_rate {
            get {
                return this.dexterity_rateField;
            }
            set {
                this.dexterity_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte condition {
            get {
                return this.conditionField;
            }
            set {
                this.conditionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float condition_rate {
            get {
                return this.condition_rateField;
            }
            set {
                this.condition_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte intelligence {
            get {
                return this.intelligenceField;
            }
            set {
                this.intelligenceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float intelligence_rate {
            get {
                return this.intelligence_rateField;
            }
            set {
                this.intelligence_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte wisdom {
            get {
                return this.wisdomField;
            }
            set {
                this.wisdomField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float wisdom_rate {
            get {
                return this.wisdom_rateField;
            }
            set {
                this.wisdom_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte charisma {
            get {
                return this.charismaField;
            }
            set {
                this.charismaField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float charisma_rate {
            get {
                return this.charisma_rateField;
            }
            set {
                this.charisma_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte lucky {
            get {
                return this.luckyField;
            }
            set {
                this.luckyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float lucky_rate {
            get {
                return this.lucky_rateField;
            }
            set {
                this.lucky_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float block_rate {
            get {
                return this.block_rateField;
            }
            set {
                this.block_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float block_absorb_rate {
            get {
                return this.block_absorb_rateField;
            }
            set {
                this.block_absorb_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float dodge_rate {
            get {
                return this.dodge_rateField;
            }
            set {
                this.dodge_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float critical_rate {
            get {
                return this.critical_rateField;
            }
            set {
                this.critical_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float blow_rate {
            get {
                return this.blow_rateField;
            }
            set {
                this.blow_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float critical_resist_rate {
            get {
                return this.critical_resist_rateField;
            }
            set {
                this.critical_resist_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float mez_resist_rate {
            get {
                return this.mez_resist_rateField;
            }
            set {
                this.mez_resist_rateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string move_speed {
            get {
                return this.move_speedField;
            }
            set {
                this.move_speedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string t_move_speed {
            get {
                return this.t_move_speedField;
            }
            set {
                this.t_move_speedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float attack_speed {
            get {
                return this.attack_speedField;
            }
            set {
                this.attack_speedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort max_seek_distance {
            get {
                return this.max_seek_distanceField;
            }
            set {
                this.max_seek_distanceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string max_dash_distance {
            get {
                return this.max_dash_distanceField;
            }
            set {
                this.max_dash_distanceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string max_grab_dash_distance {
            get {
                return this.max_grab_dash_distanceField;
            }
            set {
                this.max_grab_dash_distanceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint gold {
            get {
                return this.goldField;
            }
            set {
                this.goldField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint main_weapon_code {
            get {
                return this.main_weapon_codeField;
            }
            set {
                this.main_weapon_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint sub_weapon_code {
            get {
                return this.sub_weapon_codeField;
            }
            set {
                this.sub_weapon_codeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort weapon_type {
            get {
                return this.weapon_typeField;
            }
            set {
                this.weapon_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort subweapon_type {
            get {
                return this.subweapon_typeField;
            }
            set {
                this.subweapon_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float right_weapon_scale {
            get {
                return this.right_weapon_scaleField;
            }
            set {
                this.right_weapon_scaleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float left_weapon_scale {
            get {
                return this.left_weapon_scaleField;
            }
            set {
                this.left_weapon_scaleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort encounter_threat {
            get {
                return this.encounter_threatField;
            }
            set {
                this.encounter_threatField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint combo_skill_group {
            get {
                return this.combo_skill_groupField;
            }
            set {
                this.combo_skill_groupField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte combo_count {
            get {
                return this.combo_countField;
            }
            set {
                this.combo_countField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float combo_range {
            get {
                return this.combo_rangeField;
            }
            set {
                this.combo_rangeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool combo_rangeSpecified {
            get {
                return this.combo_rangeFieldSpecified;
            }
            set {
                this.combo_rangeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string combo_range_effect {
            get {
                return this.combo_range_effectField;
            }
            set {
                this.combo_range_effectField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint transform_combo_skill_group {
            get {
                return this.transform_combo_skill_groupField;
            }
            set {
                this.transform_combo_skill_groupField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte transform_combo_count {
            get {
                return this.transform_combo_countField;
            }
            set {
                this.transform_combo_countField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float transform_combo_range {
            get {
                return this.transform_combo_rangeField;
            }
            set {
                this.transform_combo_rangeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool transform_combo_rangeSpecified {
            get {
                return this.transform_combo_rangeFieldSpecified;
            }
            set {
                this.transform_combo_rangeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string transform_combo_range_effect {
            get {
                return this.transform_combo_range_effectField;
            }
            set {
                this.transform_combo_range_effectField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint active_1 {
            get {
                return this.active_1Field;
            }
            set {
                this.active_1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool active_1Specified {
            get {
                return this.active_1FieldSpecified;
            }
            set {
                this.active_1FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint active_up_1 {
            get {
                return this.active_up_1Field;
            }
            set {
                this.active_up_1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool active_up_1Specified {
            get {
                return this.active_up_1FieldSpecified;
            }
            set {
                this.active_up_1FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint active_2 {
            get {
                return this.active_2Field;
            }
            set {
                this.active_2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool active_2Specified {
            get {
                return this.active_2FieldSpecified;
            }
            set {
                this.active_2FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint active_up_2 {
            get {
                return this.active_up_2Field;
            }
            set {
                this.active_up_2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool active_up_2Specified {
            get {
                return this.active_up_2FieldSpecified;
            }
            set {
                this.active_up_2FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint active_3 {
            get {
                return this.active_3Field;
            }
            set {
                this.active_3Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool active_3Specified {
            get {
                return this.active_3FieldSpecified;
            }
            set {
                this.active_3FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint active_up_3 {
            get {
                return this.active_up_3Field;
            }
            set {
                this.active_up_3Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool active_up_3Specified {
            get {
                return this.active_up_3FieldSpecified;
            }
            set {
                this.active_up_3FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint active_4 {
            get {
                return this.active_4Field;
            }
            set {
                this.active_4Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool active_4Specified {
            get {
                return this.active_4FieldSpecified;
            }
            set {
                this.active_4FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint active_up_4 {
            get {
                return this.active_up_4Field;
            }
            set {
                this.active_up_4Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool active_up_4Specified {
            get {
                return this.active_up_4FieldSpecified;
            }
            set {
                this.active_up_4FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint active_5 {
            get {
                return this.active_5Field;
            }
            set {
                this.active_5Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool active_5Specified {
            get {
                return this.active_5FieldSpecified;
            }
            set {
                this.active_5FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint active_up_5 {
            get {
                return this.active_up_5Field;
            }
            set {
                this.active_up_5Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool active_up_5Specified {
            get {
                return this.active_up_5FieldSpecified;
            }
            set {
                this.active_up_5FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint active_6 {
            get {
                return this.active_6Field;
            }
            set {
                this.active_6Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool active_6Specified {
            get {
                return this.active_6FieldSpecified;
            }
            set {
                this.active_6FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint active_up_6 {
            get {
                return this.active_up_6Field;
            }
            set {
                this.active_up_6Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool active_up_6Specified {
            get {
                return this.active_up_6FieldSpecified;
            }
            set {
                this.active_up_6FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_1 {
            get {
                return this.passive_1Field;
            }
            set {
                this.passive_1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_1Specified {
            get {
                return this.passive_1FieldSpecified;
            }
            set {
                this.passive_1FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_2 {
            get {
                return this.passive_2Field;
            }
            set {
                this.passive_2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_2Specified {
            get {
                return this.passive_2FieldSpecified;
            }
            set {
                this.passive_2FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_3 {
            get {
                return this.passive_3Field;
            }
            set {
                this.passive_3Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_3Specified {
            get {
                return this.passive_3FieldSpecified;
            }
            set {
                this.passive_3FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_4 {
            get {
                return this.passive_4Field;
            }
            set {
                this.passive_4Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_4Specified {
            get {
                return this.passive_4FieldSpecified;
            }
            set {
                this.passive_4FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_5 {
            get {
                return this.passive_5Field;
            }
            set {
                this.passive_5Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_5Specified {
            get {
                return this.passive_5FieldSpecified;
            }
            set {
                this.passive_5FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_6 {
            get {
                return this.passive_6Field;
            }
            set {
                this.passive_6Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_6Specified {
            get {
                return this.passive_6FieldSpecified;
            }
            set {
                this.passive_6FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_7 {
            get {
                return this.passive_7Field;
            }
            set {
                this.passive_7Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_7Specified {
            get {
                return this.passive_7FieldSpecified;
            }
            set {
                this.passive_7FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_8 {
            get {
                return this.passive_8Field;
            }
            set {
                this.passive_8Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_8Specified {
            get {
                return this.passive_8FieldSpecified;
            }
            set {
                this.passive_8FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_9 {
            get {
                return this.passive_9Field;
            }
            set {
                this.passive_9Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_9Specified {
            get {
                return this.passive_9FieldSpecified;
            }
            set {
                this.passive_9FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_10 {
            get {
                return this.passive_10Field;
            }
            set {
                this.passive_10Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_10Specified {
            get {
                return this.passive_10FieldSpecified;
            }
            set {
                this.passive_10FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_11 {
            get {
                return this.passive_11Field;
            }
            set {
                this.passive_11Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_11Specified {
            get {
                return this.passive_11FieldSpecified;
            }
            set {
                this.passive_11FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_12 {
            get {
                return this.passive_12Field;
            }
            set {
                this.passive_12Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_12Specified {
            get {
                return this.passive_12FieldSpecified;
            }
            set {
                this.passive_12FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_13 {
            get {
                return this.passive_13Field;
            }
            set {
                this.passive_13Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_13Specified {
            get {
                return this.passive_13FieldSpecified;
            }
            set {
                this.passive_13FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_14 {
            get {
                return this.passive_14Field;
            }
            set {
                this.passive_14Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_14Specified {
            get {
                return this.passive_14FieldSpecified;
            }
            set {
                this.passive_14FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_15 {
            get {
                return this.passive_15Field;
            }
            set {
                this.passive_15Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_15Specified {
            get {
                return this.passive_15FieldSpecified;
            }
            set {
                this.passive_15FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint passive_16 {
            get {
                return this.passive_16Field;
            }
            set {
                this.passive_16Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool passive_16Specified {
            get {
                return this.passive_16FieldSpecified;
            }
            set {
                this.passive_16FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint transform {
            get {
                return this.transformField;
            }
            set {
                this.transformField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool transformSpecified {
            get {
                return this.transformFieldSpecified;
            }
            set {
                this.transformFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint transform_active_1 {
            get {
                return this.transform_active_1Field;
            }
            set {
                this.transform_active_1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool transform_active_1Specified {
            get {
                return this.transform_active_1FieldSpecified;
            }
            set {
                this.transform_active_1FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint transform_active_2 {
            get {
                return this.transform_active_2Field;
            }
            set {
                this.transform_active_2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool transform_active_2Specified {
            get {
                return this.transform_active_2FieldSpecified;
            }
            set {
                this.transform_active_2FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint transform_active_3 {
            get {
                return this.transform_active_3Field;
            }
            set {
                this.transform_active_3Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool transform_active_3Specified {
            get {
                return this.transform_active_3FieldSpecified;
            }
            set {
                this.transform_active_3FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint transform_active_4 {
            get {
                return this.transform_active_4Field;
            }
            set {
                this.transform_active_4Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool transform_active_4Specified {
            get {
                return this.transform_active_4FieldSpecified;
            }
            set {
                this.transform_active_4FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint transform_active_5 {
            get {
                return this.transform_active_5Field;
            }
            set {
                this.transform_active_5Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool transform_active_5Specified {
            get {
                return this.transform_active_5FieldSpecified;
            }
            set {
                this.transform_active_5FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint transform_active_6 {
            get {
                return this.transform_active_6Field;
            }
            set {
                this.transform_active_6Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool transform_active_6Specified {
            get {
                return this.transform_active_6FieldSpecified;
            }
            set {
                this.transform_active_6FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string grab_skill_group {
            get {
                return this.grab_skill_groupField;
            }
            set {
                this.grab_skill_groupField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string role_type {
            get {
                return this.role_typeField;
            }
            set {
                this.role_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string trans_role_type {
            get {
                return this.trans_role_typeField;
            }
            set {
                this.trans_role_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string avatar_asset_name {
            get {
                return this.avatar_asset_nameField;
            }
            set {
                this.avatar_asset_nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string transform_asset_name {
            get {
                return this.transform_asset_nameField;
            }
            set {
                this.transform_asset_nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string transform_effect {
            get {
                return this.transform_effectField;
            }
            set {
                this.transform_effectField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string transform_cutscene {
            get {
                return this.transform_cutsceneField;
            }
            set {
                this.transform_cutsceneField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sfx_asset_name {
            get {
                return this.sfx_asset_nameField;
            }
            set {
                this.sfx_asset_nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sfx_victory_asset_name {
            get {
                return this.sfx_victory_asset_nameField;
            }
            set {
                this.sfx_victory_asset_nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sfx_emotion_asset_name {
            get {
                return this.sfx_emotion_asset_nameField;
            }
            set {
                this.sfx_emotion_asset_nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sfx_ui_asset_name {
            get {
                return this.sfx_ui_asset_nameField;
            }
            set {
                this.sfx_ui_asset_nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sfx_job_asset_name {
            get {
                return this.sfx_job_asset_nameField;
            }
            set {
                this.sfx_job_asset_nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string atlas_name {
            get {
                return this.atlas_nameField;
            }
            set {
                this.atlas_nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string portrait_name {
            get {
                return this.portrait_nameField;
            }
            set {
                this.portrait_nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string dialog_portrait_name {
            get {
                return this.dialog_portrait_nameField;
            }
            set {
                this.dialog_portrait_nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string dialog_voice_asset_name {
            get {
                return this.dialog_voice_asset_nameField;
            }
            set {
                this.dialog_voice_asset_nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string emblem_name {
            get {
                return this.emblem_nameField;
            }
            set {
                this.emblem_nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string loopeffect_1 {
            get {
                return this.loopeffect_1Field;
            }
            set {
                this.loopeffect_1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string loopeffect_2 {
            get {
                return this.loopeffect_2Field;
            }
            set {
                this.loopeffect_2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string loopeffect_3 {
            get {
                return this.loopeffect_3Field;
            }
            set {
                this.loopeffect_3Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string footstep_sound {
            get {
                return this.footstep_soundField;
            }
            set {
                this.footstep_soundField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string block_sound {
            get {
                return this.block_soundField;
            }
            set {
                this.block_soundField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string shout_sound {
            get {
                return this.shout_soundField;
            }
            set {
                this.shout_soundField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string wound_sound {
            get {
                return this.wound_soundField;
            }
            set {
                this.wound_soundField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string die_sound {
            get {
                return this.die_soundField;
            }
            set {
                this.die_soundField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string scale_lobby {
            get {
                return this.scale_lobbyField;
            }
            set {
                this.scale_lobbyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Inventory_start_angle {
            get {
                return this.Inventory_start_angleField;
            }
            set {
                this.Inventory_start_angleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Inventory_start_angleSpecified {
            get {
                return this.Inventory_start_angleFieldSpecified;
            }
            set {
                this.Inventory_start_angleFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte Inventory_camera_type {
            get {
                return this.Inventory_camera_typeField;
            }
            set {
                this.Inventory_camera_typeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Inventory_camera_typeSpecified {
            get {
                return this.Inventory_camera_typeFieldSpecified;
            }
            set {
                this.Inventory_camera_typeFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float camera_idle_dist {
            get {
                return this.camera_idle_distField;
            }
            set {
                this.camera_idle_distField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float camera_move_dist {
            get {
                return this.camera_move_distField;
            }
            set {
                this.camera_move_distField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float camera_combat_dist {
            get {
                return this.camera_combat_distField;
            }
            set {
                this.camera_combat_distField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float pvp_hp_rate {
            get {
                return this.pvp_hp_rateField;
            }
            set {
                this.pvp_hp_rateField = value;
            }
        }
        
        /// <remarks/>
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
