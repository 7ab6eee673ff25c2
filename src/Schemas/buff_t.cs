namespace Schemas {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class buff_t {
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public uint code;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string label;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte category;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool categorySpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte type;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte overlap_type;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool overlap_typeSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte act_type;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool act_typeSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string act_buffs;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string act_skills;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float act_rate;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float act_level_rate;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool act_level_rateSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte act_target;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool act_targetSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte act_target_type;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool act_target_typeSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte effect_apply_type;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool effect_apply_typeSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float delay;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool delaySpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float duration;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool durationSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float dot_tick;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool dot_tickSpecified;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string message_act;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string message_dot;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string effect_code_1;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string effect_code_1_rate;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string effect_code_2;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string effect_code_2_rate;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string effect_code_3;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string effect_code_3_rate;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string act_sound;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string act_effect;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string apply_sound;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string apply_effect;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string sound;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string icon;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ushort fx_portarit;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool fx_portaritSpecified;
    }
}
