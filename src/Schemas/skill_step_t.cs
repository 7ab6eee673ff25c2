namespace Schemas {
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class skill_step_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint skill_step_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int apply_pushback;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float hit_motion_rate;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte hit_type;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte target_type;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte effect_apply_type;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string aoe_range;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string aoe_offset;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte aoe_count;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool aoe_countSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float dot_duration;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dot_durationSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float dot_tick;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dot_tickSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int dot_follow;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dot_followSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float delayed_duration;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool delayed_durationSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string caster_stiffen;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string castee_stiffen;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string caster_effect_code_1;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string caster_effect_code_1_rate;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string caster_effect_code_2;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string caster_effect_code_2_rate;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string caster_effect_code_3;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string caster_effect_code_3_rate;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string castee_effect_code_1;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string castee_effect_code_1_rate;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string castee_effect_code_2;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string castee_effect_code_2_rate;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string castee_effect_code_3;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string castee_effect_code_3_rate;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string castee_effect_code_4;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string castee_effect_code_4_rate;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte projectile_type;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool projectile_typeSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string projectile_name;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string projectile_sound;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string projectile_speed;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float projectile_distance;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool projectile_distanceSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte projectile_count;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool projectile_countSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string projectile_angle;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string projectile_effect;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string cast_sound;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string cast_effect;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string cast_weapon_effect;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string aoe_begin_effect;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string aoe_end_effect;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string caster_hit_sound;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string caster_hit_effect;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string castee_hit_sound;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string castee_hit_effect;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string camera_shaking;
    }
}
