namespace Schemas {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class scene_t {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint scene_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string bundle_suffix;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string asset_name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string level_config;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string bgm_name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte stage_type;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float difficulty_attack_rate;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool difficulty_attack_rateSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float difficulty_defence_rate;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool difficulty_defence_rateSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float difficulty_hp_rate;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool difficulty_hp_rateSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte open_conditon;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte open_condition_value;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint recommend_combat_power;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte recommend_attribute;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string gainable_equipment;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte enter_point;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint clear_exp;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint clear_gold_min;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint clear_gold_max;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte treasure_box_max;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint treasure_box_gold_min;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint treasure_box_gold_max;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int minionCount;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string attainable_reward_level;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint attainable_reward_1;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint attainable_reward_2;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint attainable_reward_3;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint attainable_reward_4;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint attainable_reward_5;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint appearance_moster_1;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint appearance_moster_2;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint appearance_moster_3;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint appearance_moster_4;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint appearance_moster_5;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint monster_lv_normal;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint boss_npc_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint monster_lv_boss;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort encounter_event_group_id;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint reward_group;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte has_dialog;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool has_dialogSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort begin_dialog_id;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort end_dialog_id;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort dialog_reward_group;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort clear_time_rank_sss;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort clear_time_rank_ss;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort clear_time_rank_s;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort clear_time_rank_a;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort clear_time_rank_b;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort clear_time_rank_c;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string admission_bg_texture;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint hiddenstage_1_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float hiddenstage_1_rate;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint hiddenstage_2_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float hiddenstage_2_rate;
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class season_bundle_table {
        
        private season_bundle_t[] season_bundle_templateField;
        
        [System.Xml.Serialization.XmlElementAttribute("season_bundle_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public season_bundle_t[] season_bundle_template {
            get {
                return this.season_bundle_templateField;
            }
            set {
                this.season_bundle_templateField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class season_bundle_t {
        
        private uint season_bundle_codeField;
        
        private byte bundle_typeField;
        
        private uint bundle_durationField;
        
        private uint bundle_item_codeField;
        
        private byte bundle_item_countField;
        
        private uint recv_limit_countField;
        
        private string bundle_emblemField;
        
        private string atlas_nameField;
        
        private string icon_nameField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint season_bundle_code {
            get {
                return this.season_bundle_codeField;
            }
            set {
                this.season_bundle_codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte bundle_type {
            get {
                return this.bundle_typeField;
            }
            set {
                this.bundle_typeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint bundle_duration {
            get {
                return this.bundle_durationField;
            }
            set {
                this.bundle_durationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint bundle_item_code {
            get {
                return this.bundle_item_codeField;
            }
            set {
                this.bundle_item_codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte bundle_item_count {
            get {
                return this.bundle_item_countField;
            }
            set {
                this.bundle_item_countField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint recv_limit_count {
            get {
                return this.recv_limit_countField;
            }
            set {
                this.recv_limit_countField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string bundle_emblem {
            get {
                return this.bundle_emblemField;
            }
            set {
                this.bundle_emblemField = value;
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
        public string icon_name {
            get {
                return this.icon_nameField;
            }
            set {
                this.icon_nameField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class selection_group_table {
        
        private selection_group_t[] selection_group_templateField;
        
        [System.Xml.Serialization.XmlElementAttribute("selection_group_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public selection_group_t[] selection_group_template {
            get {
                return this.selection_group_templateField;
            }
            set {
                this.selection_group_templateField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class selection_group_t {
        
        private uint selection_group_codeField;
        
        private uint group_indexField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint selection_group_code {
            get {
                return this.selection_group_codeField;
            }
            set {
                this.selection_group_codeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint group_index {
            get {
                return this.group_indexField;
            }
            set {
                this.group_indexField = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class selection_table {
        
        private selection_t[] selection_templateField;
        
        [System.Xml.Serialization.XmlElementAttribute("selection_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public selection_t[] selection_template {
            get {
                return this.selection_templateField;
            }
            set {
                this.selection_templateField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "0.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class selection_t {
        
        private uint selection_codeField;
        
        private uint group_indexField;
        
        private uint item_codeField;
        
        private uint item_countField;
        
        private uint option_group_index_1Field;
        
        private bool option_group_index_1FieldSpecified;
        
        private uint option_group_index_2Field;
        
        private bool option_group_index_2FieldSpecified;
        
        private uint option_group_index_3Field;
        
        private bool option_group_index_3FieldSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint selection_code {
            get {
                return this.selection_codeField;
            }
            set {
                this.selection_codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint group_index {
            get {
                return this.group_indexField;
            }
            set {
                this.group_indexField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint item_code {
            get {
                return this.item_codeField;
            }
            set {
                this.item_codeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint item_count {
            get {
                return this.item_countField;
            }
            set {
                this.item_countField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint option_group_index_1 {
            get {
                return this.option_group_index_1Field;
            }
            set {
                this.option_group_index_1Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool option_group_index_1Specified {
            get {
                return this.option_group_index_1FieldSpecified;
            }
            set {
                this.option_group_index_1FieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint option_group_index_2 {
            get {
                return this.option_group_index_2Field;
            }
            set {
                this.option_group_index_2Field = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool option_group_index_2Specified {
            get {
                return this.option_group_index_2FieldSpecified;
            }
            set {
                this.option_group_index_2FieldSpecified = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint option_group_index_3 {
            get {
                return this.option_group_index_3Field;
            }
            set {
                this.option_group_index_3Field = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool option_group_index_3Specified {
            get {
                return this.option_group_index_3FieldSpecified;
            }
            set {
                this.option_group_index_3FieldSpecified = value;
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class shop_item_table {
        
        [System.Xml.Serialization.XmlElementAttribute("shop_item_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public shop_item_t[] shop_item_template;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class shop_item_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint shop_item_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte category;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte display_in_shop;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte item_display_number;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte buylimit;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool buylimitSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort payment_method;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint item_cost;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort payment_method2;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool payment_method2Specified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint item_cost2;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool item_cost2Specified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint target_item_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint item_count;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string atlas_name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string icon_name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string product_id;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte subscription_type;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool subscription_typeSpecified;
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class skill_group_table {
        [System.Xml.Serialization.XmlElementAttribute("skill_group_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public skill_group_t[] skill_group_template;
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class skill_group_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint skill_group_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string skill_icon;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte skill_jobstep;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool skill_jobstepSpecified;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte auto_priority;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float auto_own_hp_rate;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float auto_ally_hp_rate;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float auto_cast_rate;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort idle_cooldown_time;

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool idle_cooldown_timeSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float voice_mute_rate;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool voice_mute_rateSpecified;
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class skill_step_table {
        [System.Xml.Serialization.XmlElementAttribute("skill_step_template", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public skill_step_t[] skill_step_template;
    }
}
