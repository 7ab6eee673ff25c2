namespace Schemas {
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class skill_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint skill_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte skill_category;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte skill_type;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte skill_role_type;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool skill_role_typeSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort cp_use;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort cp_get;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort scroll_use;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool scroll_useSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort scroll_effect;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool scroll_effectSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float scroll_effect_rate;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool scroll_effect_rateSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte skill_limit_type;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool skill_limit_typeSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float skill_limit_value;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool skill_limit_valueSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort threat_point;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float cooldown_time;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float global_cooldown_time;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int hit_invincible;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool hit_invincibleSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ignore_death;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ignore_deathSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ignore_pause;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ignore_pauseSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int apply_attack_speed;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte move_type;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float effective_distance;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte projectile_target_type;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool projectile_target_typeSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string casting_sound;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string casting_effect;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string casting_weapon_effect;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string blackout;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint skill_step_group_code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte skill_step_count;
    }
}
